using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Security.Cryptography;
using UnityEngine.UI;
using TS.InAppPurchase;
using ca.HenrySoftware.CoverFlow;
using Core;
using Facebook.MiniJSON;
using UnityEngine.Advertisements;

/// <summary>
/// This class manages all 
/// the aplication logic 
/// from the Hangar.
/// </summary>
public class TSHangar : MonoBehaviour
{
    /// <summary>
    /// Manages the shooting icons
    /// in the GUI. They demonstrate
    /// the ships specifications
    /// </summary>
    #region SHOOTING ICONS

    [SerializeField]
    internal GameObject [] shootingIcons;

    #endregion

    /// <summary>
    /// Manages the specials power icons
    /// in the GUI. They demonstrated the
    /// ships specifications
    /// </summary>
    #region SPECIAL POWER ICONS

    [SerializeField]
    internal GameObject [] powerUpsIcons;

    #endregion

    #region OTHER ATTRIBUTES

    /// <summary>
    /// Displays the current ship 
    /// name.
    /// </summary>
    [SerializeField]
    internal Text lblShipName;

    /// <summary>
    /// Displays the ship price to unlock
    /// 
    /// </summary>
    [SerializeField]
    internal Text lblPriceLocked;

    /// <summary>
    /// Displays the current ship price
    /// when the ship is unlocked.
    /// </summary>
    [SerializeField]
    internal Text lblPriceUnlocked;

    /// <summary>
    /// Displays the total coins quantity.
    /// </summary>
    [SerializeField]
    internal Text lblTotalCoins;

    /// <summary>
    /// References the Home button 
    /// instance.
    /// </summary>
    [SerializeField]
    internal GameObject btnHome;

    /// <summary>
    /// References the Play button
    /// instance.
    /// </summary>
    [SerializeField]
    internal GameObject btnPlay;

    /// <summary>
    /// References the Buy button
    /// when the ship is blocked instance.
    /// </summary>
    [SerializeField]
    internal GameObject btnBuyBlocked;

    /// <summary>
    /// References the Buy button
    /// when the ship is unlocked instance.
    /// </summary>
    [SerializeField]
    internal GameObject btnBuyUnlocked;

    /// <summary>
    /// References the Share button 
    /// instance.
    /// </summary>
    [SerializeField]
    internal GameObject btnShare;

    /// <summary>
    /// References the store
    /// panel instance.
    /// </summary>
    [SerializeField]
    internal GameObject coinsStorePanel;

    /// <summary>
    /// The transaction disable panel
    /// instance.
    /// </summary>
    [SerializeField]
    internal GameObject disablePanel;

    /// <summary>
    /// Displays the currency for the 
    /// first set of coins.
    /// </summary>
    [SerializeField]
    internal Text lblCurrencyBtn1;

    /// <summary>
    /// Displays the currency for the
    /// second set of coins.
    /// </summary>
    [SerializeField]
    internal Text lblCurrencyBtn2;

    /// <summary>
    /// Displays the currency for the
    /// third set of coins.
    /// </summary>
    [SerializeField]
    internal Text lblCurrencyBtn3;

    /// <summary>
    /// Displays the currency for the 
    /// fourth set of coins.
    /// </summary>
    [SerializeField]
    internal Text lblCurrencyBtn4;

    /// <summary>
    /// Displays the coin price for the
    /// first set of coins.
    /// </summary>
    [SerializeField]
    internal Text lblPriceBtn1;

    /// <summary>
    /// Displays the coins price for
    /// the second set of coins.
    /// available in the store.
    /// </summary>
    [SerializeField]
    internal Text lblPriceBtn2;

    /// <summary>
    /// Displays the coins price for
    /// the third set of coins available
    /// in the store. 
    /// </summary>
    [SerializeField]
    internal Text lblPriceBtn3;

    /// <summary>
    /// Displays the coins price for
    /// the fourth set of coins 
    /// available in the store.
    /// </summary>
    [SerializeField]
    internal Text lblPriceBtn4;

    /// <summary>
    /// Reference the video large button
    /// when is readable.
    /// 
    /// </summary>
    [SerializeField]
    internal GameObject btnLargeVideoOn;

    /// <summary>
    /// Reference the video large button
    /// when is disable.
    /// </summary>
    [SerializeField]
    internal GameObject btnLargeVideoOff;

    /// <summary>
    /// Reference the video small button
    /// when is readable.
    /// </summary>
    [SerializeField]
    internal GameObject btnSmallVideoOn;

    /// <summary>
    /// Reference the video small button
    /// when is disable.
    /// </summary>
    [SerializeField]
    internal GameObject btnSmallVideoOff;

    /// <summary>
    /// Displays the time remaining
    /// to next video.
    /// </summary>
    [SerializeField]
    internal Text lblTimeToWait;

    /// <summary>
    /// Flag, reference when you badge 
    /// is activated.
    /// </summary>
    [SerializeField]
    internal GameObject videoNotification;

    /// <summary>
    /// One day span time.
    /// </summary>
    TimeSpan spanADay;

    /// <summary>
    /// Video state.
    /// </summary>
    bool videoDisable;

    /// <summary>
    /// Current date instance.
    /// </summary>
    DateTime currentDate;

    /// <summary>
    /// Old date instance.
    /// </summary>
    DateTime oldDate;

    /// <summary>
    /// Diference between a day or the date
    /// to watch the video ad.
    /// </summary>
    TimeSpan difference;

    /// <summary>
    /// Defines the time required for the
    /// next viewing ad for the video and 6 hours
    /// (21,600 seconds) true.
    /// </summary>
    private int TIME_TO_NEXT_VIDEO = (21600);//6hr * 60 min * 60 seconds = 21600 seconds;
    
