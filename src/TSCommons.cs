/*
 * Keeps one persistent object holding game-wide counters, settings and fleet state, most of it
 * mirrored in PlayerPrefs. The first instance's Awake loads every stored value into fields;
 * getters return those cached fields, and setters change the field and save at once. Start detects
 * the device brand and starts the push plugin. Ship unlock and share states are int arrays indexed
 * by ship, with 1 meaning yes and ship 0 always counted as yes.
 */
using UnityEngine;
using System;
using Facebook.Unity;
using Batch;

public class TSCommons : MonoBehaviour 
{
	
	//
	//	SINGLETON
	//
	//
	private static TSCommons _instance;
	public static TSCommons instance
	{
		get
		{
			if( _instance == null )
			{
				// Lookup for calls made before Awake; it needs a TSCommons present in the loaded
				// scene.
				_instance = FindObjectOfType<TSCommons>();
				DontDestroyOnLoad( _instance.gameObject );
			}
			return _instance;
		}
	}


	public static string nextSceneToLoad = string.Empty;
	public static int FLEET_SIZE = 15;
	public static int POWERUPS_TYPES = 4;
	public static float PROB_PWRUP = 0.2f;
	public static float PROB_PWRUP_BOSS = 0.5f;
	public static float PWRUP_COLDDOWN = 5.0f;

	public static int PROTECTION_TIME = 8;
	public static int FRIGATE_BASE_HIT_POINTS = 50;
	public static string ONE_LINK = "http://m.onelink.me/YOUR_ONELINK_ID";


	private static int nPlays;
	private static int nBulletsCancelled;
	private static int nTotalKills;
	private static int redVictories;
	private static int blueVictories;
	private static int aircraftId ;
	private static int lastUnlockedShip;
	private static int bootups;
	private static int sawStore;
	private static int totalCoins;
	private static int multiplier;
	private int[] unlockedFleet;
	private int[] sharedFleet;
	private int PLAYS_UNTIL_INTERSTITIAL  = 6;
	private int BOOTUPS_TO_RATEMYAPP  = 3;
	public static int MIN_WAVE_REACHED_TO_SHOW_CONTINUE  = 3;

	private bool isASamsung;
	public  static bool openStoreTwoPlayer = false;	//	When open store from two player mode we need to know so the coins counter it's different

	public TSSpaceship[] spaceships;

	public static bool playingVideo = false;
	public static bool hangarFromMenu = false;
	public static int nTimesTutorial = 0;				// We will store this value in local in order to detect who many times we have played to the tutorial, this value is not restored

	public BatchPlugin BatchPlugin;

	void Awake ()
	{
		// The first instance loads every stored value, also when the lazy getter found it before
		// this Awake. Later copies, such as one in a newly loaded scene, destroy themselves.
		if( _instance == null || _instance == this )
		{
			_instance = this;
			// Plays and cancelled bullets are not stored, so both count from zero each launch.
			nPlays = 0;
			nBulletsCancelled = 0;
			// Also increments and saves the boot count, so each launch counts once.
			RecoveryBootups();
			RecoverySawStore();
			RecoveryBlueVictories();
			RecoveryRedVictories();
			RecoveryTotalKills();
			RecoveryLastUnlockedShip();
			RecoveryMultiplier();
			RecoveryTotalMoney();
			RecoveryUnlockedShips();
			RecoverySharedShips();
			RecoveryLastAircraftSelected();
			DontDestroyOnLoad(this);
		}
		else if( this != _instance )
			Destroy(gameObject);
	}

	void Start ()
	{
		Config c = new Config();

		isASamsung = false;

		//	Configure your Google Cloud Messaging ID, get it here : http://developer.android.com/google/gcm/gs.html
		BatchPlugin.Push.GCMSenderID = "YOUR_GCM_SENDER_ID";

		//	Android only : (Optional) Configure your Batch Android API Key, get it here : http://batch.com/dashboard/dev , useful with multi-project
		c.AndroidAPIKey = "YOUR_BATCH_ANDROID_API_KEY";
		string deviceModel = SystemInfo.deviceModel;
		deviceModel = deviceModel.ToUpper ();
		// The model string is upper-cased first, so the brand match ignores case.
		if( deviceModel.Contains ("SAMSUNG"))
		{
			isASamsung = true;
		}

		//	Configure your proper AndroidManifest.xml for Push and Messaging according to : http://batch.com/doc/unity/advanced/android-integration.html (4.3)
		//	Configure your proper Info.plist for RichPush and Messaging according to : http://batch.com/doc/unity/advanced/ios-integration.html

		//	If you are using the Push module, Call .Setup() before to initialize the module with your keys.
		BatchPlugin.Push.Setup ();

		//	The following line is NOT optional, place it in Start()
		BatchPlugin.StartPlugin (c);
	}

	public bool IsASamsungDevice()
	{
		return isASamsung;
	}
	public void IncrementBulletsCancelled( int incrementToAdd = 1 )
	{
		nBulletsCancelled += incrementToAdd;
	}

