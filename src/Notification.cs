/*
 * Schedules or cancels one Android local notification through a static Java plugin class, keyed by
 * an id that must be set before Send or Cancel do anything.
 */
using UnityEngine;

[System.Serializable]
class Notification
{
	const string FULL_CLASS_NAME = "com.erepublik.unitynotifications.UnityNotificationManager";
	/// <summary>
	/// Shared by every instance and created on the first Send or Cancel.
	/// </summary>
	static AndroidJavaClass pluginClass;
	
	string unityClass = "com.unity3d.player.UnityPlayerNativeActivity";
	[SerializeField] string name = "Test Name";
	[SerializeField] string title = "Test Title";
	[SerializeField] string message = "Test Message";
	[SerializeField] int triggerAtSecs = 5;
	[SerializeField] string iconSmall = string.Empty;
	[SerializeField] string iconBig = string.Empty;
	[SerializeField] bool hasLight = true;
	[SerializeField] bool hasSound = true;
	[SerializeField] bool hasVibration = true;
	[SerializeField] Color32 backgroundColor = new Color32(255, 68 , 68, 255 ); //#ff4444// Android 5 or higher color

	int id;
	bool isIdSet;

	/// <summary>
	/// Write-only; setting it marks the id as set, and until then Send and Cancel return without
	/// calling the plugin.
	/// </summary>
	public int Id
	{
		set
		{
			isIdSet = true;
			id = value;
		}
	}
	
	void AndroidCancel()
	{
		if(!isIdSet)
			return;
		
		if(pluginClass == null)
			AndroidInitClass();
		
		pluginClass.CallStatic("CancelNotification", id);
	}
	
	void AndroidInitClass()
	{
		pluginClass = new AndroidJavaClass(FULL_CLASS_NAME);
	}

	void AndroidSend()
	{
		if(!isIdSet)
			return;
		
		if(pluginClass == null)
			AndroidInitClass();
		
		// The delay is passed in milliseconds as a long, so 5 seconds becomes 5000; the color is
		// packed as 0xRRGGBB without alpha, so the default 255, 68, 68 becomes 16729156.
		pluginClass.CallStatic("SetNotification", 
		                       id,
		                       unityClass,
		                       triggerAtSecs*1000L,
		                       Language.Get(title),
		                       Language.Get(message),
		                       Language.Get(message), // This is the "ticker" text
		                       hasSound ? 1 : 0,
		                       hasVibration ? 1 : 0,
		                       hasLight ? 1 : 0,
		                       iconBig,
		                       iconSmall,
		                       (backgroundColor.r*0x10000 + backgroundColor.g*0x100 + backgroundColor.b ));
	}

	public void Cancel()
	{
		AndroidCancel();
	}

	public void Send()
	{
		if(!isIdSet)
			return;
		AndroidSend();
	}
}
