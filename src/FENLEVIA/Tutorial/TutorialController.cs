/*
 * Runs the in-game tutorial as a scripted sequence over a GameBoard and a ShapeGenerator.
 * InitTutorialController must run first: it loads the first fixed 9x9 layout and shape set and
 * resets the finger, toast, rotation icon, mask and dimming helpers. PlayTutorialRoutine then
 * repeats one pattern three times: open chosen cells and one shape, point the finger and mask at
 * the target, and wait for gameBoard.tutoDragCount to reach the next step. It ends with a two-page
 * popup that can be skipped, and then hands the board back with random shapes.
 */
using System.Collections;
using DG.Tweening;
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.Tutorial
{
    public class TutorialController : MPObject
    {
        [SerializeField] Dimming dimming;
        [SerializeField] TextToast textToast;
        [SerializeField] TutoFinger tutoFinger;
        [SerializeField] RotationIcon rotImageTrs;
        [SerializeField] Image startImage;
        [SerializeField] BlockMasking blockMasking;

        /// <summary>
        /// Set by InitTutorialController and used by every later step, so the routine cannot start
        /// before it.
        /// </summary>
        GameBoard gameBoard;
        ShapeGenerator shapeGenerator;
        /// <summary>
        /// Holds the running finger hint so each step can stop it once the expected drag is
        /// counted.
        /// </summary>
        Coroutine fingerCo;

        //튜토리얼 보드 배치
        int[,] boardData_ShapeID_1 = new int[,]
        {
            {-1, -1, -1, -1, -1, -1, -1, -1, -1},
            {-1, -1, -1, -1, -1, -1, -1, -1, -1},
            {-1, -1, -1, -1, -1, -1, -1, -1, -1},
            {4, 1, 1, -1, -1, -1, 4, 4, 4},
            {4, 4, 2, 2, 2, -1, 4, 3, 4},
            {4, 1, 1, 1, 2, -1, 3, 3, 3},
            {-1, -1, -1, -1, -1, -1, -1, -1, -1},
            {-1, -1, -1, -1, -1, -1, -1, -1, -1},
            {-1, -1, -1, -1, -1, -1, -1, -1, -1},
        };

        //튜토리얼 보드 배치
        int[,] boardData_ShapeID_2 = new int[,]
        {
            {-1, -1, -1, 4, 4, -1, -1, -1, -1},
            {-1, -1, -1, 4, 4, -1, -1, -1, -1},
            {-1, -1, -1, 4, 4, -1, -1, -1, -1},
            {4, 1, 1, -1, 2, -1, 9, 9, 9},
            {4, 4, 1, -1, -1, -1, 9, 9, 9},
            {4, 4, 1, -1, 1, -1, 9, 9, 9},
            {-1, -1, -1, 3, 3, -1, -1, -1, -1},
            {-1, -1, -1, 3, 3, -1, -1, -1, -1},
            {-1, -1, -1, 4, 4, -1, -1, -1, -1},
        };
        
        //튜토리얼 셰이프 ID
        int[] shapeIDs_1 = new int[] { -1, 11, 0 };
        
        //튜토리얼 2스테이지 셰이프 ID
        int[] shapeIDs_2 = new int[] { 3, 8, 2 };

        //보드 Lock 해제 1
        IntVec2[] unlockPos1_1 = new IntVec2[]
        {
            new IntVec2(3, 3),
            new IntVec2(4, 3),
            new IntVec2(5, 3),
            new IntVec2(5, 4),
            new IntVec2(5, 5)
        };
        
        //보드 Lock 해제 2-1
        IntVec2[] unlockPos2_1 = new IntVec2[]
        {
            new IntVec2(3, 3),
            new IntVec2(3, 4),
            new IntVec2(4, 4),
            new IntVec2(3, 5),
        };

        //보드 Lock 해제 2-2
        IntVec2[] unlockPos2_2 = new IntVec2[]
        {
            new IntVec2(3, 4),
            new IntVec2(4, 4),
            new IntVec2(5, 4),
        };

        public TutorialController()
        { }

        public void InitTutorialController(GameBoard gameBoard, 
                                           ShapeGenerator shapeGenerator)
        {
            base.Init();

            this.gameBoard = gameBoard;
            this.shapeGenerator = shapeGenerator;

            //튜토리얼1 맵과 셰이프들을 배치
            gameBoard.InitForTutorial(boardData_ShapeID_1);
            shapeGenerator.InitForTutorial(shapeIDs_1);

            tutoFinger.Init();
            textToast.Init();
            rotImageTrs.Init();
            blockMasking.Init();
            dimming.SetActiveCanvasGroup(false, 0f);
        }

        //튜토리얼 과정
        public IEnumerator PlayTutorialRoutine()
        {
            //첫 번째 셰이프만 잠금 해제
            shapeGenerator.SetLockShapes(ShapeLockType.Drag, true, 0);
            // The five cells of unlockPos1_1 are the ones opened for this first drag.
            gameBoard.AllLockBoard(unlockPos1_1, false);
            
            //첫 번째 셰이프를 드래그 하라는 튜토리얼
            fingerCo = RestartCo(fingerCo, tutoFinger.PlayDragFinger(shapeGenerator.shapePoss[1].position, new Vector2(180f, 120f)));
            blockMasking.ShowBlockMask(new Vector2(61.4f, 121.6f), 0);
            // Nothing here resets tutoDragCount, so the three waits use rising thresholds 1, 2 and
            // 3. The count is checked once per frame.
            while (gameBoard.tutoDragCount < 1)
                yield return null;
            

            //보드 전체 잠금
            gameBoard.AllLockBoard(true);
            blockMasking.HideBlockMask();
            // The finger coroutine is stopped once the drag is counted, and then StopTutoFinger
            // clears the finger itself.
            StopCoroutine(fingerCo);
            tutoFinger.StopTutoFinger();
            
            //만약 연출중이라면 기다린다.
            while (gameBoard.isBoardAnimating)
                yield return null;

            yield return new WaitForSeconds(2f);
            
            // Clears the first step's shapes before the second set of tutorial shape IDs is
            // loaded.
            shapeGenerator.Release();

            //잠금해제
            gameBoard.AllLockBoard(false);
            // Puts the special gauge two short of gaugeMax, for example 8 when gaugeMax is 10,
            // before the second board appears.
            InGameData.Instance.SpecialGaugeCount = SdbInstance<GameSetting>.Get().gaugeMax - 2;

            // Loads the second layout in place, without calling InitForTutorial on the board
            // again.
            gameBoard.SetBoardByBoardData(boardData_ShapeID_2, null);
            shapeGenerator.InitForTutorial(shapeIDs_2);

            //첫 번째 셰이프만 잠금 해제
            shapeGenerator.SetLockShapes(ShapeLockType.All, false, -1);
            shapeGenerator.SetLockShapes(ShapeLockType.Drag, true, 0);
            gameBoard.AllLockBoard(unlockPos2_1, false);

            //첫 번째 셰이프를 드래그 하라는 튜토리얼
            blockMasking.ShowBlockMask(new Vector2(-1f, 115f), 1);
            // The finger now starts at shapePoss[0], the slot holding ID 3 from shapeIDs_2. Step
            // one used slot 1, which held ID 11 from shapeIDs_1.
            fingerCo = RestartCo(fingerCo, tutoFinger.PlayDragFinger(shapeGenerator.shapePoss[0].position, new Vector2(3f, 115f)));
            while (gameBoard.tutoDragCount < 2)
                yield return null;

            StopCoroutine(fingerCo);
            tutoFinger.StopTutoFinger();
            blockMasking.HideBlockMask();
            yield return new WaitForSeconds(3f);
            
            // Step three keeps the same shape set and changes only the drag lock index and the
            // three cells of unlockPos2_2.
            shapeGenerator.SetLockShapes(ShapeLockType.Drag, true, 1);
            gameBoard.AllLockBoard(unlockPos2_2, false);
            blockMasking.ShowBlockMask(new Vector2(60f, 119f), 2);
            
            // Zeroes delayCongTextTime on InGameController before the last drag is made.
            Singleton<InGameController>.Instance.delayCongTextTime = 0f;
            
            fingerCo = RestartCo(fingerCo, tutoFinger.PlayDragFinger(shapeGenerator.shapePoss[2].position, new Vector2(60f, 115f)));
            while (gameBoard.tutoDragCount < 3)
                yield return null;
            
            blockMasking.HideBlockMask();
            // Locks the whole board again as soon as the third drag is counted.
            gameBoard.AllLockBoard(true);

            StopCoroutine(fingerCo);
            // Release is used here rather than StopTutoFinger, because neither the finger nor the
            // mask is used after this point.
            tutoFinger.Release();
            blockMasking.Release();
            yield return new WaitForSeconds(4f);


            //튜토리얼 끝 팝업 보여줌
            TutorialPopup tutoPopup = Singleton<PopupManager>.Instance.GetPopup(PopupType.TutorialPopup) as TutorialPopup;
            // A skip from the popup reaches OnPressedTutoDimming, which sets isSkip.
            tutoPopup.OnSkipPopup += OnPressedTutoDimming;
            Singleton<PopupManager>.Instance.ShowPopup(PopupType.TutorialPopup, false);
            // Each popup page stays up to five seconds. WaitFor returns early only after a skip,
            // and only while the popup reports isShown.
            yield return WaitFor(5f);
            tutoPopup.NextTutorial();
            yield return WaitFor(5f);
            Singleton<PopupManager>.Instance.PopHidePopup();

            textToast.Release();
            dimming.HideDimming();

            // The tutorial shapes are released and replaced with random ones, and the board is
            // unlocked, so normal play continues on the board as the tutorial left it.
            shapeGenerator.Release();
            shapeGenerator.InitRandomShapes();

            gameBoard.AllLockBoard(false);
            shapeGenerator.SetLockShapes(ShapeLockType.All, true, -1);
        }

        /// <summary>
        /// Shows startImage and shrinks it to 0.9 in 0.05 seconds. It then punches this
        /// controller's own transform by 0.2 over 0.3 seconds and snaps it back to scale one. After
        /// a one-second hold, it fades the image out over 0.3 seconds and hides it.
        /// </summary>
        IEnumerator StartIconShowAnimation()
        { 
            startImage.gameObject.SetActive(true);
                      
            Transform startImgTrs = startImage.transform;
            yield return startImgTrs
                .DOScale(0.9f, 0.05f)
                .SetEase(Ease.Linear)
                .WaitForCompletion();
            yield return transform.DOPunchScale(new Vector3(0.2f, 0.2f), 0.3f, 10).WaitForCompletion();
            transform.localScale = Vector3.one;
            
            yield return new WaitForSeconds(1f);
            yield return startImage.DOFade(0f, 0.3f).WaitForCompletion();
            startImage.gameObject.SetActive(false);
        }

        //튜토리얼의 Popup에서 튜토리얼이 취소 되야함
        public void OnPressedTutoDimming()
        {
            isSkip = true;
        }

        /// <summary>
        /// Set by the popup's skip and never cleared in this class. After one skip, the second
        /// WaitFor also ends as soon as the popup is shown.
        /// </summary>
        bool isSkip;

        // Ends after time seconds, or when the popup was skipped and is shown: while it opens,
        // the popup manager would drop the close that follows.
        IEnumerator WaitFor(float time)
        {
            PopupBase popup = Singleton<PopupManager>.Instance.GetPopup(PopupType.TutorialPopup);
            // Uses scaled Time.time, so the wait pauses while Main's OnHideUnity holds timeScale
            // at 0. For example, time 5 started at Time.time 12 ends at 17.
            float endTime = Time.time + time;
            while (Time.time < endTime && !(isSkip && popup.isShown))
                yield return null;
        }
    }
}
