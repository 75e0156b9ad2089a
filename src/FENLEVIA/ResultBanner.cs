/*
 * Picks one result banner per round from a serialized map of banner types to banners.
 * InitResultBannerArea resets every banner and collects the types whose IsCanShow is true. It
 * keeps only the one at a rotating index and returns its height. ShowResultBannerArea then slides
 * the kept banners in, and HideAll hides them. PreInit must run first to create the list and
 * pre-init each banner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FENLEVIA.Base;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA
{
    [Serializable]
    public class ResultBannerDictionary : SerializableDictionary<ResultBannerType, ResultBannerBase>
    {
    }

    public class ResultBannerArea : MonoBehaviour
    {
        [SerializeField] private ResultBannerDictionary _resultbannerDic;

        /// <summary>
        /// After InitResultBannerArea this holds at most one type; show and hide act on this list.
        /// </summary>
        private List<ResultBannerType> _currShowBannerTypes;
        
        /// <summary>
        /// Rotation cursor kept across calls, so successive rounds cycle through the showable
        /// types.
        /// </summary>
        private int _currTypeIdx = 0;
        private int _tempTypeIdx = 0;
        
        [SerializeField] private float _bannerMargin = 20f;
        
        public void PreInit()
        {
            _currShowBannerTypes = new List<ResultBannerType>();
            
            foreach (var item in _resultbannerDic)
            {
                item.Value.PreInit();
            }
        }

        /// <summary>
        /// Show Result Banner Area
        /// </summary>
        public float InitResultBannerArea()
        {
            _currShowBannerTypes.Clear();

            //기본을 달라고하면 -> FENLEVIA 코인 혹은 무료보상 까지 3개의 df 중에서 현재 보여줄 것들을 리턴해줘야함
            foreach (var item in _resultbannerDic)
            {
                item.Value.InitReusltBanner();
                if (item.Value.IsCanShow())
                {
                    Debug.Log("KEY: " + item.Key);
                    _currShowBannerTypes.Add(item.Key);
                }
            }

            if (_currShowBannerTypes.Count == 0)
            {
                return 0f;
            }

            // The showable set can shrink between rounds; e.g. cursor 2 with two showable types
            // restarts at 0.
            if (_currTypeIdx >= _currShowBannerTypes.Count)
            {
                _currTypeIdx = 0;
            }

            var bannerType = _currShowBannerTypes[_currTypeIdx];
            Debug.Log("CUR TYPE IDX: " + _currTypeIdx + ", CURTYPE: " + bannerType);
            _currShowBannerTypes.Clear();
            _currShowBannerTypes.Add(bannerType);
            
            _currTypeIdx++;

            var height = 0f;
            foreach (var item in _currShowBannerTypes)
            {
                height += _resultbannerDic[item].GetHeight();
            }
            
            return height;
        }

        /// <summary>
        /// ReOpen -> ShowResultBanner(null)
        /// </summary>
        public void ShowResultBannerArea(Action<bool> EndShowResultBanner = null)
        {
            var showLocalPosition = new Vector2(-Screen.width, 0);
            for (int i = 0; i < _currShowBannerTypes.Count; i++)
            {
                var banner = _resultbannerDic[_currShowBannerTypes[i]];

                if (i > 0)
                {
                    // Positions are banner centres: each later banner moves down half its own
                    // height plus the previous half-height and margin. With heights 100 and margin
                    // 20, the second banner sits 120 below the first.
                    showLocalPosition.y -= banner.GetHeight() * 0.5f;
                }

                banner.ShowResultBanner(showLocalPosition, i * 0.3f);
                showLocalPosition.y -= banner.GetHeight() * 0.5f + _bannerMargin;
            }

            if (EndShowResultBanner != null)
            {
                // The callback always receives false.
                EndShowResultBanner(false);
            }
        }

        public void HideAll()
        {
            foreach (var item in _currShowBannerTypes)
            {
                _resultbannerDic[item].HideResultBanner();
            }
        }
    }
}
