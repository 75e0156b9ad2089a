/*
 * Keeps one pool of effect instances for each EffectType, all built in PreInit from the serialized
 * prefab map. PreInit must run before any Fire method. Each Fire method pops an instance, sets it
 * up and plays it, passing CollectEffect as the completion callback. CollectEffect reads the type
 * in the EffectInfo it receives and pushes the instance back into the matching pool.
 */
using System.Collections;
using System.Collections.Generic;
using FENLEVIA.Logic;
using FENLEVIA.Util;
using UiParticles;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA
{
    public class EffectManager : Singleton<EffectManager>
    {
        [SerializeField]
        private EffectDictionary _effectDictionary;
        [SerializeField]
        private Transform _effectsParent;
        [SerializeField]
        private Transform _effectsOnPopupParent;
        [SerializeField]
        private Material[] _normalEffectMats;
        private Dictionary<EffectType, ObjectPool<EffectBase>> _effectPoolDic;
        private Queue<EffectInfo> _endParticleQueue;
        public void PreInit()
        {
            // A ratio of 9:16 or wider gives 1, which matches on height; narrower screens give 0,
            // which matches on width.
            _effectsParent.GetComponent<CanvasScaler>().matchWidthOrHeight = GameUtil.GetScaleMatch();
            _effectsOnPopupParent.GetComponent<CanvasScaler>().matchWidthOrHeight = GameUtil.GetScaleMatch();
            _effectPoolDic = new Dictionary<EffectType, ObjectPool<EffectBase>>();
            foreach (var pair in _effectDictionary)
            {
                // The initial and maximum pool sizes are both the prefab's effectCount. Popup
                // effects go under a separate canvas parent.
                _effectPoolDic.Add(pair.Key, new ObjectPool<EffectBase>(pair.Value, pair.Value.name,pair.Value.isOnPopupEffect ? _effectsOnPopupParent : _effectsParent,pair.Value.effectCount,pair.Value.effectCount, false, false));
            }

            _endParticleQueue = new Queue<EffectInfo>();
        }

        public void FireEffect(EffectType effectType, Vector2 spawnPos, Quaternion rotation = new Quaternion())
        {
            // An unregistered type is ignored here. The other Fire methods index the map directly,
            // so there an unregistered type throws KeyNotFoundException.
            if (!_effectPoolDic.ContainsKey(effectType)) return;

            EffectBase effect = _effectPoolDic[effectType].Pop(true);
            effect.PlayEffect(spawnPos, rotation, CollectEffect, effectType);
        }

        public void FireOnBoardBlock(Vector2 spawnPos, int shapeId)
        {
            // shapeId is used directly as an index into _normalEffectMats, so it must be in range
            // for that array.
            var effect = _effectPoolDic[EffectType.Normal_Effect].Pop(true);
            (effect as ParticleEffect).UIParticles.material = _normalEffectMats[shapeId];
            effect.PlayEffect(spawnPos, Quaternion.identity, CollectEffect, EffectType.Normal_Effect);
        }

        public void FireScoreEffect(Vector2 spawnPos, int score)
        {
            var effect = _effectPoolDic[EffectType.Score_Effect].Pop(true);
            var scoreEffect = effect as ScoreEffect;
            // Setting these properties updates the text and background at once, before the effect
            // plays.
            scoreEffect.ShowScore = score;
            scoreEffect.BgColor = SkinManager.Instance.GetScoreBGSkin(InGameData.Instance.lastLandBlockId);
            effect.PlayEffect(spawnPos, Quaternion.identity, CollectEffect, EffectType.Score_Effect);
        }

        private void CollectEffect(EffectInfo info)
        {
            // Passed as OnComplete in every Fire method; info.effectType selects the pool that
            // takes the instance back.
            _effectPoolDic[info.effectType].Push(info.effect, false, true);
        }
    }
}
