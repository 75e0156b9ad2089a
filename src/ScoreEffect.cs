/*
 * Pops a "+score" box from zero to full size, then floats it up 100 units while fading it out. The
 * caller sets ShowScore and BgColor before PlayEffect.
 */
using System;
using DG.Tweening;
using FENLEVIA;
using UnityEngine;
using UnityEngine.UI;

public class ScoreEffect : EffectBase
{
    [SerializeField]
    private Text _scoreText;
    [SerializeField]
    private CanvasGroup _group;
    [SerializeField]
    private Image _boxBg;

    private Color _BgColor;
    private int _showScore;
    public int ShowScore
    {
        get => _showScore;
        set
        {
            _showScore = value;
            // For example, 150 displays as "+150".
            _scoreText.text = "+" + value.ToString();
        }
    }

    public Color BgColor
    {
        get => _BgColor;
        set
        {
            _BgColor = value;
            _boxBg.color = _BgColor;
        }
    }
    
    public override void PreInit()
    {
        base.PreInit();
    }

    public override void PlayEffect(Vector2 spawnPos, Quaternion rotation, Action<EffectInfo> OnComplete,
        EffectType effectType)
    {
        // Old tweens are killed, and alpha and scale reset, so a reused instance always starts
        // hidden at scale 0.
        transform.DOKill();
        _group.DOKill();
        _group.alpha = 1;
        transform.localScale = Vector2.zero;
        base.PlayEffect(spawnPos, rotation, OnComplete, effectType);
        // OutBack with an overshoot of 3 takes 0.5s, then the rise and the fade take 0.8s, 1.3s in
        // all, which matches GetEffectingTime.
        transform.DOScale(1, 0.5f).SetEase(Ease.OutBack, 3).OnComplete(() =>
        {
            transform.DOLocalMoveY(100, 0.8f).SetEase(Ease.Linear).SetRelative();
            _group.DOFade(0, 0.8f).SetEase(Ease.Linear);
        });
    }

    public override float GetEffectingTime()
    {
        return 1.3f;
    }
}
