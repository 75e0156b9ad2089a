/*
 * Switches between screens that all live in one scene, each a SceneBase held in a serialized
 * dictionary by SceneType. InitSceneManager must run first: it pre-initializes every screen, sets
 * its CanvasScaler match and resets the current type to None. ChangeScene then starts one of two
 * coroutines. Their IsTransition flag makes any request that arrives before the running one
 * finishes get dropped, not queued.
 */
using System.Collections;
using UnityEngine;
using FENLEVIA.Base;
using FENLEVIA.Util;
using FENLEVIA.UI;
using UnityEngine.UI;

namespace FENLEVIA
{
    public class GameSceneManager : Singleton<GameSceneManager>
    {
        #region Properties
        public bool IsTransition { get; set; }
        public SceneType currSceneType { get; private set; }
        #endregion

        #region Fields Inspectors
        [SerializeField] SceneDictionary sceneDic;
        [SerializeField] BackGroundManager bgManager;
        #endregion

        #region Init
        public void InitSceneManager()
        {
            IsTransition = false;
            // None means no screen has been shown yet, and ChangeScene uses it to pick the
            // first-show path, which has no dismiss step.
            currSceneType = SceneType.None;
            foreach (var scene in sceneDic)
            {
                scene.Value.PreInit();
                scene.Value.GetComponent<CanvasScaler>().matchWidthOrHeight =  GameUtil.GetScaleMatch();
            }
        }
        #endregion

        #region Change Scene
        public void ChangeScene(SceneType newSceneType)
        {
            if (IsTransition)
                return;
            if (newSceneType == currSceneType)
                return;

            if (currSceneType == SceneType.None)
                StartCoroutine(ShowFirstScene(newSceneType));
            else
                StartCoroutine(ChangeSceneRoutine(newSceneType));
        }

        IEnumerator ShowFirstScene(SceneType firstSceneType)
        {
            IsTransition = true;

            SceneBase firstScene = sceneDic[firstSceneType];

            bgManager.UpdateBG(firstSceneType);
            // currSceneType is set before ShowWill yields, so GetCurrScene already returns the
            // incoming screen during its show animation.
            currSceneType = firstSceneType;

            yield return firstScene.ShowWill();

            firstScene.ShowDone();

            IsTransition = false;
        }

        IEnumerator ChangeSceneRoutine(SceneType newSceneType)
        {
            IsTransition = true;
            // The back key is off while the old scene animates out and the new one in, and is
            // restored before ShowDone. ShowFirstScene leaves it untouched.
            BackKeyManager.Instance.isEnable = false;

            SceneBase curScene = sceneDic[currSceneType];
            SceneBase newScene = sceneDic[newSceneType];

            yield return curScene.DimissWill();

            // The background swaps only after the old screen has finished animating out, and
            // DismissDone runs on it after that.
            bgManager.UpdateBG(newSceneType);
            curScene.DismissDone();

            // The current type changes between the dismiss and the show, so during the old
            // screen's exit GetCurrScene still returns the old screen.
            currSceneType = newSceneType;

            yield return newScene.ShowWill();

            BackKeyManager.Instance.isEnable = true;
            newScene.ShowDone();

            IsTransition = false;
        }
        #endregion

        #region GetScene
        public SceneBase GetCurrScene()
        {
            // Call this only after a screen has been shown; until then currSceneType is None.
            return sceneDic[currSceneType];
        }
        #endregion

        #region CoinAreaControl
        public CoinArea GetCurrSceneCoinArea()
        {
            return GetCurrScene().coinArea;
        }
        #endregion
    }
}
