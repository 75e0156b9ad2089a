/*
 * End-of-game screen. ShowWill fills in the score and the best score and shrinks the side buttons
 * to zero. If the score equals or beats the best, it plays the high-score section first, may
 * prompt for a rating, then reveals the result group. The side buttons pop in once the banner area
 * reports it is done. Back, replay and home change scene and then request an interstitial ad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Util;
using FENLEVIA.Base;
using FENLEVIA.UI;
using FENLEVIA.Logic;
using DG.Tweening;
using VoxelBusters.NativePlugins;
using Random = UnityEngine.Random;

namespace FENLEVIA.Scene
{
	public class ResultScene : AnimatorScene
	{
		[SerializeField] private ResultBannerArea _resultBannerArea;
		
		[SerializeField] private Text scoreText;
		[SerializeField] private Text bestScoreText;
		
		[SerializeField] private Transform[] _sideTrss;
		[SerializeField] private ParticleSystem[] _resultTextParticles;
		
		[SerializeField] private HighScoreSection _highScoreGroup;
		[SerializeField] private CanvasGroup _resultGroup;

		private bool _isBest = false;
		private bool _isShown = false;
		
		
		public override void PreInit()
		{
			base.PreInit();
			
			_resultBannerArea.PreInit();
			_highScoreGroup.PreInit();
			
			_isShown = false;
			
			_resultGroup.alpha = 0;
		}
		
		// 등장 전
		public override IEnumerator ShowWill()
		{
			_isShown = false;
			
			scoreText.text = InGameData.Instance.Score.ToString();
			bestScoreText.text = GameDataManager2.userInfo_Cache.highScore.val.ToString();
			
			_resultBannerArea.InitResultBannerArea();

			// A tie counts as best: a score of 120 against a stored best of 120 plays the
			// high-score section.
			_isBest = InGameData.Instance.Score >= GameDataManager2.userInfo_Cache.highScore.val;

			foreach(Transform sideButton in _sideTrss)
			{
				// Kills running tweens, including the endless pulse on the play button, before
				// each button is shrunk to zero for the next pop-in.
				sideButton.DOKill();
				sideButton.localScale = Vector2.zero;
			}
			
			
			_resultGroup.alpha = 0;
			_highScoreGroup.SetActiveCanvasGroup(false,0);
			if (_isBest)
			{
				SetActiveCanvasGroup(true,0);
				_highScoreGroup.SetActiveCanvasGroup(true,0);
				// Waits for the whole high-score section before the rest of the result screen
				// appears.
				yield return _highScoreGroup.ShowSection(InGameData.Instance.Score);
				_highScoreGroup.SetActiveCanvasGroup(false,0);
			}
			
			Debug.Log("HHH: " + GameDataManager2.adInfo_Cache.gameEndCount.val);
			// Compares for equality, so the rating prompt appears only when the end count is
			// exactly 10.
			if (GameDataManager2.adInfo_Cache.gameEndCount.val == 10)
			{
				Singleton<NotificationManager>.Instance.TestRateApp();
			}
			
			Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ResultScene);
			_resultGroup.alpha = 1;
			
			yield return base.ShowWill();
		}
		
		// 숨기기 전
		public override IEnumerator DimissWill()
		{
			_isShown = false;
			_resultBannerArea.HideAll();
			
			yield return base.DimissWill();
		}
		
		// 등장 완료 
		public override void ShowDone()
		{
			base.ShowDone();
			
			_isShown = true;
		}

		/// <summary>
		/// Ignored until ShowDone; after that it acts as the home button.
		/// </summary>
		public override void OnPressedBackKey()
		{
			if (!_isShown)
			{
				return;
			}
			
			OnPressedHomeButton();
		}
		
		// 결과 배너 등장 시작
		public void OnStartedBannerAnimaton()
		{
			Debug.Log("ASDSAD");
			// Passes EndShowResultBanner as the completion callback, which brings in the side
			// buttons.
			_resultBannerArea.ShowResultBannerArea(this.EndShowResultBanner);
		}
		
		private void EndShowResultBanner(bool isShowBanner)
		{

			foreach (Transform sideButton in _sideTrss)
			{			
				if (sideButton.name == "PlayButton")
				{				
					// After a 0.5 s delay each button grows to full size over 0.3 s. The button
					// named PlayButton then pulses between 1 and 0.95 forever (-1 loops, yoyo)
					// until DOKill in ShowWill stops it.
					sideButton.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(() =>
						{
							sideButton.DOScale(0.95f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
						});
				}
				else
				{
					sideButton.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetDelay(0.5f);
				}
			}
		}

		public void OnPressedRankingButton()
		{
			GameServiceManager.Instance.ShowHighScoreRanking();
		}
		public void OnPressedRePlayButton()
		{
			GameSceneManager.Instance.ChangeScene(SceneType.InGameScene);
			
			AdManager.Instance.ShowInterstitial(InterPlacement.DefaultInter);
		}
		public void OnPressedHomeButton()
		{
			// Resets to false the flag the in-game scene set to true.
			AdManager.Instance.isShowBannerDuringBackground = false;
			
			GameSceneManager.Instance.ChangeScene(SceneType.TitleScene);

			AdManager.Instance.ShowInterstitial(InterPlacement.DefaultInter);
		}

		private void SetPlayParticle(bool isPlay = true)
		{
			foreach(ParticleSystem resultTextParticle  in _resultTextParticles)
			{
				// Clear and Stop empty each system first, so replaying does not add to particles
				// still alive.
				resultTextParticle.Clear();
				resultTextParticle.Stop();
				
				if (isPlay)
				{
					resultTextParticle.Play();	
				}
			}
		}

		public void OnStartedParticle()
		{
			SetPlayParticle();
		}
	}
}
