// Stand-in for I2 Localization's generated term accessors (I2.Loc.ScriptLocalization), read from a small English term table.
using System.Collections.Generic;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>English texts by term; "XX" marks where a number goes.</summary>
        private static readonly Dictionary<string, string> english = new Dictionary<string, string>
        {
            { "appName", "Block Puzzle" },
            { "coin", "XX Coins" },
            { "push1", "New puzzles are waiting. Come back and play!" },
            { "removeAdTitle", "Remove Ads" },
            { "reviewTitle", "Enjoying the game?" },
            { "reviewDesc", "Please take a moment to rate it." },
            { "reviewRate", "Rate" },
            { "reviewClose", "Later" },
        };

        public static string appName => english["appName"];
        public static string coin => english["coin"];
        public static string push1 => english["push1"];
        public static string removeAdTitle => english["removeAdTitle"];
        public static string reviewTitle => english["reviewTitle"];
        public static string reviewDesc => english["reviewDesc"];
        public static string reviewRate => english["reviewRate"];
        public static string reviewClose => english["reviewClose"];
    }
}
