/*
 * Starts the game from one scene object. Awake brings up the Facebook SDK, the server and a long,
 * ordered chain of manager singletons. It then counts the session, sets up analytics with the
 * player ID if the server already has one, and preloads an interstitial. Start either opens the
 * home screen or, until the first-time flow is done, launches the FTUE game mode. While the game
 * runs it times foreground sessions across pause and resume, reports their length and flushes
 * analytics and the server queue on pause, and turns the Escape key into a system back event.
 */
using Kanga;
using Kanga.Market;
using Kanga.Rewards;
using Ionic.Zlib;
using System.Security.Cryptography;
using UnityEngine;
using Core.Analytics;
using Core.Ads;
using Core.Bank;
using Core.Debugging;
using Core.Events;
using Core.Localisation;
using Core.Purchasing;
using Core.Time;
using Core.UI;
using Core.Utils;
using Core.WorldTimeServerSystem.Implementation;
using Core.XP;
using Facebook.Unity;
using UI;
using UnityEngine.Purchasing;

public class Bootstrap : MonoSingleton<Bootstrap>
{
  const string PERMISSIONS_ASKED = "permissions_asked";

  //Setup the fields in the editor
  [SerializeField]
  private Canvas m_rootCanvas = null;
  [SerializeField]
  private InventoryItemThemeManager m_themeManager = null;
  private static bool m_appQuitting = false;

  /// <summary>
  /// Epoch milliseconds at which the current foreground stretch began; set in Init and on every
  /// resume, and subtracted from the pause time in OnApplicationPause.
  /// </summary>
  private long m_sessionStartTime;

  void FBInitCallback()
  {
    if (FB.IsInitialized)
    {
      // Signal an app activation App Event
      FB.ActivateApp();
    }
    else
    {
      Debug.Log("Failed to Initialize the Facebook SDK");
    }
  }

  /// <summary>
  /// Passed to FB.Init: freezes game time while the SDK's UI hides the game and restores normal
  /// speed once the game is shown again.
  /// </summary>
  private void FBOnHideUnity(bool isGameShown)
  {
    if (!isGameShown)
    {
      Time.timeScale = 0;
    }
    else
    {
      Time.timeScale = 1;
    }
  }

  protected override void Init()
	{	
      m_sessionStartTime = Date.GetEpochTimeMills();
	}

