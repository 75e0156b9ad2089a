/*
 * Plays a two-way beam burst that sends an upper and a lower pair of canvas groups 2500 units
 * apart over two seconds. Each beam pulses in scale and fades out while its particle group travels
 * with it. Because pooled instances are reused, PlayEffect has to reset state before it starts any
 * new tweens.
 */
using System;
using DG.Tweening;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA
{
    public class BoomLaserEffect : EffectBase
    {
        [SerializeField]
        private CanvasGroup upTrs;
        [SerializeField]
        private CanvasGroup downTrs;
        [SerializeField]
        private CanvasGroup upParticleTrs;
        [SerializeField]
        private CanvasGroup downParticleTrs;

        public override void PreInit()
        {
            base.PreInit();
        }

        public override void PlayEffect(Vector2 spawnPos, Quaternion rotation, Action<EffectInfo> OnComplete, EffectType effectType)
        {
            base.PlayEffect(spawnPos, rotation, OnComplete, effectType);

            // Pooled instances are reused, so positions, beam scales, alpha and running tweens are
            // reset before new tweens start.
            upTrs.transform.localPosition = Vector2.zero;
            downTrs.transform.localPosition = Vector2.zero;
            upParticleTrs.transform.localPosition = Vector2.zero;
            downParticleTrs.transform.localPosition = Vector2.zero;
            upTrs.transform.localScale = Vector3.one;
            downTrs.transform.localScale = Vector3.one;

            upTrs.alpha = 1;
            downTrs.alpha = 1;
            upParticleTrs.alpha = 1;
            downParticleTrs.alpha = 1;
            upTrs.DOKill();
            upTrs.transform.DOKill();
            downTrs.transform.DOKill();
            downTrs.DOKill();
            upParticleTrs.transform.DOKill();
            downParticleTrs.transform.DOKill();
            // SetRelative makes each move add to the zeroed start, so the upper pair ends at
            // y=2500 and the lower pair at y=-2500. Without the reset above, a reused instance
            // would start from its old end point.
            upTrs.transform.DOLocalMoveY(2500, 2f).SetRelative();
            downTrs.transform.DOLocalMoveY(-2500, 2f).SetRelative();
            upParticleTrs.transform.DOLocalMoveY(2500, 2f).SetRelative();
            downParticleTrs.transform.DOLocalMoveY(-2500, 2f).SetRelative();
            // Two stages: the beam scales to 0.9 in 0.4s, then its completion callback shrinks it
            // to 0 in 0.3s, so the beam is flat by 0.7s.
            upTrs.transform.DOScaleY(0.9f, 0.4f).OnComplete(()=>{
                upTrs.transform.DOScaleY(0,0.3f);
            });
            downTrs.transform.DOScaleY(0.9f, 0.4f).OnComplete(()=> {
                downTrs.transform.DOScaleY(0, 0.3f);
            });
            // Only the beam groups fade; the particle groups keep the alpha of 1 set above.
            upTrs.DOFade(0, 1f).SetEase(Ease.Linear);
            downTrs.DOFade(0, 1f).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Three seconds exceeds the longest tween here, the two-second move.
        /// </summary>
        public override float GetEffectingTime()
        {
            return 3f;
        }
    }
}
