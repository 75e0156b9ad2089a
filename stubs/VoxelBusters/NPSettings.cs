// Stand-in for the native plugins' settings (VoxelBusters.NativePlugins.NPSettings): one leaderboard and the store identifier.
namespace VoxelBusters.NativePlugins
{
    public class LeaderboardMetadata
    {
        public string GlobalID { get; }

        public LeaderboardMetadata(string globalID)
        {
            GlobalID = globalID;
        }
    }

    public class GameServicesSettings
    {
        /// <summary>
        /// Fixed here; the plugin reads its leaderboards from configured settings.
        /// </summary>
        public LeaderboardMetadata[] LeaderboardMetadataCollection { get; } = { new LeaderboardMetadata("high_score") };
    }

    public class ApplicationSettings
    {
        public string StoreIdentifier { get; } = "com.company.blockpuzzle";
    }

    public static class NPSettings
    {
        public static GameServicesSettings GameServicesSettings { get; } = new GameServicesSettings();
        public static ApplicationSettings Application { get; } = new ApplicationSettings();
    }
}
