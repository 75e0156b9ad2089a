/*
 * Shop button for a free coin rewarded video. PreInit sets the reward label and, if the ad
 * listener exists, subscribes to availability and reward events. Each event rechecks whether the
 * coin-reward video is ready and recolours the button. Init reapplies the last known state, and
 * pressing the button shows the video.
 */
using FENLEVIA;
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.UI;
using FENLEVIA.Util;

public class FreeShopCoinButton : MonoBehaviour
{
    [SerializeField] private Text _freeAdText;
    [SerializeField] private Image _buttonBg;
    [SerializeField] private Image _arrowBg;
    [SerializeField] private Image _adIcon;
    
    [SerializeField] private Image _coinIcon;
    [SerializeField] private Sprite _enableCoinSpr;
    [SerializeField] private Sprite _disableCoinSpr;
    
    private Button _button;

    private CommonSetting _commonSetting;

    private bool _isAvailableVideo;
    
    public void PreInit()
    {
        _button = GetComponent<Button>();
        // Starts disabled; it becomes true only after an availability or reward event reports a
        // ready video.
        _isAvailableVideo = false;
        _commonSetting = SdbInstance<CommonSetting>.Get();
        
        _freeAdText.text = "+" + _commonSetting.adReward;

        // Without a listener at pre-init the button gets no events and stays disabled.
        if (Singleton<AdManager>.Instance.adListener != null)
        {
            Singleton<AdManager>.Instance.adListener.OnChangedRewardAvailablity += OnChangeRewardVideoAvailablity;
            Singleton<AdManager>.Instance.adListener.OnRewardCoin += OnRewardCoinEvent;
        }
    }

    public void Init()
    {
        SetEnableButton(_isAvailableVideo);
    }

    public void OnChangeRewardVideoAvailablity(bool availablity)
    {
        // A true availability is still confirmed against the CoinReward placement; false disables
        // the button without asking.
        _isAvailableVideo = availablity
            ? Singleton<AdManager>.Instance.IsRewardedVideoReady(RewardPlacement.CoinReward)
            : false;
            
        SetEnableButton(_isAvailableVideo);
    }

    public void OnRewardCoinEvent()
    {
        _isAvailableVideo = Singleton<AdManager>.Instance.IsRewardedVideoReady(RewardPlacement.CoinReward);
        SetEnableButton(_isAvailableVideo);
    }

    public void OnPressedCoinButton()
    {
        Singleton<AdManager>.Instance.ShowRewradVideo(RewardPlacement.CoinReward);
    }

    public void SetEnableButton(bool enable)
    {
        // Each element swaps between an enabled and a disabled colour set, and the coin icon swaps
        // sprite.
        _buttonBg.color = enable ? GameUtil.HexToColor("5baa82") : GameUtil.HexToColor("d3c6a7");
        _arrowBg.color = enable ? GameUtil.HexToColor("3c875e") : GameUtil.HexToColor("b2a384");
        _adIcon.color = enable ? GameUtil.HexToColor("ffffff") : GameUtil.HexToColor("b2a384");
        _freeAdText.color = enable ? GameUtil.HexToColor("ffffff") : GameUtil.HexToColor("b2a384");
        
        _coinIcon.sprite = enable ? _enableCoinSpr : _disableCoinSpr;
        
        _button.interactable = enable;
    }
}
