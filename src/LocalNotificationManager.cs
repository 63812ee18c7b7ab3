using UnityEngine;

// Entry point to trigger one or more notifications
public class LocalNotificationManager : MonoBehaviour
{
	private static LocalNotificationManager Singleton;
	public static LocalNotificationManager Instance
	{
		get
		{
			// Falls back to a scene search if read before any Awake has run.
			if(Singleton == null)
				Singleton = FindObjectOfType<LocalNotificationManager>();
			return Singleton;
		}
	}
	
	public NotificationManager notifications;

	/// <summary>
	/// The first instance survives scene loads. Later copies destroy their whole GameObject, so
	/// nothing else should live on it.
	/// </summary>
	void Awake(){
		if (Singleton == null || Singleton == this) {
			Singleton = this;
			DontDestroyOnLoad (this);
		} else {
			if(this != Singleton) {
				Destroy(gameObject);
			}
		}
	}

	// Use this for initialization
	void Start()
	{
	}
}
