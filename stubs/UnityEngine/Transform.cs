// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine): the object tree and placement.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTrs;
        readonly List<Transform> children = new List<Transform>();
        Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value.Normalized(); }
        }

        public Transform parent
        {
            get { return parentTrs; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            get { return parentTrs == null ? localPosition : parentTrs.TransformPoint(localPosition); }
            set { localPosition = parentTrs == null ? value : parentTrs.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTrs == null ? localRot : parentTrs.rotation * localRot; }
            set { localRotation = parentTrs == null ? value : Quaternion.Inverse(parentTrs.rotation) * value.Normalized(); }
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

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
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

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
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

    // Placement inside a parent rectangle: anchors and pivot place the rect; anchoredPosition is the
    // pivot's offset from the anchor point (the lerp of the anchors by the pivot) in the parent rect.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        Vector2 AnchorPoint()
        {
            if (!(parent is RectTransform p))
            {
                return Vector2.zero;
            }
            Rect pr = p.rect;
            Vector2 a = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
            return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorPoint(); }
            set
            {
                Vector2 p = value + AnchorPoint();
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform p && anchorMin != anchorMax)
                {
                    Rect pr = p.rect;
                    size += Vector2.Scale(anchorMax - anchorMin, new Vector2(pr.width, pr.height));
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
