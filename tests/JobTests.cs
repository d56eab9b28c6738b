// One test a job of shared/JOBS.md, each through the real scenes that example/ builds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class JobTests : System.IDisposable
{
    /// <summary>
    /// xUnit disposes the class after each test, so any exception a message threw during that test
    /// fails it here.
    /// </summary>
    public void Dispose() => Assert.Empty(Host.exceptions);

    /// <summary>
    /// Gives the clip names of root objects named Sound whose AudioSource is still playing.
    /// </summary>
    static List<string> Sounds() => SceneManager.GetActiveScene().GetRootGameObjects()
        .Where(g => g.name == "Sound" && g.GetComponent<AudioSource>().isPlaying).Select(g => g.GetComponent<AudioSource>().clip.name).ToList();

    [Fact]
    public void MainMenuStartsTheOpeningAfterTheClickSoundAndQuits()
    {
        Play.Start(0);
        Host.Frame();
        Program.Click("Menu", "buttonHover", null);
        Program.Click("Menu", "buttonClick", null);
        Assert.Equal(new[] { "buttonHover", "buttonClick" }, Sounds());
        Program.Click("Menu", "startGame", null);
        // Host.Run counts 60 frames a second, so 0.3 s is 18 frames and 0.2 s is 12 more. The
        // scene must change after the click sound, between 18 and 30 frames after startGame.
        Host.Run(0.3f);
        Assert.Equal("Menu", Play.Scene);
        Host.Run(0.2f);
        Assert.Equal("Opening", Play.Scene);

        Play.Start(0);
        Program.Click("Menu", "quitGame", null);
        Assert.True(Host.quit);
    }

    [Fact]
    public void OptionsAreSavedAndReadBackAtTheNextStart()
    {
        Play.Start(0);
        Host.Frame();
        Dropdown resolution = Play.Find("Resolution").GetComponent<Dropdown>();
        // The first start shows 1920 x 1080. Option index 2 then sets 1280 x 720 windowed, and the
        // second start, keeping saved preferences, must read all three settings back into the
        // controls and the sound manager.
        Assert.Equal("1920 x 1080 (16:9)", resolution.options[resolution.value].text);
        Program.Click("Options", "setVolume", "0.5");
        Program.Click("Options", "setResolution", "2");
        Program.Click("Options", "setFullScreen", "False");
        Assert.Equal(0.5f, SoundManager.Instance.volume);
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

        Play.Start(0, keepPrefs: true);
        Host.Frame();
        resolution = Play.Find("Resolution").GetComponent<Dropdown>();
        Assert.Equal("1280 x 720 (16:9)", resolution.options[resolution.value].text);
        Assert.Equal(0.5f, Play.Find("Volume").GetComponent<Slider>().value);
        Assert.False(Play.Find("FullScreen").GetComponent<Toggle>().isOn);
        Assert.Equal(0.5f, SoundManager.Instance.volume);
    }

    [Fact]
    public void CursorIsDrawnCentredOnTheMouseAndAnOptionSwapsIt()
    {
        Play.Start(0);
        Host.SetMouse(new Vector3(100, 200, 0));
        Host.Frame();
        var drawn = GUI.drawn.Single();
        // The numbers fit a 64-pixel cursor centred on the mouse on a 1080-pixel-high screen. Then
        // x is 100 − 32 = 68, and since GUI y runs down from the top, y is 1080 − 200 − 32 = 848.
        Assert.Equal(("cursor1", 68f, 848f), (drawn.texture.name, drawn.rect.x, drawn.rect.y));
        Assert.False(Cursor.visible);
        Program.Click("Cursor 2", "setCursor", null);
        Host.Frame();
        Assert.Equal("cursor2", GUI.drawn.Single().texture.name);
    }

    [Fact]
    public void OpeningTypesLettersClicksCompleteAndSkipThenTheGameLoads()
    {
        Play.Start(1);
        // 0.5 s is 30 frames. Showing 10 to 20 letters means the line types at 20 to 40 letters a
        // second.
        Host.Run(0.5f);
        Text text = Play.Find("Scrawl").GetComponent<Text>();
        string first = "A long time ago on a planet far, far away...";
        Assert.InRange(text.text.Length, 10, 20);
        // xUnit's StartsWith takes the expected start first, so this checks that the shown text is
        // a prefix of the full line.
        Assert.StartsWith(text.text, first);
        // One Fire1 finishes the line at once. After a pause, the next press moves on to the
        // second line, which has only just begun typing.
        Play.Press("Fire1");
        Assert.Equal(first, text.text);
        Host.Run(0.1f);
        Play.Press("Fire1");
        Assert.StartsWith(text.text, "There was placeholder text...");
        Assert.InRange(text.text.Length, 1, 2);
        // Sixteen more presses, 0.1 s apart, skip through the remaining lines. After 3 s the text
        // is part way through a fade while the scene is still Opening, and 3 s later it is Game.
        for (int i = 0; i < 16; i++) { Play.Press("Fire1"); Host.Run(0.1f); }
        Host.Run(3);
        Assert.Equal("Opening", Play.Scene);
        Assert.InRange(text.color.a, 0.01f, 0.9f);
        Host.Run(3);
        Assert.Equal("Game", Play.Scene);
    }

    [Fact]
    public void FloorGrowsCorridorsAndRoomsUpToTheLimitSealedWithAnExit()
    {
        LevelInfo level = Play.Game(4);
        // The limit of 5 must be reached exactly, with the first room marked as the entry.
        Assert.Equal(5, level.getMaxRooms());
        Assert.Equal(5, Play.Rooms.Count);
        Assert.True(Play.Rooms[0].GetComponent<RoomManager>().getIsEntry());
        // A failed try leaves nothing in the way of the next, so each side of the start gets a room.
        Assert.All(Play.Rooms, r => Assert.InRange(r.transform.position.magnitude, 0, 40));
        // Cells maps (x, y) tuples to tile names, and at least one cell must hold stairs.
        var cells = Play.Cells();
        Assert.Contains(cells, c => c.Value == "stairs");
        // Sealed: every floor cell's neighbours hold a tile.
        foreach (var c in cells.Where(c => c.Value == "floor"))
            foreach (var n in new[] { (c.Key.x + 1, c.Key.y), (c.Key.x - 1, c.Key.y), (c.Key.x, c.Key.y + 1), (c.Key.x, c.Key.y - 1) })
                Assert.True(cells.ContainsKey(n), "open edge at " + n);
        // Rooms do not overlap.
        foreach (GameObject a in Play.Rooms)
            foreach (GameObject b in Play.Rooms.Where(b => b != a))
                Assert.True((a.transform.position - b.transform.position).magnitude > 17);
    }

    [Fact]
    public void PlayerWalksIsStoppedByWallsAndAimsTheGun()
    {
        Play.Game();
        // Holding D for 60 frames must carry the hero from x 0 to about 5, so about 5 units a
        // second, with the animator facing right at full speed. Two more seconds at that pace
        // would reach about 15, so stopping at 9.5–9.7 shows a wall in the way.
        Program.Press("D", true);
        Host.Run(1);
        Assert.InRange(Play.HeroPos.x, 4.5f, 5.5f);
        Animator animator = Play.Hero.GetComponent<Animator>();
        Assert.Equal((1f, 0f, 1f), (animator.GetFloat("moveX"), animator.GetFloat("moveY"), animator.GetFloat("speed")));
        Host.Run(2);
        Assert.InRange(Play.HeroPos.x, 9.5f, 9.7f);
        Program.Press("D", false);
        // Aiming 2 units straight up must put FireObject 0.5 above the hero, set faceDir to 1 and
        // pull the camera above y 0.5.
        Program.Aim(Play.HeroPos.x, Play.HeroPos.y + 2);
        Host.Run(0.2f);
        Vector3 gun = Play.Hero.transform.Find("FireObject").position - Play.Hero.transform.position;
        Assert.Equal(0f, gun.x, 2);
        Assert.Equal(0.5f, gun.y, 2);
        Assert.Equal(1f, animator.GetFloat("faceDir"));
        Assert.True(Play.Find("Main Camera").transform.position.y > 0.5f);
    }

    [Fact]
    public void ShootingFiresPooledBulletsCountsAmmoAndReloads()
    {
        LevelInfo level = Play.Game();
        Program.Aim(5, 0);
        // Aiming at (5, 0) fires exactly one bullet, moving at 12 along x, and the counter drops
        // from 12 to 11.
        Play.Press("Fire1");
        GameObject bullet = GameObject.FindGameObjectsWithTag("Projectile").Single();
        Assert.Equal(12f, bullet.GetComponent<Rigidbody2D>().velocity.x, 1);
        Text ammo = Play.Find("Ammo").GetComponent<Text>();
        Assert.Equal("11/..", ammo.text);
        // R shows the reload bar; 1.1 s later the magazine is full again and the bar is hidden.
        Play.Press("R");
        Assert.True(Play.Hero.transform.Find("Reload Bar").gameObject.activeSelf);
        Host.Run(1.1f);
        Assert.Equal("12/..", ammo.text);
        Assert.False(Play.Hero.transform.Find("Reload Bar").gameObject.activeSelf);
        // Twelve shots a quarter second apart empty the magazine. A press at 0 fires nothing, and
        // within a second the magazine refills without R being pressed.
        for (int i = 0; i < 12; i++) { Play.Press("Fire1"); Host.Run(0.25f); }
        Assert.Equal("0/..", ammo.text);
        Play.Press("Fire1");
        Assert.Equal("0/..", ammo.text);
        Host.Run(1);
        Assert.Equal("12/..", ammo.text);
    }

    [Fact]
    public void ForcePowersSlowBlinkEchoDragPushAndFlashWhenShort()
    {
        LevelInfo level = Play.Game(4, l => { Play.Peaceful(l); l.barrelSpawnFactor = 0.5f; });
        // Space must take the bar to 70 and divide enemy speed and sound pitch by 4.5, so 120
        // becomes about 26.67.
        Play.Press("Space");
        Assert.Equal(70, level.getForceBar());
        Assert.Equal(120 / 4.5f, level.getEnemySpeed(), 2);
        Assert.Equal(1 / 4.5f, SoundManager.Instance.Pitch, 2);
        // A second slowdown while the first runs still restores the original speeds.
        level.activateSense(4.5f, 3);
        Host.Run(4);
        Assert.Equal(120, level.getEnemySpeed());
        Assert.Equal(1f, SoundManager.Instance.Pitch);

        // F with the aim at (20, 0) hides the sprite (alpha 0) and lands the hero at x 3 after 1.1
        // s. It costs 10 more, taking the bar from 70 to 60.
        Program.Aim(20, 0);
        Play.Press("F");
        Assert.Equal(0f, Play.Hero.GetComponent<SpriteRenderer>().color.a);
        Host.Run(1.1f);
        Assert.Equal(3f, Play.HeroPos.x, 3);
        Assert.Equal(60, level.getForceBar());
        Host.Run(0.5f);
        // After another half second, Alpha1 must bring the hero back to the origin within 1.1 s.
        Play.Press("Alpha1");
        Host.Run(1.1f);
        Assert.Equal(Vector2.zero, Play.HeroPos);

        Host.Run(2.5f);
        GameObject room = Play.Rooms[1];
        Play.WalkTo(room.transform.position);
        Host.Run(1.2f);
        Transform barrel = room.GetComponentsInChildren<Barrel>().First().transform;
        Vector2 from = barrel.position;
        // The aim sits on the barrel for a frame before Fire2 goes down, then moves one unit
        // diagonally while Fire2 is held for 0.3 s. The barrel must move more than 0.3, and the
        // drag must cost 3 to 10 of the 60.
        Program.Aim(from.x, from.y);
        Host.Frame();
        Program.Aim(from.x, from.y);
        Program.Press("Fire2", true);
        Host.Frame();
        Program.Aim(from.x + 1, from.y + 1);
        Host.Run(0.3f);
        Program.Press("Fire2", false);
        Assert.True(((Vector2)barrel.position - from).magnitude > 0.3f);
        Assert.InRange(level.getForceBar(), 50, 57);

        // With the aim on the hero, two Alpha2 pushes must leave 10 to 17, about 20 each from
        // 50–57. A third push with too little left changes nothing, and the bar's red channel
        // reads 124 of 255.
        Program.Aim(Play.HeroPos.x, Play.HeroPos.y);
        Host.Frame();
        for (int i = 0; i < 2; i++) Play.Press("Alpha2");
        float left = level.getForceBar();
        Assert.InRange(left, 10, 17);
        Play.Press("Alpha2");
        Assert.Equal(left, level.getForceBar());
        Assert.Equal(124 / 255f, Play.Find("Bar").GetComponent<Image>().color.r, 3);
    }

    [Fact]
    public void EnteringARoomLocksItSpawnsWithinTheBudgetAndClearingOpensIt()
    {
        LevelInfo level = Play.Game();
        level.setGodMode();
        GameObject room = Play.Rooms[1];
        RoomManager manager = room.GetComponent<RoomManager>();
        // The room reads NEVER until the hero walks in. Entering switches it to ACTIVE, closes
        // every Door child (collider on, alpha 1) and spawns enemies whose Difficulty sums to
        // 10–43.3.
        Assert.Equal("NEVER", manager.getState());
        Play.WalkTo(room.transform.position);
        Assert.Equal("ACTIVE", manager.getState());
        List<GameObject> doors = room.transform.Cast<Transform>().Where(t => t.tag == "Door").Select(t => t.gameObject).ToList();
        Assert.All(doors, d => Assert.True(d.GetComponent<BoxCollider2D>().enabled && d.GetComponent<SpriteRenderer>().color.a == 1));
        Enemy[] enemies = room.GetComponentsInChildren<Enemy>();
        Assert.NotEmpty(enemies);
        Assert.InRange(enemies.Sum(e => e.Difficulty), 10, 43.3f);
        // The entered room's Filter goes clear while the start room's stays at alpha 0.3, and the
        // entered room's minimap is fully shown.
        Assert.Equal(0f, room.transform.Find("Filter").GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1f, room.transform.Find("Minimap").GetComponent<Tilemap>().color.a);
        Assert.Equal(0.3f, Play.Rooms[0].transform.Find("Filter").GetComponent<SpriteRenderer>().color.a);

        // On failure the message lists live enemy positions and the hero's. 1.2 s after the fight
        // the room is IDLE with every door collider off.
        Assert.True(Play.Fight(), string.Join(" ", Play.LiveEnemies().Select(e => e.transform.position)) + " hero " + Play.HeroPos);
        Host.Run(1.2f);
        Assert.Equal("IDLE", manager.getState());
        Assert.All(doors, d => Assert.False(d.GetComponent<BoxCollider2D>().enabled));
    }

    [Fact]
    public void EnemiesPatrolSpotChaseShootTakeHitsAndDie()
    {
        // Only the first enemy prefab is kept, so all spawns are of one kind.
        LevelInfo level = Play.Game(setup: l => l.enemyPrefabs = new[] { l.enemyPrefabs[0] });
        level.setGodMode();
        GameObject room = Play.Rooms[1];
        HashSet<string> states = new HashSet<string>();
        // Watch reads each enemy's state field by name and records every value seen, both during
        // the walk and over 300 more frames (5 s).
        void Watch() { foreach (Enemy e in room.GetComponentsInChildren<Enemy>()) states.Add(Play.Get<string>(e, "state")); }
        Play.WalkTo(room.transform.position, 20, Watch);
        List<Enemy> enemies = room.GetComponentsInChildren<Enemy>().ToList();
        for (int i = 0; i < 300; i++) { Host.Frame(); Watch(); }
        Assert.Contains("PATROL", states);
        // xUnit's Superset takes the expected subset first, so states must hold both ALERT and
        // CHASE. Health must also have dropped below 9999 despite setGodMode.
        Assert.Superset(new HashSet<string> { "ALERT", "CHASE" }, states);
        Assert.True(level.getPlayerHealth() < 9999);

        // The nearest enemy, hit once, must be at health 2 and in st_hurt. Play.Fight must then
        // clear the room within a second.
        Enemy target = enemies.OrderBy(e => ((Vector2)e.transform.position - Play.HeroPos).magnitude).First();
        Play.AimAndFire(target.transform.position);
        Host.Run(0.1f);
        Assert.Equal(2, Play.Get<int>(target, "health"));
        Assert.Equal("st_hurt", target.GetComponent<Animator>().state);
        Assert.True(Play.Fight());
        Host.Run(1);
        Assert.Empty(room.GetComponentsInChildren<Enemy>());
    }

    [Fact]
    public void HitsCostHalfAHeartWithGraceAndDeathFadesToTheDeathScreen()
    {
        LevelInfo level = Play.Game();
        // Shot spawns a pooled EnemyBullet two units to the hero's right.
        void Shot() => BulletPool.Instance.spawnFromPool("EnemyBullet", Play.HeroPos + new Vector2(2, 0), 7, Quaternion.Euler(0, 0, 90));
        Shot();
        Host.Run(0.4f);
        // One hit takes health from 6 to 5, shown as two full hearts and a half, and sets the vcam
        // noise amplitude to 2. A second shot 0.4 s later falls in the grace time and costs
        // nothing.
        Assert.Equal(5, level.getPlayerHealth());
        Assert.Equal(new[] { "FullHeart", "FullHeart", "HalfHeart" }, Play.Find("HealthBar").transform.Cast<Transform>().Select(t => t.name));
        Assert.Equal(2f, Play.Find("CM vcam1").GetComponent<Cinemachine.CinemachineVirtualCamera>().GetCinemachineComponent<Cinemachine.CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain);
        Shot();
        Host.Run(0.4f);
        Assert.Equal(5, level.getPlayerHealth());
        // Five more hits, each after 1.2 s, take health from 5 to 0. Two seconds later the Death
        // scene is up, a second after that its Panel is gone, and respawnGame returns to floor 1
        // with health 6.
        for (int i = 0; i < 5; i++) { Host.Run(1.2f); Shot(); Host.Run(0.4f); }
        Assert.Equal(0, level.getPlayerHealth());
        Host.Run(2);
        Assert.Equal("Death", Play.Scene);
        Host.Run(1);
        Assert.Null(Play.Find("Panel"));
        Program.Click("Respawn", "respawnGame", null);
        Host.Run(2);
        Assert.Equal("Game", Play.Scene);
        Assert.Equal((1f, 6), (LevelInfo.Instance.getFloor(), LevelInfo.Instance.getPlayerHealth()));
    }

    [Fact]
    public void TheExitLeadsOneFloorDeeperAndHarderUntilTheBossRoom()
    {
        // With Play.Peaceful applied, each exit taken goes one floor deeper. Floor 2 has a
        // seven-room limit and its status text, and floor 3 is a single BossRoom holding an object
        // tagged Boss.
        LevelInfo level = Play.Game(setup: Play.Peaceful);
        Assert.True(Play.TakeExit());
        Host.Run(2);
        Assert.Equal(2f, level.getFloor());
        Assert.Equal(7, level.getMaxRooms());
        Assert.Equal("Floor: 2", Play.Find("Status").GetComponent<Text>().text);
        Host.Run(4);
        Assert.Equal(7, Play.Rooms.Count);
        Assert.True(Play.TakeExit());
        Host.Run(4);
        Assert.Equal("Floor: 3", Play.Find("Status").GetComponent<Text>().text);
        Assert.Equal("BossRoom", Play.Rooms.Single().name);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Boss"));
    }

    [Fact]
    public void PauseStopsTimeShowsTheMenuAndQuitsToAFreshRun()
    {
        LevelInfo level = Play.Game();
        AudioSource music = Play.Find("Music").GetComponent<AudioSource>();
        // P sets timeScale to 0, shows PauseMenu and stops the music. Holding D for a second then
        // moves neither Time.time nor the hero from x 0.
        Play.Press("P");
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Play.Find("PauseMenu"));
        Assert.False(music.isPlaying);
        float time = Time.time;
        Play.Hold("D", 1);
        Assert.Equal((time, 0f), (Time.time, Play.HeroPos.x));
        Program.Click("PauseMenu", "resumeGame", null);
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Play.Find("PauseMenu"));
        Assert.True(music.isPlaying);
        // Escape must open the pause menu as well, since quitToMenu is clicked on it. One frame
        // later Menu is loaded, LevelInfo.Instance compares equal to null and the music has
        // stopped.
        Play.Press("Escape");
        Program.Click("PauseMenu", "quitToMenu", null);
        Host.Frame();
        Assert.Equal("Menu", Play.Scene);
        Assert.True(LevelInfo.Instance == null);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void BarrelsCrackAndBreakAndExplosiveBarrelsHurtWhatIsNear()
    {
        LevelInfo level = Play.Game(setup: l => { Play.Peaceful(l); l.barrelSpawnFactor = 0.5f; l.explBarrelSpawnFactor = 0.3f; });
        GameObject room = Play.Rooms[1];
        Play.WalkTo(room.transform.position);
        // With this off, a ray from the hero does not stop at the hero's own collider. The barrel
        // picked is one the ray reaches with nothing in between.
        Physics2D.queriesStartInColliders = false;
        Barrel barrel = room.GetComponentsInChildren<Barrel>().First(b => Physics2D.Raycast(Play.HeroPos, (Vector2)b.transform.position - Play.HeroPos).collider.gameObject == b.gameObject);
        // Two shots crack it to the box1 sprite. Four more destroy it, after which the reference
        // compares equal to null.
        for (int i = 0; i < 2; i++) { Play.AimAndFire(barrel.transform.position); Host.Run(0.5f); }
        Assert.Equal("box1", barrel.GetComponent<SpriteRenderer>().sprite.name);
        for (int i = 0; i < 4; i++) { Play.AimAndFire(barrel.transform.position); Host.Run(0.5f); }
        Assert.True(barrel == null);

        ExplBarrel expl = room.GetComponentsInChildren<ExplBarrel>().First();
        Vector2 at = expl.transform.position;
        // The hero stands 1.5 units off the explosive barrel, at a spot with no Object-tagged
        // collider within 0.75. One shot blows the barrel up and costs half a heart, 6 to 5.
        Vector2 near = new[] { new Vector2(-1.5f, 0), new Vector2(1.5f, 0), new Vector2(0, 1.5f), new Vector2(0, -1.5f) }
            .Select(d => at + d).First(p => Physics2D.OverlapCircleAll(p, 0.75f).All(c => c.tag != "Object"));
        Assert.True(Play.WalkTo(near));
        Play.AimAndFire(at);
        Host.Run(0.5f);
        Assert.True(expl == null);
        Assert.Equal(5, level.getPlayerHealth());
    }

    [Fact]
    public void MusicLoopsPausesAndStopsAndEffectsAreRateLimitedAndRepitched()
    {
        LevelInfo level = Play.Game();
        AudioSource music = Play.Find("Music").GetComponent<AudioSource>();
        // The level music is dungeonMusic, looping and playing, and a shot must play laser.
        Assert.Equal(("dungeonMusic", true, true), (music.clip.name, music.loop, music.isPlaying));
        Play.AimAndFire(new Vector2(3, 0));
        Assert.Contains("laser", Sounds());
        Play.Hold("D", 1);
        // A second of walking is 60 frames, yet only 2 or 3 step1 sounds play, so steps are
        // rate-limited. Space drops music pitch to 1/4.5 until it recovers within 4 s, and P
        // toggles the music off and on.
        Assert.InRange(Sounds().Count(s => s == "step1"), 2, 3);
        Play.Press("Space");
        Assert.Equal(1 / 4.5f, music.pitch, 3);
        Host.Run(4);
        Assert.Equal(1f, music.pitch);
        Play.Press("P");
        Assert.False(music.isPlaying);
        Play.Press("P");
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void TheOrbVanishesWhenTouched()
    {
        Play.Game();
        Assert.NotNull(Play.Find("Orb"));
        Play.WalkTo(new Vector2(4, 4), 5);
        Assert.Null(Play.Find("Orb"));
    }
}
