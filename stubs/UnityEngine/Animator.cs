// Stand-in for the Unity engine's Animator and animation assets (UnityEngine: Animator, AnimatorStateInfo,
// RuntimeAnimatorController, AnimationClip, AnimationEvent): plays a clip of its controller by name for the
// clip's length and calls the clip's events by method name on the object's behaviours as time passes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    // A clip has no curves here, only its length and events.
    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public float length { get; set; }

        public AnimationEvent[] events
        {
            get { return eventList.ToArray(); }
            set
            {
                eventList.Clear();
                eventList.AddRange(value);
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
        }
    }

    // One state per clip, named after the clip.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;

        public float length { get; internal set; }

        public bool IsName(string name)
        {
            return stateName == name;
        }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> live = new List<Animator>();

        [SerializeField] RuntimeAnimatorController m_Controller;
        AnimationClip current;
        float time;
        bool fresh;

        static Animator()
        {
            EngineHost.FrameTick += TickAll;
            EngineHost.Cleared += live.Clear;
        }

        public Animator()
        {
            live.Add(this);
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        // Without a given time the state restarts only when it is not the one playing.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            AnimationClip clip = m_Controller?.animationClips.FirstOrDefault(c => c != null && c.name == stateName);
            if (clip == null)
            {
                Debug.LogWarning("Animator.Play: state not found: " + stateName);
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (clip == current)
                {
                    return;
                }
                normalizedTime = 0f;
            }
            current = clip;
            time = Mathf.Clamp01(normalizedTime) * clip.length;
            fresh = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = current?.name, length = current != null ? current.length : 0f };
        }

        static void TickAll(float deltaTime)
        {
            live.RemoveAll(a => a == null);
            foreach (Animator a in live.ToArray())
            {
                if (a != null && a.current != null && a.isActiveAndEnabled)
                {
                    a.Advance(deltaTime);
                }
            }
        }

        // Moves the clip on and fires the events passed on the way (on the first step those at the start too).
        void Advance(float deltaTime)
        {
            if (!fresh && time >= current.length)
            {
                return;
            }
            AnimationClip clip = current;
            float from = time;
            bool first = fresh;
            fresh = false;
            time = Mathf.Min(time + deltaTime, clip.length);
            foreach (AnimationEvent e in clip.events.OrderBy(e => e.time))
            {
                if ((first ? e.time >= from : e.time > from) && e.time <= time)
                {
                    Fire(e);
                    if (current != clip || this == null)
                    {
                        return;
                    }
                }
            }
        }

        // Calls the named method on every behaviour of this object that has it.
        void Fire(AnimationEvent e)
        {
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindMethod(mb.GetType(), e.functionName);
                if (m == null)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                object[] args = new object[0];
                if (ps.Length == 1)
                {
                    Type t = ps[0].ParameterType;
                    object arg = t == typeof(string) ? e.stringParameter
                        : t == typeof(float) ? e.floatParameter
                        : t == typeof(int) ? e.intParameter
                        : t == typeof(AnimationEvent) ? (object)e
                        : e.objectReferenceParameter;
                    args = new[] { arg };
                }
                m.Invoke(mb, args);
            }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }
    }
}
