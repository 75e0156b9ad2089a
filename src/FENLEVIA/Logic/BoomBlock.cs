using System;
using System.Collections;
using DG.Tweening;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// A bomb on a board cell. Caught in a cleared row it clears its row and the rows above and
    /// below (Width); in a column, its column and the two beside it (Height); hit both ways, both.
    /// A block it clears that is a bomb goes off in the next chain round.
    /// </summary>
    public class BoomBlock : OnBoardBlock, IDestorySpecialBlock, IShowingBlock
    {
        public bool isUsed { get; set; }
        // Set by the break animation so several blasts reaching the bomb animate it once.
        public bool isAnimated { get; set; }
        public BoomDir CurBoomDir { get; set; }

        public override void InitOnBoardBlock(int shapeID, Sprite shapeSprite)
        {
            base.InitOnBoardBlock(shapeID, shapeSprite);
            isUsed = false;
            isAnimated = false;
        }

        public virtual void OnDestoryBlock(GameBoard board, IntVec2 boardSize, IntVec2 pos, BoomDir boomDir, bool isFirstBreak)
        {
            // The board has marked it used, so its own blast skips its cell.
            board.specialBlockCount++;
            // A range bomb's blast sets off the bombs it reaches both ways, as its wave shows them.
            bool isRange = this is BoomRangeBlock;

            if (boomDir == BoomDir.Width || boomDir == BoomDir.Both)
            {
                for (int y = pos.y - 1; y <= pos.y + 1; y++)
                {
                    for (int x = 0; x < boardSize.x; x++)
                    {
                        board.DestroyBlock(new IntVec2(x, y), isRange ? BoomDir.Both : BoomDir.Width, isFirstBreak);
                    }
                }
            }
            if (boomDir == BoomDir.Height || boomDir == BoomDir.Both)
            {
                for (int x = pos.x - 1; x <= pos.x + 1; x++)
                {
                    for (int y = 0; y < boardSize.y; y++)
                    {
                        board.DestroyBlock(new IntVec2(x, y), isRange ? BoomDir.Both : BoomDir.Height, isFirstBreak);
                    }
                }
            }
        }

        /// <summary>
        /// The bomb pulses while its blast wave runs, then breaks. The board lists it for the end of
        /// the animation one wave (0.5 s) after this starts, so this must last longer than that.
        /// A forced break (revive) drops it like any block.
        /// </summary>
        public override IEnumerator BreakBlock(Action Complete = null, float delay = 0, bool isForced = false)
        {
            if (!isForced)
            {
                Singleton<SoundManager>.Instance.PlayEffect(EffectSound.Boom_2);
                transform.DOKill();
                yield return transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0f), 0.6f, 6).WaitForCompletion();
            }
            yield return base.BreakBlock(Complete, delay, isForced);
        }

        // Flying in from the gauge: drawn on top and a little larger until it lands.
        public void ShowWill()
        {
            transform.SetAsLastSibling();
            transform.localScale = new Vector3(1.3f, 1.3f, 1f);
        }

        public void ShowDone()
        {
            transform.DOKill();
            transform.localScale = Vector3.one;
            transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0f), 0.3f, 6);
        }

        public override void ReleaseBlock()
        {
            base.ReleaseBlock();
            isUsed = false;
            isAnimated = false;
        }
    }
}
