// The start: registers the four scenes, loads the menu and plays it from commands on standard
// input (shared/SCENES.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Invariant culture makes command numbers such as "0.5" parse, and dump values print, with a
    /// dot whatever the machine's locale.
    /// </summary>
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    public static void Main()
    {
        // Scenes must be registered before the first load; index 0 is Menu, the first scene
        // Register adds.
        Scenes.Register();
        Host.LoadScene(0);
        string line;
        // Reads one command per line until input ends or Host.quit is set, so lines after a quit
        // are never read.
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped.
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            // Any exception from a command, such as a bad number, an unknown key or a missing
            // argument, is printed as "? message", and the loop goes on with the next line.
            try { Command(w); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
        }
        if (Host.quit) Console.WriteLine("The game quit.");
    }

    static void Command(string[] w)
    {
        switch (w[0])
        {
            case "wait": Host.Run(float.Parse(w[1], inv)); break;
            case "hold": Press(w[1], true); break;
            case "release": Press(w[1], false); break;
            // Holds the key across one frame and leaves it released across the next, so a single
            // command gives the game both the press and the release.
            case "press": Press(w[1], true); Host.Frame(); Press(w[1], false); Host.Frame(); break;
            case "aim": Aim(float.Parse(w[1], inv), float.Parse(w[2], inv)); break;
            case "click":
                // Object names may hold spaces ("Cursor 2"): the longest run of words that names one.
                int n = Enumerable.Range(2, w.Length - 2).Last(i => i == 2 || GameObject.Find(string.Join(" ", w[1..i])) != null);
                // n is the last word index i for which words 1 to i-1 name an active object, or 2
                // when none does. For "click Cursor 2 Select", i = 3 finds "Cursor 2", so n = 3:
                // the object is "Cursor 2", the method is Select and there is no argument. A word
                // after the method is passed as the argument. With fewer than three words, Last or
                // w[n] throws and Main prints the error.
                Click(string.Join(" ", w[1..n]), w[n], w.Length > n + 1 ? w[n + 1] : null);
                break;
            case "dump":
                string name = string.Join(" ", w[1..]);
                // With no name, every active root is dumped. With a name, only roots of that name
                // are dumped, and then the object Find returns when it is not a root, so a nested
                // object can be dumped on its own.
                foreach (GameObject g in SceneManager.GetActiveScene().GetRootGameObjects())
                    if (w.Length == 1 || g.name == name) Dump(g, 0);
                if (w.Length > 1 && GameObject.Find(name) is GameObject one && one.transform.parent != null) Dump(one, 0);
                // The full dump also lists each texture drawn through GUI.DrawTexture, at its
                // position in GUI coordinates.
                if (w.Length == 1) foreach (var d in GUI.drawn) Console.WriteLine(F($"cursor {d.texture.name} drawn at ({d.rect.x:F0}, {d.rect.y:F0})"));
                break;
            default: Console.WriteLine("? commands: wait S, hold K, release K, press K, aim X Y, click OBJECT METHOD [ARG], dump [OBJECT]"); break;
        }
    }

    public static void Press(string key, bool down)
    {
        // Fire1 and Fire2 go to buttons; any other name must spell a KeyCode member exactly, or
        // Enum.Parse throws.
        if (key == "Fire1" || key == "Fire2") Host.SetButton(key, down);
        else Host.SetKey(Enum.Parse<KeyCode>(key), down);
    }

    // Puts the mouse over a world point; with no camera in the scene X and Y are screen pixels.
    public static void Aim(float x, float y)
    {
        // In Game the camera's orthographicSize is 6, so on a 1080-pixel-high screen one unit is
        // 90 pixels: aim 1 0 with the camera at x = 0, y = 0 puts the mouse at (1050, 540).
        Camera cam = GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
        Host.SetMouse(cam != null ? cam.WorldToScreenPoint(new Vector3(x, y, 0)) : new Vector3(x, y, 0));
    }

    // What a UI button does: calls a public method of a script on the named active object.
    public static void Click(string name, string method, string arg)
    {
        GameObject g = GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);
        foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
        {
            // Scripts are tried in GetComponents order, and only the first one with a public
            // instance method of that name is called; an overloaded name makes GetMethod throw.
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            if (m == null) continue;
            ParameterInfo[] ps = m.GetParameters();
            // Only the first parameter is filled, from arg converted to its type with the
            // invariant culture; a method with more parameters makes Invoke throw an error that
            // reaches Main.
            object[] args = ps.Length == 0 ? new object[0] : new[] { Convert.ChangeType(arg, ps[0].ParameterType, inv) };
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Host.exceptions.Add(e.InnerException); Console.WriteLine("Exception: " + e.InnerException.Message); }
            return;
        }
        // Reached only when no script on the object has a public method of that name.
        throw new ArgumentException(name + " has no method " + method);
    }

    static string F(FormattableString s) => s.ToString(inv);

    static void Dump(GameObject g, int depth)
    {
        // An inactive object is left out together with its whole subtree.
        if (!g.activeInHierarchy) return;
        Vector3 p = g.transform.position;
        // Each level indents by two spaces; the tag is shown unless it is Untagged, and the world
        // position is shown with two decimals.
        string line = new string(' ', depth * 2) + g.name + (g.tag != "Untagged" ? " [" + g.tag + "]" : "") + F($" ({p.x:F2}, {p.y:F2})");
        if (g.transform is RectTransform r && r.offsetMax.x != 0) line += F($" right={r.offsetMax.x:F1}");
        if (g.GetComponent<Text>() is Text t) line += " text=\"" + t.text + "\"" + F($" alpha={t.color.a:F2}");
        if (g.GetComponent<Image>() is Image i) line += F($" alpha={i.color.a:F2}");
        if (g.GetComponent<SpriteRenderer>() is SpriteRenderer s) line += F($" alpha={s.color.a:F2}") + (s.sprite != null ? " sprite=" + s.sprite.name : "");
        // The shown option is read only when the list is not empty, since options[value] would
        // fail otherwise.
        if (g.GetComponent<Dropdown>() is Dropdown dd && dd.options.Count > 0) line += " shown=\"" + dd.options[dd.value].text + "\"";
        if (g.GetComponent<Slider>() is Slider sl) line += F($" value={sl.value:F2}");
        if (g.GetComponent<Toggle>() is Toggle tg) line += " on=" + tg.isOn;
        if (g.GetComponent<Animator>() is Animator a && a.state != "") line += " state=" + a.state;
        if (g.GetComponent<Rigidbody2D>() is Rigidbody2D rb) line += F($" velocity=({rb.velocity.x:F2}, {rb.velocity.y:F2})");
        if (g.GetComponent<Tilemap>() is Tilemap map) line += " tiles=" + Tiles(map);
        // A source is listed only while isPlaying, with its clip's name.
        if (g.GetComponent<AudioSource>() is AudioSource au && au.isPlaying) line += " playing=" + au.clip.name;
        Console.WriteLine(line);
        foreach (Transform child in g.transform) Dump(child.gameObject, depth + 1);
    }

    /// <summary>
    /// Counts the non-null tiles at every cell of cellBounds with z = 0, so tiles on other z layers
    /// are not counted; a room's main tilemap from Scenes gives 357, since all of its 21 × 17 cells
    /// are set.
    /// </summary>
    static int Tiles(Tilemap map)
    {
        BoundsInt b = map.cellBounds;
        int n = 0;
        for (int x = b.position.x; x < b.position.x + b.size.x; x++)
            for (int y = b.position.y; y < b.position.y + b.size.y; y++)
                if (map.GetTile<TileBase>(new Vector3Int(x, y, 0)) != null) n++;
        return n;
    }
}
