/*
 * Runs the line-clear animation as a coroutine over the board's cleared rows and columns. It first
 * scans those lines for bomb blocks, sets each bomb's blast direction and marks the bomb's line
 * and its neighbours. It then plays destroy animations on every cleared cell, delaying the marked
 * lines by blockDelay, and fires one score effect at a cleared cell that is also in
 * lastBlockPosList. Queued bombs from board.boomAniPosList detonate in passes until that list
 * stays empty. It ends by waiting out blockDelay plus SpecialDelay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FENLEVIA.Util;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// Entry in board.boomAniPosList that holds the cell to detonate, its blast direction and the
    /// destroy state the blast passes on; delay defaults to 0.
    /// </summary>
    public class SourceBlockData
    {
        public IntVec2 pos;
        public BoomDir boomDir;
        public DestroyBlockState destroyBlockState;
        public float delay;

        public SourceBlockData(IntVec2 pos, BoomDir boomDir, DestroyBlockState destroyBlockState, float delay = 0)
        {
            this.pos = pos;
            this.boomDir = boomDir;
            this.destroyBlockState = destroyBlockState;
            this.delay = delay;
        }
    }
    
    public class LineBreakAction : BoardActionBase
    {
        private List<SourceBlockData> sourceBlockList = null;  //점수 이펙트 발생시킬 좌표 리스트
        public LineBreakAction(GameBoard board) : base(board)
        {
            sourceBlockList = new List<SourceBlockData>();
        }

        public override IEnumerator PlayAnimation(OnBoardBlock[,] animationBoard, float blockDelay)
        {
            //탐색한 블럭 지우기
            //애니매이션 타이밍
            
            //flush and set action
            if (board.isTutorial)
            {
                // Counts line breaks during the tutorial, once per call however many lines clear.
                board.tutoDragCount++;
            }
            sourceBlockList.Clear();

            // Collects cleared cells that also appear in lastBlockPosList; the score effect is
            // drawn at its middle entry.
            List<IntVec2> sourcePosList = new List<IntVec2>();   //브레이크 되면 점수 계산되는 좌표 리스트

            List<IntVec2> lastBlockPosList = board.lastBlockPosList;
            List<int> horizonLine = board.horizontalLines;  //브레이크 되는 행 리스트
            List<int> verticalLine = board.verticalLines;  //브레이크 되는 열 리스트
            List<SourceBlockData> boomPosList = board.boomAniPosList;
            // Emptied at the start of every line break, so each break begins with an empty laser
            // list.
            board.laserList.Clear();

            List<int> boomHorizontalLine = new List<int>();  //브레이크 되는 행 리스트 중 부피가 있는 리스트
            List<int> boomVerticalLine = new List<int>();  //브레이크 되는 열 리스트 중 부피가 있는 리스트

            // Scans each cleared row over columns 0..9. A bomb or range bomb there gets a Width
            // blast and marks its row plus the rows above and below, clamped to 0..7; for example,
            // row 0 adds 0, 0, 1 and row 7 adds 6, 7, 7.
            for (int i = 0; i < horizonLine.Count; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    OnBoardBlock block = board.GetAnimationOnBoard(new IntVec2(j, horizonLine[i]));

                    if (block == null)
                        continue;

                    if (block.blockType == OnBlockType.BoomBlock || block.blockType == OnBlockType.BoomRangeBlock)
                    {
                        (block as BoomBlock).CurBoomDir = BoomDir.Width;
                        boomHorizontalLine.Add(Mathf.Clamp(horizonLine[i] - 1, 0, 7));
                        boomHorizontalLine.Add(Mathf.Clamp(horizonLine[i], 0, 7));
                        boomHorizontalLine.Add(Mathf.Clamp(horizonLine[i] + 1, 0, 7));
                    }
                }
            }

            // The same scan runs for cleared columns with a Height blast. It runs after the row
            // scan, so a bomb on both a cleared row and a cleared column ends with Height.
            for (int i = 0; i < verticalLine.Count; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    OnBoardBlock block = board.GetAnimationOnBoard(new IntVec2(verticalLine[i], j));

                    if (block == null)
                        continue;

                    if (block.blockType == OnBlockType.BoomBlock || block.blockType == OnBlockType.BoomRangeBlock)
                    {
                        (block as BoomBlock).CurBoomDir = BoomDir.Height;
                        boomVerticalLine.Add(Mathf.Clamp(verticalLine[i] - 1, 0, 7));
                        boomVerticalLine.Add(Mathf.Clamp(verticalLine[i], 0, 7));
                        boomVerticalLine.Add(Mathf.Clamp(verticalLine[i] + 1, 0, 7));
                    }
                }
            }

            // Removes duplicates from clamping and from neighbouring bombs; for example, 0, 0, 1
            // becomes 0, 1.
            boomHorizontalLine = boomHorizontalLine.Distinct().ToList();

            boomVerticalLine = boomVerticalLine.Distinct().ToList();

            // Shakes only for two or more cleared lines with no bomb-marked line, so one row plus
            // one column without bombs shakes and a single row does not.
            if (verticalLine.Count + horizonLine.Count >= 2 && boomHorizontalLine.Count + boomVerticalLine.Count == 0) //콤보일 때 보드 쉐이크
                board.ShakeBoard(0.1f);

            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.LineClear, 0f);

            for (int i = 0; i < horizonLine.Count; i++)  //가로줄 터트리기
            {  
                int horizonPos = horizonLine[i];
                bool isBoomHor = false;
                // Lines marked by a bomb pass blockDelay as the destroy delay. All other lines
                // pass 0.
                if (boomHorizontalLine.Contains(horizonLine[i]))
                {
                    isBoomHor = true;
                }
                // Destroys every cell of the row across the board width, moving right, and keeps
                // the cells in lastBlockPosList for the score effect.
                for (int j = 0; j < board.GetBoardSize().x; j++)
                {
                    IntVec2 curPos = new IntVec2(j, horizonPos);
                    board.PlayDestroyAnimation(curPos, DestroyBlockState.Normal, Direction.Right, isBoomHor ? blockDelay : 0f);

                    if (lastBlockPosList.Contains(curPos))
                    {
                        sourcePosList.Add(curPos);
                    }
                }
            }

            // Columns break moving down. A cell where a cleared row and column cross is animated
            // twice and can enter sourcePosList twice.
            for (int i = 0; i < verticalLine.Count; i++)  //세로줄 터트리기
            {   
                int verPos = verticalLine[i];
                bool isBoomVer = false;
                if (boomVerticalLine.Contains(verticalLine[i]))
                {
                    isBoomVer = true;
                }
                for (int j = 0; j < board.GetBoardSize().y; j++)
                {
                    IntVec2 curPos = new IntVec2(verPos, j);
                    board.PlayDestroyAnimation(new IntVec2(verPos, j), DestroyBlockState.Normal, Direction.Down, isBoomVer ? blockDelay : 0f);

                    if (lastBlockPosList.Contains(curPos))
                    {
                        sourcePosList.Add(curPos);
                    }
                }
            }
            UnityEngine.Debug.Log("sourcePosList.COUNT: " + sourcePosList.Count);

            // Uses the middle entry at index Count / 2 (5 entries give index 2). At least one
            // cleared cell must be in lastBlockPosList, or the indexing throws
            // ArgumentOutOfRangeException.
            Singleton<EffectManager>.Instance.FireScoreEffect(
                board.GetBoardTrsPosByPos(sourcePosList[sourcePosList.Count / 2]), InGameData.Instance.ShowAddScore); //각 보드 중앙에 점수 그려줌
            // Reset after display so the next break's score starts from zero.
            InGameData.Instance.ShowAddScore = 0;

            // Reused across passes; working from this snapshot lets new entries go into
            // boomPosList while the current pass runs.
            List<SourceBlockData> boomPosCopy = new List<SourceBlockData> ();
            // Each pass snapshots and empties boomPosList before detonating. Anything added to it
            // during a pass is handled in the next pass, after another blockDelay and shake.
            while (boomPosList.Count > 0)
            {
                UnityEngine.Debug.Log("boomPosList COunt: " + boomPosList.Count);
                yield return new WaitForSeconds(blockDelay);
                board.ShakeBoard(0.1f);

                boomPosCopy.Clear();
                boomPosCopy.AddRange(boomPosList.ToArray());
                boomPosList.Clear();
                for (int i = 0; i < boomPosCopy.Count; i++)
                {
                    IntVec2 curPos = boomPosCopy[i].pos;
                    OnBoardBlock boomBlock = animationBoard[curPos.x, curPos.y];
                    BoomDir boomDir = boomPosCopy[i].boomDir;
                    UnityEngine.Debug.Log("boomPos: " + curPos + ",  boom DIR: " + boomDir + ", BlockTYpe: " + boomBlock.blockType);
                    switch (boomBlock.blockType)
                    {
                        case OnBlockType.BoomRangeBlock:
                        case OnBlockType.BoomBlock:  //폭탄블럭일 경우
                            // Width or Both destroys the bomb's row and the rows directly above
                            // and below across columns 0..9, each with the entry's destroy state;
                            // for example, a bomb at y 4 hits rows 3, 4 and 5. These offsets are
                            // not clamped.
                            if (boomDir == BoomDir.Width || boomDir == BoomDir.Both)
                            {
                                UnityEngine.Debug.Log("WIDTH!");
                                for (int j = 0; j < 10; j++)
                                {
                                    board.PlayDestroyAnimation(new IntVec2(j, curPos.y + 1),
                                        boomPosCopy[i].destroyBlockState, Direction.Right);
                                    board.PlayDestroyAnimation(new IntVec2(j, curPos.y),
                                        boomPosCopy[i].destroyBlockState, Direction.Right);
                                    board.PlayDestroyAnimation(new IntVec2(j, curPos.y - 1), 
                                        boomPosCopy[i].destroyBlockState, Direction.Right);

                                }
                            }

                            // Height or Both does the same over columns x - 1, x and x + 1. Both
                            // runs both branches, which clears a cross three cells wide.
                            if (boomDir == BoomDir.Height || boomDir == BoomDir.Both)
                            {
                                UnityEngine.Debug.Log("HEIGHT!");
                                for (int j = 0; j < 10; j++)
                                {
                                    board.PlayDestroyAnimation(new IntVec2(curPos.x + 1, j), 
                                        boomPosCopy[i].destroyBlockState, Direction.Down);
                                    board.PlayDestroyAnimation(new IntVec2(curPos.x, j),
                                        boomPosCopy[i].destroyBlockState, Direction.Down);
                                    board.PlayDestroyAnimation(new IntVec2(curPos.x - 1, j),
                                        boomPosCopy[i].destroyBlockState, Direction.Down);

                                }
                            }  
                            break;

                        default:
                            break;
                    }
                    UnityEngine.Debug.Log("DELETE BOOM POS: " + curPos.ToString());
                    // Runs for every snapshot entry whatever its block type, so specialBlockCount
                    // drops by one per entry, including entries that fall to the default case.
                    board.AddEndAniBlock(curPos, boomBlock);
                    board.specialBlockCount--;
                }
            }
            // After the last pass it waits blockDelay, then the extra SpecialDelay, which is reset
            // to 0 so it applies to only one break.
            yield return new WaitForSeconds(blockDelay);
            yield return new WaitForSeconds(InGameData.Instance.SpecialDelay);
            InGameData.Instance.SpecialDelay = 0f;
        }
    }
}
