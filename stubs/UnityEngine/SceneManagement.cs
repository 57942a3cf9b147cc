// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) and AsyncOperation.
// A scene is built by the builder the host registered for its name (Host.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    // A scene load in progress; done at the end of the frame it was asked in.
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public virtual bool isDone { get { return done; } }

        internal void Complete() { done = true; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    // The engine's record of one scene and its root objects.
    internal sealed class SceneData
    {
        static int nextHandle = 1;
        internal readonly int id = nextHandle++;
        internal string path;        // the string the scene was loaded with, e.g. "Scenes/Main"
        internal string name;        // the last part of the path, e.g. "Main"
        internal readonly List<Transform> roots = new List<Transform>();

        internal SceneData(string path)
        {
            this.path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
        }

        internal Scene handle { get { return new Scene(this); } }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        internal SceneData Data { get { return data; } }

        public string name { get { return data?.name; } }
        public string path { get { return data?.path; } }
        public bool IsValid() { return data != null; }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public bool Equals(Scene other) { return data == other.data; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return data != null ? data.id : 0; }
    }

    // The loaded scenes, the active one and the builders the host registered.
    internal static class Scenes
    {
        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        internal static readonly List<KeyValuePair<string, Action>> Builders = new List<KeyValuePair<string, Action>>();
        internal static SceneData DontDestroy = NewDontDestroy();
        static SceneData active;

        static SceneData NewDontDestroy() { return new SceneData("DontDestroyOnLoad"); }

        // The active scene; before any load, an empty untitled one.
        internal static SceneData Active
        {
            get
            {
                if (active == null)
                {
                    active = new SceneData("");
                    Loaded.Add(active);
                }
                return active;
            }
        }

        internal static IEnumerable<SceneData> LoadedWithDontDestroy()
        {
            return Loaded.ToArray().Concat(new[] { DontDestroy });
        }

        // The registered name matching a load request: the exact name, or the last part of its path.
        internal static int FindBuilder(string sceneName)
        {
            int i = Builders.FindIndex(b => b.Key == sceneName);
            if (i < 0) i = Builders.FindIndex(b => b.Key.Substring(b.Key.LastIndexOf('/') + 1) == sceneName);
            return i;
        }

        internal static SceneData FindLoaded(string sceneName)
        {
            return Loaded.FirstOrDefault(s => s.path == sceneName) ?? Loaded.FirstOrDefault(s => s.name == sceneName);
        }

        static bool loading;   // a load is running: loads asked for meanwhile (e.g. in Awake) wait for its end

        internal static void Load(int builder, LoadSceneMode mode)
        {
            if (loading) { Engine.pendingLoads.Add(() => Load(builder, mode)); return; }
            loading = true;
            try { LoadNow(builder, mode); }
            finally { loading = false; }
            if (!Engine.inFrame) Engine.RunPendingLoads();
        }

        static void LoadNow(int builder, LoadSceneMode mode)
        {
            string path = Builders[builder].Key;
            var scene = new SceneData(path);
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in Loaded.ToArray()) Unload(old);
                active = scene;
            }
            Loaded.Add(scene);
            if (active == null) active = scene;

            Engine.building = scene;
            try { Builders[builder].Value?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Engine.building = null; }

            // As after deserialising a scene: Awake then OnEnable for its active components, in creation order.
            foreach (Component c in Engine.Components.ToArray())
                if (!c.destroyed && c.gameObject.transform.root.gameObject.ownScene == scene) Engine.Wake(c);
        }

        internal static void Unload(SceneData scene)
        {
            foreach (Transform root in scene.roots.ToArray())
                if (root != null && !root.destroyed) Engine.DestroyNow(root.gameObject);
            scene.roots.Clear();
            Loaded.Remove(scene);
            if (active == scene) active = Loaded.FirstOrDefault();
            SceneManager.RaiseUnloaded(scene.handle);
        }

        internal static void Reset()
        {
            Loaded.Clear();
            Builders.Clear();
            active = null;
            DontDestroy = NewDontDestroy();
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void RaiseUnloaded(Scene s) { sceneUnloaded?.Invoke(s); }

        internal static void ClearEvents()
        {
            sceneUnloaded = null;
        }

        public static int sceneCount { get { return Scenes.Loaded.Count; } }

        public static Scene GetActiveScene() { return Scenes.Active.handle; }

        public static Scene GetSceneAt(int index) { return Scenes.Loaded[index].handle; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        // Loads at the end of the current frame, or at once when no frame is running.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int builder = Scenes.FindBuilder(sceneName);
            if (builder < 0) { LogUnknown(sceneName); return; }
            if (Engine.inFrame) Engine.pendingLoads.Add(() => Scenes.Load(builder, mode));
            else Scenes.Load(builder, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        // Loads at the end of the frame; then isDone.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int builder = Scenes.FindBuilder(sceneName);
            if (builder < 0) { LogUnknown(sceneName); return null; }
            var op = new AsyncOperation();
            Engine.pendingLoads.Add(() => { Scenes.Load(builder, mode); op.Complete(); });
            return op;
        }

        // The old synchronous unload: the scene's objects go at once.
        public static bool UnloadScene(string sceneName)
        {
            SceneData s = Scenes.FindLoaded(sceneName);
            if (s == null) return false;
            Scenes.Unload(s);
            return true;
        }

        static void LogUnknown(string sceneName)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\n" +
                           "To add a scene to the build settings use the menu File->Build Settings...");
        }
    }
}
