// Stand-in for the Unity engine's GameObject (UnityEngine): components, activation and hierarchy lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;
        Transform trs;

        // A prefab registered with the host: kept out of the scene.
        internal bool isAsset;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            trs = rect ? new RectTransform() : new Transform();
            Attach(trs);
            EngineHost.Register(this);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        // Made by the cloner: the transform of the copy's kind is supplied.
        internal GameObject(string name, Transform transform, bool active)
        {
            this.name = name;
            activeSelfFlag = active;
            trs = transform;
            Attach(trs);
            EngineHost.Register(this);
        }

        public Transform transform
        {
            get { return trs; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted here, whereas Unity throws a UnityException when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = trs;
                for (; t.parent != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfFlag)
                    {
                        return false;
                    }
                }
                return t.gameObject.activeSelfFlag && !t.gameObject.isAsset && !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            ChangeActivation(trs, () => activeSelfFlag = value);
        }

        // Runs a change to the tree under root, then tells every object whose activeInHierarchy flipped.
        internal static void ChangeActivation(Transform root, Action change)
        {
            List<GameObject> tree = root.SelfAndDescendants().Select(t => t.gameObject).ToList();
            Dictionary<GameObject, bool> before = tree.ToDictionary(g => g, g => g.activeInHierarchy);
            change();
            foreach (GameObject g in tree)
            {
                if (before[g] != g.activeInHierarchy)
                {
                    g.OnActivationChanged(!before[g]);
                }
            }
        }

        // Called when activeInHierarchy flips: Awake (first time), OnEnable / OnDisable, coroutines stop.
        internal void OnActivationChanged(bool nowActive)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (nowActive)
                    {
                        mb.ActivateFromHierarchy();
                    }
                    else
                    {
                        mb.DeactivateFromHierarchy();
                    }
                }
                else if (c is Behaviour b && b.enabled)
                {
                    b.NotifyEnabled(nowActive);
                }
            }
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // Only the first type of each RequireComponent is added here; Unity also adds the
            // second and third types the attribute can name.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.Added();
            return c;
        }

        // Adds a component made elsewhere (the cloner) without running its messages yet.
        internal void AttachRaw(Component c)
        {
            Attach(c);
        }

        internal void RemoveComponent(Component c)
        {
            components.Remove(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return trs.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components).Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            foreach (Transform child in trs.Children().ToArray())
            {
                child.gameObject.DestroyNow();
            }
            if (wasActive)
            {
                activeSelfFlag = false;
                OnActivationChanged(false);
            }
            foreach (Component c in components.ToArray())
            {
                c.DestroyNow();
            }
            trs.DetachFromParent();
            destroyed = true;
            EngineHost.Unregister(this);
        }
    }
}
