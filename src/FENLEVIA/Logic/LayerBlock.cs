/*
 * A two-stage block drawn as front and back layer images over the normal block. OnDisruptBlock
 * counts hits down from blockingCnt and records in savingBlockType what the block should become,
 * flagging either a layer-removal or a destroy animation. BreakLayerBlock later plays the queued
 * layer-removal animation at most once per flag, while the BreakBlock override hides the layer
 * images before the base break runs. InitOnBoardBlock resets the hit count per placement;
 * InitBeforeCheck only resets the per-check flags.
 */
using System;
using System.Collections;
using DG.Tweening;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.Logic
{
    public class LayerBlock : OnBoardBlock, IDisruptSpecialBlock
    {
        [SerializeField] private Image frontImage;
        [SerializeField] private Image backImage;
        [SerializeField] private Image _lightImage;
        //블락킹 케이스.. 파괴되어도 안사라집니다. 잠깐 회색화됨. ex) blockingCnt = 2, 1번 브레이크 -> 브레이크 안됨 2번 브레이크 -> 깨짐.
        [SerializeField] private int blockingCnt;
        [SerializeField] private ParticleSystem particle;

        /// <summary>
        /// Cached in PreInit so InitOnBoardBlock can recolour the particle; PreInit must come
        /// first.
        /// </summary>
        private ParticleSystem.MainModule module;
        /// <summary>
        /// Holds the block's own type after init, NormalBlock once the layer count reaches 0, or
        /// None when the destroy branch was taken.
        /// </summary>
        public OnBlockType savingBlockType { get; set; } = OnBlockType.None;

        public bool isBreaked { get; set; } = false;


        //Status Member
        private int currBlockingCnt = 0;
        private bool isLayer2Ani = false;
        private bool isDestoryAni = false;
        private bool isFirstBreaked = false;

        private Material hsvMat;

        public override void PreInit()
        {
            base.PreInit();
            module = particle.main;
            hsvMat = frontImage.material;
        }

        /// <summary>
        /// 블락 초기화 관련 함수
        /// </summary>

        public override void InitOnBoardBlock(int shapeID, Sprite shapeSprite)
        {
            base.InitOnBoardBlock(shapeID, shapeSprite);
            var gradient = Singleton<SkinManager>.Instance.GetGradient(shapeID);
            // Particle start colour is picked at random between the two gradient colours for this
            // shapeID.
            module.startColor = new ParticleSystem.MinMaxGradient(gradient.startColor,gradient.endColor);
            // blockType was set by the pool's GetBlock before this call.
            savingBlockType = blockType;
            var skin = Singleton<SkinManager>.Instance.GetBlockSkin(OnBlockType.LayerBlock2, shapeID);
            frontImage.sprite = skin;
            frontImage.enabled = true;
            frontImage.color = Color.white;
            backImage.enabled = true;
            // Restores the full hit count; InitBeforeCheck leaves it alone, so hits carry over
            // between checks.
            currBlockingCnt = blockingCnt;
        }

        public override void ActivateBlock(bool isActivate, float changeTime, bool isShape = false)
        {
            base.ActivateBlock(isActivate, changeTime, isShape);
            // Fades take half of changeTime, e.g. 0.2 gives 0.1s, to full or 0.2 alpha.
            frontImage.DOFade(isActivate ? 1 : 0.2f, changeTime / 2);
            backImage.DOFade(isActivate ? 1 : 0.2f, changeTime / 2);
        }

        public override void ReleaseBlock()
        {
            base.ReleaseBlock();
            this.frontImage.transform.localScale = Vector3.one;
        }
        public override void InitBeforeCheck()
        {
            base.InitBeforeCheck();
            isLayer2Ani = false;
            isDestoryAni = false;
            isBreaked = false;
            isFirstBreaked = false;
        }

        /// <summary>
        /// Layer2Block
        /// </summary>

        public bool OnDisruptBlock(bool isFirstBreak)
        {
            Debug.Log("[ON DISRUPT] NAME: " + name + ", isFIRStBreak: " + isFirstBreak + ", Cur BLocking COUNT: " + currBlockingCnt);
          
            // With blockingCnt 2, the first call drops it to 1 and returns true with
            // savingBlockType None; a second call before re-init reaches 0, sets NormalBlock,
            // queues the layer animation and returns false. With blockingCnt 1 the first call
            // takes the 0 branch. A start of 0 or less never equals 0 here, so every call takes
            // the second branch.
            currBlockingCnt--;
            if (currBlockingCnt == 0)
            {
                savingBlockType = OnBlockType.NormalBlock;
                isLayer2Ani = true;
                return false;
            }
            else
            {
                isDestoryAni = true;
                savingBlockType = OnBlockType.None;
                return true;
            }
        }

        public bool BreakLayerBlock(bool isFirstBreak, float delay = 0f) //isFirstBreak(이번판 중 한번이라도 브레이크 되었었는지) 파괴될때랑 되지 않을 때만 해서 중복 실행 방지하려고 추가함.
        {
            // Clearing the flag makes repeated calls return false and not restart the animation;
            // every other path returns false too.
            if (isLayer2Ani)
            {
                StartCoroutine(AnimBreakBlock(delay));
                isLayer2Ani = false;
                return true;
            }
            else if (savingBlockType == OnBlockType.None)
            {
                return false;
            }
            return false;
        }

        //파괴 동시에 2단계 레이어블럭이 깨짐
        public override IEnumerator BreakBlock(Action Complete = null, float delay = 0, bool isForced = false)
        {
            // Both layer images are hidden before the base break so they do not stay visible
            // through it.
            this.backImage.enabled = false;
            this.frontImage.enabled = false;
            yield return base.BreakBlock(Complete,delay,isForced);
            
        }

        //파괴 후 뒤늦게 2단계 레이어블럭이 깨짐
        private IEnumerator AnimBreakBlock(float delay = 0)
        {

            // The effect starts after delay plus 0.3s, e.g. delay 0.2 gives 0.5s.
            yield return new WaitForSeconds(delay);
            yield return new WaitForSeconds(0.3f);

            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.LayerClear);
            // shapeID comes back from tempShapeId and oriSprite is refreshed from blockBG's
            // current sprite.
            shapeID = tempShapeId;
            oriSprite = blockBG.sprite;
            _lightImage.enabled = true;
            _lightImage.color = Color.white;
            // The light flash grows from 0.8 to 1.5 while fading out, both over 0.6s.
            _lightImage.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            _lightImage.transform.DOScale(1.5f, 0.6f);
            _lightImage.DOFade(0,0.6f);
            Singleton<EffectManager>.Instance.FireEffect(EffectType.LayerSmoke_Effect, this.transform.position);
            Singleton<EffectManager>.Instance.FireEffect(EffectType.Layer2_Effect, this.transform.position);
            this.backImage.enabled = false;
            this.frontImage.enabled = false;
            // The coroutine ends only when this 0.4s front fade completes.
            yield return frontImage.DOFade(0,0.4f).WaitForCompletion();
        }
    }
}
