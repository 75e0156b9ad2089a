// Stand-in for the Unity engine's MonoBehaviour (UnityEngine): messages found by name, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal bool awoken;
        internal bool started;

        internal override void Added()
        {
            if (go.activeInHierarchy)
            {
                ActivateFromHierarchy();
            }
        }

        internal void ActivateFromHierarchy()
        {
            if (!awoken)
            {
                awoken = true;
                EngineHost.AddBehaviour(this);
                CallMessage("Awake");
            }
            if (enabled && !destroyed && go.activeInHierarchy)
            {
                CallMessage("OnEnable");
            }
        }

        internal void DeactivateFromHierarchy()
        {
            if (awoken && enabled)
            {
                CallMessage("OnDisable");
            }
            StopAllCoroutines();
        }

        internal override void NotifyEnabled(bool nowEnabled)
        {
            CallMessage(nowEnabled ? "OnEnable" : "OnDisable");
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            if (awoken)
            {
                if (isActiveAndEnabled)
                {
                    CallMessage("OnDisable");
                }
                CallMessage("OnDestroy");
            }
            StopAllCoroutines();
            EngineHost.invokes.RemoveAll(i => i.owner == this);
            base.DestroyNow();
        }

        // The most derived method of that name, private ones too; one taking no argument first.
        static MethodInfo FindMethod(Type type, string methodName)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, methodName), out MethodInfo found))
                {
                    return found;
                }
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(flags))
                    {
                        int n = m.GetParameters().Length;
                        if (m.Name == methodName && n <= 1 && (found == null || n == 0))
                        {
                            found = m;
                        }
                    }
                }
                methodCache[(type, methodName)] = found;
                return found;
            }
        }

        // Calls a message method if the script has one (private ones too); false if it has none.
        internal bool CallMessage(string methodName, object arg = null)
        {
            MethodInfo m = FindMethod(GetType(), methodName);
            if (m == null)
            {
                return false;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
            object result;
            try
            {
                result = m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (result is IEnumerator routine && go.activeInHierarchy)
            {
                StartCoroutine(routine);
            }
            return true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineHost.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineHost.coroutines.ToArray())
            {
                if (co.owner == this)
                {
                    co.Stop();
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.invokes.Add(new EngineHost.PendingInvoke { owner = this, method = methodName, due = Time.timeAsDouble + time });
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }

        internal void RunInvoke(string methodName)
        {
            // A method with one parameter also gets called here, with a null argument. Unity's
            // Invoke calls only methods that take no parameters and logs this error for any other.
            if (!CallMessage(methodName))
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
            }
        }
    }
}
