/*
 * At start, numbers the listed notifications from 1 in list order, cancelling each one before
 * sending it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
	[SerializeField] List<Notification> notifications;

	// Use this for initialization
	void Start ()
	{
		int i = 0;
		foreach(Notification n in notifications)
		{
			n.Id = ++i;
			n.Cancel();
			n.Send();
		}
	}
}
