// Stand-in for the Unity engine: Transform and RectTransform. They hold plain values; the world
// position is the sum of the local positions along the parents (no rotation or scale applied), the
// world rotation the sum of the Euler angles.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Vector3 m_LocalEuler;
        Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 localEulerAngles { get { return m_LocalEuler; } set { m_LocalEuler = value; } }

        public Vector3 eulerAngles
        {
            get { return m_Parent == null ? m_LocalEuler : m_Parent.eulerAngles + m_LocalEuler; }
            set { m_LocalEuler = m_Parent == null ? value : value - m_Parent.eulerAngles; }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(m_LocalEuler); }
            set { m_LocalEuler = value.eulerAngles; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        /// <summary>
        /// Nothing in this stub sets this flag, unlike Unity, which sets it when the transform
        /// changes; here it changes only when code assigns it.
        /// </summary>
        public bool hasChanged { get; set; }

        public void SetParent(Transform p) { SetParent(p, true); }

        internal void SetParentRaw(Transform p)
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this) return;
            }
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            Vector3 worldEuler = eulerAngles;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            // World position and rotation are kept but scale is not, unlike Unity, which also
            // adjusts localScale to keep the world scale.
            if (worldPositionStays)
            {
                position = world;
                eulerAngles = worldEuler;
            }
            bool now = go.activeInHierarchy;
            if (!was && now) Lifecycle.Activate(go);
            else if (was && !now) Lifecycle.Deactivate(go);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public int GetSiblingIndex()
        {
            return m_Parent == null ? SiblingsOfRoot().IndexOf(this) : m_Parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // Root transforms are left where they are, unlike Unity, which reorders root objects
            // within the scene.
            if (m_Parent == null) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            index = Math.Max(0, Math.Min(index, list.Count));
            list.Insert(index, this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        static List<Transform> SiblingsOfRoot()
        {
            return GameObject.s_Live.FindAll(g => g.transform.m_Parent == null).ConvertAll(g => g.transform);
        }

        public void DetachChildren()
        {
            foreach (Transform c in m_Children.ToArray()) c.SetParent(null);
        }

        /// <summary>Finds a child by name, or by a "a/b" path below this transform.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                if (part == "..")
                {
                    t = t.m_Parent;
                    if (t == null) return null;
                    continue;
                }
                Transform next = null;
                foreach (Transform c in t.m_Children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_Parent)
            {
                if (t == p) return true;
            }
            return false;
        }

        /// <summary>
        /// Both overloads add straight to the local position and ignore relativeTo, unlike Unity,
        /// which by default moves along the transform's own rotated axes.
        /// </summary>
        public void Translate(Vector3 translation) { m_LocalPosition += translation; }
        public void Translate(Vector3 translation, Space relativeTo) { m_LocalPosition += translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        /// <summary>
        /// Angles are summed as Euler values and relativeTo is ignored, unlike Unity, which by
        /// default composes the rotation in local space.
        /// </summary>
        public void Rotate(Vector3 eulers) { m_LocalEuler += eulers; }
        public void Rotate(Vector3 eulers, Space relativeTo) { m_LocalEuler += eulers; }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        /// <summary>
        /// Only the world position is added, unlike Unity, which also applies rotation and scale;
        /// the direction and vector methods below return their input unchanged, where Unity rotates
        /// directions and also scales vectors.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + p; }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p) { return p - position; }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return d; }
        public Vector3 TransformVector(Vector3 v) { return v; }
        public Vector3 InverseTransformVector(Vector3 v) { return v; }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>The size: sizeDelta plus the stretch share of the parent's rect.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                if (parent is RectTransform p)
                {
                    Rect pr = p.rect;
                    size += Vector2.Scale(m_AnchorMax - m_AnchorMin, pr.size);
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 current = rect.size;
            Vector2 sd = m_SizeDelta;
            sd[(int)axis] = size - current[(int)axis] + sd[(int)axis];
            m_SizeDelta = sd;
        }

        /// <summary>
        /// The edge side and the inset are ignored and only the size is set, unlike Unity, which
        /// also moves the anchors to that edge and places the rect at the inset from it.
        /// </summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            Axis axis = edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical;
            SetSizeWithCurrentAnchors(axis, size);
        }

        public void ForceUpdateRectTransforms() { }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            Vector3 p = position;
            for (int i = 0; i < 4; i++) fourCornersArray[i] += p;
        }
    }
}
