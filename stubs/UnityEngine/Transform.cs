// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform. A world position is
// the parent's world position plus the local one; rotations compose as in Unity.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        Quaternion localRot = Quaternion.identity;
        public Quaternion localRotation { get => localRot; set => localRot = value.Normalized(); }
        public Vector3 localScale { get; set; } = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            localPosition = t.localPosition;
            localRot = t.localRot;
            localScale = t.localScale;
            if (t.parentTransform != null)
            {
                int i = t.parentTransform.children.IndexOf(t);
                t.parentTransform.children[i] = this;
                parentTransform = t.parentTransform;
            }
            children.AddRange(t.children);
            foreach (Transform c in children) c.parentTransform = this;
        }

        public Vector3 position
        {
            // Unlike Unity, which turns and scales the local position by the parent before adding
            // it, this stub only adds the parent's world position, and the setter subtracts it the
            // same way; a child at local (1,0,0) under a parent turned 90° about z sits at parent
            // position plus (1,0,0) here, where Unity gives plus (0,1,0).
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set
            {
                Quaternion p = parentTransform == null ? Quaternion.identity : parentTransform.rotation;
                localRotation = new Quaternion(-p.x, -p.y, -p.z, p.w) * value.Normalized();
            }
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void Rotate(Vector3 eulers) => localRotation = localRot * Quaternion.Euler(eulers);

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            Vector3 world = position;
            Quaternion worldRot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                rotation = worldRot;
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive && gameObject.IsLive && !Engine.building) Engine.HierarchyActiveChanged(gameObject, nowActive);
        }

        public void DetachChildren()
        {
            foreach (Transform c in children.ToArray()) c.SetParent(null, true);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(System.Math.Min(index, parentTransform.children.Count), this);
        }

        /// <summary>A child by name, or by a path such as "a/b".</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal IEnumerable<Transform> Subtree()
        {
            yield return this;
            foreach (Transform c in children.ToArray())
                foreach (Transform d in c.Subtree()) yield return d;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
