using System;
using System.Collections;
using UnityEngine;
using FENLEVIA.Base;

namespace FENLEVIA
{
    /// <summary>
    /// A pooled effect: placed at the spawn point, it reports completion after GetEffectingTime
    /// so EffectManager can push it back to its pool.
    /// </summary>
    public abstract class EffectBase : MPObject
    {
        // Spawned under the canvas above the popups.
        public bool isOnPopupEffect;
        // Copies the pool makes at first and adds when it runs dry.
        public int effectCount = 5;

        Coroutine completeCo;

        public virtual void PlayEffect(Vector2 spawnPos, Quaternion rotation, Action<EffectInfo> OnComplete, EffectType effectType)
        {
            transform.position = spawnPos;
            transform.rotation = rotation;
            completeCo = RestartCo(completeCo, WaitForComplete(new EffectInfo { effect = this, effectType = effectType }, OnComplete));
        }

        public abstract float GetEffectingTime();

        IEnumerator WaitForComplete(EffectInfo info, Action<EffectInfo> OnComplete)
        {
            yield return new WaitForSeconds(GetEffectingTime());
            completeCo = null;
            if (OnComplete != null)
                OnComplete(info);
        }
    }
}
