/*
 * Serializable pair of switches that says whether background music and sound effects are on.
 */
using FENLEVIA;
using System;
using UnityEngine;

namespace FENLEVIA
{
    #region 사운드 관리 전역 변수
    [Serializable]
    public class UserSoundInfo
    {
        public bool bgmOn;
        public bool sfxOn;

        /// <summary>
        /// Leaves both switches false.
        /// </summary>
        public UserSoundInfo()
        {

        }

        public UserSoundInfo(bool isBgmOn, bool isSfxOn)
        {
            this.bgmOn = isBgmOn;
            this.sfxOn = isSfxOn;
        }
    }
    #endregion
}
