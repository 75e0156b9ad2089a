/*
 * Plays a ParticleSystem as a pooled effect. It caches the system and its optional UI renderer in
 * PreInit and reports the longest start lifetime as its running time. PreInit must run before
 * PlayEffect, GetEffectingTime or any use of UIParticles, or both properties are still null.
 */
using FENLEVIA.Util;
using UiParticles;
using UnityEngine;

namespace FENLEVIA
{
    /// <summary>
    /// 
    /// 파티클 이펙트
    /// 
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleEffect : EffectBase
    {
        public ParticleSystem ParticleSystem { get; private set; }
        /// <summary>
        /// Null if the object has no UiParticles component. FireOnBoardBlock sets a material on it,
        /// so normal effects need one.
        /// </summary>
        public UiParticles.UiParticles UIParticles { get; private set; }
        public override void PreInit()
        {
            base.PreInit();
            ParticleSystem = GetComponent<ParticleSystem>();
            UIParticles = GetComponent<UiParticles.UiParticles>();
        }

        public override void PlayEffect(Vector2 spawnPos, Quaternion rotation, System.Action<EffectInfo> OnComplete, EffectType effectType)
        {
            base.PlayEffect(spawnPos, rotation, OnComplete, effectType);
            ParticleSystem.Play();
        }

        public override float GetEffectingTime()
        {
            // constantMax is the constant itself, or the top of a random range, so it covers the
            // longest-lived particle.
            return ParticleSystem.main.startLifetime.constantMax;
        }
    }
}
