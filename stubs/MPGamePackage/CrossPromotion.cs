// Stand-in for the cross-promotion package (MPGamePackage): an ad service whose routines end at once and that downloads nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MPGamePackage
{
    /// <summary>One promoted app for the reward banner.</summary>
    public class BannerIconModel
    {
        public Sprite appIcon;
        public string appName;
        public string andLink;
        public string iosLink;
    }

    /// <summary>The full-screen cross-promotion ad.</summary>
    public class CrossIntersitial : MonoBehaviour
    {
    }

    public class CrossPromotionManager_new : MonoBehaviour
    {
        /// <summary>The downloaded interstitial; nothing is downloaded, so it stays null.</summary>
        public object downDoneIntersitialModel;
        public CrossIntersitial crossIntersitial;
        /// <summary>Raised when the banner icons are downloaded; nothing is downloaded, so never.</summary>
        public Action<List<BannerIconModel>> OnDownalodDoneBannerIconAction;

        public IEnumerator InitCrossPromotionMgr(bool isShowIntersitial)
        {
            yield break;
        }

        public IEnumerator WaitforShowIntersitial()
        {
            yield break;
        }
    }
}
