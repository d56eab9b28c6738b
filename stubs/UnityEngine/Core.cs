// Stand-in for Unity's Time, Input, Screen, PlayerPrefs, Cursor, GUI, Event, Debug, Application,
// LayerMask and SceneManager; the plain holders that take the place of the monitor. Not Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        const float Step = 1f / 60;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Always 1/60 here, and time moves only when Advance is called, unlike Unity, where both
        /// follow the real frame clock.
        /// </summary>
        public static float unscaledDeltaTime => Step;
        public static float timeScale = 1;

        internal static void Advance()
        {
            deltaTime = Step * timeScale;
            time += deltaTime;
            unscaledTime += Step;
        }

        internal static void Reset() { time = unscaledTime = deltaTime = 0; timeScale = 1; }
    }

    public enum KeyCode { A, D, S, W, F, P, Q, R, Space, Escape, Alpha1, Alpha2, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), before = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, string> buttons = new Dictionary<string, string> { { "Fire1", "Mouse0" }, { "Fire2", "Mouse1" } };
        public static Vector3 mousePosition { get; internal set; } = new Vector3(960, 540, 0);

        internal static void Set(string name, bool pressed)
        {
            if (pressed) held.Add(name); else held.Remove(name);
        }

        // Down and Up hold for the one frame after a change.
        internal static void BeginFrame()
        {
            down.Clear(); down.UnionWith(held.Except(before));
            up.Clear(); up.UnionWith(before.Except(held));
            before.Clear(); before.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear(); before.Clear(); down.Clear(); up.Clear();
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
        public static bool GetButton(string button) => held.Contains(button);
        public static bool GetButtonDown(string button) => down.Contains(button);
        public static bool GetButtonUp(string button) => up.Contains(button);
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        // A fixed list of common display modes stands in for the monitor.
        public static Resolution[] resolutions => new[] { (800, 600), (1024, 768), (1280, 720), (1280, 1024), (1366, 768), (1440, 900), (1600, 900), (1680, 1050), (1920, 1080), (1920, 1200), (2560, 1080), (2560, 1440) }
            .Select(r => new Resolution { width = r.Item1, height = r.Item2 }).ToArray();
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen = true;

        /// <summary>
        /// The new size applies at once here; Unity applies a resolution change only when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void Reset() => SetResolution(1920, 1080, true);
    }

    public static class PlayerPrefs
    {
        // Kept in a small key=value file so that values outlive the run; host and tests may move it.
        public static string path = "playerprefs.txt";
        static Dictionary<string, string> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        /// <summary>
        /// Every Set rewrites the whole file at once; Unity keeps changes in memory until
        /// PlayerPrefs.Save or a normal quit.
        /// </summary>
        static void Write(string key, string value)
        {
            Dictionary<string, string> all = Read();
            all[key] = value;
            File.WriteAllLines(path, all.Select(p => p.Key + "=" + p.Value));
        }

        public static float GetFloat(string key, float defaultValue) =>
            Read().TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static int GetInt(string key, int defaultValue) =>
            Read().TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetFloat(string key, float value) => Write(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetInt(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored and no pixels are held, unlike Unity, which allocates a
        /// texture of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public static class GUI
    {
        // What OnGUI drew this frame, for the host to show.
        public static readonly List<(Texture texture, Rect rect)> drawn = new List<(Texture, Rect)>();
        public static void DrawTexture(Rect position, Texture image) => drawn.Add((image, position));
    }

    public class Event
    {
        public Vector2 mousePosition;
        // GUI coordinates have y from the top.
        public static Event current => new Event { mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        internal static bool quitting;
        /// <summary>
        /// Only sets a flag; Unity's Quit ends the running player.
        /// </summary>
        public static void Quit() => quitting = true;
    }

    public static class LayerMask
    {
        /// <summary>
        /// Only the two built-in names are known; any other name gives -1, even one a Unity project
        /// defines as a layer.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "Ignore Raycast" ? 2 : -1;
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
        // Every live root, those kept by DontDestroyOnLoad too.
        public GameObject[] GetRootGameObjects() => Runtime.Live().Where(g => g.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        internal static int pending = -1, active;

        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
        public static void LoadScene(string sceneName) => pending = Host.scenes.FindIndex(s => s.name == sceneName);
        public static Scene GetActiveScene() => new Scene { name = Host.scenes[active].name, buildIndex = active };
    }
}