	public int GetTimesBulletCancelled()
	{
		return nBulletsCancelled;
	}

	public TSSpaceship GetSpaceship(int index)
	{
		// Out-of-range indices give null; GetShipPowerUps dereferences the result, so it needs a
		// valid index.
		if( index >= 0  && index < spaceships.Length )
			return spaceships[index];
		return null;
	}

	void RecoveryTotalKills ()
	{
		if( PlayerPrefs.HasKey("TotalKills") ) 
			nTotalKills = PlayerPrefs.GetInt("TotalKills");
		else 
			nTotalKills = 0;
	}
	public void IncrementTotalKills( int increment = 1 )
	{
		nTotalKills += increment;
		PlayerPrefs.SetInt ("TotalKills", nTotalKills);
		PlayerPrefs.Save ();
	}
	
	public int GetTotalKills()
	{
		return nTotalKills;
	}

	void RecoverySawStore ()
	{
		if( PlayerPrefs.HasKey("SawStore") ) 
			sawStore = PlayerPrefs.GetInt("SawStore");
		else 
			sawStore = 0;
	}
	
	public bool AlreadySawStore()
	{
		if( sawStore == 0 )
			return false;
		return true;
	}

	public void SetSawStore()
	{
		sawStore = 1;
		PlayerPrefs.SetInt ("SawStore", sawStore);
		PlayerPrefs.Save ();
	}

	void RecoveryRedVictories()
	{
		if( PlayerPrefs.HasKey("RedVictories") ) 
			redVictories = PlayerPrefs.GetInt("RedVictories");
		else 
			redVictories = 0;
	}

	void RecoveryBlueVictories()
	{
		if( PlayerPrefs.HasKey("BlueVictories") ) 
			blueVictories = PlayerPrefs.GetInt("BlueVictories");
		else 
			blueVictories = 0;
	}
	
	public void IncrementBlueVictories()
	{
		blueVictories++;
		PlayerPrefs.SetInt ("BlueVictories", blueVictories);
		PlayerPrefs.Save ();
	}
	
	public void IncrementRedVictories()
	{
		redVictories++;
		PlayerPrefs.SetInt ("RedVictories", redVictories);
		PlayerPrefs.Save ();
	}
	
	public int GetBlueVictories()
	{
		return blueVictories;
	}
	
	public int GetRedVictories()
	{
		return redVictories;
	}

	void RecoveryBootups()
	{
		if( PlayerPrefs.HasKey("Bootups") ) 
			bootups = PlayerPrefs.GetInt("Bootups");
		else 
			bootups = 0;

		//IncrementBootUps
		bootups++;

		Debug.Log ("BOOTUPS : " + bootups);

		PlayerPrefs.SetInt ("Bootups", bootups);
		PlayerPrefs.Save ();
	}

	public void ResetBootUps()
	{
		bootups = 0;
		PlayerPrefs.SetInt ("Bootups", bootups);
		PlayerPrefs.Save ();
	}

	public bool AskForARate()
	{
		// Only exact equality asks for a rating: the third counted bootup returns true, the fourth
		// false; ResetBootUps restarts the count.
		if( bootups == BOOTUPS_TO_RATEMYAPP )
		{
			Debug.Log ("Calling to rate my app");
			return true;
		}
		return false;
	}

	public void IncrementBootUps()
	{
		bootups++;
		PlayerPrefs.SetInt ("Bootups", bootups);
		PlayerPrefs.Save ();
	}
	
	public void RecoveryLastUnlockedShip()
	{
		if( PlayerPrefs.HasKey("LastUnlockedShip") ) 
			lastUnlockedShip = PlayerPrefs.GetInt("LastUnlockedShip");
		else 
			lastUnlockedShip = 0;
	}

	/// <summary>
	/// An unset multiplier defaults to 1.
	/// </summary>
	public int RecoveryMultiplier()
	{
		if( PlayerPrefs.HasKey("Multiplier") ) 
			multiplier = PlayerPrefs.GetInt("Multiplier");
		else 
			multiplier = 1;
		return multiplier;
	}

	public int UpdateMultiplier ( int newMultiplier )
	{
		multiplier = newMultiplier;
		// Negative values become 1, e.g. -3 stores 1; zero and positive values are stored as
		// given.
		if( multiplier < 0 ){
			multiplier = 1;
		}
		PlayerPrefs.SetInt ("Multiplier", multiplier);
		PlayerPrefs.Save ();
		return multiplier;
	}

	public int RecoveryTotalMoney()
	{
		if( PlayerPrefs.HasKey("TotalMoney") ) 
			totalCoins = PlayerPrefs.GetInt("TotalMoney");
		else 
			totalCoins = 0;
		return totalCoins;
	}
	
	public int UpdateTotalCoins ( int amount )
	{
		totalCoins = totalCoins + amount;
		// Balance never goes below zero: 30 coins plus -50 stores 0.
		if( totalCoins < 0 ){
			totalCoins = 0;
		}
		PlayerPrefs.SetInt ("TotalMoney", totalCoins);
		PlayerPrefs.Save ();
		return totalCoins;
	}

