/*
 * Holds the game's settings object and decides whether an interstitial ad may show. Ad events
 * stamp static epoch-millisecond times for the last reward ad and the last interstitial, and
 * SetInterstialTimeGame stamps a third time. A count of games since the last interstitial lives in
 * PlayerPrefs. Bootstrap hands CanShowInterstitialAtLocation to AdsManager; that method checks the
 * location's switch first and then the shared timing rules. On pause the manager schedules the
 * configured local notifications, and on resume it cancels them.
 */
using Kanga;
using Core.Ads;
using Core.Analytics;
using Core.Debugging;
using Core.Events;
using Core.Localisation;
using Core.Time;
using Core.Utils;
using SkidzServerObjects;
using UI;

public class SkidzGameSettingsManager : GameSettingsManager
{
  public const string GAMES_SINCE_LAST_INTERSTITIAL = "games_since_last_interstitial";
  /// <summary>
  /// The timestamps start at 0, so before any ad the differences equal the whole epoch time and
  /// each cooldown passes.
  /// </summary>
  private static long m_lastRewardAdTime = 0;
	private static long m_lastInterstitialTime = 0;
	private static long m_lastGameInterstitialTime = 0;

	public static new SkidzGameSettingsManager Instance
	{
		get
		{
			return GameSettingsManager.GetTypedInstance<SkidzGameSettingsManager>();
		}
	}

	protected override void Initialize()
	{
		m_gameSettings = new SkidzGameSettings();

    AdEvents.RewardAdShown += UpdateLastRewardAdTime;
    // Cross-promotion ads count as interstitials too: they restart the global cooldown and add to
    // ads_watched.
    AdEvents.InterstitialAdShown += IncreaseInterstitialsWatched;
    AdEvents.CrossPromotionAdShown += IncreaseInterstitialsWatched;
	}

  public new SkidzGameSettings GetGameSettings()
	{
		return (SkidzGameSettings)base.GetGameSettings();
	}

	public static void SetInterstialTimeGame()
	{
		m_lastGameInterstitialTime = Date.GetEpochTimeMills();
	}


	public static bool CanShowAnyInterstitial()
	{		
		SkidzGameSettings.AdsSettings adSettings = Instance.GetGameSettings().adsSettings;

		long currentTimeMilliseconds = Date.GetEpochTimeMills();
		// realtimeSinceStartup is in seconds, so after 5 s this is 5000.
		long upTimeMilliseconds = (long)(UnityEngine.Time.realtimeSinceStartup * 1000);
		int gamesSinceLastInterstitial = UnityEngine.PlayerPrefs.GetInt(GAMES_SINCE_LAST_INTERSTITIAL, 0);				
		int sessionsPlayed = SaveDataManager.GetInt("sessions_played", 0);

		bool isOverRewardInterstitialCooldown = currentTimeMilliseconds - m_lastRewardAdTime > adSettings.rewardAdsInterstitialCoolDown;
		bool isOverInterstitialGlobalCooldown = currentTimeMilliseconds - m_lastInterstitialTime > adSettings.interstitialGlobalCoolDown;
		// Example with interstitialStartDelay 30000 and firstTimeInterstitialStartDelay 90000: 60
		// s into the first session (count 1) gives true && (false || false) = false; in any later
		// session it gives true.
		bool isOverStartDelay = (upTimeMilliseconds > adSettings.interstitialStartDelay) && (sessionsPlayed > 1 || upTimeMilliseconds > adSettings.firstTimeInterstitialStartDelay);
		bool isOverMaxGames = gamesSinceLastInterstitial >= adSettings.minGamesBetweenInterstitials;
		bool isOverMinTimeBetweenIntersitials = currentTimeMilliseconds - m_lastGameInterstitialTime > adSettings.minTimeBetweenGameInterstitial;
		Debugger.Log("isOverInterstitialGlobalCooldown " + isOverInterstitialGlobalCooldown + "isOverMaxGames " + isOverMaxGames + ", isOverStartDelay " + isOverStartDelay + ", isOverRewardInterstitialCooldown " + isOverRewardInterstitialCooldown);

    bool canShow = isOverStartDelay 
      && isOverMaxGames
      && isOverMinTimeBetweenIntersitials
      && isOverRewardInterstitialCooldown
			&& isOverInterstitialGlobalCooldown;

		// A passing check resets the games count even if no ad is then shown, so calling this is
		// not read-only.
		if (canShow)
		{
      UnityEngine.PlayerPrefs.SetInt(GAMES_SINCE_LAST_INTERSTITIAL, 0);
		}
    return canShow;
	}

	public static bool CanShowInterstitialAtLocation(string location)
	{
		// The shared frequency rules, whose passing check resets the game counter, are checked
		// only for an enabled location.
		SkidzGameSettings.AdsSettings adSettings = Instance.GetGameSettings().adsSettings;

		for (int i = 0; i < adSettings.interstitialLocations.Length; i++)
		{
			if (adSettings.interstitialLocations[i].location == location)
			{
				Debugger.Log("found location " + location + ", can show = " + adSettings.interstitialLocations[i].canShow);
				// Only the first entry with this exact location string counts; a location with no
				// entry gives false.
				return adSettings.interstitialLocations[i].canShow && CanShowAnyInterstitial();
			}
		}
		return false;
	}

	/// <summary>
	/// Adds one to the saved ads_watched count and restarts the global cooldown from now.
	/// </summary>
	private void IncreaseInterstitialsWatched()
	{
		int interstialsWatchedSoFar = SaveDataManager.GetInt("ads_watched");
		interstialsWatchedSoFar++;
		SaveDataManager.SetInt("ads_watched", interstialsWatchedSoFar);
		m_lastInterstitialTime = Date.GetEpochTimeMills();
	}

	public static void UpdateLastRewardAdTime()
	{
		m_lastRewardAdTime = Date.GetEpochTimeMills();
	}

	/// <summary>
	/// Schedules one notification per configured entry and passes its title and message through
	/// TextManager.Get; returning to the foreground cancels all pending notifications.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			if (m_gameSettings.pushNotificationInfos != null)
			{
				for (int i = 0; i < m_gameSettings.pushNotificationInfos.Length; i++)
				{
					Core.LocalPushNotification.SendLocalPushNotification(m_gameSettings.pushNotificationInfos[i].timeInMilliSeconds,
																	TextManager.Get(m_gameSettings.pushNotificationInfos[i].title),
																	TextManager.Get(m_gameSettings.pushNotificationInfos[i].message));
				}
			}
		}
		else
		{
			Core.LocalPushNotification.CancelAllLocalNotifications();
		}
	}
}
