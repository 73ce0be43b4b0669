// Stand-in for Unity's UnityEngine.GameObject: its components (the Transform first), activation,
// layer, tag, scene, component lookup in itself, its children and its parents, and prefabs (objects
// kept outside the scenes, never ticked, only cloned).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal SceneData home; // the scene of a root object
        public int layer;
        public string tag = "Untagged";

        public Transform transform { get; internal set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            home = SceneManager.active;
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)Engine.Attach(this, (Component)New(transformType));
            Engine.roots.Add(transform);
            foreach (Type t in components) if (t != transformType) AddComponent(t);
        }

        // Host API: a GameObject kept outside the scenes; objects parented under it belong to it.
        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.home = SceneManager.prefabs;
            return prefab;
        }

        internal SceneData Home { get { return transform.root.gameObject.home; } }

        public Scene scene { get { return new Scene(Home); } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in r.types) if (GetComponent(needed) == null) AddComponent(needed);
            }
            Component c = (Component)New(type);
            if (c is Transform t)
            {
                transform.ReplaceWith(t);
                transform = t;
                return t;
            }
            Engine.Attach(this, c);
            if (c is MonoBehaviour b) Engine.Sync(b);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(components.OfType<T>());
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (Transform child in t.children) if (includeInactive || child.gameObject.active) Collect(child, includeInactive, found);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // Calls the named method (at any access level) on every MonoBehaviour of this object, with
        // the value when the method takes one; physics messages use it too.
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no component declares is skipped silently here, whereas Unity's
            // SendMessage by default logs an error when it finds no receiver.
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour b) Engine.Send(b, methodName, value);
        }
    }
}
