// Stand-in for Unity's player loop: the world of objects and the order of one frame
// (Start, FixedUpdate + physics, Update, coroutines and Invoke, LateUpdate, end of frame,
// destroys, scene loads), and the lifecycle of components (Awake, OnEnable, OnDisable, OnDestroy).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<Object> AllObjects = new List<Object>();
        internal static readonly List<Component> Components = new List<Component>();
        static readonly List<Component> toStart = new List<Component>();   // awoken, Start not run yet

        internal static GameObject constructingFor;   // the GameObject a component being constructed belongs to
        internal static bool makingAsset;             // new GameObjects become prefab assets (Host.Prefab)
        internal static SceneData building;           // the scene whose builder is running
        internal static bool inFrame;                 // a frame is running (scene loads wait for its end)

        static readonly List<(Object obj, double at)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<Action> pendingLoads = new List<Action>();
        static bool anyDestroyed;

        // ---- creation ----

        internal static void RegisterGameObject(GameObject go)
        {
            if (makingAsset) { go.isAsset = true; return; }
            SceneData scene = building ?? Scenes.Active;
            go.ownScene = scene;
            scene.roots.Add(go.transform);
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            GameObject saved = constructingFor;
            constructingFor = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { constructingFor = saved; }
            c.owner = go;
            c.messages = Messages.For(type);
            SerializedFieldRules.FillEmpty(c);
            go.components.Add(c);
            Components.Add(c);
            return c;
        }

        // Replaces the Transform of a GameObject by a RectTransform, keeping its place and values.
        internal static RectTransform MakeRectTransform(GameObject go)
        {
            if (go.transform is RectTransform existing) return existing;
            Transform old = go.transform;
            var rt = (RectTransform)CreateComponent(go, typeof(RectTransform));
            go.components.RemoveAt(go.components.Count - 1);
            go.components[0] = rt;
            rt.CopyLocalFrom(old);
            rt.parentTransform = old.parentTransform;
            List<Transform> list = old.parentTransform != null ? old.parentTransform.children : RootList(old);
            int index = list.IndexOf(old);
            if (index >= 0) list[index] = rt;
            foreach (Transform child in old.children) { child.parentTransform = rt; rt.children.Add(child); }
            old.children.Clear();
            old.destroyed = true;
            anyDestroyed = true;
            return rt;
        }

        // The list a root transform lives in: its scene's roots (a fresh list for a prefab asset).
        internal static List<Transform> RootList(Transform t)
        {
            SceneData s = t.gameObject.ownScene;
            return s != null ? s.roots : new List<Transform> { t };
        }

        internal static void Reparent(Transform t, Transform newParent)
        {
            GameObject go = t.gameObject;
            GameObject oldRoot = t.root.gameObject;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            else if (go.ownScene != null) go.ownScene.roots.Remove(t);
            t.parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(t);
                go.ownScene = null;
                go.isAsset = false;
            }
            else
            {
                go.ownScene = oldRoot.ownScene;
                go.isAsset = oldRoot.isAsset;
                if (go.ownScene != null) go.ownScene.roots.Add(t);
            }
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (root.isAsset || root.ownScene == Scenes.DontDestroy) return;
            root.ownScene?.roots.Remove(root.transform);
            root.ownScene = Scenes.DontDestroy;
            Scenes.DontDestroy.roots.Add(root.transform);
        }

        // True while the builder of the object's scene runs: Awake/OnEnable wait for it to return.
        internal static bool IsBuilding(GameObject go)
        {
            return building != null && go.transform.root.gameObject.ownScene == building;
        }

        // ---- lifecycle ----

        // Awake (once) then OnEnable (when enabled) for one component of an active object.
        internal static void Wake(Component c)
        {
            if (c.destroyed || c.gameObject == null || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Call(c, "Awake");
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (!c.started && !c.waitingStart)
            {
                c.waitingStart = true;
                toStart.Add(c);
            }
            if (c.IsEnabledForMessages && !c.enableDone)
            {
                c.enableDone = true;
                Messages.Call(c, "OnEnable");
            }
        }

        // Runs Awake/OnEnable down a hierarchy that has just become active.
        internal static void WakeTree(GameObject go)
        {
            if (IsBuilding(go) || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) WakeTree(child.gameObject);
        }

        // Runs OnDisable down a hierarchy that has just become inactive and stops its coroutines.
        internal static void SleepTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Sleep(c);
            foreach (Transform child in go.transform.children.ToArray()) SleepTree(child.gameObject);
        }

        static void Sleep(Component c)
        {
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            if (!c.enableDone) return;
            c.enableDone = false;
            Messages.Call(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || IsBuilding(b.gameObject)) return;
            if (b.enabled) Wake(b);
            else if (b.enableDone)
            {
                b.enableDone = false;
                Messages.Call(b, "OnDisable");
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add((obj, delay > 0f ? Time.timeAsDouble + delay : double.NegativeInfinity));
        }

        internal static void ProcessDestroys()
        {
            if (pendingDestroys.Count == 0) return;
            double now = Time.timeAsDouble + Coroutines.TimeEpsilon;
            var due = pendingDestroys.Where(p => p.at <= now).ToList();
            pendingDestroys.RemoveAll(p => p.at <= now);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else
            {
                if (obj is ScriptableObject so) so.OnDestroyedByEngine();
                obj.destroyed = true;
                anyDestroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) SleepTree(go);
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c.awoken && !c.destroyed && !(c is Transform)) Messages.Call(c, "OnDestroy");
            Transform t = go.transform;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            else go.ownScene?.roots.Remove(t);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb); }
                    c.destroyed = true;
                }
                g.destroyed = true;
            }
            anyDestroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, into);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Sleep(c);
            if (c.awoken) Messages.Call(c, "OnDestroy");
            if (c is MonoBehaviour mb) Invokes.Cancel(mb);
            c.gameObject?.components.Remove(c);
            c.destroyed = true;
            anyDestroyed = true;
        }

        // Drops destroyed objects from the registries.
        static void Compact()
        {
            if (!anyDestroyed) return;
            anyDestroyed = false;
            AllObjects.RemoveAll(o => o.destroyed);
            Components.RemoveAll(c => c.destroyed);
        }

        // ---- finding ----

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (Object o in AllObjects.ToArray())
            {
                if (o.destroyed || !type.IsInstanceOfType(o)) continue;
                GameObject go = o as GameObject ?? (o as Component)?.gameObject;
                if (go != null)
                {
                    if (go.transform.root.gameObject.isAsset) continue;
                    if (!includeInactive && !go.activeInHierarchy) continue;
                }
                yield return o;
            }
        }

        // Every active object of the loaded scenes (and DontDestroyOnLoad), depth first.
        internal static IEnumerable<GameObject> ActiveObjectsInHierarchyOrder()
        {
            foreach (SceneData s in Scenes.LoadedWithDontDestroy())
                foreach (Transform root in s.roots.ToArray())
                    if (root != null)
                        foreach (GameObject go in ActiveSubtree(root.gameObject)) yield return go;
        }

        static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            if (!go.activeSelf || go.destroyed) yield break;
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in ActiveSubtree(child.gameObject)) yield return g;
        }

        // ---- the frame ----

        internal static void Frame()
        {
            inFrame = true;
            try
            {
                Time.BeginFrame(Host.FrameTime);
                RunStarts();
                Time.fixedAccumulator += Time.deltaTime;
                while (Time.fixedDeltaTime > 0f && Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    Time.fixedAccumulator -= Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    CallAll(t => t.FixedUpdate, "FixedUpdate");
                    try { Physics2D.Simulate(Time.fixedDeltaTime); }
                    catch (Exception e) { Debug.LogException(e); }
                    Time.inFixedStep = false;
                }
                CallAll(t => t.Update, "Update");
                Coroutines.Resume(Coroutines.Phase.Update);
                Invokes.Run();
                CallAll(t => t.LateUpdate, "LateUpdate");
                ProcessDestroys();   // as in Unity: what the frame destroyed is gone before end-of-frame coroutines
                Coroutines.Resume(Coroutines.Phase.EndOfFrame);
                ProcessDestroys();
            }
            finally
            {
                Time.inFixedStep = false;
                inFrame = false;
            }
            RunPendingLoads();
            Input.EndFrame();
            Compact();
        }

        internal static void RunPendingLoads()
        {
            // loads added while these run wait for the next frame
            Action[] loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (Action load in loads) load();
        }

        // Start for every enabled component of an active object that has not started yet
        // (again for those its Starts created, within bounds).
        static void RunStarts()
        {
            for (int pass = 0; pass < 10 && toStart.Count > 0; pass++)
            {
                bool any = false;
                Component[] batch = toStart.ToArray();
                toStart.Clear();
                foreach (Component c in batch)
                {
                    c.waitingStart = false;
                    // disabled or inactive ones drop out; Wake queues them again when they come back
                    if (c.destroyed || c.started || !c.IsEnabledForMessages || !c.gameObject.activeInHierarchy) continue;
                    c.started = true;
                    any = true;
                    if (c.messages.Start != null) Messages.Invoke(c, c.messages.Start, "Start", null);
                }
                if (!any) return;
            }
        }

        // Calls a per-frame message on every started, enabled component of an active object.
        // Components added meanwhile are at the end of the list and have not started: they wait.
        static void CallAll(Func<Messages.Table, System.Reflection.MethodInfo> message, string name)
        {
            for (int i = 0, n = Components.Count; i < n && i < Components.Count; i++)
            {
                Component c = Components[i];
                System.Reflection.MethodInfo m = message(c.messages);
                if (m == null || !c.started || c.destroyed || !c.IsEnabledForMessages) continue;
                if (!c.gameObject.activeInHierarchy) continue;
                Messages.Invoke(c, m, name, null);
            }
        }

        // Sends a message (e.g. OnTriggerEnter2D) to every component of a GameObject that has it
        // (for the physics stand-in). Like Unity, disabled behaviours get physics messages too.
        internal static void SendMessage(GameObject go, string message, object arg)
        {
            if (!Object.IsAlive(go)) return;
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed) Messages.Call(c, message, arg);
        }

        // ---- reset ----

        internal static void ResetWorld()
        {
            foreach (Object o in AllObjects.ToArray())
                if (o is GameObject go && !go.destroyed && go.transform.parent == null)
                {
                    try { DestroyGameObject(go); } catch (Exception e) { Debug.LogException(e); }
                }
            foreach (Object o in AllObjects) o.destroyed = true;
            AllObjects.Clear();
            Components.Clear();
            toStart.Clear();
            pendingDestroys.Clear();
            pendingLoads.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            building = null;
            makingAsset = false;
            inFrame = false;
            anyDestroyed = false;
        }
    }
}
