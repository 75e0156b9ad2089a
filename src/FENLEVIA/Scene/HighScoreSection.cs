/*
 * Plays the high-score reveal. ShowSection resets the score text and particles, restarts the "In"
 * animation and waits out its length. OnStartedScoreUpAnimation counts the text from 0 to the best
 * score over one second, then punches its scale. OnStartedParticle plays every particle system.
 */
using System.Collections;
using DG.Tweening;
using FENLEVIA.Base;
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Util;

namespace FENLEVIA.Scene
{
    [RequireComponent(typeof(Animator))]
    public class HighScoreSection : CanvasRootObject
    {
        [SerializeField] private Text _bestScoreText;
        [SerializeField] private ParticleSystem[] _pss;
        
        private Animator _animator;
        private const string AnimationIn = "In";

        private int _curBestScore;

        private int _currScore;

        public int CurrScore
        {
            get { return _currScore; }
            // The setter also writes the text, so the tween in OnStartedScoreUpAnimation updates
            // the label every frame.
            set
            {
                _currScore = value;
                _bestScoreText.text = value.ToString();
            }
        }

        public override void PreInit()
        {
            base.PreInit();
            _animator = GetComponent<Animator>();
            
            SetActiveCanvasGroup(false, 0f);
        }

        public IEnumerator ShowSection(int curBestScore)
        {
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.GameOverHighScore, 0f);
            
            _bestScoreText.text = "0";
            _curBestScore = curBestScore;
            
            
            foreach (var ps in _pss)
            {
                ps.Stop();
                ps.Clear();
            }

            _animator.enabled = true;
            // Normalized time 0 restarts the state from its beginning even if it is already
            // playing.
            _animator.Play(AnimationIn, -1, 0);
            
            //대기해주지 않으면 enble false 됨, 버그 걸림
            yield return null;
            yield return null;

            // The frames waited above let the animator enter the In state, so the length read here
            // belongs to that state.
            yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);

            yield return null;
        }

        public void OnStartedScoreUpAnimation()
        {
            CurrScore = 0;
            DOTween.To(() => CurrScore, x => CurrScore = x, _curBestScore, 1f)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    _bestScoreText.transform.DOPunchScale(new Vector3(.3f, .3f, .3f), 0.4f, 2, 0f);
                });
        }

        public void OnStartedParticle()
        {
            foreach (var ps in _pss)
            {
                ps.Play();
            }
        }
    }
}
