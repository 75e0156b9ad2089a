/*
 * Handles the Escape key, which is also the Android back button, polled every frame. Presses are
 * ignored while isEnable is false. Otherwise an enabled cross-promotion interstitial on the title
 * scene is destroyed first, then the top popup gets the press, and the current scene gets it only
 * when no popup is open. InitBackKeyManager must run before the first press, because it fills the
 * manager references Update uses.
 */
using FENLEVIA.UI;
using FENLEVIA.Util;
using MPGamePackage;
using UnityEngine;

namespace FENLEVIA
{
    public class BackKeyManager : Singleton<BackKeyManager>
    {
        private PopupManager popupMgr;
        private GameSceneManager sceneMgr;

        public bool isEnable { get; set; }

        public void InitBackKeyManager()
        {
            popupMgr = Singleton<PopupManager>.Instance;
            sceneMgr = Singleton<GameSceneManager>.Instance;

            isEnable = true;
        }

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape)) return;
            
            Debug.Log("ENABLE: "+isEnable);
            if (!isEnable)
            {
                return;
            }

            if (Singleton<CrossPromotionManager_new>.Instance.downDoneIntersitialModel != null && 
                Singleton<GameSceneManager>.Instance.currSceneType == SceneType.TitleScene)
            {
                CrossIntersitial crossInterstitial = Singleton<CrossPromotionManager_new>.Instance.crossIntersitial;
                if (crossInterstitial != null && crossInterstitial.enabled)
                {
                    // DestroyImmediate removes it this frame, and the return keeps the same press
                    // from also closing a popup.
                    DestroyImmediate(crossInterstitial.gameObject);
                    return;
                }
            }

            if (popupMgr.popupStack.Count > 0)
            {
                popupMgr.OnPressedBackKey();
            }
            else
            {
                sceneMgr.GetCurrScene().OnPressedBackKey();
            }
        }
    }
}
