// Stand-in for VoxelBusters Cross Platform Native Plugins (VoxelBusters.NativePlugins): local notifications are kept in a list with an id each; nothing is shown.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
	public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

	public class CrossPlatformNotification
	{
		public string AlertBody { get; set; }
		public DateTime FireDate { get; set; }
		public eNotificationRepeatInterval RepeatInterval { get; set; }
		public string SoundName { get; set; }
		public AndroidSpecificProperties AndroidProperties { get; set; }

		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }
			public string LargeIcon { get; set; }
		}
	}

	public class NotificationService
	{
		readonly Dictionary<string, CrossPlatformNotification> scheduled = new Dictionary<string, CrossPlatformNotification>();
		int nextId;
		public IDictionary<string, CrossPlatformNotification> Scheduled { get { return scheduled; } }
		public string ScheduleLocalNotification(CrossPlatformNotification notification)
		{
			string id = (++nextId).ToString();
			scheduled[id] = notification;
			return id;
		}
		public void CancelLocalNotification(string notificationID) { if (notificationID != null) { scheduled.Remove(notificationID); } }
		public void CancelAllLocalNotification() { scheduled.Clear(); }
		/// <summary>
		/// Does nothing in this stub, whereas the library's version removes notifications that are
		/// already shown in the device's notification tray.
		/// </summary>
		public void ClearNotifications() { }
	}

	public static class NPBinding
	{
		public static NotificationService NotificationService { get; } = new NotificationService();
	}
}
