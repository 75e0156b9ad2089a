// Stand-in for the Unity engine's Component and Behaviour (UnityEngine): a part attached to a GameObject.

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
            internal set { go = value; }
        }

        public Transform transform
        {
            get { return go?.transform; }
        }

        public override string name
        {
            get { return go != null ? go.name : base.name; }
            set
            {
                if (go != null)
                {
                    go.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        // Right after AddComponent: behaviours wake here.
        internal virtual void Added()
        {
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            go?.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (go != null && go.activeInHierarchy && !destroyed)
                {
                    NotifyEnabled(value);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledFlag && go != null && go.activeInHierarchy; }
        }

        // Sets the flag without messages (used while copying).
        internal void SetEnabledRaw(bool value)
        {
            enabledFlag = value;
        }

        // Tells the behaviour it became enabled or disabled; MonoBehaviour sends OnEnable / OnDisable.
        internal virtual void NotifyEnabled(bool nowEnabled)
        {
        }
    }
}
