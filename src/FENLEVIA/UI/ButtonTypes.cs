namespace FENLEVIA.UI
{
    // The names are the strings the buttons pass.
    public enum PausePopupButtonType
    {
        Resume,
        Reset,
        GoHome,
        Shop
    }

    public enum TitleBottomButtonType
    {
        Shop,
        Ranking,
        Setting,
        Skin
    }
}