    /// <summary>
    /// Reference to the info ship panel,
    /// where the power ̈S and the main category
    /// is displayed.
    /// </summary>
    [SerializeField]
    internal GameObject infoPanel;

    /// <summary>
    /// Reference to the the confirm panel,
    /// where it will show a confirmation when
    /// the player clicks in the locked ship.
    /// </summary>
    [SerializeField]
    internal GameObject confirmPanel;

    /// <summary>
    /// Reference to the unlock FX when
    /// the user unlocks a new ship
    /// </summary>
    [SerializeField]
    internal ParticleSystem unlockFx;

    /// <summary>
    /// Reference to the sound FX played when
    /// the user presses a button
    /// </summary>
    public AudioClip fxBtn;

    /// <summary>
    /// Reference to the sound FX played when
    /// the user executes a wrong movement.
    /// </summary>
    public AudioClip fxError;

    /// <summary>
    /// Reference to the hangar music.
    /// </summary>
    public AudioClip hangarMusic;

    /// <summary>
    /// Reference to the sound FX played when
    /// unlock a new ship.
    /// </summary>
    public AudioClip soundFxUnlock;

    /// <summary>
    /// Singleton for the hangar,
    /// also reference instance for the scripts
    /// that needs access to the hangar directly.
    /// </summary>
    internal static TSHangar s_Instance;

    /// <summary>
    /// Reference to the current ship
    /// selected.
    /// </summary>
    TSSpaceship selectedShip;

    /// <summary>
    /// Reference to the tracker analytics
    /// instance.
    /// </summary>
    GoogleAnalyticsV3 tracker;

    /// <summary>
    /// Reference for shipInfo
    /// </summary>
    public GameObject shipInfo;

    /// <summary>
    /// Reference for shopTutorialPanel
    /// </summary>
    public GameObject shopTutorialPanel;
    #endregion

    #region RATE & REASON ATTRIBUTES

    /// <summary>
    /// Reference to the rateUsPanel instance,
    /// when the first "scene" of the rate process
    /// will be shown it will show this rate us panel.
    /// </summary>
    [SerializeField]
    internal GameObject rateUsPanel;

    /// <summary>
    /// This are the star OFF, when the mouse pointer click
    /// in some star, here will build the star type.
    /// </summary>
    [SerializeField]
    internal GameObject[] starsOff;

    /// <summary>
    /// This are the star ON, when the mouse pointer click
    /// in some star, here will build the star type.
    /// </summary>
    [SerializeField]
    internal GameObject[] starsOn;

    /// <summary>
    /// The number of star selected by the user (1..5)
    /// </summary>
    int nStars = 0;

    /// <summary>
    /// Reference to the reasonPanel instance, when the reason
    /// rate us popup is shown.
    /// </summary>
    [SerializeField]
    internal GameObject reasonPanel;

    /// <summary>
    /// Reference to the rewaredPanel instance, when the reward
    /// will be shown for doing the rate review.
    /// </summary>
    [SerializeField]
    internal GameObject rewardPanel;
    #endregion
    [SerializeField]
    internal GameObject imgNotification;

