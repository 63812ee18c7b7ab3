/*
 * Drives the hangar level through the shared test host and checks the saved progress, the
 * single-instance services, the ship browser, the purchase, video-reward, share and rate flows,
 * and the loading screen. Each test starts a level with Start or Launch, which rebuild the static
 * engine state on this test's prefs file. It then calls hangar handlers or host steps such as
 * Frame, Run and KeyUp, and reads the results from PlayerPrefs, label texts, active flags and
 * recorded logs. Static flags on TSCommons such as hangarFromMenu, openStoreTwoPlayer,
 * playingVideo and nextSceneToLoad outlive a restart, so tests that set them restore them in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Batch;
using ca.HenrySoftware.CoverFlow;
using Core;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>The persistent services, the hangar and the loading screen.</summary>
public class HangarTests : EngineTest
{
    /// <summary>
    /// Prefix that the notification test joins with a method name and its arguments to match
    /// entries recorded in Host.javaCalls.
    /// </summary>
    const string Notifier = "com.erepublik.unitynotifications.UnityNotificationManager.";
    /// <summary>
    /// Dialog texts the failure test expects in AndroidMessage.shown: a skipped video gives
    /// Skipped, and both a failed video and one shown before initialization give Failed.
    /// </summary>
    const string Skipped = "Video reward: The video was skipped, so there is no reward this time.";
    const string Failed = "Video reward: The video could not be shown. Please try again later.";

    /// <summary>
    /// Looked up by name on every access, so after a restart each use finds the new level's
    /// component rather than one left from the previous launch.
    /// </summary>
    static TSHangar Hangar { get { return Get<TSHangar>("Hangar"); } }
    static FlowView Flow { get { return Get<FlowView>("FlowView"); } }
    /// <summary>
    /// Reads a Text component's string by object name, so coins and prices are compared as text: a
    /// total of 900 coins reads "900".
    /// </summary>
    static string Label(string name) { return Get<Text>(name).text; }

    /// <summary>
    /// As Start, with a host step between building the level and its first frame: Levels.Start
    /// resets the stand-ins, so a store answer or a device model set before it is lost.
    /// </summary>
    void Launch(string level, Action beforeFirstFrame)
    {
        Levels.Start(level, prefs);
        // Runs after the level's objects exist but before any Update, so whatever is set here is
        // what the first frame reads.
        beforeFirstFrame();
        Host.Frame();
    }

    [Fact]
    public void ProgressStore_CountsTheLaunch_StartsThePushPlugin_AndKeepsValuesAcrossARestart()
    {
        // A fresh prefs file gives a boot count of 1, and the push plugin is already set up with
        // the configured sender id and key.
        Start("TSHangar");
        Assert.Equal(1, PlayerPrefs.GetInt("Bootups"));
        BatchPlugin batch = Get<BatchPlugin>("Batch");
        Assert.True(batch.Push.isSetup);
        Assert.Equal("YOUR_GCM_SENDER_ID", batch.Push.GCMSenderID);
        Assert.Equal("YOUR_BATCH_ANDROID_API_KEY", batch.startedWith.AndroidAPIKey);
        // These writes go through TSCommons on the first file and must be read back after the
        // restart below.
        TSCommons c = TSCommons.instance;
        c.UnlockFleetShip(5);
        c.MarkShipAsShared(5);
        c.SetAircraftSelected(5);
        c.IncrementTotalKills(7);
        c.IncrementRedVictories();
        c.UpdateLastUnlockedShip();
        c.UpdateMultiplier(3);
        c.UpdateTotalCoins(900);
        // A launch on another prefs file leaves other values in the statics, which a new process would not hold.
        string elsewhere = prefs + ".elsewhere";
        try {
            // Loading another file means the next Start must read the first file again rather than
            // keep these in-memory values. Deleting the file in finally removes it even if a step
            // throws.
            Levels.Start("TSHangar", elsewhere);
            c = TSCommons.instance;
            c.SetAircraftSelected(9);
            c.IncrementTotalKills(2);
            c.IncrementRedVictories();
            c.IncrementBlueVictories();
            c.UpdateLastUnlockedShip();
            c.SetSawStore();
            c.UpdateTotalCoins(40);
        } finally {
            File.Delete(elsewhere);
        }

        // Back on the original file, each value must match what was written before the detour:
        // kills 7 not 9, red victories 1, blue 0, and AlreadySawStore false because SetSawStore
        // ran only on the other file.
        Start("TSHangar");
        c = TSCommons.instance;
        Assert.Equal(2, PlayerPrefs.GetInt("Bootups"));
        Assert.True(c.IsShipUnlocked(5));
        Assert.True(c.CheckIfWeSharePreviously(5));
        Assert.Equal(1, PlayerPrefs.GetInt("Milla"));
        Assert.Equal(5, c.GetSelectedAircraft());
        Assert.Equal(7, c.GetTotalKills());
        Assert.Equal(1, c.GetRedVictories());
        Assert.Equal(0, c.GetBlueVictories());
        // Only one UpdateLastUnlockedShip call was made on this file, so the value is 1.
        Assert.Equal(1, c.GetLastUnlockedShip());
        Assert.False(c.AlreadySawStore());
        Assert.Equal(3, PlayerPrefs.GetInt("Multiplier"));
        // The hangar label shows the stored total once the new launch's first frame has run.
        Assert.Equal("900", Label("lblTotalCoins"));
    }

    [Fact]
    public void PersistentServices_ALaterCopyDestroysItself_AndTheFirstKeepsItsValues()
    {
        Start("TSHangar");
        TSCommons commons = TSCommons.instance;
        commons.IncrementTotalKills(4);
        // Writing the prefs key directly after TSCommons has loaded shows that the instance keeps
        // its own in-memory count: GetTotalKills stays 4, not 50.
        PlayerPrefs.SetInt("TotalKills", 50);
        // Copies added while a first instance exists must not replace the static instance. The
        // TSCommons copy gets the scene's BatchPlugin, like the first one.
        new GameObject("CommonsCopy").AddComponent<TSCommons>().BatchPlugin = Get<BatchPlugin>("Batch");
        new GameObject("SoundCopy").AddComponent<TSSoundController>();
        new GameObject("NotificationsCopy").AddComponent<LocalNotificationManager>();
        Assert.Same(commons, TSCommons.instance);
        Assert.Equal(4, commons.GetTotalKills());
        // Bootups is still 1, so the TSCommons copy did not count another launch.
        Assert.Equal(1, PlayerPrefs.GetInt("Bootups"));
        Assert.Same(Get<TSSoundController>("SoundController"), TSSoundController.instance);
        Assert.Same(Get<LocalNotificationManager>("LocalNotifications"), LocalNotificationManager.Instance);
        // The copies are expected to be gone only after a frame has run.
        Host.Frame();
        Assert.Null(Host.Find("CommonsCopy"));
        Assert.Null(Host.Find("SoundCopy"));
        Assert.Null(Host.Find("NotificationsCopy"));

        // Read before their Awake, as the lazy getters allow: the first ones still load and stay.
        Host.Reset(prefs);
        // Host.Build adds the objects before their Awake runs, so the getters reached inside the
        // lambda must return an instance already. The asserts after Build show that those first
        // instances still loaded: Bootups rises to 2 on the same file and ship 0 is unlocked.
        Host.Build(() => {
            new GameObject("TSCommons").AddComponent<TSCommons>().BatchPlugin = new GameObject("Batch").AddComponent<BatchPlugin>();
            new GameObject("LocalNotifications").AddComponent<LocalNotificationManager>();
            Assert.NotNull(TSCommons.instance);
            Assert.NotNull(LocalNotificationManager.Instance);
        });
        Assert.Equal(2, PlayerPrefs.GetInt("Bootups"));
        Assert.True(TSCommons.instance.IsShipUnlocked(0));
        // LocalNotifications is expected to survive the level change to TSMenu.
        Host.LoadLevel("TSMenu");
        Assert.NotNull(Host.Find("LocalNotifications"));
    }

    [Fact]
    public void Coins_AreNeverStoredBelowZero_AndTheMultiplierIsOneWhenMissingOrNegative()
    {
        Start("TSHangar");
        TSCommons c = TSCommons.instance;
        // With no Multiplier key stored yet, RecoveryMultiplier returns 1.
        Assert.Equal(1, c.RecoveryMultiplier());
        // A negative multiplier is stored and returned as 1, while zero is returned as 0, so only
        // values below zero are replaced.
        Assert.Equal(1, c.UpdateMultiplier(-4));
        Assert.Equal(1, PlayerPrefs.GetInt("Multiplier"));
        Assert.Equal(0, c.UpdateMultiplier(0));
        // UpdateTotalCoins adds a delta and returns the new total. 30 plus -50 gives 0 instead of
        // -20, and the next 10 gives 10, so no debt is carried over.
        Assert.Equal(30, c.UpdateTotalCoins(30));
        Assert.Equal(0, c.UpdateTotalCoins(-50));
        Assert.Equal(0, PlayerPrefs.GetInt("TotalMoney"));
        Assert.Equal(10, c.UpdateTotalCoins(10));
    }

    [Fact]
    public void AskForARate_IsTrueOnTheThirdLaunchOnly()
    {
        List<bool> asks = new List<bool>();
        // Each Start relaunches on the same prefs file, so the boot count goes 1 to 4 and only the
        // third launch asks for a rating.
        for (int launch = 1; launch <= 4; launch++) {
            Start("TSHangar");
            asks.Add(TSCommons.instance.AskForARate());
        }
        Assert.Equal(new[] { false, false, true, false }, asks);
    }

    [Fact]
    public void Fleet_IgnoresOutOfRangeIndexes_AndShipZeroIsAlwaysUnlockedAndShared()
    {
        Start("TSHangar");
        // Writes all-zero arrays so that the next launch loads a fleet with ship 0 locked and
        // unshared. The asserts show that ship 0 reads as unlocked and shared after the load,
        // while the stored text stays all zeros.
        PlayerPrefsX.SetIntArray("Fleet", new int[15]);
        PlayerPrefsX.SetIntArray("SharedFleet", new int[15]);
        PlayerPrefs.Save();

        Start("TSHangar");
        TSCommons c = TSCommons.instance;
        Assert.True(c.IsShipUnlocked(0));
        Assert.True(c.CheckIfWeSharePreviously(0));
        // Indexes -1 and 15 fall outside the fifteen slots 0 to 14. These calls neither throw nor
        // write, so both stored strings still read fifteen zeros.
        c.UnlockFleetShip(-1);
        c.UnlockFleetShip(15);
        c.MarkShipAsShared(15);
        // The array is stored as comma-joined text, which is what string.Join over new int[15]
        // produces.
        Assert.Equal(string.Join(",", new int[15]), PlayerPrefs.GetString("Fleet"));
        Assert.Equal(string.Join(",", new int[15]), PlayerPrefs.GetString("SharedFleet"));
        Assert.False(c.IsShipUnlocked(-1));
        Assert.False(c.IsShipUnlocked(15));
        Assert.False(c.CheckIfWeSharePreviously(15));
        Assert.Null(c.GetSpaceship(15));
    }

    [Fact]
    public void Plays_InterstitialOnSixAndTwelve_LastUnlockedShipClampedAtThree_PowerUpFlags()
    {
        Start("TSHangar");
        TSCommons c = TSCommons.instance;
        List<int> interstitials = new List<int>();
        // Each check runs before the increment, so play is the number of plays already made. The
        // interstitial is due at 6 and 12, but not at 0.
        for (int play = 0; play <= 12; play++) {
            if (c.WeMustShowInterstitial())
                interstitials.Add(play);
            c.IncrementTheNumberOfPlays();
        }
        Assert.Equal(new[] { 6, 12 }, interstitials);
        // Five increments stop at 3, both in memory and in prefs.
        for (int i = 0; i < 5; i++)
            c.UpdateLastUnlockedShip();
        Assert.Equal(3, c.GetLastUnlockedShip());
        Assert.Equal(3, PlayerPrefs.GetInt("LastUnlockedShip"));
        // Each ship has four power-up flags: ship 2 has the third flag set, and ship 4 the first.
        Assert.Equal(new[] { 0, 0, 1, 0 }, c.GetShipPowerUps(2));
        Assert.Equal(new[] { 1, 0, 0, 0 }, c.GetShipPowerUps(4));
    }

    [Fact]
    public void SamsungCheck_MatchesTheModelWhateverItsCase()
    {
        // The device model is set through Launch because building the level resets it. The first
        // model string is in lower case and still matches, while the second does not.
        Launch("TSHangar", () => Host.Device("samsung SM-G930F", 4096));
        Assert.True(TSCommons.instance.IsASamsungDevice());
        Launch("TSHangar", () => Host.Device("Pixel 7", 8192));
        Assert.False(TSCommons.instance.IsASamsungDevice());
    }

    [Fact]
    public void Sound_HangarMusicLoops_AndTheUnlockOneShotGoesOnceItsClipHasPlayed()
    {
        Start("TSHangar");
        // The music plays on the AudioSource of the SoundController object itself, looping at
        // volume 0.75.
        AudioSource music = Get<AudioSource>("SoundController");
        Assert.Equal("hangarMusic", music.clip.name);
        Assert.True(music.loop);
        Assert.True(music.isPlaying);
        Assert.Equal(0.75f, music.volume);
        Hangar.BtnUnlockPressed();
        AudioSource shot = Get<AudioSource>("One shot audio");
        Assert.Equal("soundFxUnlock", shot.clip.name);
        Assert.True(shot.isPlaying);
        // The one-shot object still exists after 0.9 s and is gone after 1.1 s. It is therefore
        // removed once its clip has played, some time between the two.
        Host.Run(0.9f);
        Assert.NotNull(Host.Find("One shot audio"));
        Host.Run(0.2f);
        Assert.Null(Host.Find("One shot audio"));
    }

    [Fact]
    public void LocalNotifications_AfterARewardedVideo_AreCancelledThenSentWithTheirId()
    {
        Start("TSHangar");
        // Half a second of frames makes no Java calls, so only the reward schedules a
        // notification.
        Host.Run(0.5f);
        Assert.Empty(Host.javaCalls);
        Hangar.VideoRewardClicked();
        // The reward finishes on the next frame, which cancels notification id 1 and then sets it
        // again with the same id, in that order.
        Host.Frame();
        Assert.Equal(new[] {
            Notifier + "CancelNotification(1)",
            Notifier + "SetNotification(1, com.unity3d.player.UnityPlayerNativeActivity, 5000, Test Title, Test Message, Test Message, 1, 1, 1, , , 16729156)"
        }, Host.javaCalls);
    }

    [Fact]
    public void SocialSdk_ActivatesTheApp_OverlayPausesTheGame_InstallIsTracked()
    {
        Start("TSHangar");
        // Initializing the SDK activates the app exactly once and logs success.
        Assert.Equal(1, FB.activations);
        Assert.Contains("FB init OK", Host.log);
        // A second manager must not take over: Instance() still returns the one on the Facebook
        // object.
        new GameObject("FacebookCopy").AddComponent<TSFacebookManager>();
        Assert.Same(Get<TSFacebookManager>("Facebook"), TSFacebookManager.Instance());
        // Passing false, meaning the game is hidden behind the overlay, stops time. Passing true
        // brings timeScale back to 1.
        FB.onHideUnity(false);
        Assert.Equal(0f, Time.timeScale);
        FB.onHideUnity(true);
        Assert.Equal(1f, Time.timeScale);
        Get<TSFacebookManager>("Facebook").TrackAppInstall();
        // The install call is recorded once among the Analytics component's hits as the expected
        // event string.
        Assert.Contains("Event CallFBActivateApp/AppInstall//0", Get<GoogleAnalyticsV3>("Analytics").hits);
    }

    [Fact]
    public void TrackAppInstall_WithoutAnalytics_SaysTrackerIsNull()
    {
        // Deactivating Analytics before the first frame leaves the manager with no tracker, so the
        // call only logs "Tracker is null" and records no hit.
        Launch("TSHangar", () => Host.Find("Analytics").SetActive(false));
        Get<TSFacebookManager>("Facebook").TrackAppInstall();
        Assert.Contains("Tracker is null", Host.log);
        Assert.Empty(Get<GoogleAnalyticsV3>("Analytics").hits);
    }

    [Fact]
    public void ShipBrowser_TutorialShowsTheFirstLockedShipWithBuyAndNoPanning()
    {
        Start("TSHangar");
        // On a fresh file the tutorial opens the browser on ship 1, the first locked ship. It
        // shows its 500 price, its padlock and a usable buy button, but no Play or Share, and
        // panning is blocked, so the index stays 1.
        Assert.Equal(1, Flow.GetCurrentShip());
        Assert.Equal("Raptor", Label("lblShipName"));
        Assert.Equal("500", Label("lblPriceLocked"));
        Assert.True(Active("shootingIcon0"));
        Assert.False(Active("shootingIcon1"));
        Assert.True(Active("powerUpsIcon1"));
        Assert.False(Active("powerUpsIcon0"));
        Assert.True(Active("btnBuyUnlocked"));
        Assert.False(Active("btnBuyBlocked"));
        Assert.False(Active("btnPlay"));
        Assert.False(Active("btnShare"));
        Assert.True(Active("padlock1"));
        Assert.False(Active("padlock0"));
        Flow.Pan(1);
        Assert.Equal(1, Flow.GetCurrentShip());
    }

    [Fact]
    public void ShipBrowser_FromMenu_PansWithinTheFleet_AndShowsTheButtonsTheShipAndCoinsAllow()
    {
        // hangarFromMenu is static and would outlive this test, so finally resets it.
        TSCommons.hangarFromMenu = true;
        try {
            Start("TSHangar");
            // From the menu the browser opens on ship 0, which is owned. Play shows but Share does
            // not, because ship 0 counts as already shared.
            Assert.Equal("Falcon", Label("lblShipName"));
            Assert.True(Active("btnPlay"));
            Assert.False(Active("btnShare"));
            Assert.False(Active("btnBuyUnlocked") || Active("btnBuyBlocked"));
            Flow.Pan(-1);
            Assert.Equal(0, Flow.GetCurrentShip());
            // Ship 1 costs more than the 0 coins held, so only the blocked buy button shows.
            Flow.Pan(1);
            Assert.True(Active("btnBuyBlocked"));
            Assert.False(Active("btnBuyUnlocked") || Active("btnPlay"));
            // With 500 coins and ship 2 unlocked, ship 2 offers Play and Share because it has
            // never been shared. Back on ship 1, the 500 coins now cover its 500 price, so the
            // usable buy button shows.
            TSCommons.instance.UpdateTotalCoins(500);
            TSCommons.instance.UnlockFleetShip(2);
            Flow.Pan(1);
            Assert.True(Active("btnPlay") && Active("btnShare"));
            Assert.False(Active("btnBuyUnlocked") || Active("btnBuyBlocked"));
            Flow.Pan(-1);
            Assert.True(Active("btnBuyUnlocked"));
            Assert.False(Active("btnBuyBlocked") || Active("btnPlay"));
            // Twenty pans to the right stop at the last of the fifteen ships, index 14.
            for (int i = 0; i < 20; i++)
                Flow.Pan(1);
            Assert.Equal(14, Flow.GetCurrentShip());
            Assert.Equal("Titan", Label("lblShipName"));
            Assert.True(Active("shootingIcon2") && Active("powerUpsIcon2"));
        } finally {
            TSCommons.hangarFromMenu = false;
        }
    }

    [Fact]
    public void Unlock_InTheTutorial_IsFree_SetsNora_EnablesPanning_ReportsTheAchievement()
    {
        // A fresh file starts in the shop tutorial with the ship info hidden.
        Start("TSHangar");
        Assert.True(Active("shopTutorialPanel"));
        Assert.False(Active("shipInfo"));
        // The tutorial unlock is free: coins stay 0, ship 1 unlocks, Nora becomes 1 and the Raptor
        // achievement is reported. The tutorial panel closes and panning works again, so one pan
        // reaches ship 2.
        Hangar.BtnUnlockPressed();
        Assert.Equal(1, PlayerPrefs.GetInt("Nora"));
        Assert.True(TSCommons.instance.IsShipUnlocked(1));
        Assert.Equal(0, PlayerPrefs.GetInt("TotalMoney"));
        Assert.Equal(new[] { "Raptor" }, Get<SocialManager>("SocialManager").achievements);
        Assert.True(Active("btnPlay") && Active("btnShare"));
        Assert.False(Active("btnBuyUnlocked") || Active("padlock1"));
        Assert.True(Active("shipInfo"));
        Assert.False(Active("shopTutorialPanel") || Active("btnPressAnim"));
        Flow.Pan(1);
        Assert.Equal(2, Flow.GetCurrentShip());
    }

    [Fact]
    public void Unlock_AfterTheTutorial_ChargesThePrice_AndOffersTheRatePanelUnlessRated()
    {
        Start("TSHangar");
        // The first launch spends the free tutorial unlock and then stores 2600 coins.
        Hangar.BtnUnlockPressed();
        TSCommons.instance.UpdateTotalCoins(2600);

        // The second launch skips the tutorial, and two pans reach ship 2. Buying it costs 1000,
        // leaving 1600, and opens the rate panel because TSRated is not set yet.
        Start("TSHangar");
        Assert.True(Active("shipInfo"));
        Assert.False(Active("rateUsPanel"));
        Flow.Pan(1);
        Flow.Pan(1);
        Hangar.BtnUnlockPressed();
        Assert.Equal("1600", Label("lblTotalCoins"));
        Assert.True(Active("rateUsPanel"));
        Assert.False(Active("padlock2"));
        Hangar.CloseRateUsPopUp();
        // With TSRated set, buying ship 3 costs 1500, from 1600 down to 100, and no rate panel
        // opens.
        PlayerPrefs.SetInt("TSRated", 1);
        Flow.Pan(1);
        Hangar.BtnUnlockPressed();
        Assert.Equal(100, PlayerPrefs.GetInt("TotalMoney"));
        Assert.False(Active("rateUsPanel"));
        Assert.True(TSCommons.instance.IsShipUnlocked(3));
        // The list holds only this launch's two paid unlocks; Raptor from the first launch is not
        // in it.
        Assert.Equal(new[] { "SDF1", "Vortex" }, Get<SocialManager>("SocialManager").achievements);
    }

    [Fact]
    public void Play_SavesTheShip_AndGoesThroughTheLoadingScreenToTSMain()
    {
        try {
            Start("TSHangar");
            // Ship 1 is unlocked first, and pressing Play saves it as LastChoice before any frame
            // runs.
            Hangar.BtnUnlockPressed();
            Hangar.BtnPlayPressed();
            Assert.Equal(1, PlayerPrefs.GetInt("LastChoice"));
            // Play leads to TSLoading on the next frame, and the loading screen loads TSMain on
            // the frame after that.
            Host.Frame();
            Assert.Equal("TSLoading", Application.loadedLevelName);
            Host.Frame();
            Assert.Equal("TSMain", Application.loadedLevelName);
            Assert.Equal(1, TSCommons.instance.GetSelectedAircraft());
        } finally {
            // nextSceneToLoad is static, so it is cleared for the tests that follow.
            TSCommons.nextSceneToLoad = string.Empty;
        }
    }

    [Fact]
    public void Play_WhenTheStoreWasOpenedFromTwoPlayers_GoesToTSTwoPlayers()
    {
        // With openStoreTwoPlayer set, Play goes to TSTwoPlayers instead of TSMain, still through
        // the loading screen over two frames.
        TSCommons.openStoreTwoPlayer = true;
        try {
            Start("TSHangar");
            Hangar.BtnPlayPressed();
            Host.Frame();
            Host.Frame();
            Assert.Equal("TSTwoPlayers", Application.loadedLevelName);
        } finally {
            TSCommons.openStoreTwoPlayer = false;
            TSCommons.nextSceneToLoad = string.Empty;
        }
    }

    [Fact]
    public void Escape_ClosesTheStore_ThenTheInfoPanel_ThenGoesToTheMenuThroughLoading()
    {
        try {
            Start("TSHangar");
            Hangar.BtnInfoPressed();
            Hangar.BtnMoreCoinsPressed();
            // Each Escape is handled on the next frame and closes only the topmost open panel:
            // first the coin store, then the info panel. Only the third press leaves the hangar,
            // going through TSLoading to TSMenu.
            Host.KeyUp(KeyCode.Escape);
            Host.Frame();
            Assert.False(Active("coinsStorePanel"));
            Assert.True(Active("infoPanel"));
            Host.KeyUp(KeyCode.Escape);
            Host.Frame();
            Assert.False(Active("infoPanel"));
            Assert.Equal("TSHangar", Application.loadedLevelName);
            Host.KeyUp(KeyCode.Escape);
            Host.Frame();
            Assert.Equal("TSLoading", Application.loadedLevelName);
            Host.Frame();
            Assert.Equal("TSMenu", Application.loadedLevelName);
        } finally {
            TSCommons.nextSceneToLoad = string.Empty;
        }
    }

    [Fact]
    public void Panels_InfoAndConfirmOpenAndClose_LockedOpensTheStore_HomeLoadsTheMenu()
    {
        Start("TSHangar");
        Hangar.BtnInfoPressed();
        Assert.True(Active("infoPanel"));
        Hangar.BtnBackFromInfoPressed();
        Assert.False(Active("infoPanel"));
        // The confirm panel is switched on by hand. No closes it without opening the store, and
        // Yes closes it and opens the coin store.
        Host.Find("confirmPanel").SetActive(true);
        Hangar.ConfirmPopUpNoClicked();
        Assert.False(Active("confirmPanel") || Active("coinsStorePanel"));
        Host.Find("confirmPanel").SetActive(true);
        Hangar.ConfirmPopYesClicked();
        Assert.False(Active("confirmPanel"));
        Assert.True(Active("coinsStorePanel"));
        Hangar.BtnCloseCoinStorePressed();
        Assert.False(Active("coinsStorePanel"));
        // Pressing the locked button opens the coin store as well.
        Hangar.BtnLockedPressed();
        Assert.True(Active("coinsStorePanel"));
        // Home reaches TSMenu after a single frame.
        Hangar.BtnHomePressed();
        Host.Frame();
        Assert.Equal("TSMenu", Application.loadedLevelName);
    }

    [Fact]
    public void CoinStore_WithoutPrices_WarnsAndShowsBuy_AndAnUnpaidPackGivesNoCoins()
    {
        Start("TSHangar");
        // With no answer from the store, opening the coin store shows one warning, and the price
        // buttons read BUY with an empty currency.
        Hangar.BtnMoreCoinsPressed();
        Assert.True(Active("coinsStorePanel"));
        Assert.Equal(new[] { "Warning: The store prices could not be loaded. Please check your internet connection." }, AndroidMessage.shown);
        Assert.Equal("BUY", Label("lblPriceBtn1"));
        Assert.Equal("BUY", Label("lblPriceBtn4"));
        Assert.Equal(string.Empty, Label("lblCurrencyBtn1"));
        // A purchase of pack 002 is requested, but without a paid answer no coins are added, and
        // the disable panel is off again.
        Hangar.BtnCoins02SetClicked();
        Assert.Equal(new[] { "002" }, BillingStore.purchases);
        Assert.False(Active("disablePanel"));
        Assert.Equal("0", Label("lblTotalCoins"));
        Assert.Equal(0, PlayerPrefs.GetInt("TotalMoney"));
    }

    [Fact]
    public void CoinStore_WhenTheStoreAnswersPaid_ShowsItsPrices_AndAddsThePacksCoins()
    {
        // The paid answer must be set after the level is built, since building resets it. Its four
        // prices and its currency fill the buttons in order.
        Launch("TSHangar", () => BillingStore.AnswerPaid(new[] { "0.99", "1.99", "3.99", "7.99" }, "EUR"));
        Hangar.BtnMoreCoinsPressed();
        Assert.Empty(AndroidMessage.shown);
        Assert.Equal("0.99", Label("lblPriceBtn1"));
        Assert.Equal("7.99", Label("lblPriceBtn4"));
        Assert.Equal("EUR", Label("lblCurrencyBtn3"));
        // Pack 004 gives 15000. Pack 001 then brings the total to 16000, so it gives 1000.
        Hangar.BtnCoins04SetClicked();
        Assert.Equal("15000", Label("lblTotalCoins"));
        Assert.False(Active("disablePanel"));
        Hangar.BtnCoins01SetClicked();
        Assert.Equal(16000, PlayerPrefs.GetInt("TotalMoney"));
        Assert.Equal(new[] { "004", "001" }, BillingStore.purchases);
    }

    [Fact]
    public void VideoReward_Finished_Gives250_AndTurnsTheButtonsOffWithASixHourCountdown()
    {
        Start("TSHangar");
        Hangar.BtnMoreCoinsPressed();
        // On a fresh file the video offer is available, shown by the on button and the
        // notification image.
        Assert.True(Active("btnLargeVideoOn") && Active("imgNotification"));
        Hangar.VideoRewardClicked();
        // The reward lands on the next frame: 250 coins, the reward time stored under sysString,
        // and a six-hour countdown that reads 05:59:59 right after.
        Host.Frame();
        Assert.Equal("250", Label("lblTotalCoins"));
        Assert.True(PlayerPrefs.HasKey("sysString"));
        Assert.False(TSCommons.playingVideo);
        Assert.True(Active("btnLargeVideoOff") && Active("btnSmallVideoOff"));
        Assert.False(Active("btnLargeVideoOn") || Active("btnSmallVideoOn"));
        Assert.False(Active("imgNotification") || Active("videoNotification"));
        Assert.Equal("05:59:59", Label("lblTimeToWait"));
    }

    [Fact]
    public void VideoReward_CountsDownFromTheStoredTime_AndComesBackAfterSixHours()
    {
        Start("TSHangar");
        // sysString holds the reward time as DateTime.ToBinary text. A time five hours back leaves
        // just under an hour, shown as 00:59:59.
        PlayerPrefs.SetString("sysString", DateTime.Now.AddHours(-5).ToBinary().ToString());
        Hangar.BtnMoreCoinsPressed();
        Host.Frame();
        Assert.True(Active("btnLargeVideoOff"));
        Assert.Equal("00:59:59", Label("lblTimeToWait"));
        // Moving the stored time seven hours back passes the six-hour wait, so the next frame
        // turns the offer and its notification image back on.
        PlayerPrefs.SetString("sysString", DateTime.Now.AddHours(-7).ToBinary().ToString());
        Host.Frame();
        Assert.True(Active("btnLargeVideoOn") && Active("btnSmallVideoOn"));
        Assert.False(Active("btnLargeVideoOff") || Active("btnSmallVideoOff"));
        Assert.True(Active("imgNotification"));
    }

    [Fact]
    public void VideoReward_SkippedFailedOrNotReady_ShowsTheDialog_AndGivesNoCoins()
    {
        try {
            Start("TSHangar");
            // Advertisement.result chooses the outcome of the next show. A skipped or failed video
            // clears playingVideo at once.
            Advertisement.result = ShowResult.Skipped;
            Hangar.VideoRewardClicked();
            Assert.False(TSCommons.playingVideo);
            Advertisement.result = ShowResult.Failed;
            Hangar.VideoRewardClicked();
            Assert.False(TSCommons.playingVideo);
            Advertisement.result = ShowResult.Finished;
            // A finished result while ads are not initialized still shows the Failed dialog.
            Advertisement.initialized = false;
            Hangar.VideoRewardClicked();
            Host.Frame();
            // None of the three paths adds coins, stores a reward time or activates
            // NotificationManager.
            Assert.Equal(new[] { Skipped, Failed, Failed }, AndroidMessage.shown);
            Assert.Equal(0, PlayerPrefs.GetInt("TotalMoney"));
            Assert.False(PlayerPrefs.HasKey("sysString"));
            Assert.False(Active("NotificationManager"));
        } finally {
            // playingVideo is static, so it is cleared even if an assert fails.
            TSCommons.playingVideo = false;
        }
    }

    [Fact]
    public void Share_Adds20_MarksTheShipShared_AndPostsTheBragMessageWithItsImage()
    {
        Start("TSHangar");
        // Sharing ship 1 after its tutorial unlock adds 20 to the 0 coins held, hides Share and
        // posts the text with the link and image imgShareShip1.
        Hangar.BtnUnlockPressed();
        Hangar.ShareTheNewShip();
        Host.Frame();
        Assert.Equal(20, PlayerPrefs.GetInt("TotalMoney"));
        Assert.False(Active("btnShare"));
        Assert.Equal(new[] { "Facebook | I have just unlocked the Raptor! Come and fly with me: " + TSCommons.ONE_LINK + " | imgShareShip1" }, Native.posts);

        // On a new launch ship 1 keeps its shared mark, so Share stays hidden next to Play.
        Start("TSHangar");
        Flow.Pan(1);
        Assert.True(Active("btnPlay"));
        Assert.False(Active("btnShare"));
    }

    [Fact]
    public void RateUs_StarsLightThatMany_AndFourOrFiveGive200_MarkRated_OpenTheMarket()
    {
        Start("TSHangar");
        TSHangar h = Hangar;
        h.EnableRateUsPanel();
        // The handlers are indexed by star count. Pressing the n-th star lights stars 0 to n-1 and
        // turns the rest off, checked for each n from 1 to 5.
        Action[] stars = { h.OneStarPressed, h.TwoStarPressed, h.ThreeStarPressed, h.FourStarPressed, h.FiveStarPressed };
        for (int n = 1; n <= 5; n++) {
            stars[n - 1]();
            for (int i = 0; i < 5; i++) {
                Assert.Equal(i < n, Active("starOn" + i));
                Assert.Equal(i >= n, Active("starOff" + i));
            }
        }
        // Four stars and OK give 200 coins, set TSRated, open the store page once and close the
        // panel.
        h.FourStarPressed();
        h.RateUsOkBtnClicked();
        Assert.Equal("200", Label("lblTotalCoins"));
        Assert.Equal(1, PlayerPrefs.GetInt("TSRated"));
        Assert.Equal(new[] { "market://details?id=com.example.twinshooter" }, Host.openedURLs);
        Assert.False(Active("rateUsPanel"));
    }

    [Fact]
    public void RateUs_ThreeOrFewerStars_GoThroughTheReasonsToTheReward_AndCloseHides()
    {
        Start("TSHangar");
        TSHangar h = Hangar;
        h.EnableRateUsPanel();
        // Three stars and OK go to the reason panel instead of the store page, without marking the
        // game as rated. A reason then opens the reward panel, and collecting gives 200 coins and
        // sets TSRated.
        h.ThreeStarPressed();
        h.RateUsOkBtnClicked();
        Assert.False(Active("rateUsPanel"));
        Assert.True(Active("reasonPanel"));
        Assert.Empty(Host.openedURLs);
        Assert.False(PlayerPrefs.HasKey("TSRated"));
        h.BtnReasonTwoClicked();
        Assert.False(Active("reasonPanel"));
        Assert.True(Active("rewardPanel"));
        h.CollectRewardClicked();
        Assert.False(Active("rewardPanel"));
        Assert.Equal("200", Label("lblTotalCoins"));
        Assert.Equal(1, PlayerPrefs.GetInt("TSRated"));

        // Five stars pressed before the panel is enabled still lead to the reason panel and open
        // no page.
        h.FiveStarPressed();
        h.EnableRateUsPanel();
        h.RateUsOkBtnClicked();
        Assert.True(Active("reasonPanel"));
        Assert.Empty(Host.openedURLs);
        h.EnableRateUsPanel();
        h.CloseRateUsPopUp();
        Assert.False(Active("rateUsPanel"));
    }

    [Fact]
    public void LoadingScreen_LoadsTheNextScene_AndSpinsTheLogoMeanwhile()
    {
        // The loading screen reads the static nextSceneToLoad, so it is set before launch and
        // cleared afterwards.
        TSCommons.nextSceneToLoad = "TSMenu";
        try {
            Transform logo = null;
            // The logo is captured before the first frame. After that single frame it has turned 1
            // degree about z, the load has logged its completion, and TSMenu is loaded with its
            // Title.
            Launch("TSLoading", () => logo = Host.Find("Logo").transform);
            Assert.Equal(1f, logo.rotation.eulerAngles.z, 2);
            Assert.Contains("Loading complete", Host.log);
            Assert.Equal("TSMenu", Application.loadedLevelName);
            Assert.NotNull(Host.Find("Title"));
        } finally {
            TSCommons.nextSceneToLoad = string.Empty;
        }
    }
}
