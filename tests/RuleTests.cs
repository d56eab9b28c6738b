// Tests of the rules, branches and error paths that the jobs rest on, related cases grouped.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class RuleTests : System.IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so any exception Host
    /// collected during the test fails that test.
    /// </summary>
    public void Dispose() => Assert.Empty(Host.exceptions);

    [Fact]
    public void RoomStatesAcceptOnlyTheirNextStates()
    {
        Play.Game(setup: Play.Peaceful);
        RoomManager room = Play.Rooms[1].GetComponent<RoomManager>();
        // Pairs are (asked, state after). The room starts NEVER and refuses IDLE and INACTIVE,
        // takes ACTIVE, then refuses INACTIVE, takes IDLE, then INACTIVE, refuses ACTIVE and
        // returns to IDLE.
        foreach (var (asked, state) in new[] { ("IDLE", "NEVER"), ("INACTIVE", "NEVER"), ("ACTIVE", "ACTIVE"), ("INACTIVE", "ACTIVE"),
            ("IDLE", "IDLE"), ("INACTIVE", "INACTIVE"), ("ACTIVE", "INACTIVE"), ("IDLE", "IDLE") })
        {
            room.changeState(asked);
            Assert.Equal(state, room.getState());
        }
    }

    [Fact]
    public void ForceIsRefusedWhenShortAndRestoringAndHealingAreCapped()
    {
        LevelInfo level = Play.Game();
        // 100.5 is more than the full bar of 100, so it is refused and the bar is unchanged;
        // spending 40 leaves 60, and restoring 70 stops at 100.
        Assert.False(level.useForce(100.5f));
        Assert.Equal(100, level.getForceBar());
        Assert.True(level.useForce(40));
        level.restoreForce(70);
        Assert.Equal(100, level.getForceBar());
        level.takeDamage();
        level.getHealed(3);
        // A hit followed by healing 3 still ends at 6, so healing stops at that cap.
        Assert.Equal(6, level.getPlayerHealth());
        // A vanished player is not hurt.
        Play.Hero.GetComponent<PlayerController>().vanish(1);
        Host.Run(1.6f);
        Play.Hero.GetComponent<PlayerController>().vanish(1);
        Play.Hero.GetComponent<PlayerController>().getHit();
        Assert.Equal(6, level.getPlayerHealth());
    }

    static Tilemap Map(IEnumerable<(int x, int y)> walls)
    {
        // Wall cells are drawn with the minimap tile, matching the room Minimap tilemap that the
        // grid test below feeds to generateArray.
        Tilemap map = new GameObject("Test map", typeof(Tilemap)).GetComponent<Tilemap>();
        foreach (var (x, y) in walls) map.SetTile(new Vector3Int(x, y, 0), RoomTemplates.Instance.minimapTile);
        return map;
    }

    /// <summary>
    /// The square outline from -r to r on both axes; corners appear twice, which does no harm when
    /// setting tiles.
    /// </summary>
    static IEnumerable<(int, int)> Ring(int r) => Enumerable.Range(-r, 2 * r + 1).SelectMany(i => new[] { (i, -r), (i, r), (-r, i), (r, i) });

    [Fact]
    public void PathsGoAroundWallsAvoidDiagonalsBesideWallsAndAreNullWithoutARoute()
    {
        Play.Game();
        // A ring of walls with a wall down the middle that leaves a gap at the top.
        List<(int, int)> walls = Ring(5).Concat(Enumerable.Range(-4, 8).Select(y => (0, y))).ToList();
        Pathfinding.Instance.generateArray(Map(walls));
        // Path points are whole cell coordinates, so the start (-2.5, -2.5) is cell (-3, -3), and
        // the only way across is through the gap at (0, 4).
        List<Vector2> path = Pathfinding.Instance.findVectorPath(new Vector2(-2.5f, -2.5f), new Vector2(2.5f, -2.5f), false);
        Assert.Contains(new Vector2(0, 4), path);
        Assert.DoesNotContain(path, p => walls.Contains(((int)p.x, (int)p.y)));
        Assert.Contains(Steps(path), s => s.x != 0 && s.y != 0);
        // This path starts at cell (-1, 0), right beside the middle wall, and must contain no
        // diagonal step.
        Assert.DoesNotContain(Steps(Pathfinding.Instance.findVectorPath(new Vector2(-0.5f, 0.5f), new Vector2(-3.5f, -3.5f), false)), s => s.x != 0 && s.y != 0);

        // Filling the gap seals the two halves, so no route exists and the path is null.
        Pathfinding.Instance.generateArray(Map(walls.Append((0, 4))));
        Assert.Null(Pathfinding.Instance.findVectorPath(new Vector2(-2.5f, -2.5f), new Vector2(2.5f, -2.5f), false));
    }

    /// <summary>
    /// Each step is the difference between neighbouring points; a step is diagonal when both of its
    /// parts are non-zero.
    /// </summary>
    static IEnumerable<Vector2> Steps(List<Vector2> path) => path.Zip(path.Skip(1), (a, b) => b - a);

    [Fact]
    public void ARoomGridStartsAtItsLowerCornerSoTheLeftDoorwayIsOnIt()
    {
        Play.Game();
        Pathfinding.Instance.generateArray(Play.Rooms[0].transform.Find("Minimap").GetComponent<Tilemap>());
        List<Vector2> path = Pathfinding.Instance.findVectorPath(new Vector2(-9.5f, 0.5f), new Vector2(8.5f, 0.5f), false);
        // (-9.5, 0.5) lands on cell (-10, 0), the room's lower-left edge; a straight run to x = 8
        // covers cells -10 to 8, which is 19 points.
        Assert.Equal(new Vector2(-10, 0), path[0]);
        Assert.Equal(19, path.Count);
        // Cell (10, 1) has no route from the left doorway, so the result is null.
        Assert.Null(Pathfinding.Instance.findVectorPath(new Vector2(-9.5f, 0.5f), new Vector2(10.5f, 1.5f), false));
    }

    [Fact]
    public void ResolutionsShowTheirAspectRatioOnlyWhenItIsSmall()
    {
        Play.Start(0);
        // One frame lets the menu fill the resolution dropdown.
        Host.Frame();
        List<string> options = Play.Find("Resolution").GetComponent<Dropdown>().options.Select(o => o.text).ToList();
        // 1280 x 1024 reduces by 256 to 5:4, and 1440 x 900 by 180 to 8:5, so both show a ratio;
        // 2560 x 1080 reduces only to 64:27 and 1366 x 768 to 683:384, so those two end with just
        // a space.
        Assert.Contains("1280 x 1024 (5:4)", options);
        Assert.Contains("1440 x 900 (8:5)", options);
        Assert.Contains("2560 x 1080 ", options);
        Assert.Contains("1366 x 768 ", options);
    }

    [Fact]
    public void HeartsShowHalvesAndEmptiesAndACountPastTwentyHealth()
    {
        LevelInfo level = Play.Game();
        level.takeDamage();
        Host.Run(1.6f);
        level.takeDamage();
        Host.Frame();
        Transform bar = Play.Find("HealthBar").transform;
        // Starting from 6 health and three hearts, two hits leave the third heart empty and
        // playing halfDamage.
        Assert.Equal(new[] { "FullHeart", "FullHeart", "EmptyHeart" }, bar.Cast<Transform>().Select(t => t.name));
        Assert.Equal("halfDamage", bar.Cast<Transform>().Last().GetComponent<Animator>().state);
        level.setGodMode();
        Host.Frame();
        // Once health is past twenty, the row becomes a single heart with a count label.
        Assert.Equal(new[] { "FullHeart", "NumHearts" }, bar.Cast<Transform>().Select(t => t.name));
        Assert.Equal("x4999.5", bar.Find("NumHearts").GetComponent<Text>().text);
    }

    [Fact]
    public void ThePoolHandsOutItsBulletsRoundRobin()
    {
        Play.Game();
        GameObject first = BulletPool.Instance.spawnFromPool("PlayerBullet", Vector2.zero, Quaternion.identity);
        List<GameObject> next = Enumerable.Range(0, 30).Select(i => BulletPool.Instance.spawnFromPool("PlayerBullet", Vector2.zero, Quaternion.identity)).ToList();
        // 31 spawns in total: the first bullet is not reused among the next 29 and comes back on
        // the 30th, so the pool cycles through 30 bullets.
        Assert.DoesNotContain(first, next.Take(29));
        Assert.Same(first, next[29]);
    }

    [Fact]
    public void HoldAndStepSoundsAreRateLimitedAndOthersAreNot()
    {
        Play.Game();
        // Counts the root objects named Sound that play the given clip.
        int Count(string clip) => SceneManager.GetActiveScene().GetRootGameObjects().Count(g => g.name == "Sound" && g.GetComponent<AudioSource>().clip.name == clip);
        foreach (SoundManager.Sound s in new[] { SoundManager.Sound.hold, SoundManager.Sound.hold, SoundManager.Sound.step1, SoundManager.Sound.step1, SoundManager.Sound.laser, SoundManager.Sound.laser })
            SoundManager.Instance.playSound(s, Vector2.zero);
        // Two requests each give one hold, one step1 and two laser sounds.
        Assert.Equal((1, 1, 2), (Count("hold"), Count("step1"), Count("laser")));
        Host.Run(0.25f);
        SoundManager.Instance.playSound(SoundManager.Sound.hold, Vector2.zero);
        SoundManager.Instance.playSound(SoundManager.Sound.step1, Vector2.zero);
        // After 0.25 s step1 plays again but hold is still blocked, so hold's limit is longer than
        // step1's.
        Assert.Equal((1, 2), (Count("hold"), Count("step1")));
    }

    [Fact]
    public void TheDualTrooperSpinsDashesAndFiresBothGunsAtItsBulletSpeed()
    {
        // Only enemy prefab 4 can spawn, and god mode keeps the hero alive while the trooper is
        // watched.
        LevelInfo level = Play.Game(setup: l => l.enemyPrefabs = new[] { l.enemyPrefabs[4] });
        level.setGodMode();
        GameObject room = Play.Rooms[1];
        Play.WalkTo(room.transform.position);
        DualieTrooper dual = room.GetComponentsInChildren<DualieTrooper>().Single();
        HashSet<float> speeds = new HashSet<float>();
        bool spun = false, dashed = false;
        // Over 600 frames this samples the private state field, a speed within 0.01 of 10 as a
        // dash, and every enemy bullet's speed rounded to two places; all of those speeds must be
        // 8.4.
        for (int i = 0; i < 600; i++)
        {
            Host.Frame();
            spun |= Play.Get<string>(dual, "state") == "SPIN";
            dashed |= System.Math.Abs(dual.GetComponent<Rigidbody2D>().velocity.magnitude - 10) < 0.01f;
            foreach (GameObject b in GameObject.FindGameObjectsWithTag("EnemyProjectile"))
                speeds.Add((float)System.Math.Round(b.GetComponent<Rigidbody2D>().velocity.magnitude, 2));
        }
        Assert.True(spun && dashed);
        Assert.Equal(new HashSet<float> { 8.4f }, speeds);
    }

    [Fact]
    public void TheBossChasesAtItsSpeedDiesOnSixHitsOrOffTheFloor()
    {
        Play.Start(2);
        // Setting the floor field to 3 right after loading, before any frame runs, gives the boss
        // floor.
        Scenes.Set(LevelInfo.Instance, "floor", 3);
        float fastest = 0;
        for (int i = 0; i < 120; i++) { Host.Frame(); fastest = System.Math.Max(fastest, GameObject.FindGameObjectWithTag("Boss").GetComponent<Rigidbody2D>().velocity.magnitude); }
        // Over 120 frames the boss's top speed must equal 1.4 to two decimal places.
        Assert.Equal(1.4f, fastest, 2);
        Boss boss = GameObject.FindGameObjectWithTag("Boss").GetComponent<Boss>();
        for (int i = 0; i < 5; i++) boss.getHit();
        Host.Run(1);
        // Unity's == treats a destroyed object as null, so five hits leave the boss alive and the
        // sixth removes it within a second.
        Assert.False(boss == null);
        boss.getHit();
        Host.Run(1);
        Assert.True(boss == null);

        // On a wall, and on a cell with no tile.
        foreach (float x in new[] { -9.5f, -12.5f })
        {
            // Each position gets a fresh Game with floor 3 set before generation; one frame on the
            // bad cell is enough for the boss to start dying.
            Play.Game(setup: l => Scenes.Set(l, "floor", 3));
            boss = GameObject.FindGameObjectWithTag("Boss").GetComponent<Boss>();
            boss.transform.position = new Vector3(x, 7.5f, 0);
            Host.Frame();
            Assert.Equal("st_dying", boss.GetComponent<Animator>().state);
        }
    }
}
