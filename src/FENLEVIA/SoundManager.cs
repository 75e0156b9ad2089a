/*
 * Plays background music and effect sounds through two AudioSources, with on/off switches restored
 * from and saved to the user record. InitSoundManager must run after GameDataManager2 has loaded
 * userInfo_Cache. It loads the clips from Resources, reads the saved switches and starts or stops
 * the music. Effects play as one-shots, either at once or after a delay, through a
 * first-in-first-out queue that Invoke drains.
 */
using UnityEngine;
using System.Collections.Generic;
namespace FENLEVIA
{
    public class SoundManager : Util.Singleton<SoundManager>
    {
        #region Properties
        public bool isSFXOn { get; private set; }
        public bool isBGMOn { get; private set; }
        #endregion
        #region Fields Inspectors
        [SerializeField] AudioSource bgmSource;
        [SerializeField] AudioSource effSource;
        #endregion
        #region Fields
        Dictionary<EffectSound, AudioClip> effectDic;
        Queue<EffectSound> delayEffQueue;
        #endregion
        #region Init
        public void InitSoundManager(bool isOnBGM = true)
        {
            delayEffQueue = new Queue<EffectSound>();
            effectDic = new Dictionary<EffectSound, AudioClip>();

            InitSources();

            isBGMOn = GameDataManager2.userInfo_Cache.userSoundInfo.bgmOn;
            isSFXOn = GameDataManager2.userInfo_Cache.userSoundInfo.sfxOn;
            ApplySetting();
        }
        void InitSources()
        {
            // Clips load by Resources path, so the files must sit under a Resources folder at
            // Sounds/BGM/Main and at Sounds/SFX/ followed by the enum name.
            bgmSource.clip = Resources.Load<AudioClip>("Sounds/BGM/Main");
            AddEffectSound(EffectSound.ButtonClick);
            AddEffectSound(EffectSound.LandBlock);
            AddEffectSound(EffectSound.LineClear);
            AddEffectSound(EffectSound.ReviveBoard);
            AddEffectSound(EffectSound.Congratulate);
            AddEffectSound(EffectSound.ResultScene);
            AddEffectSound(EffectSound.HighScoreText);
            AddEffectSound(EffectSound.ScoreText);
            AddEffectSound(EffectSound.RevivePopup);
            AddEffectSound(EffectSound.ShapeChange);
            AddEffectSound(EffectSound.GameOver);
            AddEffectSound(EffectSound.SpawnBoomBlock_1);
            AddEffectSound(EffectSound.SpawnBoomBlock_2);
            AddEffectSound(EffectSound.Boom_2);
            AddEffectSound(EffectSound.LayerClear);
            AddEffectSound(EffectSound.GameOverHighScore);
        }
        void AddEffectSound(EffectSound effType)
        {
            AudioClip effAudio = GetSFX(effType.ToString());
            // A missing clip is skipped instead of failing, and PlayEffect then ignores that
            // effect.
            if (effAudio != null)
                effectDic.Add(effType, effAudio);
        }
        #endregion

        #region PlayMusic
        public void SetSound(SoundType soundType, bool isOn)
        {
            switch (soundType)
            {
                case SoundType.Bgm:
                    isBGMOn = isOn;
                    GameDataManager2.userInfo_Cache.userSoundInfo.bgmOn = isBGMOn;

                    break;
                case SoundType.SFX:
                    isSFXOn = isOn;
                    GameDataManager2.userInfo_Cache.userSoundInfo.sfxOn = isSFXOn;
                    break;
            }
            // Any switch change saves the whole UserInfo record and reapplies the music state; an
            // SFX change affects only later PlayEffect calls.
            FENLEVIA.GameDataManager2.Instance.SaveCache(DataType.UserInfo);
            ApplySetting();
        }
        public void ApplySetting()
        {
            if (isBGMOn)
                PlayBGM();
            else
                StopBGM();
        }
        public void PlayBGM()
        {
            if (isBGMOn && !bgmSource.isPlaying)
                bgmSource.Play();
        }
        public void PauseBGM()
        {
            if (isBGMOn && bgmSource.isPlaying)
                bgmSource.Pause();
        }
        public void ResumeBGM()
        {
            if (isBGMOn)
                bgmSource.UnPause();
        }
        public void StopBGM()
        {
            // Stop ignores isBGMOn, which lets it serve as the off path of ApplySetting.
            bgmSource.Stop();
        }

        AudioClip GetSFX(string sfxName)
        {
            return Resources.Load<AudioClip>("Sounds/SFX/" + sfxName);
        }

        public void PlayEffect(EffectSound effSound, float delay = 0)
        {
            if (!effectDic.ContainsKey(effSound))
                return;
            if (!isSFXOn)
                return;
            // Only an exact zero plays at once; any other value goes through the queue and Invoke.
            if (delay == 0)
            {
                effSource.PlayOneShot(effectDic[effSound]);
            }
            else
            {
                // Each call queues its effect and schedules one DelayPlayEffect. Calls fire in
                // time order, but each dequeues the oldest entry. With delays 2 then 1, the play
                // at 1 second uses the effect queued with delay 2. isSFXOn is checked only when
                // queuing.
                delayEffQueue.Enqueue(effSound);
                Invoke("DelayPlayEffect", delay);
            }
        }

        void DelayPlayEffect()
        {
            // Plays the oldest queued effect.
            effSource.PlayOneShot(effectDic[delayEffQueue.Dequeue()]);
        }
        #endregion
    }
}