	protected override void Awake()
	{	        
    base.Awake();

    //Fix the weird frame rate on iOS
    if (Application.platform == RuntimePlatform.IPhonePlayer)
    {
      Application.targetFrameRate = 60;
    }

    Debugger.Init(typeof(SkidzSystems.Systems));

    string classToCreateName = "UnversionedClass";
    // An unqualified type name is looked up only in the executing assembly and mscorlib, and a
    // miss gives null, so an instance is made only when such a class exists.
    System.Type classToCreateType = System.Type.GetType(classToCreateName);

    if (classToCreateType != null)
    {
      System.Activator.CreateInstance(classToCreateType);
    }

    // FBInitCallback only runs through FB.Init, so when the SDK is already up the activation event
    // is sent here directly.
    if (!FB.IsInitialized)
    {
      // Initialize the Facebook SDK
      FB.Init(FBInitCallback, FBOnHideUnity);
    }
    else
    {
      FB.ActivateApp();
    }    

    // Runs before any singleton is touched and before AuthDetails.authPlayerId is read further
    // down.
    SkidzServer.Instance.BootStrap();
    // Setup your singletons
    SkidzGameSettingsManager.Instance.Touch();
    SkidzSaveManager.Instance.Touch();
    MenuObserver.Instance.Touch();
    PlayerHandler.Instance.Touch();
    RateAppManager.Instance.Touch();
    CrossPromotionManager.Instance.Touch();
    AppDelegateLoudspeaker.Instance.SetReadyForMessages();
    HapticFeedbackManager.Instance.Touch();    
    Core.LocalPushNotification.CancelAllLocalNotifications();

    // NOTE most significant singletons should come before MonoSingleton<GameManager>
    SkidzGameSettingsManager.Instance.GetGameSettings();
    AudioManager.Instance.Touch();
    AdsManager.Instance.Touch();

    CrossPromotionInterstitialPopup.ConfigureCrossPromotionAds(CrossPromotionLocations.INTERSTITIAL,
      CrossPromotionLocations.BOOT_INTERS);
    CrossPromotionBanner.ConfigureCrossPromotionBannerAds(CrossPromotionLocations.BANNER);

    ScreenManager.Instance.Touch();    
    MutationHistoryManager.Instance.Touch();
    ProductManager.Instance.RegisterProducts(new SkidzProducts());
    ProductManager.Instance.Touch();
    InventoryItemManager.Instance.Touch();
    BankManager.Instance.Touch();
    EveryplayManager.Instance.Touch();

    //NOTE needs most singletons to have touched
    GameManager.Instance.Touch();

    TextManager.Initialize();

    // NOTE needs all singletons to be init
    AdsManager.Instance.SetBannerPosition(IronSourceBannerPosition.BOTTOM);
    AdsManager.Instance.SetCanShowIntersitialAtLocationDelegate(SkidzGameSettingsManager.CanShowInterstitialAtLocation);

    DeviceSettingsManager.Instance.Touch();    

    AppsFlyerSetup.Instance.Touch();

    // Update analytics
    int sessionsPlayed = SaveDataManager.GetInt("sessions_played", 0);
    // These keys are the ones BucketStats claims, and it zeroes the per-version count on a new
    // version; after this a first launch holds 1, which CanShowAnyInterstitial treats as a first
    // session.
    SaveDataManager.SetInt("sessions_played", sessionsPlayed + 1);

    int sessionsPlayedThisVersion = SaveDataManager.GetInt("sessions_played_this_version", 0);
    SaveDataManager.SetInt("sessions_played_this_version", sessionsPlayedThisVersion + 1);

    if (string.IsNullOrEmpty(SkidzServer.Instance.AuthDetails.authPlayerId))
    {
      // Call without player ID if we havn't got this from the server yet.
      Handler.Initialize(null);
    }
    else
    {
      Handler.Initialize(SkidzServer.Instance.AuthDetails.authPlayerId);
    }

		ScreenManager.Instance.SetRootCanvas(m_rootCanvas);

    AdsManager.Instance.LoadInterstitial();
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    Debugger.CloseFileStream();
  }

  public void OnApplicationPause(bool paused)
  {
    if (paused)
    {
      long sessionCloseTime = Date.GetEpochTimeMills();
      long sessionLength = sessionCloseTime - m_sessionStartTime;

      // Only stretches over one second are reported: a start at 10,000 and a pause at 10,800 give
      // 800 and no event, though both flushes still run.
      if (sessionLength > 1000)
      {
        Dispatcher.SendEvent("session_length", new Dispatcher.Param[] {
          new Dispatcher.Param { name = "start_time", value = m_sessionStartTime },
          new Dispatcher.Param { name = "end_time", value = sessionCloseTime },
          new Dispatcher.Param { name = "session_length", value = sessionLength } });
      }
      Core.Analytics.Handler.FlushSession();
      SkidzServer.Instance.FlushQueue();
    }
    else
    {
      m_sessionStartTime = Date.GetEpochTimeMills();

      if (FB.IsInitialized)
      {
        // Signal an app activation App Event
        FB.ActivateApp();
      }

      AdsManager.Instance.LockScreen();
    }
  }

  void OnApplicationQuit()
  {
  }

  public static bool IsAppQuitting()
  {
    return m_appQuitting;
  }
  
  // Use this for initialization
	protected override void Start()
	{
    base.Start();

		// Add the theme manager
		Object.Instantiate(m_themeManager);
        
    // Push the first screen if it's one of our options.
	  if(SkidzSaveManager.GetFTUECompeleted())
	  {
	    SkidzScreenManager.PushScreen(SkidzScreenManager.Screen.HOME_SCREEN);
	  }
	  else
	  {
	    // Without a finished FTUE the home screen is skipped, and the tutorial mode is set before
	    // the game starts.
	    GameManager.Instance.SetGameMode(new FtueGameMode());
	    GameManager.Instance.StartGame();
	  }
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();

		// Unity reports the Android back button as Escape, so this also handles that button.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GeneralEvents.SendSystemBackPressedEvent();
		}
	}
}
