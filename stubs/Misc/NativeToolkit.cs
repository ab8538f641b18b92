// Stand-in for the Native Toolkit plug-in (the device's notifications and mail; not available here): keeps and
// prints the local notifications it is asked to schedule or clear and the e-mails it is asked to send.
using System.Collections.Generic;
using UnityEngine;

public static class NativeToolkit
{
	public class Notification
	{
		public string title, message, sound, smallIcon, largeIcon;
		public int id, delayInMinutes;
		public bool vibrate;
	}

	public class Email
	{
		public string subject, body, attachmentPath, to, cc, bcc;
	}

	public static readonly List<Notification> ScheduledNotifications = new List<Notification> ();
	public static readonly List<Notification> ClearedNotifications = new List<Notification> ();
	public static readonly List<Email> SentEmails = new List<Email> ();
	public static bool iOSNotificationsRegistered;

	// A notification with the same id replaces the one scheduled before.
	public static void ScheduleLocalNotification (string title, string message, int id, int delayInMinutes, string sound,
		bool vibrate, string smallIcon, string largeIcon)
	{
		ScheduledNotifications.RemoveAll (n => n.id == id);
		ScheduledNotifications.Add (new Notification { title = title, message = message, id = id, delayInMinutes = delayInMinutes,
			sound = sound, vibrate = vibrate, smallIcon = smallIcon, largeIcon = largeIcon });
		Debug.Log ("NativeToolkit: notification " + id + " in " + delayInMinutes + " min: " + title + " - " + message);
	}

	public static void ClearAllLocalNotifications ()
	{
		Debug.Log ("NativeToolkit: cleared " + ScheduledNotifications.Count + " notifications");
		ClearedNotifications.AddRange (ScheduledNotifications);
		ScheduledNotifications.Clear ();
	}

	public static void RegisteriOSLocalNotification ()
	{
		iOSNotificationsRegistered = true;
		Debug.Log ("NativeToolkit: local notifications registered");
	}

	public static void SendEmail (string subject, string body, string attachmentPath, string to, string cc, string bcc)
	{
		SentEmails.Add (new Email { subject = subject, body = body, attachmentPath = attachmentPath, to = to, cc = cc, bcc = bcc });
		Debug.Log ("NativeToolkit: e-mail to " + to + ": " + subject + "\n" + body);
	}
}
