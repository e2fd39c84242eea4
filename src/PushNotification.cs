using System;
using UnityEngine;
#if UNITY_IOS
using NotificationServices = UnityEngine.iOS.NotificationServices;
using NotificationType = UnityEngine.iOS.NotificationType;
using LocalNotification = UnityEngine.iOS.LocalNotification;
#endif

public class PushNotification : MonoBehaviour
{
	public static PushNotification Instance { get;  set; }

    void Start()
	{
		if(Instance == null)
		{
			Instance = this;
			Register();
		}
	}

	void Register()
    {
#if UNITY_IOS
			NotificationServices.RegisterForRemoteNotificationTypes (NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
#endif
    }

	public void PushNotificationSchedule(string message, DateTime time)
	{
#if UNITY_IOS
			LocalNotification notif = new LocalNotification ();
			notif.applicationIconBadgeNumber = NotificationServices.localNotificationCount + 1;
			notif.alertBody = message;
			notif.fireDate = time;
			notif.hasAction = true;
			NotificationServices.ScheduleLocalNotification(notif);
#endif
	}

	public void CancelAllNotification()
	{
#if UNITY_IOS
			NotificationServices.CancelAllLocalNotifications ();
			NotificationServices.ClearLocalNotifications ();
#endif
	}
}
