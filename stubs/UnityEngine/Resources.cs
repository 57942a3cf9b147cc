// Stand-in for UnityEngine's Resources. Art and audio (Sprite, AudioClip, Material, textures, fonts...)
// are blank placeholders named after their path. Data assets (ScriptableObjects) are read from
// "<Host.ResourcesPath>/<path>.json" into the asset's serialized fields. Loaded assets are cached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<Object, string> paths = new Dictionary<Object, string>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
                return LoadData(path, systemTypeInstance);
            // An untyped or abstract-type load finds only prefabs registered under the path,
            // whereas Unity's Resources.Load returns whatever asset is stored there.
            if (typeof(GameObject).IsAssignableFrom(systemTypeInstance) || typeof(Component).IsAssignableFrom(systemTypeInstance)
                || systemTypeInstance.IsAbstract || systemTypeInstance == typeof(Object))
            {
                // prefabs the host registered (Host.RegisterPrefab); no other untyped assets here
                if (!prefabs.TryGetValue(path, out GameObject prefab) || prefab == null) return null;
                if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
                return systemTypeInstance.IsInstanceOfType(prefab) ? prefab : null;
            }
            // Every other type gets a blank instance named after the path's last part, whether or
            // not an asset exists there; Unity returns null for a path with no asset.
            return Placeholder(path, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        // Every data asset (*.json) in the folder and its subfolders, read as the given type.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            // Only data assets are listed: any other type gives an empty array, while Unity's
            // LoadAll returns every asset of that type in the folder.
            if (!typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)) return new Object[0];
            path = path.Replace('\\', '/').Trim('/');
            string folder = Path.Combine(Host.ResourcesPath, path);
            if (!Directory.Exists(folder)) return new Object[0];
            var result = new List<Object>();
            foreach (string file in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string relative = Path.GetRelativePath(Host.ResourcesPath, file).Replace('\\', '/');
                Object o = LoadData(relative.Substring(0, relative.Length - ".json".Length), systemTypeInstance);
                if (o != null) result.Add(o);
            }
            return result.ToArray();
        }

        // Every loaded object of the type, inactive ones too (prefab assets are left out).
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Engine.FindObjects(type, true).ToArray();
        }

        internal static string PathOf(Object o) { return paths.TryGetValue(o, out string p) ? p : null; }

        internal static void RegisterPrefab(string path, GameObject prefab)
        {
            prefabs[path.Replace('\\', '/').Trim('/')] = prefab;
            if (prefab != null) paths[prefab] = path;
        }

        internal static void ClearCache()
        {
            cache.Clear();
            paths.Clear();
            prefabs.Clear();
        }

        static Object Placeholder(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out Object cached) && cached) return cached;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = path.Substring(path.LastIndexOf('/') + 1);
            Remember(path, type, o);
            return o;
        }

        static Object LoadData(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out Object cached) && cached) return cached;
            string file = Path.Combine(Host.ResourcesPath, path + ".json");
            if (!File.Exists(file)) return null;
            if (type.IsAbstract) return null;
            ScriptableObject so = ScriptableObject.CreateUnawakened(type);
            so.name = path.Substring(path.LastIndexOf('/') + 1);
            Remember(path, type, so);
            try
            {
                JsonConvert.PopulateObject(File.ReadAllText(file), so, UnityJson.Settings);
            }
            catch (Exception e)
            {
                Debug.LogException(new Exception("Resources: cannot read " + file + ": " + e.Message, e));
            }
            so.Awaken();
            return so;
        }

        static void Remember(string path, Type type, Object o)
        {
            cache[(path, type)] = o;
            paths[o] = path;
        }
    }
}
