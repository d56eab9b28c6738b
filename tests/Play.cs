// Test helpers: start a scene through example/'s builders and play it as a player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each helper drives the game through Program's aim and key calls and Host's frame clock, so a
/// test reads like a player's actions; everything is static, and Start resets it all between tests.
/// </summary>
public static class Play
{
    /// <summary>
    /// Start deletes this file unless keepPrefs is set, so every test begins with no saved prefs;
    /// passing keepPrefs lets a second Start read what the first one saved.
    /// </summary>
    public static string prefs = Path.Combine(Path.GetTempPath(), "dungeon-tests-prefs.txt");

    /// <summary>
    /// Prefs are pointed at the test file before the scene loads, so anything the scene reads or
    /// writes while loading uses that file.
    /// </summary>
    public static void Start(int scene, int seed = 3, bool keepPrefs = false)
    {
        Host.Reset();
        // Seeding Unity's generator makes the same seed give the same generated floor on every
        // run.
        UnityEngine.Random.InitState(seed);
        PlayerPrefs.path = prefs;
        if (!keepPrefs) File.Delete(prefs);
        Scenes.Register();
        Host.LoadScene(scene);
    }

    // The Game scene, faded in and its floor generated.
    public static LevelInfo Game(int seed = 3, Action<LevelInfo> setup = null)
    {
        // Setup runs after the Game scene loads but before any time passes, so changes such as
        // zero spawn factors are in place before the four seconds in which the floor is built.
        Start(2, seed);
        setup?.Invoke(LevelInfo.Instance);
        Host.Run(4);
        return LevelInfo.Instance;
    }

    // No enemies and no barrels in the way.
    public static void Peaceful(LevelInfo level) => level.enemySpawnFactor = level.barrelSpawnFactor = level.explBarrelSpawnFactor = 0;

    public static void AimAndFire(Vector2 target)
    {
        // Aim is set again after the frame, so it is still in place for the frame in which Fire1
        // goes down.
        Program.Aim(target.x, target.y);
        Host.Frame();
        Program.Aim(target.x, target.y);
        Press("Fire1");
    }

    /// <summary>
    /// An enemy whose collider is disabled is treated as dead, though it is still tagged and in the
    /// scene.
    /// </summary>
    public static List<GameObject> LiveEnemies() => GameObject.FindGameObjectsWithTag("Enemy")
        .Where(e => e.GetComponent<CircleCollider2D>().enabled).ToList();

    // Shoots at the nearest live enemy until none is left.
    public static bool Fight(float timeout = 60)
    {
        // The timeout counts passes, not real time: each pass adds 0.25, so the default 60 allows
        // 240 volleys.
        for (float t = 0; t < timeout; t += 0.25f)
        {
            List<GameObject> enemies = LiveEnemies();
            if (enemies.Count == 0) return true;
            AimAndFire(enemies.OrderBy(e => ((Vector2)e.transform.position - HeroPos).magnitude).First().transform.position);
            Host.Run(0.2f);
        }
        return false;
    }

    // Walks onto the first exit tile.
    public static bool TakeExit()
    {
        // First throws if the map has no stairs tile; the hero is sent to the middle of that cell.
        var exit = Cells().First(c => c.Value == "stairs").Key;
        return WalkTo(new Vector2(exit.x + 0.5f, exit.y + 0.5f), 60);
    }

    public static string Scene => SceneManager.GetActiveScene().name;
    public static GameObject Find(string name) => GameObject.Find(name);
    public static GameObject Hero => GameObject.Find("hero1");
    public static Vector2 HeroPos => Hero.transform.position;

    public static T Get<T>(object target, string field)
    {
        // DeclaredOnly plus the walk up BaseType finds private fields declared on a base class,
        // which GetField alone would miss; a wrong T throws on the cast.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                return (T)f.GetValue(target);
        throw new MissingFieldException(field);
    }

    /// <summary>
    /// The key is down for one frame and up for one frame, so a press always costs two frames.
    /// </summary>
    public static void Press(string key)
    {
        Program.Press(key, true);
        Host.Frame();
        Program.Press(key, false);
        Host.Frame();
    }

    public static void Hold(string key, float seconds)
    {
        Program.Press(key, true);
        Host.Run(seconds);
        Program.Press(key, false);
    }

