/*
 * Runs one in-game session from start to end. PreInit wires the areas, the board events and the
 * settings. InitData loads the saved game situation. BeforeShow and PlayShowAnimation slide the
 * areas into view, and PlayGame rebuilds the board and shapes from that saved situation. While
 * play goes on, the board's line-check and clear-animation events drive congratulation text, shape
 * unlocks and interstitials. A game over runs as a coroutine that ends either in a revive offer or
 * in the result scene. All of this shares gameSituation_Cache, the InGameData singleton and the
 * isReseted flag, and PreInit must run before InitData, which must run before PlayGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FENLEVIA.Sdb;
using FENLEVIA.Tutorial;
using FENLEVIA.UI;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// Singleton that sits between the board, the shape generator, the saved game situation and the
    /// ad, popup and sound managers.
    /// </summary>
    public class InGameController : Singleton<InGameController>
    {
        [SerializeField] private TopArea topArea;
        public GameBoard gameBoard;

        [SerializeField] private BottomArea bottomArea;

        public ShapeGenerator shapeGenerator;

        [SerializeField] private CongText congText;
        [SerializeField] private InGameButtonController buttonController;

        [SerializeField] private SpecialGauge _specialGauge;

        /// <summary>
        /// ResetGame invokes this directly with true, so a handler must be assigned before that
        /// call.
        /// </summary>
        public Action<bool> OnStartGameStartAni;

        /// <summary>
        /// Set true by PlayGame and false by ReleaseGame. Quit and pause handling use it to decide
        /// whether there is a running game to save.
        /// </summary>
        public bool isInit = false;

        /// <summary>
        /// True from BeforeShow until PlayShowAnimation finishes.
        /// </summary>
        public bool IsShowingAnimating { get; private set; }

        /// <summary>
        /// Loaded from the saved situation in InitData and written back in SaveInGameData, so the
        /// bomb cycle in UseAbility continues across sessions.
        /// </summary>
        public int spawnBoomCount { get; set; }

        private GameSetting gameSetting;
        private CommonSetting commonSetting;
        private GameSituation defaultGameSituation;
        /// <summary>
        /// Filled by InitData, overwritten field by field in SaveInGameData and reset by
        /// ResetAndSaveGame. PlayGame rebuilds the board from it.
        /// </summary>
        private GameSituation gameSituation_Cache;

        private UserInfo userInfo_Cache;
        /// <summary>
        /// In the shown code this is only read from the situation in InitData and written back
        /// unchanged in SaveInGameData.
        /// </summary>
        private int saveTotalLinesForStar;
        private int saveStar;

        /// <summary>
        /// Set by ResetAndSaveGame and cleared by SaveInGameData, PlayGame and ReleaseGame.
        /// ReleaseGame checks it so that a reset it follows is not saved a second time.
        /// </summary>
        private bool isReseted = false;
        /// <summary>
        /// GameOverRoutine polls this so the end sequence waits until the line-clear popups have
        /// finished.
        /// </summary>
        private bool isLineClearAnimating = false;

        /// <summary>
        /// Chosen in LineCheck and consumed by LineClearAnimationRoutine once the break animation
        /// has played.
        /// </summary>
        private CongTextType showCongTextType;

        /// <summary>
        /// Shape IDs newly unlocked by the latest LineCheck. Only the last one can produce a popup.
        /// </summary>
        private List<int> currUnlockShapeList = null;
        private ShapeData[] shapeDatas;
        /// <summary>
        /// Taken from the user info in InitData. New unlocks are appended to it and assigned back
        /// to the user info before saving.
        /// </summary>
        private List<int> unlockShapeList;
        private Coroutine gameOverRoutine;

        /// <summary>
        /// Consumed and cleared at the end of LineClearAnimationRoutine, so a requested
        /// interstitial only appears after a clear finishes.
        /// </summary>
        public bool WillInterShowIngame { get; set; } = false;
        /// <summary>
        /// False only when the loaded game had already reached GameEnd, so resuming such a game
        /// does not add to gameEndCount again.
        /// </summary>
        private bool isReviewCountUp;
        /// <summary>
        /// Seconds to wait before the congratulation text. It is reset to 0 after each use and in
        /// PlayGame.
        /// </summary>
        public float delayCongTextTime { get; set; }

        /// <summary>
        /// These are not serialized, so only code changes alter the bomb cycle in UseAbility.
        /// </summary>
        private int _boomRangeStartCount = 3;
        private int _boomRangeInterval = 6;
        public RectTransform canvas;


        /// <summary>
        /// PreInit must run before InitData and PlayGame, which depend on the settings, caches and
        /// default situation it fills. Event handlers are added with +=.
        /// </summary>
        public void PreInit()
        {
            gameSetting = SdbInstance<GameSetting>.Get();

            commonSetting = SdbInstance<CommonSetting>.Get();
            
            InGameData.Instance.PreInitInGameData(gameSetting.gameScoreSetting, topArea, commonSetting.interIntervalStartInGame, commonSetting.interIntervalInGame);

            // Every change-count notification writes the whole game situation to disk.
            InGameData.Instance.OnNotifyChangedChangeCount += SaveInGameData;

            topArea.PreInit();
            gameBoard.PreInit();
            bottomArea.PreInit();
            congText.PreInit();
            _specialGauge.PreInit();

            // The board reports the number of cleared lines here before the clear animation, so
            // the congratulation type and unlocks are known when the animation ends.
            gameBoard.OnCheckGetStar += LineCheck;
            gameBoard.OnStartClearAnimation += LineClearAnimationRoutine;

            currUnlockShapeList = new List<int>();

            shapeDatas = SdbInstance<ShapeArray>.Get().shapes;

            userInfo_Cache = GameDataManager2.userInfo_Cache;

            defaultGameSituation = new GameSituation();
            // A fresh situation built from the configured change count. InitData hands it to the
            // data manager as the default value.
            defaultGameSituation.ResetGameSituation(gameSetting.changeCount);

            // The final anchors come from the scene layout. They must be read here, before
            // BeforeShow moves the areas off screen, or PlayShowAnimation would tween back to the
            // off-screen positions.
            topAreaEndAnchorY = topArea.GetComponent<RectTransform>().anchoredPosition.y;
            bottomAreaEndAnchorY = bottomArea.GetComponent<RectTransform>().anchoredPosition.y;
           
        }

        private float topAreaEndAnchorY;
        private float bottomAreaEndAnchorY;

        public void InitData()
        {

            gameSituation_Cache = GameDataManager2.Instance.InitData<GameSituation>(DataType.GameSituation, defaultGameSituation);
            saveTotalLinesForStar = gameSituation_Cache.totalLinesForStar.val;
            spawnBoomCount = gameSituation_Cache.spawnBoomCount.val;
            unlockShapeList = userInfo_Cache.unblockIdList;
            saveStar = userInfo_Cache.star.val;
            // The top area starts from the stored high score and the score of the saved game.
            topArea.InitTopArea(userInfo_Cache.highScore.val, gameSituation_Cache.saveInGameData.currScore);

            gameBoard.InitBeforeAnimation();
        }


        /// <summary>
        /// Puts each area at its start point for the entrance animation: the top area one height
        /// above, the board 1200 units to the left and the bottom area 400 units below.
        /// </summary>
        public void BeforeShow()
        {
            RectTransform topAreaTrs = topArea.GetComponent<RectTransform>();
            RectTransform bottomAreaTrs = bottomArea.GetComponent<RectTransform>();
            RectTransform gameBoardTrs = gameBoard.GetComponent<RectTransform>();

            topAreaTrs.anchoredPosition = new Vector2(0, topAreaTrs.sizeDelta.y);
            gameBoardTrs.localPosition = new Vector2(-1200, gameBoardTrs.localPosition.y);
            bottomAreaTrs.anchoredPosition = new Vector2(0, -400);

           _specialGauge.BeforeShow();

            IsShowingAnimating = true;
           
        }

        /// <summary>
        /// The top and bottom areas move together, since only the bottom tween is awaited and both
        /// last 0.3 s. Then the board slides in and a 0.2 s pause follows, about 0.8 s in all
        /// before the flags clear.
        /// </summary>
        public IEnumerator PlayShowAnimation()
        {
            gameBoard.isBoardAnimating = true;
            gameBoard.ActivateAllBlock(true, 0, true);

            RectTransform topAreaTrs = topArea.GetComponent<RectTransform>();
            RectTransform bottomAreaTrs = bottomArea.GetComponent<RectTransform>();
            RectTransform gameBoardTrs = gameBoard.GetComponent<RectTransform>();

            topAreaTrs.DOAnchorPosY(topAreaEndAnchorY, 0.3f).SetEase(Ease.OutBack);
            yield return bottomAreaTrs.DOAnchorPosY(bottomAreaEndAnchorY, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();

            yield return gameBoardTrs.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();

            yield return new WaitForSeconds(0.2f);

            gameBoard.isBoardAnimating = false;
            IsShowingAnimating = false;
        }

        private bool isPlayedTuto = false;

        /// <summary>
        /// PlayGame restores in-game data first, then the board, then the bottom shapes.
        /// CheckGameOver runs only after the shapes exist, because it tests them against the
        /// restored board.
        /// </summary>
        public void PlayGame(bool isTutorialPlayed, bool isReset = false)
        {
            isInit = true;

            InGameData.Instance.ResetInGameData(gameSituation_Cache.saveInGameData);
            
            GameDataManager2.Instance.SaveCache(DataType.AdInfo);
            // A tutorial played just before this game hides the best-score banner for it. The flag
            // is consumed here.
            if(isPlayedTuto)
            {
                InGameData.Instance.isShowBestScore = false;
            }
            isPlayedTuto = false;
            // Restores the special-block cycle from the saved next-line dictionary, so special
            // blocks keep their spacing after a reload.
            gameSetting.ResetspecialBlockCycle(gameSituation_Cache.nextLineDic);

            gameBoard.InitGameBoard(gameSituation_Cache.boardData);
            bottomArea.InitBottomArea(gameSituation_Cache.shapeDataList.ToArray(),
                gameSituation_Cache.saveInGameData.leftChangeItemCount,
                gameSituation_Cache.ignoreBlockIdList);
            gameBoard.CheckGameOver( shapeGenerator.shapeList.ToArray(), false);
            _specialGauge.InitSpecialGauge(gameSituation_Cache.saveInGameData.specialGaugeCount);
            isReseted = false;
            isLineClearAnimating = false;

            WillInterShowIngame = false;

            showCongTextType = CongTextType.None;

            delayCongTextTime = 0;

            // Puts all shapes back in the state that GameOverRoutine restores at its end. That
            // routine sets them to false while it runs.
            shapeGenerator.SetLockShapes(ShapeLockType.All, true, -1);

            isReviewCountUp = gameSituation_Cache.saveInGameData.gameEndState != GameEndState.GameEnd;

            // A saved game that had already reached an end state resumes its end sequence instead
            // of continuing play.
            if(gameSituation_Cache.saveInGameData.gameEndState != GameEndState.None)
                OnGameOver();
        }
        
        /// <summary>
        /// Acts only when the app had lost focus, and consumes that flag. It returns true when the
        /// interstitial was handed to the ad manager, or when ads are turned off by the -1
        /// interval, and false for a score of 0, the tutorial or an ended game.
        /// </summary>
        private bool ShowCheckInterstitial(bool isPlayedTuto)
        {
            Debug.Log("[RK] SHOW CHECK INTER~~");

            AdInfo adInfo_cache =  GameDataManager2.adInfo_Cache;
            if(adInfo_cache.isFocusOuted.val)
            {
                adInfo_cache.isFocusOuted.val = false;
                if(InGameData.Instance.gameEndState == GameEndState.None && !isPlayedTuto)
                {
                    if(InGameData.Instance.Score == 0)
                    {
                        return false;
                    }

                    //고정 인터 간격 -1일 경우 전면 미사용
                    if(commonSetting.ingameInsterstitialMinInterval == -1)
                        return true;

                    DateTime outTime = adInfo_cache.outDateTime.val;
                    AdManager.Instance.ShowInterstitial(outTime, commonSetting.ingameInsterstitialMinInterval);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Offers the coin-reward popup only at the start of a game (score 0), outside the
        /// tutorial, and once the stored time has passed. With an interval of 6 and a popup at
        /// 10:00, the next is allowed after 16:00.
        /// </summary>
        private void CheckCoinEventPopup(bool isTutorialPlayed)
        {
            AdInfo adInfo_cache =  GameDataManager2.adInfo_Cache;
            DateTime currTime = DateTime.Now;

            //튜툐일 경우
            if(isTutorialPlayed)
                return;

            //팝업조건 1. 게임중 2. 코인광고 레디 상태 3. 코인광고 시간조건
            if(InGameData.Instance.Score > 0)
                return;

            if(!AdManager.Instance.IsRewardedVideoReady(RewardPlacement.CoinRewardx2))
                return;
            
            DateTime saveTime = adInfo_cache.coinAdPopupTime.val;
            if(currTime > saveTime && AdManager.Instance.IsRewardedVideoReady(RewardPlacement.CoinRewardx2))
            {
                Debug.Log("[RK] SHOW EVENT POPUP!!");
                adInfo_cache.coinAdPopupTime.val = DateTime.Now.AddHours(commonSetting.coinEventHourInterval);
                PopupManager.Instance.ShowPopup(PopupType.CoinEventAdPopup, true);
            }
        }

        /// <summary>
        /// PlayTutorial disables the buttons and the back key, instantiates the tutorial prefab
        /// under this object and waits one frame before running its routine. Afterwards it destroys
        /// the tutorial, restores input and saves that the first tutorial is done. isPlayedTuto
        /// makes the next PlayGame hide the best-score banner.
        /// </summary>
        public IEnumerator PlayTutorial()
        {
            //튜토리얼 재생
            buttonController.SetInteratableButton(false);

            TutorialController tutoPrefab = Resources.Load<TutorialController>("InGame/Tutorial");
            TutorialController tutorialController = UnityEngine.Object.Instantiate(tutoPrefab, this.transform, false);
            tutorialController.InitTutorialController(gameBoard, shapeGenerator);

            isPlayedTuto = true;
            BackKeyManager.Instance.isEnable = false;
            InGameData.Instance.isTutorial = true;
            yield return null;
            yield return tutorialController.PlayTutorialRoutine();

            UnityEngine.Object.DestroyObject(tutorialController.gameObject);
            tutorialController = null;
            
            buttonController.SetInteratableButton(true);

            InGameData.Instance.isTutorial = false;
            BackKeyManager.Instance.isEnable = true;

            //클리어
            GameDataManager2.userInfo_Cache.isFirstTutorial.val = false;
            GameDataManager2.Instance.SaveCache(DataType.UserInfo);
        }

        /// <summary>
        /// ReleaseGame stops the three stored coroutines so none of them touches released
        /// components, then saves or resets before releasing the areas.
        /// </summary>
        public void ReleaseGame(bool isReset = false)
        {
            isInit = false;

            Debug.Log("RELEASE GAME: " + isReseted + ", isRESET: " + isReset);

            if(congTextCo != null)
            {
                StopCoroutine(congTextCo);
                congTextCo = null;
            }
            if(LineClearCo != null)
            {
                StopCoroutine(LineClearCo);
                LineClearCo = null;
            }
            if(gameOverRoutine != null)
            {
                StopCoroutine(gameOverRoutine);
                gameOverRoutine = null;
            }
			
            // Right after ResetAndSaveGame the fresh situation is already on disk, so saving again
            // would overwrite it with the finished board.
            if (isReseted)
                isReseted = false;
            else
            {
                if(isReset)
                    ResetAndSaveGame();
                else
                    SaveInGameData();
            }
            
            topArea.Release();
            gameBoard.Release();
            bottomArea.Release();
            congText.Release();
            _specialGauge.Release();
        }

        /// <summary>
        /// 고스판 외부 호출하제 말것.
        /// </summary>
        /// <param name="foreceEnd"></param>
        public void OnGameOver(bool foreceEnd = false, bool isPopupRespone = false)
        {
            gameOverRoutine = StartCoroutine(GameOverRoutine(foreceEnd, isPopupRespone));
        }

        /// <summary>
        /// 게임오버시에 호출됨.
        /// </summary>
        private IEnumerator GameOverRoutine(bool foreceEnd, bool isPopupRespone)
        {
            buttonController.SetInteratableButton(false);

            GameEndState gameEndState = GameEndState.None;
            shapeGenerator.SetLockShapes(ShapeLockType.All, false, -1);
            
            if(foreceEnd)
            {
                // A forced end marks the game as counted in InGameData.
                InGameData.Instance.isCounted = true;
            }
            if (!InGameData.Instance.isReviveRespone)
            {
                gameEndState = GameEndState.ReviveBoard;
            }
            else
            {
                gameEndState = GameEndState.GameEnd;

                bottomArea.OnGameEnd();
                topArea.OnGameEnd();
            }
            InGameData.Instance.gameEndState = gameEndState;

            //라인 제거 연출 작동
            while(isLineClearAnimating)
                yield return null;

            switch(gameEndState)
            {
                case GameEndState.EndCount:
                    bottomArea.OnGameOver();
                    break;
                case GameEndState.GameEnd:
                    // When the end comes from a popup response, the block-crumbling effect is
                    // skipped.
                    if (!isPopupRespone)
                    {
                        //라스트 게임의 경우의 파괴 연출
                        SoundManager.Instance.PlayEffect(EffectSound.GameOver);
                        yield return gameBoard.ActivateAllBlockEach(false, 0.07f, 0.9f);
                        yield return shapeGenerator.ActivateAllBlockEach(false, 0.9f);
                    }
                    //잠시 대기후...
                    yield return new WaitForSeconds((InGameData.Instance.isReviveRespone) ? 0.5f : 1.5f);

                    //팝업 체크..
                    if(isReviewCountUp)
                    {
                        // Counts finished games for the ad data, except for a game that was loaded
                        // already ended.
                        GameDataManager2.adInfo_Cache.gameEndCount.val += 1;
                        GameDataManager2.Instance.SaveCache(DataType.AdInfo);
                        OnGameEnd(false);
                    }
                    else
                    {
                        OnGameEnd(false);
                    }

                    break;
                case GameEndState.ReviveBoard:
                    SoundManager.Instance.PlayEffect(EffectSound.GameOver);
                    yield return gameBoard.ActivateAllBlockEach(false, 0.07f, 0.9f);
                    yield return shapeGenerator.ActivateAllBlockEach(false, 0.9f);
                    yield return new WaitForSeconds(0.5f);
                    // A popup still up (a shape unlock closes itself) would close the revive offer as its own.
                    while (PopupManager.Instance.popupStack.Count > 0)
                        yield return null;
                    OnGameEnd(true);
                    break;
            }
            
            shapeGenerator.SetLockShapes(ShapeLockType.All, true, -1);
            buttonController.SetInteratableButton(true);
        }

        /// <summary>
        /// OnGameEnd either asks for a revive through the popup, or reports the score, releases
        /// with a reset (clearing the saved situation and saving the best score) and moves to the
        /// result scene.
        /// </summary>
        private void OnGameEnd(bool isReviveAsk)
        {
            bottomArea.OnCounterEnd();

            if(isReviveAsk)
                PopupManager.Instance.ShowPopup(PopupType.GameOverAdPopup);
            else
            {
                GameServiceManager.Instance.ReportHighScore(InGameData.Instance.Score);
                ReleaseGame(true);
                GameSceneManager.Instance.ChangeScene(SceneType.ResultScene);
            }
        }

        /// <summary>
        /// ResetGame reports the score, discards the saved situation through ReleaseGame(true),
        /// restarts through the start-animation handler and shows an interstitial.
        /// </summary>
        public void ResetGame()
        {
            GameServiceManager.Instance.ReportHighScore(InGameData.Instance.Score);
            ReleaseGame(true);
            OnStartGameStartAni(true); //옛날 느낌 인터 광고

            AdManager.Instance.ShowInterstitial(InterPlacement.DefaultInter); //새로 넣은 인터 광고
        }

        private Coroutine LineClearCo;
        /// <summary>
        /// Stops any running clear animation before starting a new one, so the two never overlap.
        /// </summary>
        public void LineClearAnim()
        {
            LineClearCo = RestartCo(LineClearCo, LineClearAnimationRoutine());
        }

        private Coroutine congTextCo;
        /// <summary>
        /// LineClearAnimationRoutine locks the back key during the break animation, then updates
        /// the score display from lastScore to the current score. After that it shows
        /// congratulation text and an unlock popup, then a pending interstitial.
        /// </summary>
        public IEnumerator LineClearAnimationRoutine()
        {
            BackKeyManager.Instance.isEnable = false;
            isLineClearAnimating = true;

            yield return gameBoard.PlayBoardAnimation(BoardActionAni.BreakBlock);

            BackKeyManager.Instance.isEnable = true;
            topArea.SetScore(InGameData.Instance.Score, false,false,InGameData.Instance.lastScore);
            InGameData.Instance.lastScore = InGameData.Instance.Score;

            if(showCongTextType != CongTextType.None &&
                InGameData.Instance.gameEndState == GameEndState.None)
            {
                if(showCongTextType == CongTextType.HighScore)
                {
                    // The high-score banner is shown once per game: after this, LineCheck no
                    // longer chooses HighScore.
                    InGameData.Instance.isShowBestScore = false;
                }

                yield return new WaitForSeconds(delayCongTextTime);
                delayCongTextTime = 0f;

                congTextCo = RestartCo(congTextCo, congText.ShowCongText(showCongTextType));

                yield return new WaitForSeconds(0.4f);
            }


            //샵 유니크 검사..
            if(currUnlockShapeList.Count > 0)
            {
                // Only the most recent unlock is considered. With [5, 7], shape 7 is checked; if 7
                // is in the ignore list, no popup appears and 5 is not used instead.
                int checkShapeID = currUnlockShapeList[currUnlockShapeList.Count - 1];

                //무시할 블록 출력
                bool isPass = true;
                foreach(int ignoreShapeID in gameSetting.ignoreUnlockIds)
                {
                    if(ignoreShapeID == checkShapeID)
                    {
                        isPass = false;
                        break;
                    }
                }
                if(isPass)
                {
                    InGameData.Instance.unlockShowShapeID = checkShapeID;
                    PopupManager.Instance.ShowPopup(PopupType.ShapeUnlockPopup);
                }
                    
            }
            

            isLineClearAnimating = false;

            Debug.Log("[RK] WILL INTER SHOW(LINE)!!: " + WillInterShowIngame);
             if(WillInterShowIngame)
                 AdManager.Instance.ShowInterstitial(InterPlacement.DefaultInter);

            WillInterShowIngame = false;



        }

        /// <summary>
        /// Each later test overrides the earlier ones, so HighScore wins over Common. For example,
        /// 3 lines with oneShotLines_cong at 3 give Common, but if the score also passes an unshown
        /// high score, the result is HighScore. In the tutorial the type is still set, but the
        /// unlock scan is skipped.
        /// </summary>
        public void LineCheck(int clearLines)
        {
            showCongTextType = CongTextType.None;
            if(clearLines >= gameSetting.oneShotLines_cong)
            {
                showCongTextType = CongTextType.Common;
            }

            //이 줄에 특수한 블록이 있다면 칭찬~ 콜~
            if(gameBoard.specialBlockCount >= 1)
            {
                showCongTextType = CongTextType.Common;
            }
            
            //클리어~~
            if(gameBoard.IsClear())
            {
                showCongTextType = CongTextType.Common;
            }
            
            //베스트 스코어!
            if(!InGameData.Instance.isTutorial && InGameData.Instance.isShowBestScore && InGameData.Instance.Score > userInfo_Cache.highScore.val)
            {
                showCongTextType = CongTextType.HighScore;
            }

            //튜툐 중일 경우 리턴..
            if(InGameData.Instance.isTutorial)
                 return;
            //unlock 됬는지 확인.    
            currUnlockShapeList.Clear();
            // Shapes with requireLine 0 never unlock here. A shape with requireLine 50 unlocks
            // when BreakLineCount reaches 50 or more, and it is then in unlockShapeList, so later
            // checks skip it. Each new unlock saves the user info at once.
            for(int i=0;i<shapeDatas.Length; ++i)
            {
                if(shapeDatas[i].requireLine == 0)
                    continue;

                if(InGameData.Instance.BreakLineCount >= shapeDatas[i].requireLine)
                {
                    int shapeID = shapeDatas[i].shapeId;
                    if(!unlockShapeList.Contains(shapeID))
                    {
                        Debug.Log("ADD!, " + shapeID + ", currLine: " + InGameData.Instance.BreakLineCount);
                        currUnlockShapeList.Add(shapeID);
                        unlockShapeList.Add(shapeID);
                        userInfo_Cache.unblockIdList = unlockShapeList;
                        GameDataManager2.Instance.SaveCache(DataType.UserInfo);
                    }
                }
            }
        }

        /// <summary>
        /// SaveInGameData snapshots the board, the shapes, the in-game data, the ignore list, the
        /// special-line cycle and the counters, then writes the situation as JSON. Clearing
        /// isReseted lets the next ReleaseGame save again.
        /// </summary>
        public void SaveInGameData()
        {
            //튜토리얼일 경우 저장 안됨
            if(InGameData.Instance.isTutorial)
            {
                return;
            }

            gameSituation_Cache.boardData = gameBoard.GetSaveBoardData();
            gameSituation_Cache.shapeDataList = shapeGenerator.GetSaveShapeData();
     
            gameSituation_Cache.saveInGameData = InGameData.Instance.GetSaveInGameData();
            gameSituation_Cache.ignoreBlockIdList = shapeGenerator.blockIgnoreList;

            gameSituation_Cache.nextLineDic = gameSetting.GetSpecialNextClearLine();
            gameSituation_Cache.totalLinesForStar.val = saveTotalLinesForStar;
            gameSituation_Cache.spawnBoomCount.val = spawnBoomCount;

            GameDataManager2.Instance.SaveDataToJson<GameSituation>(DataType.GameSituation, gameSituation_Cache);
            isReseted = false;
        }

        #region PlayerLife

        /// <summary>
        /// Unity quit message. It always records the focus-out flag and the time for interstitial
        /// timing, but saves the game only while one is running.
        /// </summary>
        public void OnApplicationQuit()
        {
            
            GameDataManager2.adInfo_Cache.isFocusOuted.val = true;
            GameDataManager2.adInfo_Cache.outDateTime.val = DateTime.Now;
            GameDataManager2.Instance.SaveCache(DataType.AdInfo);
            
            if(!isInit)
                return;
            SaveInGameData();
        }

        /// <summary>
        /// Unity pause message: true on pause, false on resume. It returns early while a reward
        /// video is shown, so the video's own pause is not treated as leaving the app.
        /// </summary>
        public void OnApplicationPause(bool isFocusOut)
        {
            if(AdManager.Instance.isRewardVideoShown)
                return;

            if(GameDataManager2.adInfo_Cache == null)
                return;

            if(isFocusOut)
            {
                GameDataManager2.adInfo_Cache.isFocusOuted.val = isFocusOut;
                GameDataManager2.adInfo_Cache.outDateTime.val = DateTime.Now;
                GameDataManager2.Instance.SaveCache(DataType.AdInfo);
            }



            // When no game is running and the app resumes, this returns before clearing the flag,
            // so the focus-out flag set on pause stays true.
            if(!isInit && !isFocusOut)
                return;
            GameDataManager2.adInfo_Cache.isFocusOuted.val = isFocusOut;
            GameDataManager2.Instance.SaveCache(DataType.AdInfo);

            if(!isInit)
                return;

            if(isFocusOut)
            {
                SaveInGameData();
            }
            else
            {
                // On resume during live play, the ad manager decides from the leave time and the
                // minimum interval whether to show an interstitial. An interval of -1 turns this
                // off.
                if(InGameData.Instance.gameEndState == GameEndState.None)
                {

                    DateTime outTime = GameDataManager2.adInfo_Cache.outDateTime.val;
                    //고정 인터 간격 -1일 경우 전면 미사용
                    if(commonSetting.ingameInsterstitialMinInterval == -1)
                        return;

                    AdManager.Instance.ShowInterstitial(outTime, commonSetting.ingameInsterstitialMinInterval);
                }
            }
            
        }
        #endregion


        #region 데이터 저장.

        /// <summary>
        /// Chooses between saving the current snapshot and discarding it for a fresh situation.
        /// </summary>
        private void SaveGame(bool gameEnd)
        {
            

            if(!gameEnd)
            {
                SaveInGameData();
            }
            else
            {
                ResetAndSaveGame();
            }
        }


        #endregion

        #region 기타함수

        /// <summary>
        /// Replaces the cached situation with a fresh one built from the change count, writes it
        /// and stores the best score. isReseted then stops the following ReleaseGame from saving
        /// the old board over it.
        /// </summary>
        public void ResetAndSaveGame()
        {
            Debug.Log("RESET AND SAVE");
            gameSituation_Cache.ResetGameSituation(gameSetting.changeCount);
            GameDataManager2.Instance.SaveDataToJson<GameSituation>(DataType.GameSituation, gameSituation_Cache);

            topArea.SaveBestScore();
            
            isReseted = true;
        }

        public void OnPauseTimer(bool isPause)
        {
            if(!isInit)
                return;
              
        }

        /// <summary>
        /// Brings blocks and shapes back with a 0.2 s delay and returns the end state to None, so
        /// congratulation text works again. It saves at once so that quitting after a revive
        /// resumes the revived board.
        /// </summary>
        public void OnReviveBoard()
        {
            gameBoard.ActivateAllBlock(true, 0.2f, false);
            shapeGenerator.ActivateAllBlock(true, 0.2f);
            InGameData.Instance.gameEndState = GameEndState.None;
            shapeGenerator.SetLockShapes(ShapeLockType.All, true, -1);
            gameBoard.ReviveBoard();
            bottomArea.GetChangeItem().StartImpactIconCo();
            SaveInGameData();
        }

        /// <summary>
        /// Stops the given coroutine, then starts the new one and returns its handle, or null when
        /// startCo is null. Clearing stopCo only changes the local copy; callers must store the
        /// return value.
        /// </summary>
        private Coroutine RestartCo(Coroutine stopCo, IEnumerator startCo)
        {
            if(stopCo != null)
            {
                StopCoroutine(stopCo);
                stopCo = null;
            }
            if(startCo != null)
            {
                return StartCoroutine(startCo);
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Turns one board cell into a bomb that flies in from startWorldPos. In the tutorial the
        /// cell is always (2,3), so the step is predictable; otherwise a random normal block is
        /// picked. A lookup that throws or finds no block aborts without spawning.
        /// </summary>
        public void UseAbility(Vector2 startWorldPos, float moveTime = 1.0f)
        {
            IntVec2 randPos = new IntVec2(0,0);
            Vector2 boardWorldPos = new Vector2(0,0);
            OnBoardBlock getBlock = null;

            try{
            if(InGameData.Instance.isTutorial)
            {
                randPos = new IntVec2(2,3);
                boardWorldPos = gameBoard.GetBoardTrsPosByPos(randPos);
                getBlock = gameBoard.GetBlockByOnBoard(randPos);
            }
            else
            {
                randPos = gameBoard.GetRandomPosByNormalBlock();
                boardWorldPos = gameBoard.GetBoardTrsPosByPos(randPos);
                getBlock = gameBoard.GetBlockByOnBoard(randPos);
            }
            }catch{
                Debug.Log("CATCH!!");
                return;
            }
            
            if(getBlock == null)
            {
                Debug.Log("NULL!!");
                return;
            }

            //보드의 블록 준비.
            OnBlockType blockType = OnBlockType.BoomBlock;
            // Each spawned bomb is counted first; the third spawn and every sixth one after
            // it become a range bomb. With start 3 and interval 6, counts 3, 9, 15 and 21 give
            // BoomRangeBlock, while 4, 8 and 10 give BoomBlock. Counts below 3 are always a plain
            // bomb. The tutorial's bomb is not counted, as nothing of its round is kept.
            if(!InGameData.Instance.isTutorial)
                spawnBoomCount++;
            int spawnCount = InGameController.Instance.spawnBoomCount;
            if(spawnCount == _boomRangeStartCount)
            {
                blockType = OnBlockType.BoomRangeBlock;
            }
            else if(spawnCount > _boomRangeStartCount && (spawnCount - _boomRangeStartCount) % _boomRangeInterval == 0)
            {
                blockType = OnBlockType.BoomRangeBlock;
            }

            gameBoard.ReplaceBlock(blockType, randPos);
            OnBoardBlock getBomb = gameBoard.GetOnBoardBlock(blockType);
            IShowingBlock useBlock = getBomb as IShowingBlock;

            getBomb.transform.position = startWorldPos;
            // The bomb takes the target block's shape ID and background sprite.
            getBomb.InitOnBoardBlock(getBlock.shapeID, getBlock.blockBG.sprite);

            useBlock.ShowWill();
            SoundManager.Instance.PlayEffect(EffectSound.SpawnBoomBlock_1);
            // X eases over moveTime and Y over moveTime + 0.2 s (1.0 s and 1.2 s by default), so
            // the bomb arcs and lands when the Y tween ends. The replace animation and the second
            // sound wait for that.
            getBomb.transform.DOMoveX(boardWorldPos.x, moveTime).SetEase(Ease.OutQuad);
            getBomb.transform.DOMoveY(boardWorldPos.y, moveTime + 0.2f).SetEase(Ease.InBack).OnComplete(() => {
                SoundManager.Instance.PlayEffect(EffectSound.SpawnBoomBlock_2);
                gameBoard.PlayReplaceBlockAni(getBomb, randPos, false);
                useBlock.ShowDone();
            });

            
        }
    }
}
