// Stand-in for the Unity engine's player loop: the live objects, script messages by name,
// Instantiate and Destroy, scene loads and the frame, run in Unity's order. The start program
// (start/) builds the scenes and calls Frame once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Audio is advanced by this fixed step each frame in this stub, unlike Unity, where the
        /// frame time follows the real frame rate.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        /// <summary>While true, new objects are assets (prefabs): they get no messages.</summary>
        public static bool PrefabMode;
        /// <summary>What each scene holds, built in code by the start program.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool QuitRequested { get; internal set; }
        public static bool Ended { get; private set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<GameObject> built = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static string pendingLevel;
        static AsyncOperation pendingLoad;

        /// <summary>Back to a new start: no objects, time zero, the same random seed.</summary>
        public static void Reset()
        {
            objects.Clear(); scripts.Clear(); routines.Clear(); toDestroy.Clear(); built.Clear();
            Scenes.Clear(); Resources.prefabs.Clear();
            pendingLevel = null; pendingLoad = null; QuitRequested = Ended = PrefabMode = false;
            Time.Reset(); Random.Reset(); Input.Reset(); GUI.Reset(); Physics.Reset(); Screen.Reset();
            AudioListener.volume = 1f; PlayerPrefs.Reload(); Application.loadedLevelName = string.Empty;
        }

        internal static void Register(GameObject g)
        {
            if (g.isPrefab) return;
            objects.Add(g);
            if (building) built.Add(g);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.go.isPrefab || !(c is MonoBehaviour mb)) return;
            scripts.Add(mb);
            if (!building && c.go.activeInHierarchy) Awake(mb);
        }

        /// <summary>
        /// Only Awake is sent here; this stub never sends OnEnable after it or OnDisable when an
        /// object goes inactive, unlike Unity, which calls OnEnable right after Awake on an active,
        /// enabled script and OnDisable when the script is disabled or its object deactivated.
        /// </summary>
        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
        }

        internal static void ActiveChanged(GameObject g)
        {
            if (g.isPrefab || building) return;
            foreach (var t in Tree(g.transform))
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (!t.gameObject.activeInHierarchy) routines.ForEach(r => { if (r.owner == mb) r.done = true; });
                    else if (!mb.awoken) Awake(mb);
        }

        internal static IEnumerable<Transform> Tree(Transform t) => new[] { t }.Concat(t.children.ToList().SelectMany(Tree));

        public static IEnumerable<T> Live<T>() where T : Component
            => objects.ToList().SelectMany(g => g.components.OfType<T>()).Where(c => !c.destroyed);

        static bool Running(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.go.activeInHierarchy;

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a script's message by name; one that returns IEnumerator runs as a coroutine.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { Convert(hasArg ? arg : null, ps[0].ParameterType) };
            try
            {
                if (m.Invoke(mb, args) is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type == typeof(int)) return (int)System.Convert.ToDouble(value);
            return System.Convert.ChangeType(value, type);
        }

        internal static void SendMessage(GameObject g, string method, object value, bool hasArg, SendMessageOptions options)
        {
            bool received = false;
            if (g.activeInHierarchy)
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed) received |= Call(mb, method, value, hasArg);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        /// <summary>Sends a message to every running script, as Unity does for application events.</summary>
        public static void Broadcast(string method, object arg = null, bool hasArg = false)
        {
            foreach (var mb in scripts.ToList()) if (Running(mb)) Call(mb, method, arg, hasArg);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            co.Step();
            if (!co.done) routines.Add(co);
            return co;
        }

        // ---- Instantiate and Destroy ----

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation, bool place)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source.transform, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                ((Component)pair.Value).CopyFrom((Component)pair.Key, v => v is Object o && map.TryGetValue(o, out var m) ? m : v);
            if (place) { copy.transform.localPosition = position; copy.transform.localRotation = rotation; }
            if (!PrefabMode)
            {
                foreach (var t in Tree(copy.transform))
                    foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                        ComponentAdded(mb);
            }
            return map[original];
        }

        static GameObject CopyTree(Transform t, Dictionary<Object, Object> map)
        {
            var source = t.gameObject;
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeField = source.activeField };
            map[source] = g;
            map[t] = g.transform;
            g.transform.lp = t.lp; g.transform.lr = t.lr; g.transform.ls = t.ls;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in t.children) CopyTree(child, map).transform.SetParent(g.transform, false);
            return g;
        }

        internal static void Destroy(Object obj)
        {
            if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        /// <summary>
        /// Destruction here only marks and unlinks the object, its children and their components;
        /// no OnDisable or OnDestroy message is sent, unlike Unity, which calls OnDestroy on each
        /// script of a destroyed object.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                g.transform.SetParent(null, false);
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
                objects.Remove(g);
                scripts.RemoveAll(s => s.go == g);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.go.components.Remove(c);
                if (c is MonoBehaviour mb) scripts.Remove(mb);
            }
        }

        // ---- Scenes ----

        /// <summary>Builds the named scene now (for the first one) and wakes its scripts.</summary>
        public static void LoadScene(string name)
        {
            foreach (var g in objects.Where(g => !g.keep && g.transform.parent == null).ToList()) DestroyNow(g);
            Application.loadedLevelName = name;
            building = true;
            built.Clear();
            try { Scenes[name](); }
            finally { building = false; }
            foreach (var g in built.ToList())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && !mb.awoken && g.activeInHierarchy) Awake(mb);
        }

        internal static AsyncOperation RequestLoad(string name)
        {
            pendingLevel = name;
            return pendingLoad = new AsyncOperation();
        }

        // ---- The frame ----

        /// <summary>One frame in Unity's order: trigger contacts, Update, coroutines, LateUpdate,
        /// visibility, OnGUI, destroys, scene change.</summary>
        public static void Frame()
        {
            if (Ended) return;
            Time.Advance();
            foreach (var mb in scripts.ToList())
                if (mb.awoken && !mb.started && Running(mb)) { mb.started = true; Call(mb, "Start"); }
            Physics.Step();
            foreach (var mb in scripts.ToList()) if (mb.started && Running(mb)) Call(mb, "Update");
            foreach (var co in routines.ToList())
            {
                if (co.done || !co.owner || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (co.frame < Time.frameCount && co.Ready()) co.Step();
            }
            routines.RemoveAll(c => c.done);
            foreach (var mb in scripts.ToList()) if (mb.started && Running(mb)) Call(mb, "LateUpdate");
            foreach (var a in Live<AudioSource>()) a.Advance(FrameTime);
            Renderer.UpdateVisibility();
            GUI.BeginFrame();
            foreach (var mb in scripts.ToList()) if (mb.started && Running(mb)) { GUI.BeginScript(); Call(mb, "OnGUI"); }
            GUI.EndFrame();
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                list.ForEach(DestroyNow);
            }
            if (pendingLevel != null)
            {
                var name = pendingLevel; var op = pendingLoad;
                pendingLevel = null;
                LoadScene(name);
                op.isDone = true;
            }
            Input.EndFrame();
            if (QuitRequested) Quit();
        }

        /// <summary>Application.Quit: OnApplicationQuit to every script, then the program ends.</summary>
        public static void Quit()
        {
            if (Ended) return;
            Broadcast("OnApplicationQuit");
            Ended = true;
        }
    }
}
