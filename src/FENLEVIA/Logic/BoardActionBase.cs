/*
 * Base for board actions: it keeps the GameBoard passed at construction and offers an animation
 * coroutine that subclasses override. By default the coroutine only waits one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FENLEVIA.Logic
{
    public class BoardActionBase //게임보드에서 필요한 액션들을 수행하는 클래스
    {
        protected GameBoard board;

        public BoardActionBase(GameBoard board)
        {
            this.board = board;
        }

        public virtual IEnumerator PlayAnimation(OnBoardBlock[,] animationBoard, float blockDelay)
        {
            yield return null;
        }
    }
}
