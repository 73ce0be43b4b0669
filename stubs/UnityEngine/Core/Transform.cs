// Stand-in for Unity's UnityEngine.Transform: the hierarchy (parent, ordered children, sibling
// index) and local position/rotation/scale, with world values composed through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [System.NonSerialized] private Transform parentTransform;
        [System.NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// In this stub an index out of range throws the list's ArgumentOutOfRangeException, unlike
        /// Unity, which throws a UnityException saying the transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentTransform != null) point = parentTransform.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
        }

        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        private static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        /// <summary>
        /// This stub accepts a parent that is this transform or one of its descendants, which Unity
        /// refuses.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentTransform)) return;
            Vector3 worldPosition = position, scale = lossyScale;
            Quaternion worldRotation = rotation;
            var scene = gameObject.Home;
            Attach(parent);
            if (parent == null) gameObject.home = scene;
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
            }
            Engine.Refresh(gameObject);
        }

        internal void Attach(Transform parent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(this);
            parentTransform = parent;
            (parent != null ? parent.children : Engine.roots).Add(this);
        }

        private List<Transform> Siblings { get { return parentTransform != null ? parentTransform.children : Engine.roots; } }

        // A root's index counts the roots of its own scene only.
        public int GetSiblingIndex()
        {
            if (parentTransform != null) return parentTransform.children.IndexOf(this);
            return Engine.roots.FindAll(t => t.gameObject.home == gameObject.home).IndexOf(this);
        }

        public void SetAsFirstSibling()
        {
            Siblings.Remove(this);
            Siblings.Insert(0, this);
        }

        // AddComponent<RectTransform>() puts the new transform in this one's place.
        internal void ReplaceWith(Transform t)
        {
            t.go = go;
            go.components[0] = t;
            t.localPosition = localPosition;
            t.localRotation = localRotation;
            t.localScale = localScale;
            t.parentTransform = parentTransform;
            List<Transform> siblings = Siblings;
            siblings[siblings.IndexOf(this)] = t;
            t.children = children;
            foreach (Transform child in children) child.parentTransform = t;
            Engine.live[Engine.live.IndexOf(this)] = t;
            destroyed = true;
        }
    }
}