    [SerializeField]
    internal GameObject btnPressAnim;

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // Only the first instance becomes s_Instance and initialises ads. A later instance, such
        // as one from reloading the scene, still runs Start and Update but is not reachable
        // through s_Instance.
        if (s_Instance == null)
        {
            s_Instance = this;
            InitAdvertisment();
        }
    }

    /// <summary>
    /// Start this instance. Call this method after the awakes
    /// is called, this prepared the hangar to been used.
    /// </summary>
    void Start()
    {
        if(unlockFx)
             unlockFx.gameObject.SetActive(false);
        // starts the coins store screen as deactivated
        SetVisibilityCoinsStore(false);
        infoPanel.SetActive(false);
        confirmPanel.SetActive(false);
        disablePanel.SetActive(false);
        btnPlay.SetActive(true);
        RefreshTotalCoins();
        AssignPrices();
        // starts the hangar music
        if (hangarMusic && TSSoundController.instance)
        {
            TSSoundController.instance.StopMusic(true);
            TSSoundController.instance.PlayMusic(hangarMusic, 0.75f, 1.0f, true);
        }

        GameObject ob = GameObject.FindGameObjectWithTag("Analytics");
        if (ob != null)
            tracker = ob.GetComponent<GoogleAnalyticsV3>();
        if (tracker)
            tracker.LogScreen("Hangar");

        // The countdown base is 5:59:59.999, one millisecond short of TIME_TO_NEXT_VIDEO, so the
        // label counts down from 05:59:59 and reaches 00:00:00 just as WeMustEnableVideoRewardBtn
        // flips to true. Changing the wait time means changing both values together.
        spanADay = new TimeSpan(0, 5, 59, 59, 999);
        btnPressAnim.SetActive(false);
        // The key "Nora" marks that the tutorial's free unlock has been used. Opening the hangar
        // from the menu also skips the tutorial. BtnUnlockPressed and RefreshShipInfo test the
        // same condition, so all three must stay in sync.
        if (PlayerPrefs.HasKey("Nora") || TSCommons.hangarFromMenu)
        {
            shipInfo.SetActive(true);
            shopTutorialPanel.SetActive(false);
            btnPressAnim.SetActive(false);
        }
        else
        {
            shipInfo.SetActive(false);
            shopTutorialPanel.SetActive(true);
            // The tutorial shows the press animation over the buy button. The tutorial ship is
            // offered as buyable whatever the balance, as shown in RefreshShipInfo.
            btnPressAnim.SetActive(true);
        }

        if (WeMustEnableVideoRewardBtn())
        {
            imgNotification.SetActive(true);
        }
        else 
        {
            imgNotification.SetActive(false);
        }
        
    }

    private void InitAdvertisment()
    {
        if (Advertisement.isSupported)
        {
            Advertisement.allowPrecache = true;
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        }
        else
        {
            Debug.Log("Platform not supported");
        }
    }

    /// <summary>
    /// Assigns the prices of the coins packs.
    /// </summary>
    private void AssignPrices()
    {
        if (PurchaseManager.Instance.CURRENCY == string.Empty)
        {
            lblPriceBtn1.text = Language.Get("BUY");
            lblPriceBtn2.text = Language.Get("BUY");
            lblPriceBtn3.text = Language.Get("BUY");
            lblPriceBtn4.text = Language.Get("BUY");
            lblCurrencyBtn1.text = string.Empty;
            lblCurrencyBtn2.text = string.Empty;
            lblCurrencyBtn3.text = string.Empty;
            lblCurrencyBtn4.text = string.Empty;
        }
        else
        {
            lblPriceBtn1.text = PurchaseManager.Instance.COINS_PACK_01_PRICE;
            lblPriceBtn2.text = PurchaseManager.Instance.COINS_PACK_02_PRICE;
            lblPriceBtn3.text = PurchaseManager.Instance.COINS_PACK_03_PRICE;
            lblPriceBtn4.text = PurchaseManager.Instance.COINS_PACK_04_PRICE;
            lblCurrencyBtn1.text = PurchaseManager.Instance.CURRENCY;
            lblCurrencyBtn2.text = PurchaseManager.Instance.CURRENCY;
            lblCurrencyBtn3.text = PurchaseManager.Instance.CURRENCY;
            lblCurrencyBtn4.text = PurchaseManager.Instance.CURRENCY;
        }
    }

    /// <summary>
    /// Checks whether the video reward button must be enabled.
    /// </summary>
    /// <returns><c>true</c>, if the video reward button must be enabled, <c>false</c> otherwise.</returns>
    private bool WeMustEnableVideoRewardBtn()
    {
        if (PlayerPrefs.HasKey("sysString"))
        {
            // sysString holds DateTime.ToBinary as a decimal string, written when a video
            // finishes. Convert.ToInt64 throws if the stored text is not a number, and the
            // exception propagates out of Start and Update.
            long systemDateInLong = System.Convert.ToInt64(PlayerPrefs.GetString("sysString"));
            oldDate = DateTime.FromBinary(systemDateInLong);
            Debug.Log("oldDate: " + oldDate);
            // DateTime.Now is local time. A changed device clock or timezone shifts the
            // difference, and a clock set back makes it negative, which keeps the button off.
            currentDate = System.DateTime.Now;
            Debug.Log("currentDate: " + currentDate);
            difference = currentDate.Subtract(oldDate);
            Debug.Log("Difference: " + difference);
            // Whole seconds, truncated toward zero. Example: 5h59m59.9s gives 21599, still below
            // 21600, so the button stays disabled.
            long dif = difference.Ticks / TimeSpan.TicksPerSecond; 
            Debug.Log("DIF IN SECONDS : " + dif);
            // The two branches cover every value of dif, so the final else is never reached.
            if (dif < TIME_TO_NEXT_VIDEO)
            {
                return false;
            }
            else if (dif >= TIME_TO_NEXT_VIDEO)
            {
                return true;
            }
            else
            {
                return true;
            }
        }
        else
            return true;
    }

    /// <summary>
    /// Sets the state of the video button, when the store is shown.
    /// </summary>
    private void SetStateVideoRewardButtons()
    {
        if (WeMustEnableVideoRewardBtn())
        {
            btnLargeVideoOn.SetActive(true);
            btnLargeVideoOff.SetActive(false);
            btnSmallVideoOn.SetActive(true);
            btnSmallVideoOff.SetActive(false);
            videoDisable = false;
            imgNotification.SetActive(true);
            videoNotification.SetActive(true);
        }
        else
        {
            btnLargeVideoOn.SetActive(false);
            btnLargeVideoOff.SetActive(true);
            btnSmallVideoOn.SetActive(false);
            btnSmallVideoOff.SetActive(true);
            videoDisable = true;
            imgNotification.SetActive(false);
            videoNotification.SetActive(false);
        }
        
    }

    /// <summary>
    /// Videos the reward clicked.
    /// </summary>
    public void VideoRewardClicked()
    {
        if (tracker)
            tracker.LogEvent("VideoReward", "Store", "Clicked", 0);
        if (Advertisement.isReady())
        {
            // playingVideo is set before Show and every result path clears it. An added branch
            // must clear it too.
            TSCommons.playingVideo = true;
            ShowOptions options = new ShowOptions();
            options.pause = true;
            options.resultCallback = result =>
            {
                string showResult = result.ToString();
                // The ShowResult is compared by its enum name, so these strings must keep matching
                // the enum member names exactly.
                if (showResult == "Finished")
                {
                    Debug.Log("Finished");
                    if (tracker)
                        tracker.LogEvent("VideoReward", "Store", "Completed", 0);
                    LocalNotificationManager.Instance.notifications.gameObject.SetActive(true);
                    // The grant of 250 coins comes before the timestamp is saved. If the save
                    // never happens, the next check still treats the video as available.
                    TSCommons.instance.UpdateTotalCoins(250);
                    RefreshTotalCoins();
                    // Storing the time only on Finished means a skip or failure does not start the
                    // 6-hour wait.
                    PlayerPrefs.SetString("sysString", DateTime.Now.ToBinary().ToString());
                    PlayerPrefs.Save();
                    TSCommons.playingVideo = false;
                    // This redraws the buttons at once, so the disabled state and countdown show
                    // without reopening the store.
                    SetStateVideoRewardButtons();

                }
                else if (showResult == "Skipped")
                {
                    TSCommons.playingVideo = false;
                    ShowMessageVideoReward(Language.Get("VR_TITLE"), Language.Get("VR_SKIPPED"));
                    Debug.Log("SKIPPED");
                }
                else if (showResult == "Failed")
                {
                    TSCommons.playingVideo = false;
                    ShowMessageVideoReward(Language.Get("VR_TITLE"), Language.Get("VR_FAILED"));
                    Debug.Log("FAILED");
                }
                else
                {
                    TSCommons.playingVideo = false;
                    ShowMessageVideoReward(Language.Get("VR_TITLE"), Language.Get("VR_FAILED"));
                    Debug.Log("OTHER");
                }
            };
            // A null placement id asks Unity Ads for its default placement.
            Advertisement.Show(null, options);
        }
        else
        {
            // playingVideo is still cleared here even though it was never set on this path, so the
            // flag is left in a known state.
            TSCommons.playingVideo = false;
            ShowMessageVideoReward(Language.Get("VR_TITLE"), Language.Get("VR_FAILED"));
        }
    }

    /// <summary>
    /// Shows the message.
    /// </summary>
    /// <param name="messageTitle">Message title.</param>
    /// <param name="messageToShow">Message to show.</param>
    public void ShowMessageVideoReward(string messageTitle, string messageToShow)
    {
        var message = AndroidMessage.Create(messageTitle, messageToShow);
        message.OnComplete += OnMessageCloseVR;
    }

    public void OnMessageCloseVR()
    {
        Debug.Log("Message was just closed");
    }

    /// <summary>
    /// Refreshes the total coins.
    /// </summary>
    void RefreshTotalCoins()
    {
        lblTotalCoins.text = TSCommons.instance.RecoveryTotalMoney().ToString();
    }

    /// <summary>
    /// Update this instance, this code
    /// is executed everytime that the
    /// hangar is running.
    /// </summary>
    void Update()
    {
        ProcessBackButtonAndroid();
        // This runs every frame, so it reads and parses PlayerPrefs every frame and keeps the
        // button state current while the store stays open.
        if (WeMustEnableVideoRewardBtn())
        {
            btnLargeVideoOn.SetActive(true);
            btnLargeVideoOff.SetActive(false);
            btnSmallVideoOn.SetActive(true);
            btnSmallVideoOff.SetActive(false);
            videoDisable = false;
            imgNotification.SetActive(true);
            videoNotification.SetActive(true);
        }
        else
        {
            // The off buttons are not set here. Before the first reward that state comes from
            // SetStateVideoRewardButtons, which the store calls when it opens.
            imgNotification.SetActive(false);
            if (videoDisable)
            {
                if (coinsStorePanel.activeInHierarchy)
                {
                    currentDate = System.DateTime.Now;
                    difference = currentDate.Subtract(oldDate);
                    long dif = difference.Ticks / TimeSpan.TicksPerSecond;
                    
                    // oldDate here is the value last read by WeMustEnableVideoRewardBtn in this
                    // same frame, so it is current. Example: 1h30m after the last reward,
                    // 5:59:59.999 minus 1:30:00 shows 04:29:59.
                    TimeSpan countDownTimer = spanADay.Subtract(difference);
                    // Only the Hours, Minutes and Seconds parts are formatted, so the text is
                    // correct only while the remaining span stays under one day and is not
                    // negative.
                    lblTimeToWait.text = String.Format("{0:D2}:{1:D2}:{2:D2}", countDownTimer.Hours, countDownTimer.Minutes, countDownTimer.Seconds);

                }
            }
        }
    }

    /// <summary>
    /// Processes the back button android.
    /// </summary>
    private void ProcessBackButtonAndroid()
    {
        // The Escape key closes the store first, then the info panel, and only then leaves for the
        // menu through the loading scene.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (coinsStorePanel.activeInHierarchy)
            {
                coinsStorePanel.SetActive(false);
            }
            else if (infoPanel.activeInHierarchy)
            {
                infoPanel.SetActive(false);
            }
            else
            {
                TSCommons.nextSceneToLoad = "TSMenu";
                // The loading scene reads nextSceneToLoad, so it must be set before this call.
                Application.LoadLevel("TSLoading");
            }
        }
    }

    /// <summary>
    /// Sets the shooting icon. To demonstrate
    /// what kind of shootings when and what is
    /// his quantity.
    /// </summary>
    /// <param name="nShoots">N shoots.</param>
    public void SetShootingIcon(int nShoots)
    {
        // nShoots is one-based and the icons are zero-based, so a shoot type of 3 lights icon
        // index 2. Zero or an out-of-range value hides every icon.
        int nShooting = nShoots - 1;
        for (int i = 0, max = shootingIcons.Length; i < max; i++)
        {
            if (i == nShooting)
            {
                shootingIcons [i].SetActive(true);
            }
            else
            {
                shootingIcons [i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets the special power icon. To demonstrate
    /// what kind of powerup he can carry.
    /// </summary>
    /// <param name="specialPower">Special power.</param>
    public void SetSpecialPowerIcon(int specialPower)
    {
        // The loop runs over the POWERUPS_TYPES (4) types and expects powerUpsIcons to hold that
        // many entries. specialPower is zero-based, and any value outside 0 to 3 hides all icons.
        for (int i = 0; i < TSCommons.POWERUPS_TYPES; i++)
        {
            if (i == specialPower)
            {
                powerUpsIcons [i].SetActive(true);
            }
            else
            {
                powerUpsIcons [i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Refreshs the ship info. And shows
    /// the all its specifications.
    /// </summary>
    /// <param name="shipId">Ship identifier.</param>
    public void RefreshShipInfo(int shipId)
    {
        selectedShip = TSCommons.instance.GetSpaceship(shipId);
        if (selectedShip != null)
        {
            SetShootingIcon(selectedShip.shootType);
            SetSpecialPowerIcon(selectedShip.powerupType);
            lblShipName.text = Language.Get("SHIPNAME" + shipId);
            lblPriceLocked.text = selectedShip.price.ToString();
            lblPriceUnlocked.text = selectedShip.price.ToString();
            // check if current ship is unlocked
            if (TSCommons.instance.IsShipUnlocked(shipId))
            {
                btnBuyBlocked.SetActive(false);
                btnBuyUnlocked.SetActive(false);
                btnPlay.SetActive(true);
                if (TSCommons.instance.CheckIfWeSharePreviously(shipId))
                {
                    btnShare.SetActive(false);
                }
                else 
                {
                    btnShare.SetActive(true);
                }
            }
            else
            {
                btnShare.SetActive(false);
                if (PlayerPrefs.HasKey("Nora") || TSCommons.hangarFromMenu)
                {
                    // The price equal to the balance counts as affordable. Example: price 500 with
                    // 500 coins shows the buy button, leaving 0 after the unlock.
                    if (selectedShip.price <= TSCommons.instance.RecoveryTotalMoney())
                    {
                        btnBuyBlocked.SetActive(false);
                        btnBuyUnlocked.SetActive(true);
                        btnPlay.SetActive(false);
                    }
                    else
                    {
                        btnBuyBlocked.SetActive(true);
                        btnBuyUnlocked.SetActive(false);
                        btnPlay.SetActive(false);
                    }
                }
                else
                {
                    // In the tutorial the buy button shows even if the player lacks the coins,
                    // because BtnUnlockPressed charges nothing on this path.
                    btnBuyBlocked.SetActive(false);
                    btnBuyUnlocked.SetActive(true);
                    btnPlay.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Gives the error feedback if the user
    /// try to execute a wrong operations.
    /// </summary>
    void GiveErrorFeedback()
    {
        if (fxError)
            TSSoundController.instance.Play(fxError, 0.75f, 1.0f);
    }

    /// <summary>
    /// Is called when the user
    /// clicks the home button.
    /// </summary>
    public void BtnHomePressed()
    {
        if (fxBtn)
            TSSoundController.instance.Play(fxBtn, 0.75f, 1.0f);
        Application.LoadLevel("TSMenu");
    }

    /// <summary>
    /// Is called when the user
    /// clicks the play button.
    /// </summary>
    public void BtnPlayPressed()
    {
        if (fxBtn)
            TSSoundController.instance.Play(fxBtn, 0.75f, 1.0f);

        TSCommons.instance.SetAircraftSelected(ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.GetCurrentShip());

        // openStoreTwoPlayer picks the scene that the loading screen opens next.
        if(TSCommons.openStoreTwoPlayer)
            TSCommons.nextSceneToLoad = "TSTwoPlayers";
        else
            TSCommons.nextSceneToLoad = "TSMain";
        Application.LoadLevel("TSLoading");
    }

    /// <summary>
    /// Is called when the user
    /// clicks the buy button.
    /// </summary>
    public void BtnUnlockPressed()
    {
        TSCommons.instance.UnlockFleetShip(ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.GetCurrentShip());
        RefreshShipAchievements(ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.GetCurrentShip());
        if (tracker != null)
            tracker.LogEvent("ShipUnlocked", "Spaceship_" + ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.GetCurrentShip(), string.Empty, 0);
        // check if this is the tutorial unlock, which is free.
        if (!PlayerPrefs.HasKey("Nora") && !TSCommons.hangarFromMenu)
        {
            // The flag is saved right away so a restart cannot grant a second free unlock.
            PlayerPrefs.SetInt("Nora", 1);
            PlayerPrefs.Save();
            ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.EnablePan();
            shipInfo.SetActive(true);
            shopTutorialPanel.SetActive(false);
            btnPressAnim.SetActive(false);
        }
        else
        {
            // selectedShip is whatever RefreshShipInfo last loaded. The charge is correct only if
            // that matches the current cover-flow ship being unlocked.
            TSCommons.instance.UpdateTotalCoins(-selectedShip.price);
            RefreshTotalCoins();

            // check if the user has not
            // rated the game yet before
            // the rate review process starts
            if (!PlayerPrefs.HasKey("TSRated"))
            {
                // call the rate review panel
                EnableRateUsPanel();
            }
        }

        // The button states are set directly here, without re-reading the unlock state through
        // RefreshShipInfo.
        btnBuyBlocked.SetActive(false);
        btnBuyUnlocked.SetActive(false);
        btnPlay.SetActive(true);
        btnShare.SetActive(true);
        if (unlockFx)
        {
            unlockFx.gameObject.SetActive(true);
            unlockFx.Play();
            if (soundFxUnlock)
                TSSoundController.instance.Play(soundFxUnlock, 0.75f, 1.0f);
        }
        // This updates the padlock for the newly unlocked ship in the cover flow.
        ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.CheckIfWeMustShowPadLock();
    }

    /// <summary>
    /// This code is executed when the 
    /// ship has been unlocked to update
    /// its achievements.
    /// </summary>
    /// <param name="unlockedShip">Unlocked ship.</param>
    public void RefreshShipAchievements( int unlockedShip )
    {
        if (Singleton<SocialManager>.Instance != null)
        {
            // Ship ids 1 to 14 map to achievement names. Any other id, including 0, reports
            // nothing.
            switch (unlockedShip)
            {
                case 1:
                    Singleton<SocialManager>.Instance.ReportProgress("Raptor", true, null);
                    break;
                case 2:
                    Singleton<SocialManager>.Instance.ReportProgress("SDF1", true, null);
                    break;
                case 3:
                    Singleton<SocialManager>.Instance.ReportProgress("Vortex", true, null);
                    break;
                case 4:
                    Singleton<SocialManager>.Instance.ReportProgress("Scorpio", true, null);
                    break;
                case 5:
                    Singleton<SocialManager>.Instance.ReportProgress("Ryvius", true, null);
                    break;
                case 6:
                    Singleton<SocialManager>.Instance.ReportProgress("Icarus", true, null);
                    break;
                case 7:
                    Singleton<SocialManager>.Instance.ReportProgress("Nemesis", true, null);
                    break;
                case 8:
                    Singleton<SocialManager>.Instance.ReportProgress("Raider", true, null);
                    break;
                case 9:
                    Singleton<SocialManager>.Instance.ReportProgress("S23Aurora", true, null);
                    break;
                case 10:
                    Singleton<SocialManager>.Instance.ReportProgress("Orion", true, null);
                    break;
                case 11:
                    Singleton<SocialManager>.Instance.ReportProgress("Liberator", true, null);
                    break;
                case 12:
                    Singleton<SocialManager>.Instance.ReportProgress("Hyperion", true, null);
                    break;
                case 13:
                    Singleton<SocialManager>.Instance.ReportProgress("Valkyrie", true, null);
                    break;
                case 14:
                    Singleton<SocialManager>.Instance.ReportProgress("Titan", true, null);
                    break;
            }
        }
    }
   
    /// <summary>
    /// Is called when the user
    /// clicks the unavaliable
    /// ship button.
    /// </summary>
    public void BtnLockedPressed()
    {
        SetVisibilityCoinsStore(true);
    }
    
    /// <summary>
    /// Clicking in button when the
    /// user wants to buy aircrafts
    /// from the confirm panel.
    /// </summary>
    public void ConfirmPopYesClicked()
    {
        confirmPanel.SetActive(false);
        SetVisibilityCoinsStore(true);
    }

    
    /// <summary>
    /// Clicking in the button when the user
    /// do not wants to buy aircrafts on the
    /// confirm panel.
    /// </summary>
    public void ConfirmPopUpNoClicked()
    {
        confirmPanel.SetActive(false);
    }

    /// <summary>
    /// Is called when the user
    /// wants to share about the 
    /// current ship in the social
    /// network of preference.
    /// </summary>
    public void ShareTheNewShip()
    {
        if (fxBtn)
            TSSoundController.instance.Play(fxBtn, 0.75f, 1.0f);
        
        // marks the ship has been shared, this checked before
        TSCommons.instance.MarkShipAsShared(ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.GetCurrentShip());
        // hide sharing button.
        btnShare.SetActive(false);
        // update total coins saved.
        TSCommons.instance.UpdateTotalCoins(20);
        RefreshTotalCoins();

        StartCoroutine(DoPublishOnSocialNetworks());
    }

    /// <summary>
    /// Publishs the on social networks,
    /// it's executed to share the current
    /// ship.
    /// </summary>
    /// <returns>The publish on social networks.</returns>
    IEnumerator DoPublishOnSocialNetworks()
    {
        // Waiting for the end of the frame lets the hidden share button and any UI changes render
        // before the native view opens.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        // The share image is found by name as imgShareShip plus the ship id under
        // Resources/ImgToShare. If it is missing the result is null.
        Texture2D inputTexture = Resources.Load("ImgToShare/imgShareShip" + ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.GetCurrentShip()) as Texture2D;

        // BRAGMESSAGE must contain placeholders {0} for the ship name and {1} for the link,
        // otherwise String.Format throws or leaves out text.
        string text = String.Format(Language.Get("BRAGMESSAGE"), Language.Get("SHIPNAME" + ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.GetCurrentShip()), TSCommons.ONE_LINK);
        Native.PresentSocialComposeView(ServiceType.Facebook, text, inputTexture);

    }
    
    /// <summary>
    /// Is called when the player press
    /// the infoBtn
    /// </summary>
    public void BtnInfoPressed()
    {
        infoPanel.SetActive(true);
    }

    /// <summary>
    /// Is called when the player press
    /// the back from info panel.
    /// </summary>
    public void BtnBackFromInfoPressed()
    {
        infoPanel.SetActive(false);
    }

    /// <summary>
    /// Shows the message.
    /// </summary>
    /// <param name="messageTitle">Message title.</param>
    /// <param name="messageToShow">Message to show.</param>
    public void ShowMessage(string messageTitle, string messageToShow)
    {
        var message = AndroidMessage.Create(messageTitle, messageToShow);
        message.OnComplete += OnMessageClose;
    }

    public void OnMessageClose()
    {
        Debug.Log("Message was just closed");
    }

    /// <summary>
    /// Is called when the user wants 
    /// buy more coins.
    /// </summary>
    /// <param name="visible">If set to <c>true</c> visibility.</param>
    private void SetVisibilityCoinsStore(bool visible)
    {
        if (visible)
        {
            // Empty CURRENCY is the sign that store prices were not loaded, which AssignPrices
            // also uses. The store still opens after the warning.
            if (PurchaseManager.Instance.CURRENCY == string.Empty)
            {
                ShowMessage(Language.Get("LBL_WARNING"), Language.Get("LBL_CHECK_INTERNET"));
            }

            if (!coinsStorePanel.activeInHierarchy)
            {
                coinsStorePanel.SetActive(visible);
            }
            // Opening the store always refreshes the video buttons, so videoDisable and the
            // countdown state are valid before Update reads them.
            SetStateVideoRewardButtons();
        }
        else
        {
            coinsStorePanel.SetActive(visible);
        }
    }

    /// <summary>
    /// Is called when the user
    /// clicks the close panel button
    /// on the coins store.
    /// </summary>
    public void BtnCloseCoinStorePressed()
    {
        SetVisibilityCoinsStore(false);
        // Ship info is re-read on close because bought coins may now make the current ship
        // affordable.
        RefreshShipInfo(ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.GetCurrentShip());
        ca.HenrySoftware.CoverFlow.Singleton<FlowView>.Instance.CheckIfWeMustShowPadLock();
    }

    public void BtnMoreCoinsPressed()
    {
        SetVisibilityCoinsStore(true);
    }

    /// <summary>
    /// Is called when the user 
    /// buys the first set of coins
    /// available in the store.
    /// </summary>
    public void BtnCoins01SetClicked()
    {
        // The disable panel blocks input until RemoveDisableScreen is called when the transaction
        // ends. A purchase path that never calls it leaves the screen blocked.
        disablePanel.SetActive(true);
        // The ids "001" to "004" must match the pack ids the PurchaseManager knows, in the same
        // order as the price labels.
        PurchaseManager.Instance.BuyItem("001");
    }

    /// <summary>
    /// Is called when the user
    /// buys the second set of coins
    /// available in the store.
    /// </summary>
    public void BtnCoins02SetClicked()
    {
        disablePanel.SetActive(true);
        PurchaseManager.Instance.BuyItem("002");
    }

    /// <summary>
    /// Is called when the user 
    /// buys the third set of coins
    /// available in the store.
    /// </summary>
    public void BtnCoins03SetClicked()
    {
        disablePanel.SetActive(true);
        PurchaseManager.Instance.BuyItem("003");
    }

    /// <summary>
    /// Is called when the user 
    /// buys the fourth set of coins
    /// available in the store.
    /// </summary>
    public void BtnCoins04SetClicked()
    {
        disablePanel.SetActive(true);
        PurchaseManager.Instance.BuyItem("004");
    }

    #region I_PURCHASE MANAGER INTERFACE

    /// <summary>
    /// This method is called when
    /// the user buys something from
    /// the store, after that it will
    /// refresh the store aspect. 
    /// </summary>
    public void RefreshInterface()
    {
        // Only the coin label is refreshed here. The buy buttons update when the store closes,
        // through BtnCloseCoinStorePressed.
        RefreshTotalCoins();
    }

    /// <summary>
    /// Removes the disable screen only
    /// this method is called when the transaction
    /// is ready.
    /// </summary>
    public void RemoveDisableScreen()
    {
        disablePanel.SetActive(false);
    }

    #endregion

    /// <summary>
    /// RATE US METHODS
    /// </summary>
    #region RATE
    /// <summary>
    /// Prepares the rate us panel
    /// activation.
    /// </summary>
    public void EnableRateUsPanel()
    {
        rateUsPanel.SetActive(true);

        //First prepared the stars off.
        for (int i = 0; i < 5; i++)
        {
            starsOff[i].SetActive(true);
            starsOn[i].SetActive(false);
        }
        // The rating resets to 0 each time the panel opens. Pressing OK with no star chosen counts
        // as a low rating.
        nStars = 0;
    }

    /// <summary>
    /// Prepares the rate us pabel
    /// deactivation.
    /// </summary>
    public void DisableRateUsPanel()
    {
        rateUsPanel.SetActive(false);
    }

    /// <summary>
    /// One star pressed, prepared 
    /// two stars off and three stars off
    /// in the gui.
    /// </summary>
    public void OneStarPressed()
    {
        for (int i = 0; i < 5; i++)
        {
            if (i <= 0)
            {
                starsOff[i].SetActive(false);
                starsOn[i].SetActive(true);
            }
            else
            {
                starsOff[i].SetActive(true);
                starsOn[i].SetActive(false);
            }
        }
        nStars = 1;
    }

    /// <summary>
    /// Two star pressed, prepared 
    /// three stars off and two stars off
    /// in the gui.
    /// </summary>
    public void TwoStarPressed()
    {
        for (int i = 0; i < 5; i++)
        {
            if (i <= 1)
            {
                starsOff[i].SetActive(false);
                starsOn[i].SetActive(true);
            }
            else
            {
                starsOff[i].SetActive(true);
                starsOn[i].SetActive(false);
            }
        }
        nStars = 2;
    }

    /// <summary>
    /// Three star pressed, prepared 
    /// four stars off and three stars off
    /// in the gui.
    /// </summary>
    public void ThreeStarPressed()
    {
        for (int i = 0; i < 5; i++)
        {
            if (i <= 2)
            {
                starsOff[i].SetActive(false);
                starsOn[i].SetActive(true);
            }
            else
            {
                starsOff[i].SetActive(true);
                starsOn[i].SetActive(false);
            }
        }
        nStars = 3;
    }

    /// <summary>
    /// Four star pressed, prepared 
    /// five stars off and four stars off
    /// in the gui.
    /// </summary>
    public void FourStarPressed()
    {
        for (int i = 0; i < 5; i++)
        {
            if (i <= 3)
            {
                starsOff[i].SetActive(false);
                starsOn[i].SetActive(true);
            }
            else
            {
                starsOff[i].SetActive(true);
                starsOn[i].SetActive(false);
            }
        }
        nStars = 4;
    }

    /// <summary>
    /// Five star pressed, prepared 
    /// all star to be On in the gui
    /// and set the score
    /// </summary>
    public void FiveStarPressed()
    {
        for (int i = 0; i < 5; i++)
        {
            // i <= 4 is true for every index, so all five stars turn on.
            if (i <= 4)
            {
                starsOff[i].SetActive(false);
                starsOn[i].SetActive(true);
            }
            else
            {
                starsOff[i].SetActive(true);
                starsOn[i].SetActive(false);
            }
        }
        nStars = 5;
    }

    /*
     * OOOOOOO    OO      OO OOOOOOOO
     * OO    OO    OO    OO  OO       
     * OO    OO     OO  OO   OO       
     * OO    OO      OOOO    OO       
     * OOOOOOO        OO     OOOOOOOO 
     */

    /// <summary>
    /// Is called when the user press the
    /// OK button, this code has two main
    /// tasks
    ///  * Is user score is 1..3, allow him to
    ///  give 5 points immediatly.
    ///  * Is user score is 4..5, redirect to the
    ///  google play market to review our game.
    /// </summary>
    public void RateUsOkBtnClicked()
    {
        // the user score less or equal to 3
        if (nStars <= 3)
        {
            // log the score using google analitys
            if (tracker != null)
                tracker.LogEvent("REVIEWED", "STARS_" + nStars, string.Empty, 0);

            // hide the pop up
            DisableRateUsPanel();

            // enable reason panel
            EnableReasonPanel();
        }
        else
        {
            // name this game using the url
            string gameMarketId = "market://details?id=com.example.twinshooter";

            // log score
            if (tracker != null)
            {
                tracker.LogEvent("REVIEWED", "STARS_" + nStars, string.Empty, 0);
                tracker.LogEvent("RateMyApp", "CoinsAccepted_" + 200, string.Empty, 0);
            }
            // mark player prefs as a pass
            PlayerPrefs.SetInt("TSRated", 1);
            PlayerPrefs.Save();

            // remove rate us panel
            DisableRateUsPanel();

            //give the reward
            TSCommons.instance.UpdateTotalCoins(200);
            RefreshTotalCoins();

            // redirect to the google play game review
            Application.OpenURL(gameMarketId);
        }
    }

    /// <summary>
    /// Is called when the user press
    /// the cross button in the rate us
    /// panel
    /// </summary>
    public void CloseRateUsPopUp()
    {
        DisableRateUsPanel();
    }
    #endregion
    #region REASONS
    /* 
     * RRRRRRRR    EEEEEEEE    AAAAAA   SSSSSSS    OOOOO     NN     NN   SSSSSSS
     * RR    RR    EE         AA    AA SS       OO     OO   NN  N  NN SS       
     * RR    RR    EE        AA    AA   SSSSS   OO     OO   NN  N  NN   SSSSS   
     * RR  RR      EE        AA    AA       SS  OO     OO   NN  N  NN       SS  
     * RR    RR    EEEEEEEE  AA    AA   SSSS      OOOOO     NN     NN   SSSS   
     */
    /// <summary>
    /// Enables the reason panel.
    /// </summary>
    public void EnableReasonPanel()
    {
        reasonPanel.SetActive(true);
    }

    /// <summary>
    /// Disables the reason panel.
    /// </summary>
    public void DisableReasonPanel()
    {
        reasonPanel.SetActive(false);
    }

    /// <summary>
    /// Is called when the user
    /// press the button reason  one
    /// in the review panel.
    /// </summary>
    public void BtnReasonOneClicked()
    {
        if (tracker != null)
            tracker.LogEvent("REASON_BAD_REVIEW", "REASON_TOO_DIFFICULT", string.Empty, 0);

        DisableReasonPanel();
        EnableRewardPanel();
    }

    /// <summary>
    /// Is called when the user
    /// press the button reason two
    /// in the review panel.
    /// </summary>
    public void BtnReasonTwoClicked()
    {
        if (tracker != null)
            tracker.LogEvent("REASON_BAD_REVIEW", "REASON_TOO_EASY", string.Empty, 0);

        DisableReasonPanel();
        EnableRewardPanel();
    }
    /// <summary>
    /// Is called when the user
    /// press the button reason three
    /// in the review panel.
    /// </summary>
    public void BtnReasonThreeClicked()
    {
        if (tracker != null)
            tracker.LogEvent("REASON_BAD_REVIEW", "REASON_CONTROLS", string.Empty, 0);

        DisableReasonPanel();
        EnableRewardPanel();
    }
    /// <summary>
    /// Is called when the user
    /// press the button reason four
    /// in the review panel.
    /// </summary>
    public void BtnReasonFourClicked()
    {
        if (tracker != null)
            tracker.LogEvent("REASON_BAD_REVIEW", "REASON_NOT_MY_KIND_OF_GAME", string.Empty, 0);

        DisableReasonPanel();
        EnableRewardPanel();
    }
    #endregion
    #region REWARD
    /* 
     * RRRRRR     EEEEEEEE  WW      WW  AA    AA   RRRRRR     DDDDDD   
     * RR   RR    EE        WW      WW AA    AA   RR    RR    DD    DD  
     * RR   RR    EE        WW  WW  WW AAAAAAAAAA  RR    RR    DD    DD 
     * RRRRRR     EE        WW  WW  WW AAAAAAAAAA  RRRRR       DD    DD  
     * RR   RR    EEEEEEEE    WWWW WWW  AA    AA   RR    RR    DDDDDD 
     */

    /// <summary>
    /// Enables the reward panel.,
    /// the popup when the game
    /// give the reward for do the
    /// rating game.
    /// </summary>
    public void EnableRewardPanel()
    {
        rewardPanel.SetActive(true);
    }

    /// <summary>
    /// Disables the reward panel.
    /// </summary>
    public void DisableRewardPanel()
    {
        rewardPanel.SetActive(false);
    }

    /// <summary>
    /// Is called when the user
    /// press the button collect reward.
    /// </summary>
    public void CollectRewardClicked()
    {
        // Collecting the reward ends the rate prompt for good, just like a high rating.
        PlayerPrefs.SetInt("TSRated", 1);
        PlayerPrefs.Save();

        // log score
        if (tracker != null)
        {
            tracker.LogEvent("RateMyApp", "CoinsAccepted_" + 200, string.Empty, 0);
        }

        DisableRewardPanel();

        //give the reward
        TSCommons.instance.UpdateTotalCoins(200);
        RefreshTotalCoins();
    }
    #endregion
}
