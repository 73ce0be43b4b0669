// Stand-in for Unity's UnityEngine.Object: "destroyed equals null", names, instance ids,
// Instantiate (a fresh instance of each component whose serialized fields are copied, references
// into the cloned hierarchy remapped to the clones), Destroy at the end of the frame,
// DontDestroyOnLoad and FindObjectsOfType over the live components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        [NonSerialized] internal int id = ++lastId;
        [NonSerialized] internal bool destroyed, destroyQueued, dying;
        [NonSerialized] private string objectName;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public int GetInstanceID() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return id; }

        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null) return (object)b == null || b.destroyed;
            if ((object)b == null) return a.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj)
        {
            if ((object)obj != null && !obj.destroyed && !obj.destroyQueued)
            {
                obj.destroyQueued = true;
                Engine.destroyQueue.Add(obj);
            }
        }


        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Here a non-root object moves its whole root hierarchy to the persistent scene,
            // whereas Unity acts only on root objects and logs a warning for others.
            if (go != null) go.transform.root.gameObject.home = SceneManager.persistent;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// Only components are searched, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
        /// array here, whereas Unity returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (Component c in Engine.live)
            {
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy && c.gameObject.Home.loaded) found.Add(t);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Clone(original, t => t.SetParent(parent, instantiateInWorldSpace));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, t => { t.position = position; t.rotation = rotation; });
        }

        private static Object Clone(Object original, Action<Transform> place)
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)New(original.GetType());
                copy.name = original.name + "(Clone)";
                CopyFields(original, copy, map);
                return copy;
            }
            Engine.hold++;
            var pairs = new List<Component>();
            GameObject root;
            try
            {
                root = CloneTree(source, null, map, pairs);
                root.name = source.name + "(Clone)";
                for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
                root.home = SceneManager.active;
                place?.Invoke(root.transform);
            }
            finally { Engine.hold--; }
            Engine.Refresh(root);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var go = new GameObject(source.name, source.transform.GetType());
            go.active = source.active;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            if (parent != null) go.transform.Attach(parent);
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? go.transform : Engine.Attach(go, (Component)New(c.GetType()));
                map[c] = copy;
                pairs.Add(c);
                pairs.Add(copy);
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        internal static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // Unity's serialization rule: public or [SerializeField] instance fields, not [NonSerialized],
        // not readonly, not delegates; private fields of base classes too.
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    object value = Copy(f.GetValue(from), map);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        private static readonly object Skip = new object();

        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null in the clone here; Unity serializes a null array, list or
            // [Serializable] class of the game's as empty or default, so its clone gets an empty
            // or new value.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Element(array.GetValue(i), map), i);
                return copy;
            }
            // Unity serializes no dictionary, so in Unity the clone keeps what its field
            // initializer gives, not a copy.
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dictionary) copy[Element(e.Key, map)] = Element(e.Value, map);
                return copy;
            }
            // Any enumerable with a public Add, HashSet<T> for one, is copied here, while Unity
            // serializes only List<T> among such collections.
            MethodInfo add = value is IEnumerable ? t.GetMethod("Add", BindingFlags.Instance | BindingFlags.Public, null, t.IsGenericType ? t.GetGenericArguments() : new[] { typeof(object) }, null) : null;
            if (add != null)
            {
                object copy = Activator.CreateInstance(t);
                foreach (object e in (IEnumerable)value) add.Invoke(copy, new[] { Element(e, map) });
                return copy;
            }
            // Engine and system structs are kept as they are, other engine classes are shared; the
            // game's own types are copied only when [Serializable].
            bool engine = t.Assembly == typeof(Object).Assembly, system = t.Assembly == typeof(int).Assembly;
            if (t.IsValueType && (engine || system)) return value;
            if (!t.IsSerializable || system) return engine ? value : Skip;
            object result = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : New(t);
            CopyFields(value, result, map);
            return result;
        }

        private static object Element(object value, Dictionary<Object, Object> map)
        {
            object copy = Copy(value, map);
            return copy == Skip ? null : copy;
        }
    }
}
