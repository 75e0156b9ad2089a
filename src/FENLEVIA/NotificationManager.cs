/*
 * Schedules and clears local reminder notifications. InitNotificationManager loads CommonSetting,
 * requests alert, badge and sound permission, clears anything left over, and schedules one
 * notification per configured day interval. While the app runs, pending notifications are
 * cancelled; on pause or quit they are scheduled again, counted from that moment. Every other
 * method returns early until initialization has run.
 */
using UnityEngine;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using VoxelBusters.NativePlugins;
using ZendaTra;
using UnityEngine.Purchasing;
using System;
using I2.Loc;

namespace FENLEVIA
{
	public class NotificationManager : Singleton<NotificationManager>
	{
		private CommonSetting commonSetting;

		private bool _isInit;
		
		public void InitNotificationManager()
		{
			commonSetting = SdbInstance<CommonSetting>.Get();
			
			// 알림 허용시켜주기 권한부여
			NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
			// This is set before CancelAll because CancelAll returns early while _isInit is false.
			_isInit = true;
			CancelAll();
			NPBinding.NotificationService.RegisterForRemoteNotifications();

			
			SetLocalNotifications();
		}
		
		
		/// <summary>
		/// 알림 객체 생성
		/// </summary>
		private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
		{
			var ios = new CrossPlatformNotification.iOSSpecificProperties()
			{
				HasAction = true,
				AlertAction = "Play!",
				BadgeCount = 1,
			};

			var android = new CrossPlatformNotification.AndroidSpecificProperties()
			{
				ContentTitle = ScriptLocalization.appName,
				TickerText =  ScriptLocalization.appName,
				LargeIcon = "AppIcon.png",
				BadgeCount = 1,
			};

			return new CrossPlatformNotification()
			{
				AlertBody = ScriptLocalization.push1,
				FireDate = DateTime.Now.AddSeconds(_fireAfterSec),
				RepeatInterval = _repeatInterval,
				iOSProperties =  ios,
				AndroidProperties = android,
			};
		}
		
		public void SetLocalNotifications()
		{
			if (!_isInit)
			{
				return;
			}
			
			if (commonSetting == null)
			{
				return;
			}
			
			int[] localPushDayIntervals = commonSetting.localPushDayIntervals;
			for (int i = 0; i < localPushDayIntervals.Length; i++)
			{
				// Converts days to seconds with long arithmetic; for example 3 becomes 3*86400 =
				// 259200 seconds from now.
				long fireAfterSec = localPushDayIntervals[i] * 60L*60L*24L;
				
				// Each reminder fires once, since the repeat interval is NONE.
				CrossPlatformNotification notification = CreateNotification(fireAfterSec, eNotificationRepeatInterval.NONE);
				
				NPBinding.NotificationService.ScheduleLocalNotification(notification);
			}
		}
		
		
		private void OnApplicationPause(bool pause)
		{
			if (!_isInit)
			{
				return;
			}
			
			if (pause)
			{
				// Cancelling before rescheduling keeps each pause from stacking another copy of
				// every reminder. Resuming only cancels, so reminders fire only while the app is
				// away.
				CancelAll();
				SetLocalNotifications();
			}
			else
			{
				CancelAll();
			}
		}
		
		
		private void OnApplicationQuit()
		{
			if (!_isInit)
			{
				return;
			}
			
			CancelAll();
			SetLocalNotifications();
		}
		
		
		public void CancelAll()
		{
			if (!_isInit)
			{
				return;
			}
			
			// Resets the icon badge, removes delivered notifications and cancels scheduled ones.
			NPBinding.Utility.SetApplicationIconBadgeNumber(0);
			NPBinding.NotificationService.ClearNotifications();
			NPBinding.NotificationService.CancelAllLocalNotification();
		}

		public void TestRateApp()
		{
			if (!_isInit)
			{
				return;
			}
			
			// The positive button opens the review page for the configured store identifier: the
			// App Store write-review address on iPhone, the Play Store listing elsewhere. The
			// neutral button only closes the alert.
			new Alert(ScriptLocalization.reviewTitle, ScriptLocalization.reviewDesc)
				.SetPositiveButton(ScriptLocalization.reviewRate, () =>
				{
					string url = "https://play.google.com/store/apps/details?id=" + NPSettings.Application.StoreIdentifier;
					if (Application.platform == RuntimePlatform.IPhonePlayer)
					{
						url = string.Format ("itms-apps://itunes.apple.com/app/id{0}?action=write-review", NPSettings.Application.StoreIdentifier);
					}
					
					Application.OpenURL(url);
				})
				.SetNeutralButton( ScriptLocalization.reviewClose, null)
				.Show();
		}
	}
}
