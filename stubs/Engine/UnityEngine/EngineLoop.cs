// Stand-in for the engine's player loop: Step() runs one frame (input, pending scene loads, Start, Update, coroutines, Invokes,
// LateUpdate, end-of-frame coroutines, pending destroys) with a fixed time step; Reset() clears everything for tests.
// It also keeps the live objects and sends the life-cycle messages, found by name as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Unscaled length of one frame in seconds (1/60 by default).</summary>
        public static float deltaTime = 1f / 60f;
        public static bool isQuitting { get; internal set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

        //--- the frame
        public static void Step()
        {
            // Each Step advances time by the fixed deltaTime however long the frame really took;
            // in Unity the frame's delta time is measured from the real clock.
            Time.Advance(deltaTime);
            try { Input.newFrame(); } catch (Exception e) { Debug.LogException(e); }
            try { SceneManager.ProcessPending(); } catch (Exception e) { Debug.LogException(e); }
            Compact();
            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour b in all) RunStart(b);
            // Step sends no FixedUpdate, unlike Unity, which calls it on the fixed timestep before
            // Update.
            foreach (MonoBehaviour b in all)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            Coroutines.RunFrame(false);
            Invokes.Run();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            Coroutines.RunFrame(true);
            RunPendingDestroys();
        }

        static void RunStart(MonoBehaviour b)
        {
            if (b.started || b.destroyed || !b.awoken || !b.isActiveAndEnabled) return;
            b.started = true;
            object r = Call(b, "Start");
            if (r is IEnumerator e) b.StartCoroutine(e);
        }

        /// <summary>Destroys every object, forgets loaded assets and puts time, scenes and quitting back to the start.</summary>
        public static void Reset()
        {
            // an object made while the others are torn down (a singleton looked up again by an OnDestroy) goes too
            for (int pass = 0; pass < 8; pass++)
            {
                List<GameObject> roots = objects.FindAll(go => !go.destroyed && go.tr.parentT == null);
                if (roots.Count == 0) break;
                foreach (GameObject go in roots) DestroyNow(go);
            }
            objects.Clear(); behaviours.Clear(); pendingDestroys.Clear();
            Coroutines.Clear(); Invokes.Clear();
            Resources.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.reset();
            isQuitting = false;
        }

        //--- the objects
        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (!go.destroyed && go.inScene) yield return go;
            }
        }

        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject g in SceneObjects()) { if (g == go) return i; if (g.tr.parentT == null) i++; }
            return 0;
        }

        static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // Works out again whether the objects of this subtree are live (active in a scene), sending Awake/OnEnable/OnDisable.
        internal static void Refresh(GameObject go)
        {
            bool now = !go.destroyed && !go.dying && go.activeInHierarchy && go.inScene;
            if (now != go.live)
            {
                go.live = now;
                foreach (Component c in go.components.ToArray())
                {
                    if (!now && c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    Sync(c);
                }
            }
            foreach (Transform child in go.tr.children.ToArray()) if (child.parentT == go.tr) Refresh(child.go);
        }

        internal static void Sync(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (mb.go.live && !mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake");
            }
            bool want = mb.go.live && mb.enabled && mb.awoken && !mb.destroyed;
            if (want == mb.enabledState) return;
            mb.enabledState = want;
            Call(mb, want ? "OnEnable" : "OnDisable");
        }

        //--- destroying
        internal static void ScheduleDestroy(Object o, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + Math.Max(0f, delay)));
        }

        static void RunPendingDestroys()
        {
            List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
            pendingDestroys.RemoveAll(p => { if (p.Value <= Time.time + 1e-5f) { due.Add(p); return true; } return false; });
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c) DestroyComponent(c);
            else o.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.dying) return;
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree) g.dying = true;
            Refresh(go);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                    c.destroyed = true;
                }
                g.destroyed = true;
            }
            go.tr.Attach(null);
        }

        static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.tr.children) CollectTree(c.go, into);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
                Coroutines.StopAll(mb); Invokes.Cancel(mb, null);
            }
            c.destroyed = true;
            if (c.go != null) c.go.components.Remove(c);
        }

        //--- messages found by name
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount = -1)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
            string key = name + "/" + argCount;
            MethodInfo found;
            if (byName.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (argCount < 0 ? n > 1 : n != argCount) continue;
                    if (found == null || n < found.GetParameters().Length) found = m;
                }
            byName[key] = found;
            return found;
        }

        // Calls the message `name` (no argument) if the behaviour's class has it; an exception is logged and the loop goes on.
        internal static object Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            return m == null ? null : Invoke(b, m, null);
        }

        internal static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try { return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        // Sends a message with the given arguments to every live behaviour (OnApplicationQuit, OnApplicationPause, ...).
        internal static void SendToAll(string name, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.destroyed) continue;
                MethodInfo m = FindMethod(b.GetType(), name, args.Length);
                if (m != null) Invoke(b, m, args.Length == 0 ? null : args);
            }
        }
    }
}