    // The tile name of every cell of the rooms and corridors (not their minimaps), in world cells;
    // a wall wins over a floor where two overlap.
    public static Dictionary<(int x, int y), string> Cells()
    {
        Dictionary<(int, int), string> cells = new Dictionary<(int, int), string>();
        foreach (Tilemap map in Find("Grid").GetComponentsInChildren<Tilemap>().Where(m => m.name != "Minimap"))
        {
            BoundsInt b = map.cellBounds;
            Vector3 o = map.transform.position;
            for (int x = b.position.x; x < b.position.x + b.size.x; x++)
                for (int y = b.position.y; y < b.position.y + b.size.y; y++)
                    if (map.GetTile<Tile>(new Vector3Int(x, y, 0)) is Tile t)
                    {
                        // Tile cells are local to each tilemap, so the map's rounded position is
                        // added; cell (3, 2) of a map at (10, -5) becomes (13, -3).
                        var key = (x + (int)Math.Round(o.x), y + (int)Math.Round(o.y));
                        // Once a cell holds a name starting with "wall", later maps cannot
                        // overwrite it; any other name is replaced by the last map read.
                        if (!cells.TryGetValue(key, out string had) || !had.StartsWith("wall")) cells[key] = t.name;
                    }
        }
        return cells;
    }

    // Floor and exit cells that no barrel stands on.
    static HashSet<(int, int)> Floor() => Cells().Where(c => (c.Value == "floor" || c.Value == "stairs")
        && !Physics2D.OverlapCircleAll(new Vector2(c.Key.x + 0.5f, c.Key.y + 0.5f), 0.75f).Any(o => o.tag == "Object")).Select(c => c.Key).ToHashSet();

    // Walks along floor cells to the cell holding goal, steering with the arrow keys.
    public static bool WalkTo(Vector2 goal, float timeout = 20, Action each = null)
    {
        // Breadth-first search over four neighbours. The start cell is seeded directly, so it need
        // not be a floor cell, but every later cell must be one.
        HashSet<(int, int)> floor = Floor();
        var start = (Mathf.FloorToInt(HeroPos.x), Mathf.FloorToInt(HeroPos.y));
        var end = (Mathf.FloorToInt(goal.x), Mathf.FloorToInt(goal.y));
        // from maps each reached cell to the cell it was reached from; the start maps to itself,
        // which also marks it as visited.
        Dictionary<(int, int), (int, int)> from = new Dictionary<(int, int), (int, int)> { [start] = start };
        Queue<(int, int)> open = new Queue<(int, int)>(new[] { start });
        while (open.Count > 0 && !from.ContainsKey(end))
        {
            var c = open.Dequeue();
            foreach (var n in new[] { (c.Item1 + 1, c.Item2), (c.Item1 - 1, c.Item2), (c.Item1, c.Item2 + 1), (c.Item1, c.Item2 - 1) })
                if (floor.Contains(n) && from.TryAdd(n, c)) open.Enqueue(n);
        }
        if (!from.ContainsKey(end)) return false;
        List<Vector2> route = new List<Vector2>();
        // Following from back from the end and inserting at the front yields the route in
        // start-to-end order; the start centre is added last, so the hero first centres on its own
        // cell.
        for (var c = end; c != start; c = from[c]) route.Insert(0, new Vector2(c.Item1 + 0.5f, c.Item2 + 0.5f));
        route.Insert(0, new Vector2(start.Item1 + 0.5f, start.Item2 + 0.5f));
        float until = Time.unscaledTime + timeout;
        GameObject hero = Hero;
        foreach (Vector2 p in route)
            while (Time.unscaledTime < until && hero != null)
            {
                Vector2 d = p - HeroPos;
                // Only one axis is steered at a time: x until it is within 0.09, then y. For d =
                // (0.5, -0.3) only RightArrow is held, and DownArrow follows once x is close, so
                // no diagonal key pair is ever held.
                bool x = Math.Abs(d.x) > 0.09f, y = !x && Math.Abs(d.y) > 0.09f;
                Program.Press("RightArrow", x && d.x > 0); Program.Press("LeftArrow", x && d.x < 0);
                Program.Press("UpArrow", y && d.y > 0); Program.Press("DownArrow", y && d.y < 0);
                // Within 0.09 on both axes counts as arrived, and the loop moves on to the next
                // route point.
                if (!x && !y) break;
                Host.Frame();
                each?.Invoke();
            }
        // Every arrow is released and one frame is run, so the hero does not keep moving after the
        // walk.
        foreach (string k in new[] { "RightArrow", "LeftArrow", "UpArrow", "DownArrow" }) Program.Press(k, false);
        Host.Frame();
        // True unless the time ran out; if the hero is destroyed, the walk also ends, and the
        // result still depends only on the clock.
        return Time.unscaledTime < until;
    }

    // The room centre of the first room other than the start, and the rooms themselves.
    public static List<GameObject> Rooms => RoomTemplates.Instance.rooms;
}
