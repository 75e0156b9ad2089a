/*
 * Score result popup shown after a game. Init reads whether this run set a best score, titles the
 * panel to match and shows the crown only in that case. ShowPopup tweens the score from 0 to
 * InGameData.Score over 0.6 s, ending with a punch. In best-score mode it also plays the flower
 * and crown effects while isShown stays false. The buttons either reset the game and return to the
 * title with an interstitial ad, or restart the game.
 */
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class GameOverPopup : PopupBase
    {
        [SerializeField] private Text scoreNameText;
        [SerializeField] private Text scoreText;
        [SerializeField] private Transform crownTrs;
        [SerializeField] private ParticleSystem flowerParticle;
        [SerializeField] private ParticleSystem crownParticle;

        private bool isBestScoreMode;

        private int currScore;
        /// <summary>
        /// The setter also writes the label, which lets the DOTween getter/setter pair animate the
        /// displayed number.
        /// </summary>
        public int CurrScore
        {
            get
            {
                return currScore;
            }
            set
            {
                currScore = value;
                scoreText.text = value.ToString();
            }
        }

        public override void Init()
        {
            base.Init();

            isBestScoreMode = InGameData.Instance.isBestScore;
            scoreNameText.text = isBestScoreMode ? "NEW HIGH SCORE" : "SCORE";
            crownTrs.gameObject.SetActive(isBestScoreMode);

            CurrScore = 0;
        }

        public override void Release()
        {
            base.Release();
            ParticleStop(flowerParticle);
            ParticleStop(crownParticle);
        }

        public override IEnumerator ShowPopup()
        {
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ScoreText);

            DOTween.To(() => CurrScore, x => CurrScore = x, InGameData.Instance.Score, 0.6f).OnComplete(() =>
            {
                scoreText.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.4f, 2, 0);
            });
            yield return base.ShowPopup();

            Debug.Log("HHH: " + GameDataManager2.adInfo_Cache.gameEndCount.val);
            // The NotificationManager's TestRateApp call is made only when gameEndCount is exactly
            // 4.
            if (GameDataManager2.adInfo_Cache.gameEndCount.val == 4)
            {
                Singleton<NotificationManager>.Instance.TestRateApp();
            }


            if (isBestScoreMode)
            {
                isShown = false;

                Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ResultScene);

                var mainModule = flowerParticle.main;
                flowerParticle.gameObject.SetActive(true);
                flowerParticle.Play();
                // Set after Play, so the flower burst runs at triple speed during the 0.05 s crown
                // scale-up and then returns to normal speed.
                mainModule.simulationSpeed = 3;

                yield return crownTrs.DOScale(0.83f, 0.05f).WaitForCompletion();

                mainModule.simulationSpeed = 1;

                crownParticle.gameObject.SetActive(true);
                crownParticle.Play();
                yield return crownTrs.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.4f, 2, 0).WaitForCompletion();
                // The punch settles back to the 0.83 scale set above, so the crown is forced to
                // exactly 1 afterwards.
                crownTrs.localScale = Vector3.one;
            }
            isShown = true;
        }

        public override void OnPressedBackKey()
        {
            // The back key acts like GoHome, without the isShown check, and then calls the base
            // handler.
            ResetAndGoTitle();
            base.OnPressedBackKey();
        }

        public void OnPressedGameOverPopup(string stringButtonType)
        {
            if (!isShown)
                return;

            // The button passes an enum name as a string; Enum.Parse throws for a name that is not
            // in PausePopupButtonType.
            PausePopupButtonType buttonType = (PausePopupButtonType)System.Enum.Parse(typeof(PausePopupButtonType), stringButtonType);

            // The popup is hidden for every parsed button before the chosen action runs.
            Singleton<PopupManager>.Instance.PopHidePopup();

            switch (buttonType)
            {
                case PausePopupButtonType.GoHome:
                    ResetAndGoTitle();
                    break;

                case PausePopupButtonType.Reset:
                    Singleton<InGameController>.Instance.ResetGame();
                    break;//타이틀 or 다시하기
            }
        }

        private void ResetAndGoTitle()
        {
            Singleton<InGameController>.Instance.ResetAndSaveGame();
            Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.TitleScene);
            Singleton<AdManager>.Instance.ShowInterstitial(InterPlacement.DefaultInter);
        }

        private void ParticleStop(ParticleSystem ps)
        {
            ps.gameObject.SetActive(false);
        }
    }
}
