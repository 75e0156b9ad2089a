/*
 * Singleton over the native game-services plugin that signs the local user in, shows a weekly
 * leaderboard and reports scores to it. Each sign-in or sign-out result is stored in the cached
 * isPlayServiceFailed flag and saved, so a failed or signed-out player is not logged in
 * automatically on later launches. ShowHighScoreRanking logs in first when needed, then opens the
 * board.
 */
using UnityEngine;
using System;

using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using FENLEVIA.Util;

namespace FENLEVIA
{
    public class GameServiceManager : Singleton<GameServiceManager>
    {
        /// <summary>
        /// Global ID of the first configured leaderboard, used both to show and to report scores;
        /// it stays null when the settings hold no leaderboard collection.
        /// </summary>
        private string highScoreID;
        /// <summary>
        /// Set while the leaderboard UI is open so repeated calls don't open it twice; the close
        /// callback clears it.
        /// </summary>
        private bool isShowing = false;
        public void InitGameServiceManager()
        {
            // Only the first leaderboard in the plugin settings is used, as the high-score board.
            if(NPSettings.GameServicesSettings.LeaderboardMetadataCollection != null)
            highScoreID = NPSettings.GameServicesSettings.LeaderboardMetadataCollection[0].GlobalID;

            // 기존에 이미 시도 해봤는데 실패 했으면 불필요한 시도 하지 않기
            if (GameDataManager2.userInfo_Cache.isPlayServiceFailed.val)
                return;

            LoginGameService();
        }


        #region Login
        /// <summary>
        /// Returns without calling onComplete when the service isn't available; onComplete runs
        /// only after a successful authentication.
        /// </summary>
        public void LoginGameService(Action onComplete = null)
        {
            if (!NPBinding.GameServices.IsAvailable())
                return;

            NPBinding.GameServices.LocalUser.Authenticate(
            (_success, _error) => {

                if (_success)
                {
                    Debug.Log("Sign-In Successfully");
                    Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
                    GameDataManager2.userInfo_Cache.isPlayServiceFailed.val = false;
                    if (onComplete != null)
                        onComplete();
                }
                else
                {
                    Debug.Log("Sign-In Failed with error " + _error);
                    GameDataManager2.userInfo_Cache.isPlayServiceFailed.val = true;
                }

                // Saved after either outcome, so a failure stops the automatic login in
                // InitGameServiceManager next time.
                Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);
            }
            );

        }

        public void SignOutGameService()
        {
            NPBinding.GameServices.LocalUser.SignOut(
                    (_success, _error) =>
                    {
                        // Marked as failed even when sign-out succeeds, which keeps
                        // InitGameServiceManager from signing back in automatically.
                        GameDataManager2.userInfo_Cache.isPlayServiceFailed.val = true;
                        if (_success)
                        {
                            Debug.Log("Local user is signed out successfully!");
                        }
                        else
                        {
                            Debug.Log(string.Format("Request to signout local user failed.", _success));
                            Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
                        }

                        Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);
                    }
                );
        }
        #endregion

        #region Leaderboard

        public void ShowHighScoreRanking()
        {


            if (!NPBinding.GameServices.LocalUser.IsAuthenticated )
            {
                // Signs in first and opens the board from the success callback; if sign-in fails,
                // the board is not shown.
                LoginGameService(()=> { ShowLeaderBoard(highScoreID); });
            }
            else
            {
                ShowLeaderBoard(highScoreID);
            }
        }

        private void ShowLeaderBoard(string globalID)
        {
            if (isShowing)
                return;

            isShowing = true;
            NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(globalID, eLeaderboardTimeScope.WEEK,
                    (_error) =>
                    {
                        // Runs when the UI closes; if the user is no longer authenticated then,
                        // the failure flag is set and saved as after a failed login.
                        isShowing = false;
                        Debug.Log("Closed leaderboard UI."+ _error);
                        if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
                        {
                            GameDataManager2.userInfo_Cache.isPlayServiceFailed.val = true;
                            Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);
                        }

                    }
                );
        }

        public void ReportHighScore(int score)
        {
            ReportScore(highScoreID, score);
        }

        // Score 등록
        private void ReportScore(string globalID, int score)
        {
            // Scores are dropped, not queued, while nobody is signed in.
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
                return;

            Debug.Log("hiscoreID: " + globalID);

            NPBinding.GameServices.ReportScoreWithGlobalID(
            globalID,
            score,
            (_success, _error) =>
            {
                if (_success)
                {
                    Debug.Log(string.Format("[AB] Request to report score to leaderboard with GID= {0} finished successfully.", globalID));
                    Debug.Log(string.Format("[AB] New score= {0}.", score));
                }
                else
                {
                    Debug.Log(string.Format("[AB] Request to report score to leaderboard with GID= {0} failed.", globalID));
                    Debug.Log(string.Format("[AB] Error= {0}.", _error.GetPrintableString()));
                }

            }
            );
        }

        private void OnLoadScoresFinished(Score[] _scores, Score _localUserScore, string _error)
        {
            Debug.Log("[AB] OnLoad Score Finished");
        }
        #endregion


    }


}
