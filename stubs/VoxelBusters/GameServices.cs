// Stand-in for the native plugins' game services (VoxelBusters.NativePlugins): sign-in, leaderboards and scores, kept in memory.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    public enum eLeaderboardTimeScope
    {
        WEEK
    }

    public class Score
    {
    }

    /// <summary>The signed-in player. Sign-in succeeds at once unless a test says it fails.</summary>
    public class LocalUser
    {
        /// <summary>Test hook: sign-in attempts fail while this is set.</summary>
        public bool SignInFails { get; set; }

        public bool IsAuthenticated { get; private set; }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            IsAuthenticated = !SignInFails;
            onCompletion?.Invoke(IsAuthenticated, IsAuthenticated ? null : "The user could not be signed in.");
        }

        public void SignOut(Action<bool, string> onCompletion)
        {
            IsAuthenticated = false;
            onCompletion?.Invoke(true, null);
        }

        public override string ToString()
        {
            return "LocalUser authenticated=" + IsAuthenticated;
        }
    }

    /// <summary>Game services: always available; scores kept in memory; the leaderboard closes at once.</summary>
    public class GameServices
    {
        public LocalUser LocalUser { get; } = new LocalUser();

        /// <summary>Test hook: scores reported, by leaderboard id, in order.</summary>
        public Dictionary<string, List<long>> ReportedScores { get; } = new Dictionary<string, List<long>>();

        /// <summary>Test hook: leaderboard ids shown, in order.</summary>
        public List<string> ShownLeaderboards { get; } = new List<string>();

        public bool IsAvailable()
        {
            return true;
        }

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            if (!LocalUser.IsAuthenticated)
            {
                onCompletion?.Invoke(false, "The user is not signed in.");
                return;
            }
            if (!ReportedScores.TryGetValue(globalID, out var scores))
            {
                ReportedScores[globalID] = scores = new List<long>();
            }
            scores.Add(score);
            onCompletion?.Invoke(true, null);
        }

        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            ShownLeaderboards.Add(globalID);
            onCompletion?.Invoke(null);
        }
    }
}
