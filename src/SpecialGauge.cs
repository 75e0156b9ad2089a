/*
 * Animates the special gauge whenever InGameData reports a new count, with a shadow fill leading
 * the main fill. Reaching the maximum zeroes the count, flashes and empties the bar and fires the
 * controller's ability at the gauge's position. Values just below the maximum start a looping
 * pulse and particles, and BeforeShow returns every animated part to an empty, idle state.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using FENLEVIA;
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.Util;

public class SpecialGauge : MonoBehaviour
{
    [SerializeField]
    private Image _guageImage;

    [SerializeField]
    private Image _shadowGaugeImage;

    [SerializeField]
    Image _fadeImage;

    [SerializeField]
    Transform _effectTrs;

    [SerializeField]
    Transform _graphic;

    [SerializeField]
    ParticleSystem[] _almostParticles;

    [SerializeField]
    Image _almostEffectFade;
    
    /// <summary>
    /// Read once from GameSetting in PreInit; every fill ratio divides by it.
    /// </summary>
    private int _gaugeMax;

    public void PreInit()
    {
        _gaugeMax = SdbInstance<GameSetting>.Get().gaugeMax;
        // Each later gauge count notification from InGameData runs SetGaugeValue.
        InGameData.Instance.OnNotifyChangedSpecialGaugeCount += SetGaugeValue;
    }

    public void InitSpecialGauge(int initBreakLine)
    {
        SetGaugeValue(initBreakLine, false);
    }

    public void BeforeShow()
    {
        _guageImage.fillAmount = 0;
        _shadowGaugeImage.fillAmount = 0;
        // Each tween is killed before its value is reset, or the running tween would overwrite the
        // reset.
        _effectTrs.DOKill();
        _effectTrs.localScale = Vector2.zero;
        transform.DOKill();
        transform.localScale = Vector3.one;
        _graphic.DOKill();
        _graphic.localScale = Vector2.one;
        for (int i = 0; i < _almostParticles.Length; i++)
        {
            _almostParticles[i].gameObject.SetActive(false);
        }
        _fadeImage.DOKill();
        _fadeImage.color = new Color(1f, 1f, 1f, 0);
        _almostEffectFade.enabled = false;
    }

    public void Release()
    {

    }

    public void SetGaugeValue(int gaugeValue, bool isSound = true)
    {
        // Stops earlier fill tweens so a quick run of updates does not leave two tweens driving
        // one fill.
        _guageImage.DOKill();
        _shadowGaugeImage.DOKill();

        // FULL
        if (gaugeValue >= _gaugeMax)
        {

            // A full gauge sets SpecialDelay to 1.5, while the other branch only lifts it to at
            // least 0.5.
            InGameData.Instance.SpecialDelay = 1.5f;
            int leftGauge = 0;
            // The count is zeroed at once through the field, and again through the
            // SpecialGaugeCount property when the fill animation ends.
            InGameData.Instance.specialGaugeCount = leftGauge;

            transform.DOKill();
            transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            _graphic.DOKill();
            _graphic.localScale = Vector2.one;
            SetAlmostParticles(false);
            
            // The shadow fills first over 0.2 seconds, then the main fill runs to full over 0.3
            // seconds; a value above the maximum still shows a full bar because Image fill amount
            // is clamped to 0..1.
            _shadowGaugeImage.DOFillAmount((float)gaugeValue / _gaugeMax, 0.2f).OnComplete(() =>
            {
                _guageImage.DOFillAmount(1, 0.3f).OnComplete(() =>
                {
                    _fadeImage.color = Color.white;
                    _fadeImage.DOFade(0, 1);
                    _shadowGaugeImage.fillAmount = 0;
                    _guageImage.fillAmount = 0;
                    InGameData.Instance.SpecialGaugeCount = leftGauge;
                    Debug.Log("leftGauge: " + leftGauge);
                    Debug.Log("BOOM BLOCK!!");
                    Singleton<InGameController>.Instance.UseAbility(transform.position, 1f);

                    transform.DOScale(1, 0.1f).SetDelay(0.2f);
                });
            });
        }
        else
        {
            if (InGameData.Instance.SpecialDelay < 0.5f)
            {
                InGameData.Instance.SpecialDelay = 0.5f;
            }

            _shadowGaugeImage.DOFillAmount((float)gaugeValue / _gaugeMax, 0.2f).OnComplete(() =>
            {
                _guageImage.DOFillAmount((float)gaugeValue / _gaugeMax, 0.3f);
            });
            transform.DOScale(1.1f, 0.2f).OnComplete(() =>
            {
                transform.DOScale(1, 0.2f).SetDelay(0.2f);

                // ALMOST FINISH
                if (gaugeValue > 0 && _gaugeMax - gaugeValue < 3)
                {    
                    // Reached only for the last two values below the maximum, e.g. 8 and 9 when
                    // the maximum is 10: the graphic pulses to 0.95 scale and back without end and
                    // the particles start.
                    _graphic.DOKill();
                    _graphic.localScale = Vector2.one;
                    _graphic.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
                    SetAlmostParticles(true);
                }
                else
                {
                    _graphic.DOKill();
                    _graphic.localScale = Vector2.one;
                }
                    
            });
        }
    }

    /// <summary>
    /// 거품 파티클, 흔들림 처리
    /// </summary>
    private void SetAlmostParticles(bool isPlay = true)
    {
        _almostEffectFade.enabled = isPlay;

        for (int i = 0; i < _almostParticles.Length; i++)
        {
            if (isPlay)
            {
                _almostParticles[i].gameObject.SetActive(true);
                // Clear drops leftover particles so each start plays from empty.
                _almostParticles[i].Clear();
                _almostParticles[i].Play();
            }
            else
            {
                _almostParticles[i].gameObject.SetActive(false);
            }
        }
    }
}
