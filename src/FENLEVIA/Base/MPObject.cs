using System.Collections;
using UnityEngine;

namespace FENLEVIA.Base
{
    /// <summary>
    /// Base of the game's objects: PreInit once after creation, Init each time it is used,
    /// Release when it is put away.
    /// </summary>
    public class MPObject : MonoBehaviour
    {
        protected bool isInit;

        public virtual void PreInit()
        {
        }

        public virtual void Init()
        {
            isInit = true;
        }

        public virtual void Release()
        {
            isInit = false;
        }

        /// <summary>
        /// Stops stopCo, if running, and starts startCo; the caller keeps the returned handle.
        /// </summary>
        protected Coroutine RestartCo(Coroutine stopCo, IEnumerator startCo)
        {
            if (stopCo != null)
                StopCoroutine(stopCo);
            if (startCo != null)
                return StartCoroutine(startCo);
            return null;
        }
    }
}
