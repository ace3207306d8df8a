// Stand-in only (no Unity counterpart): the controls the host and the tests use to drive the engine stand-in,
// and the engine's own runtime: the scene's object list, the frame loop, messages by name and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>Folder of the PlayerPrefs file and Application.persistentDataPath.</summary>
        public static string DataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "data");
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool EchoLog;
        public static List<string> Log = new List<string>();
        public static List<Exception> Exceptions = new List<Exception>();
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool QuitRequested;
        /// <summary>Called after Application.LoadLevel(name) dropped the old scene, to make that scene's objects.</summary>
        public static Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static bool InStep;
        static string pendingLoad;
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();

        /// <summary>Destroys every object (OnDisable, OnDestroy, as the app's end does, so that no handler stays on a
        /// static event) and starts over at time 0 in "preloader", with the same random sequence; the ad, tracker,
        /// notification and store stand-ins forget what they were given.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Objects.ToArray())
                if (!g.destroyed && ReferenceEquals(g.transform.parentT, null)) DestroyNow(g, true);
            foreach (GameObject g in Objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            Objects.Clear();
            Coroutines.Clear();
            PendingDestroy.Clear();
            pendingLoad = null;
            pendingOps.Clear();
            Time.deltaTime = Time.time = Time.realtimeSinceStartup = Time.timeSinceLevelLoad = 0f;
            Time.frameCount = 0;
            Random.Restart();
            Application.loadedLevelName = "preloader";
            Log.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            SceneBuilders.Clear();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            Advertisements.Advertisement.isInitialized = false;
            Advertisements.Advertisement.StandInResult = Advertisements.ShowResult.Skipped;
            ru.brileren.RenviTro.EventTracker.Instance.Sent.Clear();
            LocalNotificationManager.Scheduled.Clear();
            OnePF.OpenIAB.StandInReset();
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys, a
        /// pending level load, then the one-frame input is cleared.</summary>
        public static void Step(float dt = 1f / 30f)
        {
            bool outer = !InStep;
            InStep = true;
            Time.deltaTime = dt;
            Time.time += dt;
            Time.realtimeSinceStartup += dt;
            Time.timeSinceLevelLoad += dt;
            Time.frameCount++;
            try
            {
                foreach (MonoBehaviour b in LiveBehaviours())
                    if (!b.started && b.enabled && IsLive(b)) { b.started = true; Send(b, "Start"); }
                foreach (MonoBehaviour b in LiveBehaviours())
                    if (b.started && b.enabled && IsLive(b)) Send(b, "Update");
                foreach (Coroutine c in Coroutines.ToArray())
                    if (!c.AtEndOfFrame && c.Ready) c.Advance();
                foreach (MonoBehaviour b in LiveBehaviours())
                    if (b.started && b.enabled && IsLive(b)) Send(b, "LateUpdate");
                foreach (Coroutine c in Coroutines.ToArray())
                    if (c.AtEndOfFrame && c.Ready) c.Advance();
                while (PendingDestroy.Count > 0)
                {
                    Object[] batch = PendingDestroy.ToArray();
                    PendingDestroy.Clear();
                    foreach (Object o in batch) DestroyNow(o, true);
                }
                if (pendingLoad != null)
                {
                    string name = pendingLoad;
                    pendingLoad = null;
                    LoadNow(name);
                }
                Input.EndFrame();
            }
            finally { if (outer) InStep = false; }
        }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0f; t + dt * 0.5f < seconds; t += dt) Step(dt);
        }

        /// <summary>Steps until done() holds (checked before each frame too); false if maxSeconds passed first.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds, float dt = 1f / 30f)
        {
            for (float t = 0f; ; t += dt)
            {
                if (done()) return true;
                if (t + dt * 0.5f > maxSeconds) return false;
                Step(dt);
            }
        }

        /// <summary>The message to every behaviour on an active scene object.</summary>
        public static void SendMessageToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour b in LiveBehaviours()) if (IsLive(b)) Send(b, message, args);
        }

        /// <summary>Fills the component's null Object-typed serialized fields with blank placeholders.</summary>
        public static void FillPlaceholders(Component c) { Serialization.FillPlaceholders(c, 1); }

        // ---- the runtime ----

        internal static void AddLog(string line)
        {
            Log.Add(line);
            if (EchoLog) Console.WriteLine(line);
        }

        /// <summary>An exception inside a message or coroutine: logged as an error; the frame goes on.</summary>
        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            AddLog("Error: " + e);
        }

        static bool IsLive(Component c) { return !c.destroyed && c.go != null && c.go.IsLive; }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in Objects.ToArray())
                if (g.IsLive) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            return list;
        }

        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Unity's rule: walking up from the runtime type, the first type that declares the name (private
        /// ones too) with a fitting parameter count: as many as given, else none, else one (given none).</summary>
        static MethodInfo FindMessage(Type type, string name, int argc)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + argc;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo[] named = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                found = named.FirstOrDefault(m => m.GetParameters().Length == argc)
                    ?? named.FirstOrDefault(m => m.GetParameters().Length == 0)
                    ?? named.FirstOrDefault(m => argc == 0 && m.GetParameters().Length == 1);
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls the message if the behaviour's type has it (MonoBehaviours only); exceptions are reported.
        /// A message that returns an IEnumerator (IEnumerator Start) runs as a coroutine.</summary>
        internal static bool Send(Component c, string name, params object[] args)
        {
            if (c.destroyed || !(c is MonoBehaviour)) return false;
            MethodInfo m = FindMessage(c.GetType(), name, args.Length);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] callArgs = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                callArgs[i] = i < args.Length ? args[i] : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
            try
            {
                object result = m.Invoke(c, callArgs);
                if (result is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
            }
            catch (Exception e) { Report(e); }
            return true;
        }

        /// <summary>Awake (once) and OnEnable (when enabled), on a component of a live object.</summary>
        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !c.onEnabled && IsLive(c)) { c.onEnabled = true; Send(c, "OnEnable"); }
        }

        /// <summary>OnDisable (when OnEnable was sent) and its coroutines stop.</summary>
        internal static void Sleep(Component c)
        {
            if (c.onEnabled) { c.onEnabled = false; Send(c, "OnDisable"); }
            if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
        }

        /// <summary>After an object's active state or parent changed: wakes or puts to sleep the part of its
        /// hierarchy whose live state changed.</summary>
        internal static void ActivationChanged(GameObject go, bool wasLive)
        {
            bool now = go.IsLive;
            if (now == wasLive) return;
            if (now) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject g)
        {
            if (!g.IsLive) return;
            foreach (Component c in g.components.ToArray()) if (!c.destroyed && g.IsLive) Wake(c);
            foreach (Transform t in g.transform.children.ToArray()) if (t.gameObject.activeSelf) Activate(t.gameObject);
        }

        static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) Sleep(c);
            foreach (Transform t in g.transform.children.ToArray()) if (t.gameObject.activeSelf) Deactivate(t.gameObject);
        }

        static void Subtree(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform t in g.transform.children) Subtree(t.gameObject, into);
        }

        /// <summary>Destroys now: OnDisable then OnDestroy (when messages), children with their parent.</summary>
        internal static void DestroyNow(Object obj, bool messages)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> all = new List<GameObject>();
                Subtree(go, all);
                foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) if (messages) Sleep(c); else c.onEnabled = false;
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (messages && c.awoken && !c.destroyed) Send(c, "OnDestroy");
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
                    }
                    g.destroyed = true;
                    Objects.Remove(g);
                }
                Transform p = go.transform.parentT;
                if (!ReferenceEquals(p, null)) p.children.Remove(go.transform);
            }
            else if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                if (messages) { Sleep(comp); if (comp.awoken) Send(comp, "OnDestroy"); }
                comp.destroyed = true;
                if (comp is MonoBehaviour) ((MonoBehaviour)comp).StopAllCoroutines();
                if (comp.go != null) comp.go.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        internal static AsyncOperation RequestLoad(string name)
        {
            AsyncOperation op = new AsyncOperation();
            if (Application.Scenes.IndexOf(name) < 0 && !SceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return op;
            }
            pendingOps.Add(op);
            if (InStep) pendingLoad = name;
            else LoadNow(name);
            return op;
        }

        /// <summary>Drops every object not marked DontDestroyOnLoad, builds the new scene, sends OnLevelWasLoaded.</summary>
        static void LoadNow(string name)
        {
            foreach (GameObject g in Objects.ToArray())
                if (!g.destroyed && ReferenceEquals(g.transform.parentT, null) && !g.dontDestroyOnLoad) DestroyNow(g, true);
            Application.loadedLevelName = name;
            Time.timeSinceLevelLoad = 0f;
            AddLog("Scene loaded: " + name);
            Action build;
            if (SceneBuilders.TryGetValue(name, out build) && build != null)
            {
                try { build(); } catch (Exception e) { Report(e); }
            }
            foreach (AsyncOperation op in pendingOps) op.isDone = true;
            pendingOps.Clear();
            SendMessageToAll("OnLevelWasLoaded", Application.Scenes.IndexOf(name));
        }
    }
}
