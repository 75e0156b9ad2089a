using System.Collections.Generic;
using UnityEngine;
using FENLEVIA.Base;

namespace FENLEVIA.Util
{
    /// <summary>
    /// Keeps reusable copies of a prefab under one parent. Copies are made startCount at once and
    /// growCount more whenever the pool runs dry; each MPObject copy gets PreInit once when made.
    /// </summary>
    public class ObjectPool<T> where T : Component
    {
        readonly T prefab;
        readonly string name;
        readonly Transform parent;
        readonly int growCount;
        // Kept active while pooled, e.g. the dimming, which fades out after it is pushed.
        readonly bool isKeepActive;
        readonly bool worldPositionStays;
        readonly Stack<T> pool = new Stack<T>();
        int madeCount;

        public ObjectPool(T prefab, string name, Transform parent, int startCount = 5, int growCount = 5,
            bool isKeepActive = false, bool worldPositionStays = true)
        {
            this.prefab = prefab;
            this.name = name;
            this.parent = parent;
            this.growCount = Mathf.Max(1, growCount);
            this.isKeepActive = isKeepActive;
            this.worldPositionStays = worldPositionStays;
            Grow(startCount);
        }

        void Grow(int count)
        {
            for (int i = 0; i < count; i++)
            {
                T obj = Object.Instantiate(prefab, parent, worldPositionStays);
                obj.name = name + "_" + madeCount++;
                if (obj is MPObject)
                    (obj as MPObject).PreInit();
                obj.gameObject.SetActive(isKeepActive);
                pool.Push(obj);
            }
        }

        /// <summary>
        /// Takes an active copy; isLastSibling draws it above its siblings.
        /// </summary>
        public T Pop(bool isLastSibling = false)
        {
            if (pool.Count == 0)
                Grow(growCount);
            T obj = pool.Pop();
            obj.gameObject.SetActive(true);
            if (isLastSibling)
                obj.transform.SetAsLastSibling();
            return obj;
        }

        /// <summary>
        /// Returns a copy; isReturnParent puts it back under the pool's parent.
        /// </summary>
        public void Push(T obj, bool worldPositionStays = true, bool isReturnParent = false)
        {
            if (isReturnParent)
                obj.transform.SetParent(parent, worldPositionStays);
            obj.gameObject.SetActive(isKeepActive);
            pool.Push(obj);
        }
    }
}