	//
	//	PLAYS
	//
	public void IncrementTheNumberOfPlays ()
	{
		nPlays++;
	}

	public int GetNPlays()
	{
		return nPlays;
	}

	public bool WeMustShowInterstitial()
	{
		// True on every sixth play, e.g. plays 6 and 12; zero plays is excluded.
		if( nPlays != 0 && nPlays % PLAYS_UNTIL_INTERSTITIAL == 0)
			return true;
		else
			return false;
	}

	//
	//	AIRCRAFT SELECTION
	//
	public int GetSelectedAircraft()
	{
		return aircraftId;
	}
	
	public void SetAircraftSelected( int newId )
	{
		aircraftId = newId;
		PlayerPrefs.SetInt ("LastChoice", aircraftId);
		PlayerPrefs.Save ();
	}

	public void RecoveryLastAircraftSelected ()
	{
		if( PlayerPrefs.HasKey("LastChoice") ) 
			aircraftId = PlayerPrefs.GetInt("LastChoice");
		else 
			aircraftId = 0;
	}

	public int GetLastUnlockedShip()
	{
		return lastUnlockedShip;
	}
	
	public void UpdateLastUnlockedShip()
	{
		lastUnlockedShip++;

		// The counter stops at 3, so calling it again at 3 saves 3.
		if( lastUnlockedShip >  3) // When there are more than 1 camp you must change also this
			lastUnlockedShip = 3;

		PlayerPrefs.SetInt ("LastUnlockedShip", lastUnlockedShip);
		PlayerPrefs.Save ();
	}

	public void RecoveryUnlockedShips ()
	{
		// Entry 0 is forced to 1 only in memory; it reaches storage on the next SaveUnlockedFleet.
		unlockedFleet = PlayerPrefsX.GetIntArray ("Fleet", 0, FLEET_SIZE);

		unlockedFleet[0] = 1;

		// When entry 5 is unlocked, the key "Milla" is also set to 1 and saved.
		if( unlockedFleet[5] == 1 )
		{
			PlayerPrefs.SetInt ("Milla", 1);
			PlayerPrefs.Save ();
		}
	}

	public void SaveUnlockedFleet()
	{
		PlayerPrefsX.SetIntArray ("Fleet", unlockedFleet);
	}

	public void UnlockFleetShip ( int shipIndex )
	{
		// Does nothing before the fleet is loaded or for indices outside 0 to FLEET_SIZE - 1; each
		// valid unlock saves the whole array.
		if( unlockedFleet != null )
		{
			if( shipIndex >= 0 && shipIndex < FLEET_SIZE )
			{
				unlockedFleet[shipIndex] = 1;
				SaveUnlockedFleet();

			}
		}
	}

	public void RecoverySharedShips ()
	{
		sharedFleet = PlayerPrefsX.GetIntArray ("SharedFleet", 0, FLEET_SIZE);

		sharedFleet[0] = 1;
	}

	public void SaveSharedFleet()
	{
		PlayerPrefsX.SetIntArray ("SharedFleet", sharedFleet);
	}

	public void MarkShipAsShared( int shipIndex )
	{
		if( sharedFleet != null )
		{
			if( shipIndex >= 0 && shipIndex < FLEET_SIZE )
			{
				sharedFleet[shipIndex] = 1;
				SaveSharedFleet();
			}
		}
	}

	public bool CheckIfWeSharePreviously( int shipIndex )
	{
		if( sharedFleet != null )
		{
			if( shipIndex >= 0 && shipIndex < FLEET_SIZE )
			{
				// Ship 0 always counts as shared, whatever the stored array holds.
				if( shipIndex == 0 || sharedFleet[shipIndex] == 1 )
					return true;
			}
		}
		return false;
	}

	public bool IsShipUnlocked( int shipIndex )
	{
		if( unlockedFleet != null )
		{
			if( shipIndex >= 0 && shipIndex < FLEET_SIZE )
			{
				// Ship 0 always counts as unlocked; invalid indices count as locked.
				if( shipIndex == 0 || unlockedFleet[shipIndex] == 1 )
					return true;
			}
		}
		return false;
	}

	public int[] GetShipPowerUps( int shipIndex )
	{
		// Builds a one-hot array: powerupType 2 with four types gives 0,0,1,0; a type outside 0 to
		// 3 gives all zeros.
		int[] powerups = new int[POWERUPS_TYPES];
		int wantedPowerUpIndex;

		TSSpaceship ship = instance.GetSpaceship( shipIndex );
		wantedPowerUpIndex = ship.powerupType;
		for( int i = 0; i<POWERUPS_TYPES; ++i)
		{
			if( i == wantedPowerUpIndex )
				powerups[i] = 1;
			else
				powerups[i] = 0;
		}

		return powerups;
	}
}
