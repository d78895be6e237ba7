// Stand-in for the device's local notifications: the scheduled ones are kept in a list.
using System.Collections.Generic;

public class UM_NotificationController
{
	static UM_NotificationController single;
	public List<(string title, string message, int seconds)> scheduled = new List<(string title, string message, int seconds)>();

	public static UM_NotificationController instance
	{
		get { return single ?? (single = new UM_NotificationController()); }
	}

	public void CancelAllLocalNotifications()
	{
		scheduled.Clear();
	}

	public void ScheduleLocalNotification(string title, string message, int seconds)
	{
		scheduled.Add((title, message, seconds));
	}
}
