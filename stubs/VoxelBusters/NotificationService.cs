// Stand-in for the native plugins' notification service (VoxelBusters.NativePlugins): local notifications kept in a list until cancelled.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    public enum eNotificationRepeatInterval
    {
        NONE
    }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
            public int BadgeCount { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
            public int BadgeCount { get; set; }
        }
    }

    public class NotificationService
    {
        /// <summary>Test hook: the local notifications scheduled and not cancelled.</summary>
        public List<CrossPlatformNotification> ScheduledNotifications { get; } = new List<CrossPlatformNotification>();

        /// <summary>
        /// Empty here; the plugin's real method registers these types with the device's
        /// notification system.
        /// </summary>
        public void RegisterNotificationTypes(NotificationType types)
        {
        }

        public void RegisterForRemoteNotifications()
        {
        }

        public void ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            // Only recorded; nothing fires on FireDate here.
            ScheduledNotifications.Add(notification);
        }

        public void CancelAllLocalNotification()
        {
            ScheduledNotifications.Clear();
        }

        /// <summary>Clears notifications already delivered; none are delivered here.</summary>
        public void ClearNotifications()
        {
        }
    }
}
