// Stand-in for UnityEngine's GameObject: a named node of the scene holding components
// (the first is always its Transform), an active flag, a tag and a layer.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData ownScene;   // meaningful for root objects; null for prefab assets
        internal bool isAsset;         // a prefab asset: outside every scene, gets no messages
        bool active = true;
        string objectTag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Engine.CreateComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
            Engine.RegisterGameObject(this);
            if (components != null)
                foreach (Type t in components)
                    if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return active; } }

        // Sets the flag alone, without messages (for Instantiate's copy before it wakes).
        internal void SetActiveFlag(bool value) { active = value; }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active) return false;
                Transform parent = transform.parent;
                if (parent != null) return parent.gameObject.activeInHierarchy;
                return !isAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool before = activeInHierarchy;
            active = value;
            bool after = activeInHierarchy;
            if (before == after) return;
            if (after) Engine.WakeTree(this);
            else Engine.SleepTree(this);
        }

        public string tag
        {
            get { return objectTag; }
            // Any string is stored as the tag here, and null becomes "Untagged"; in Unity, setting
            // a tag that is not defined in the project's tag list throws instead.
            set { objectTag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag) { return objectTag == tag; }

        /// <summary>
        /// Any int is stored as the layer in this stub; Unity accepts only layers 0 to 31 and
        /// reports an error for a value outside that range.
        /// </summary>
        public int layer { get; set; }

        public Scene scene
        {
            get
            {
                GameObject root = transform.root.gameObject;
                return root.ownScene != null ? root.ownScene.handle : default(Scene);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return null;
            if (type == typeof(RectTransform)) return Engine.MakeRectTransform(this);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            Component c = Engine.CreateComponent(this, type);
            if (activeInHierarchy && !Engine.IsBuilding(this)) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in components)
                if (!c.destroyed && c is T t) results.Add(t);
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component own = GetComponent(type);
            if (own != null) return own;
            foreach (Transform child in transform.children)
            {
                Component found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(this, includeInactive, results);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(this, includeInactive, list);
            return list.FindAll(type.IsInstanceOfType).ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (!c.destroyed && c is T t) results.Add(t);
            foreach (Transform child in go.transform.children)
                CollectInChildren(child.gameObject, includeInactive, results);
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---- find ----

        // Finds an active object by name, or by path "A/B/C" (a leading '/' means A is a root).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in Engine.ActiveObjectsInHierarchyOrder())
                    if (go.name == name) return go;
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.ActiveObjectsInHierarchyOrder())
            {
                if (go.name != parts[0] || (rootOnly && go.transform.parent != null)) continue;
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = FindActiveChild(t, parts[i]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        static Transform FindActiveChild(Transform parent, string name)
        {
            foreach (Transform child in parent.children)
                if (child.name == name && child.gameObject.activeSelf) return child;
            return null;
        }

    }
}
