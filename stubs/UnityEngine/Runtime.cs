// Stand-in for Unity's player loop: scenes, frames, messages, coroutines, Invoke, Instantiate and
// Destroy (shared/ENGINE.md). Host is what example/ and tests/ call to play it; not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Kill sends no OnDestroy or OnDisable message, whereas Unity calls OnDestroy on each
    /// behaviour it destroys.
    /// </summary>
    public static class Host
    {
        internal static bool buildingPrefabs;
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();

        // Exceptions that messages threw; printed and counted, the frame goes on.
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static bool quit => Application.quitting;

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        // Objects made inside build are prefabs: outside any scene, never updated, only cloned.
        public static T Prefab<T>(Func<T> build)
        {
            buildingPrefabs = true;
            try { return build(); } finally { buildingPrefabs = false; }
        }

        public static void Reset()
        {
            foreach (GameObject g in Runtime.objects) Runtime.Kill(g);
            Runtime.Clear();
            scenes.Clear();
            exceptions.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.quitting = false;
            Physics2D.queriesStartInColliders = true;
            Physics2D.Reset();
        }

        public static void LoadScene(int index) { SceneManager.pending = index; Runtime.LoadPending(); }

        public static void SetKey(KeyCode key, bool down) => Input.Set(key.ToString(), down);
        public static void SetButton(string button, bool down) => Input.Set(button, down);
        public static void SetMouse(Vector3 screenPosition) => Input.mousePosition = screenPosition;

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds * 60); i < n && !quit; i++) Frame();
        }

        public static void Frame() => Runtime.Frame();
    }

    internal static class Runtime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static int frame;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;     // null for an Invoke
            public string method;
            public Coroutine handle;
            public int frame;
            public float gameTime = float.MinValue, realTime = float.MinValue;
            public bool Due => frame <= Runtime.frame && Time.time >= gameTime && Time.unscaledTime >= realTime;
        }

        internal static void Clear()
        {
            objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); destroys.Clear(); routines.Clear();
            SceneManager.pending = -1;
            frame = 0;
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed);

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b) behaviours.Add(b);
            if (c is Collider2D col) colliders.Add(col);
            if (c is Rigidbody2D rb) bodies.Add(rb);
        }

        // Awake on every active behaviour of the hierarchy that has not had it.
        internal static void Awaken(GameObject root)
        {
            if (loading) return;
            foreach (GameObject g in root.Hierarchy().ToList())
                if (g.activeInHierarchy && !g.destroyed)
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                        if (!b.awoken && !b.destroyed) { b.awoken = true; Send(b, "Awake"); }
        }

        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = Method(b.GetType(), message);
            if (m == null) return;
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void SendToObject(GameObject g, string message, object arg)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed) Send(b, message, arg);
        }

        static void Report(Exception e)
        {
            Host.exceptions.Add(e);
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace?.Split('\n').FirstOrDefault());
        }

        // The most derived class that declares the method, private or not.
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body, handle = new Coroutine() };
            if (Step(r)) routines.Add(r);
            return r.handle;
        }

        internal static void StopCoroutine(Coroutine handle) => routines.RemoveAll(r => r.handle == handle);

        internal static void StopCoroutines(MonoBehaviour owner) => routines.RemoveAll(r => r.body != null && r.owner == owner);

        internal static void Invoke(MonoBehaviour owner, string method, float time) =>
            routines.Add(new Routine { owner = owner, method = method, gameTime = Time.time + time });

        // Runs a coroutine to its next yield; false when it has ended.
        static bool Step(Routine r)
        {
            try { if (!r.body.MoveNext()) return false; }
            catch (Exception e) { Report(e); return false; }
            object y = r.body.Current;
            r.gameTime = r.realTime = float.MinValue;
            r.frame = frame + 1;
            // Any other yield, including a Coroutine from StartCoroutine, waits one frame here.
            // Unity instead holds the caller until that nested coroutine ends, and it gives
            // WaitForFixedUpdate and WaitForEndOfFrame their own timing.
            if (y is WaitForSeconds w) r.gameTime = Time.time + w.seconds;
            else if (y is WaitForSecondsRealtime rt) r.realTime = Time.unscaledTime + rt.seconds;
            return true;
        }

        internal static void StopCoroutines(GameObject root)
        {
            HashSet<GameObject> gone = root.Hierarchy().ToHashSet();
            routines.RemoveAll(r => r.body != null && gone.Contains(r.owner.gameObject));
        }

        static void RunRoutines()
        {
            foreach (Routine r in routines.ToList())
            {
                if (!routines.Contains(r) || !r.Due) continue;
                if (r.owner.destroyed) { routines.Remove(r); continue; }
                if (r.body == null)
                {
                    routines.Remove(r);
                    Send(r.owner, r.method);
                }
                else if (!Step(r)) routines.Remove(r);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) destroys.Add((obj, Time.time + t));
        }

        internal static void Kill(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (GameObject d in g.Hierarchy().ToList())
                {
                    d.destroyed = true;
                    foreach (Component c in d.components) c.destroyed = true;
                }
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void ProcessDestroys()
        {
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(d);
                Kill(d.obj);
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(b => b.destroyed);
            routines.RemoveAll(r => r.owner.destroyed);
        }

        internal static void LoadPending()
        {
            int index = SceneManager.pending;
            SceneManager.pending = -1;
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) Kill(g);
            ProcessDestroys();
            SceneManager.active = index;
            int first = objects.Count;
            loading = true;
            try { Host.scenes[index].build(); } finally { loading = false; }
            Console.WriteLine("Loaded scene " + Host.scenes[index].name);
            foreach (GameObject g in objects.Skip(first).Where(g => g.transform.parent == null).ToList()) Awaken(g);
            ProcessDestroys();
        }

        internal static void Frame()
        {
            frame++;
            Time.Advance();
            Input.BeginFrame();
            foreach (MonoBehaviour b in behaviours.ToList())
                if (!b.started && Running(b)) { b.started = true; Send(b, "Start"); }
            if (Time.timeScale != 0)
            {
                // FixedUpdate and the physics step run once per frame with that frame's deltaTime.
                // Unity runs them on a fixed timestep, from none to several times a frame.
                Each("FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }
            Each("Update");
            RunRoutines();
            Each("LateUpdate");
            GUI.drawn.Clear();
            Each("OnGUI");
            ProcessDestroys();
            if (SceneManager.pending >= 0) LoadPending();
        }

        static bool Running(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void Each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.started && Running(b)) Send(b, message);
        }

        // Instantiate: the whole hierarchy with every component; references into the original
        // hierarchy point at the matching clone.
        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject root = Copy(original, null, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            if (position.HasValue) { root.transform.localPosition = position.Value; root.transform.localRotation = rotation.Value; }
            foreach (GameObject g in root.Hierarchy())
            {
                objects.Add(g);
                foreach (Component c in g.components) Register(c);
            }
            Awaken(root);
            return root;
        }

        static GameObject Copy(GameObject from, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject to = new GameObject(from);
            map[from] = to;
            foreach (Component c in from.components)
            {
                Component n = to.Attach(c.GetType());
                map[c] = n;
                pairs.Add((c, n));
            }
            if (parent != null) { to.transform.parentTransform = parent; parent.children.Add(to.transform); }
            foreach (Transform child in from.transform.children) Copy(child.gameObject, to.transform, map, pairs);
            return to;
        }

        /// <summary>
        /// Every instance field without NonSerialized is copied, private ones included. Unity's
        /// Instantiate copies only serialized fields, so in Unity a private field lacking
        /// SerializeField starts at its default in the clone.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out Object clone) ? clone : o;
                case Array a:
                    Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    IList l = (IList)System.Activator.CreateInstance(value.GetType());
                    foreach (object item in list) l.Add(Map(item, map));
                    return l;
                case IDictionary dict:
                    IDictionary d = (IDictionary)System.Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry e in dict) d[e.Key] = Map(e.Value, map);
                    return d;
                // Instances of other classes end up shared by the original and the clone, whereas
                // Unity copies serializable class fields by value.
                default: return value;
            }
        }
    }
}
