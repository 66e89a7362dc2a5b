// Stand-in for the Simple Android Notifications plug-in: records and prints what is scheduled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Return, Star }

	public static class NotificationManager
	{
		public static readonly List<string> scheduled = new List<string>();

		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
		{
			scheduled.Add(delay.TotalHours + "h: " + message);
			Console.WriteLine("[Notification in " + delay.TotalHours + " h] " + title + ": " + message);
			return scheduled.Count;
		}

		/// <summary>
		/// Only empties this list; the plug-in cancels the notifications scheduled on the device.
		/// </summary>
		public static void CancelAll() { scheduled.Clear(); }
	}
}
