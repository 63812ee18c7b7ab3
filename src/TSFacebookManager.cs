/*
 * Keeps one persistent instance that starts the Facebook SDK on Start, marks the app active once
 * init succeeds, stops game time while the SDK hides the game, and can log an install event to an
 * analytics tracker found by the Analytics tag.
 */
using UnityEngine;
using Facebook.Unity;


public class TSFacebookManager : MonoBehaviour
{
    
    [HideInInspector]
    public string FullName;
    [HideInInspector]
    public string Gender;
    bool enable;
    GoogleAnalyticsV3 tracker;
    // static instance
    static TSFacebookManager instance = null;
    public static TSFacebookManager Instance()
    {
        return instance;
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Runs for every copy, so a later duplicate is also kept across scene loads, while
        // Instance() still returns the first.
        DontDestroyOnLoad(this.gameObject);
    }

    public void Start()
    {
        GameObject analytics = GameObject.FindGameObjectWithTag("Analytics");
        if (analytics != null)
        {
            tracker = analytics.GetComponent<GoogleAnalyticsV3>();
        }
        callInit(); 
    }

    public void callInit()
    {
        Debug.Log("Init facebook SDK");
        FB.Init(SetInit, OnHideUnity,null);
    }

    private void SetInit()
    {
        Debug.Log("FB init OK");
        enable = true;
        CallFBActivateApp();
    }
    
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // When the game is shown again, timeScale is set to 1, not to any earlier value.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    
    private void CallFBActivateApp()
    {
        FB.ActivateApp();
        Debug.Log("Check Insights section for your app in the App Dashboard under \"Mobile App Installs\"");
    }

    public void TrackAppInstall() {
        if (tracker != null)
        {
            tracker.LogEvent("CallFBActivateApp", "AppInstall", string.Empty, 0);
        } else {
            Debug.Log("Tracker is null");
        }
    }
}
