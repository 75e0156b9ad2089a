/*
 * Plays the revive sequence on the cells in board.holeAnimationList. Each occupied hole cell
 * shakes for 0.8 seconds. Then a sound, a twinkle effect at the middle hole and a board shake
 * play, and each occupied cell is broken and tracked until its break callback removes it. Empty
 * cells are skipped in both passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FENLEVIA.Util;

namespace FENLEVIA.Logic
{
    public class ReviveAction : BoardActionBase
    {
        public ReviveAction(GameBoard board) : base(board)
        {
        }

        public override IEnumerator PlayAnimation(OnBoardBlock[,] animationBoard, float blockDelay)
        {
            //탐색한 블럭 지우기
            //애니매이션 타이밍

            List<IntVec2> holeAniList = board.holeAnimationList;

            for (int i = 0; i < holeAniList.Count; i++)
            {
                IntVec2 curPos = holeAniList[i];
                if (animationBoard[curPos.x, curPos.y] == null) continue;
                // The shake lasts 0.8 s with strength 5 on x and y, vibrato 20 and randomness 45.
                // The wait below matches that length, so breaking starts after the shake ends.
                animationBoard[curPos.x, curPos.y].transform.DOShakePosition(0.8f, new Vector3(5, 5, 0), 20, 45f, false, false);
            }
            yield return new WaitForSeconds(0.8f);

            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ReviveBoard, 0f);
            // Uses the middle hole at index Count / 2, so holeAnimationList must hold at least one
            // cell.
            Singleton<EffectManager>.Instance.FireEffect(EffectType.ReviveTwinkle_Effect, board.GetBoardBlockTrs(holeAniList[holeAniList.Count / 2]).position);
            board.ShakeBoard(0.0f);
            float lastFallTime = 1f;
            for (int i = 0; i < holeAniList.Count; i++)
            {
                IntVec2 curPos = holeAniList[i];

                OnBoardBlock onBlock = animationBoard[curPos.x, curPos.y];
                if (onBlock == null)
                    continue;
                // The block is added before its break starts and removed by the break callback, so
                // it stays in the end-animation set for the whole break.
                board.AddEndAniBlock(curPos, onBlock);
                lastFallTime = Random.Range(0.1f, 1f);
                onBlock.BreakBlockNoCoroutine(() => board.RemoveEndAniBlock(onBlock), 0, true);
            }
            // A fixed 1 s wait lets the breaks play out; the coroutine does not wait on the
            // callbacks themselves.
            yield return new WaitForSeconds(1.0f);
       }
    }
}
