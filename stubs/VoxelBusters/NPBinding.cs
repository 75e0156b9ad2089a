// Stand-in for the native plugins' entry point (VoxelBusters.NativePlugins.NPBinding), so the game's platform services run off the engine.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    /// <summary>The platform services; each test starts with fresh ones.</summary>
    public static class NPBinding
    {
        private static GameServices gameServices;
        private static NotificationService notificationService;
        private static DeviceUtility utility;

        static NPBinding()
        {
            EngineHost.Cleared += () =>
            {
                gameServices = null;
                notificationService = null;
                utility = null;
            };
        }

        public static GameServices GameServices
        {
            get { return gameServices ?? (gameServices = new GameServices()); }
        }

        public static NotificationService NotificationService
        {
            get { return notificationService ?? (notificationService = new NotificationService()); }
        }

        public static DeviceUtility Utility
        {
            get { return utility ?? (utility = new DeviceUtility()); }
        }
    }

    /// <summary>Device utilities: only the app icon's badge.</summary>
    public class DeviceUtility
    {
        /// <summary>Test hook: the badge number last set.</summary>
        public int BadgeNumber { get; private set; }

        public void SetApplicationIconBadgeNumber(int badgeNumber)
        {
            BadgeNumber = badgeNumber;
        }
    }
}
