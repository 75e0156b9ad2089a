/*
 * Gameplay scene that ties the scene's show and dismiss steps to the in-game controller and the
 * free-coin button. ShowWill prepares data, plays the entry animation and, on a first run, the
 * tutorial. ShowDone then starts play. The controller can also request a start or a reset through
 * its OnStartGameStartAni event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENLEVIA.Base;
using FENLEVIA.UI;
using FENLEVIA.Util;
using FENLEVIA.Logic;
using FENLEVIA.Tutorial;

namespace FENLEVIA.Scene
{
	public class InGameScene : SceneBase 
	{
		[SerializeField] private InGameController ingameController; 
		
		[SerializeField] private FreeCoinButton freeCoinButton; 

		private TutorialController tutorialController;
		
		private Coroutine startAniRoutine;

		private bool isTutorialPlayed = false;
		
		private bool _isShown;
		
		
		public override void PreInit()
		{
			base.PreInit();
			ingameController.PreInit();
			freeCoinButton.PreInit();

			// Subscribed once per PreInit call, so calling PreInit again adds a second handler.
			ingameController.OnStartGameStartAni += this.StartGame;
			
			_isShown = false;
		}
		
		// 등장 전
		public override IEnumerator ShowWill()
		{
			_isShown = false;
			
			AdManager.Instance.isShowBannerDuringBackground = true;
			AdManager.Instance.ShowBanner(true);
			
			// Read before the controller is set up. It is kept in isTutorialPlayed so ShowDone can
			// tell PlayGame that the tutorial just ran.
			bool isFirst = GameDataManager2.userInfo_Cache.isFirstTutorial.val;
			
			ingameController.InitData();
			ingameController.BeforeShow();

			yield return base.ShowWill();

			yield return ingameController.PlayShowAnimation();

			if (isFirst)
			{
				isTutorialPlayed = true;
				yield return ingameController.PlayTutorial();
			}
		}
		
		// 등장 완료
		public override void ShowDone()
		{
			base.ShowDone();
			
			_isShown = true;
			
			freeCoinButton.Init();
			
			ingameController.PlayGame(isTutorialPlayed);
			
			isTutorialPlayed = false;
		}
		
		public void StartGame(bool isReset = false)
		{
			if (isReset)
			{
				// On reset the show sequence runs again as a coroutine, and PlayGame is called
				// right away without waiting for it.
				startAniRoutine = RestartCo(startAniRoutine, ShowWill());	
			}
			
			_isShown = true;
			ingameController.PlayGame(false, isReset);
		}
		
		// 사라지기 완료
		public override void DismissDone()
		{
			base.DismissDone();
			
			ingameController.ReleaseGame(false);
			
			freeCoinButton.Release();
		}

		/// <summary>
		/// The pause popup opens only during live play: outside the tutorial, after the scene has
		/// finished showing, and before the game has ended.
		/// </summary>
		public override void OnPressedBackKey()
		{
			if (InGameData.Instance.isTutorial)
			{
				return;
			}

			if (!_isShown)
			{
				return;
			}
			
			if (InGameData.Instance.gameEndState != GameEndState.None)
			{
				return;
			}

			PopupManager.Instance.ShowPopup(PopupType.PausePopup);
		}
	}
}
