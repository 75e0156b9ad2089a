using System;
using System.Collections;
using DG.Tweening;
using FENLEVIA.Base;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// One block of a shape or of the board, taken from DynamicOnBoardBlockPool. blockBG shows the
    /// shape's sprite; the drag preview may swap it for a while, and SetDefaultSprite puts it back.
    /// </summary>
    public class OnBoardBlock : MPObject
    {
        public Image blockBG;

        // Stamped by the pool when the block is handed out, so PushBlock finds its pool again.
        public OnBlockType blockType { get; set; }
        public int shapeID { get; protected set; }
        // The shape the preview shows on this block; equal to shapeID when no preview is on.
        public int tempShapeId { get; protected set; }
        protected Sprite oriSprite;

        public RectTransform rectTrs => GetComponent<RectTransform>();

        public virtual void InitOnBoardBlock(int shapeID, Sprite shapeSprite)
        {
            this.shapeID = shapeID;
            tempShapeId = shapeID;
            oriSprite = shapeSprite;
            blockBG.sprite = shapeSprite;
            blockBG.color = Color.white;
            transform.localScale = Vector3.one;
        }

        // Preview look: the sprite of the shape about to land, which would clear this block's line.
        public void SetSprite(Sprite sprite, int shapeID)
        {
            blockBG.sprite = sprite;
            tempShapeId = shapeID;
        }

        public void SetDefaultSprite()
        {
            blockBG.sprite = oriSprite;
            tempShapeId = shapeID;
        }

        /// <summary>
        /// Fades the block in, or dims it to 0.2 alpha (game over).
        /// </summary>
        public virtual void ActivateBlock(bool isActivate, float changeTime, bool isShape = false)
        {
            blockBG.DOKill();
            blockBG.DOFade(isActivate ? 1f : 0.2f, changeTime);
        }

        // Lands the block on the board: under the board's block layer, at the cell's position.
        public void AttachBoard(Transform parent, Vector3 worldPos)
        {
            transform.DOKill();
            transform.SetParent(parent, true);
            transform.position = worldPos;
            transform.localScale = Vector3.one;
        }

        // Called on every block of the board before a clear is worked out; drops the preview look.
        public virtual void InitBeforeCheck()
        {
            SetDefaultSprite();
        }

        /// <summary>
        /// Break animation: after delay a burst in the shape's colour and the block shrinks away;
        /// then Complete (the board puts the block back to its pool there). A forced break (revive)
        /// has no burst.
        /// </summary>
        public virtual IEnumerator BreakBlock(Action Complete = null, float delay = 0, bool isForced = false)
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);

            if (!isForced)
                Singleton<EffectManager>.Instance.FireOnBoardBlock(transform.position, shapeID);

            transform.DOKill();
            yield return transform.DOScale(0f, isForced ? 0.4f : 0.2f).SetEase(Ease.InBack).WaitForCompletion();

            Complete?.Invoke();
        }

        public void BreakBlockNoCoroutine(Action Complete = null, float delay = 0, bool isForced = false)
        {
            StartCoroutine(BreakBlock(Complete, delay, isForced));
        }

        // Back to the pool: the look a fresh block has.
        public virtual void ReleaseBlock()
        {
            blockBG.DOKill();
            blockBG.color = Color.white;
            transform.localScale = Vector3.one;
        }
    }
}
