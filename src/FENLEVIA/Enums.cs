/*
 * Named value sets the game picks its behaviour by: screens, popups, saved records, pooled
 * effects, sound clips and channels, ad placements, skins and result banners. Three of them use
 * their member names as outside keys, so renaming a member changes what gets looked up.
 */
namespace FENLEVIA
{
    public enum SceneType
    {
        None,
        TitleScene,
        InGameScene,
        ResultScene
    }

    public enum PopupType
    {
        ShopPopup,
        ShopLackPopup,
        LackStarPopup,
        SettingPopup,
        PausePopup,
        DailyRewardPopup,
        TutorialPopup,
        ShapeUnlockPopup,
        GameOverAdPopup,
        CoinEventAdPopup
    }

    // The names are the PlayerPrefs keys.
    public enum DataType
    {
        /// <summary>
        /// Renaming a member changes the PlayerPrefs key, so data saved under the old name is no
        /// longer found.
        /// </summary>
        UserInfo,
        AdInfo,
        GameSituation
    }

    public enum EffectType
    {
        Normal_Effect,
        Score_Effect,
        Layer2_Effect,
        LayerSmoke_Effect,
        ReviveTwinkle_Effect
    }

    // The names are the clip names under Resources/Sounds/SFX.
    public enum EffectSound
    {
        /// <summary>
        /// A member here needs a clip of the same name, or nothing is found to play.
        /// </summary>
        ButtonClick,
        LandBlock,
        LineClear,
        ReviveBoard,
        Congratulate,
        ResultScene,
        HighScoreText,
        ScoreText,
        RevivePopup,
        ShapeChange,
        GameOver,
        SpawnBoomBlock_1,
        SpawnBoomBlock_2,
        Boom_2,
        LayerClear,
        GameOverHighScore
    }

    public enum SoundType
    {
        Bgm,
        SFX
    }

    // The names are the ad placement names.
    public enum RewardPlacement
    {
        CoinReward,
        CoinRewardx2,
        ContinueReward
    }

    public enum InterPlacement
    {
        DefaultInter
    }

    public enum SkinType
    {
        Normal
    }

    public enum ResultBannerType
    {
        CoinRewardBanner,
        MpRewardBanner,
        RemoveAdsBanner
    }
}
