// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine): the object tree and placement.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform parentTrs;
        readonly List<Transform> children = new List<Transform>();
        internal Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentTrs; }
        }

        public Vector3 position
        {
            get { return parentTrs == null ? localPosition : parentTrs.TransformPoint(localPosition); }
            set { localPosition = parentTrs == null ? value : parentTrs.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTrs == null ? localRot : parentTrs.rotation * localRot; }
            set { localRot = (parentTrs == null ? value : Quaternion.Inverse(parentTrs.rotation) * value.Normalized()).Normalized(); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentTrs == null ? localScale : Vector3.Scale(parentTrs.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRot * Vector3.Scale(localScale, p) + localPosition;
            return parentTrs == null ? local : parentTrs.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = (parentTrs == null ? p : parentTrs.InverseTransformPoint(p)) - localPosition;
            local = Quaternion.Inverse(localRot) * local;
            Vector3 s = localScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        // Moves this object under newParent (last sibling); activation messages follow the new hierarchy.
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            GameObject.ChangeActivation(this, () =>
            {
                SetParentRaw(newParent);
                if (worldPositionStays)
                {
                    position = pos;
                    rotation = rot;
                    Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                    localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
                }
            });
        }

        internal void SetParentRaw(Transform newParent)
        {
            DetachFromParent();
            parentTrs = newParent;
            newParent?.children.Add(this);
        }

        internal void DetachFromParent()
        {
            parentTrs?.children.Remove(this);
            parentTrs = null;
        }

        public int GetSiblingIndex()
        {
            // A root object always reports 0, and SetSiblingIndex leaves a root object in place.
            // Unity gives the root objects of a scene their own order and indices.
            return parentTrs == null ? 0 : parentTrs.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTrs == null)
            {
                return;
            }
            List<Transform> list = parentTrs.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        internal IEnumerable<Transform> Children()
        {
            return children;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform c in children.ToArray())
            {
                foreach (Transform t in c.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }
    }

    // A rect centred on its position (centred anchors and pivot): anchoredPosition is the local position.
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get { return new Rect(-0.5f * sizeDelta.x, -0.5f * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }
}
