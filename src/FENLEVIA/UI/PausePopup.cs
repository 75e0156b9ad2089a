/*
 * Pause menu that pauses the in-game timer while it is open and resumes it on Release. Its button
 * handler turns an enum name string into one of four actions: go home, reset, open the shop or
 * resume.
 */
using UnityEngine;
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Util;

namespace FENLEVIA.UI
{
    public class PausePopup : PopupBase
    {
        public override void PreInit()
        {
            base.PreInit();
        }

        public override void Init()
        {
            base.Init();
            Singleton<InGameController>.Instance.OnPauseTimer(true);
        }

        public override void Release()
        {
            base.Release();
            Singleton<InGameController>.Instance.OnPauseTimer(false);
        }

        public void OnPressedPausePopupButton(string stringButtonType)
        {
            if (!isShown)
                return;

            // Enum.Parse throws for names not in PausePopupButtonType. Parsed values without a
            // case fall through the switch and do nothing.
            PausePopupButtonType buttonType = (PausePopupButtonType)System.Enum.Parse(typeof(PausePopupButtonType), stringButtonType);

            switch(buttonType)
            {
                case PausePopupButtonType.GoHome:
                    Singleton<PopupManager>.Instance.PopHidePopup();
                    // The current local time is stored in the ad info cache and saved before the
                    // scene changes to the title.
                    GameDataManager2.adInfo_Cache.outDateTime.val = System.DateTime.Now;
                    Singleton<GameDataManager2>.Instance.SaveCache(DataType.AdInfo);
                    Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.TitleScene);
                    break;

                case PausePopupButtonType.Reset:
                    Singleton<PopupManager>.Instance.PopHidePopup();
                    Singleton<InGameController>.Instance.ResetGame();
                    break;

                case PausePopupButtonType.Shop:
                    // This case does not call PopHidePopup, so the pause popup stays in place
                    // while the shop is shown.
                    Singleton<PopupManager>.Instance.ShowPopup(PopupType.ShopPopup, false);
                    break;//상점

                case PausePopupButtonType.Resume:
                    Singleton<PopupManager>.Instance.PopHidePopup();
                    break;//계속하기
            }
        }
    }
}
