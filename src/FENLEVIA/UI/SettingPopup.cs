/*
 * Settings popup holding the sound toggles and the app version label. Init copies SoundManager's
 * current SFX and BGM flags into the toggles, and each toggle handler writes its value back
 * through SetSound.
 */
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class SettingPopup : PopupBase
    {
        [SerializeField] private Toggle sfxToggle;
        [SerializeField] private Toggle bgmToggle;
        [SerializeField] private Text versionText;

        public override void PreInit()
        {
            base.PreInit();
            versionText.text = "Ver. " + Application.version;
        }

        public override void Init()
        {
            base.Init();

            sfxToggle.isOn = Singleton<SoundManager>.Instance.isSFXOn;
            bgmToggle.isOn = Singleton<SoundManager>.Instance.isBGMOn;
        }

        public void OnToggleChangedSFX(bool isOn)
        {
            Singleton<SoundManager>.Instance.SetSound(SoundType.SFX, isOn);
            // Played after SetSound, so the click is made under the SFX setting that was just
            // chosen.
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ButtonClick);
        }

        public void OnToggleChangedBGM(bool isOn)
        {
            Singleton<SoundManager>.Instance.SetSound(SoundType.Bgm, isOn);
        }
    }
}
