// Stand-in for UnityEngine (engine): Transform, the hierarchy and its space conversions.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal List<Transform> m_children = new List<Transform>();
        Transform m_parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            if (m_parent != null) m_parent.m_children.Remove(this);
            bool was = gameObject.activeInHierarchy;
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (!gameObject.m_asset && was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
        }
        internal void Unlink() { if (m_parent != null) m_parent.m_children.Remove(this); m_parent = null; }

        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        /// <summary>
        /// An index outside the children throws the List indexer's ArgumentOutOfRangeException
        /// here, where Unity throws its own UnityException.
        /// </summary>
        public Transform GetChild(int index) { return m_children[index]; }

        // a slash-separated path of child names
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_children)
                    if (c.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        /// <summary>
        /// Multiplies the local scales axis by axis and ignores rotation between levels. Unity
        /// derives lossyScale from the full matrix, so the two differ under rotated, non-uniformly
        /// scaled parents.
        /// </summary>
        public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public Matrix4x4 localToWorldMatrix
        {
            get { Matrix4x4 m = new Matrix4x4(); m.m_pos = position; m.m_rot = rotation; m.m_scale = lossyScale; return m; }
        }
    }
}
