/*
 * Server document of game-wide tuning, registered as type "game", that maps each field from a key
 * spelled like the field. Nested objects hold the interstitial timing rules with their
 * per-location switches, and the car speed values. SkidzGameSettingsManager reads the ads part to
 * gate interstitials, and XPPickup reads xpPerCollectable.
 */
using KangaObjects;
using System;
using System.Linq.Expressions;
using Kanga;

namespace SkidzServerObjects
{
	[Serializable]
  public class SkidzGameSettings : GameSettings
  {
    public string crashPopupType;
    public long crashPopupMinRaceTimeForAds;
    public int numberFailsBeforeRaceHelper;
    public int numberFailsBeforeSkip;
    /// <summary>
    /// Read by each XPPickup in Start as the XP it gives when collected.
    /// </summary>
    public int xpPerCollectable;
    public AdsSettings adsSettings;
    public float oneLastChanceButtonTime;
    public bool showLastChanceAlways;
    public CarSettings carSettings;

	protected override void AddMappings()
	{
		base.AddMappings();

    AddMapping("crashPopupType", () => crashPopupType, false);
    AddMapping("crashPopupMinRaceTimeForAds", () => crashPopupMinRaceTimeForAds, false);
    AddMapping("numberFailsBeforeRaceHelper", () => numberFailsBeforeRaceHelper, false);
    AddMapping("numberFailsBeforeSkip", () => numberFailsBeforeSkip, false);
    AddMapping("xpPerCollectable", () => xpPerCollectable, false);
    AddMapping("adsSettings", () => adsSettings, false);
    AddMapping("oneLastChanceButtonTime", () => oneLastChanceButtonTime, false);
    AddMapping("showLastChanceAlways", () => showLastChanceAlways, false);
    AddMapping("carSettings", () => carSettings, false);
  }
    /// <summary>
    /// The cooldowns and minimum gaps are compared with differences of epoch milliseconds, and both
    /// start delays with time since startup in milliseconds, so all of them are milliseconds;
    /// minGamesBetweenInterstitials is a count compared with &gt;=.
    /// </summary>
    public class AdsSettings : ServerObjectBase
    {
      public int firstTimeInterstitialStartDelay;
      /// <summary>
      /// With 3, an interstitial is allowed once the saved games counter reaches 3.
      /// </summary>
      public int minGamesBetweenInterstitials;
      public int minTimeBetweenGameInterstitial;
      public int interstitialGlobalCoolDown;
      public int interstitialStartDelay;
      /// <summary>
      /// Gap required after the last reward ad before an interstitial may show; for example, 60000
      /// means one minute.
      /// </summary>
      public int rewardAdsInterstitialCoolDown;
      public IntersitialLocation[] interstitialLocations;

	    protected override void AddMappings()
		  {
        AddMapping("firstTimeInterstitialStartDelay", () => firstTimeInterstitialStartDelay, false);
        AddMapping("minGamesBetweenInterstitials", () => minGamesBetweenInterstitials, false);
        AddMapping("minTimeBetweenGameInterstitial", () => minTimeBetweenGameInterstitial, false);
        AddMapping("interstitialGlobalCoolDown", () => interstitialGlobalCoolDown, false);
        AddMapping("interstitialStartDelay", () => interstitialStartDelay, false);
        AddMapping("rewardAdsInterstitialCoolDown", () => rewardAdsInterstitialCoolDown, false);
        AddMapping("interstitialLocations", () => interstitialLocations, false);
		  }
    }

    /// <summary>
    /// Car speed values mapped from keys named like each field.
    /// </summary>
    public class CarSettings : ServerObjectBase
    {
      public bool dynamicSpeed;
      public float startSpeed;
      public float minSpeed;
      public float maxSpeed;
      public float incrementSpeed;
      public float decrementSpeed;

      protected override void AddMappings()
		  {
        AddMapping("dynamicSpeed", () => dynamicSpeed, false);
        AddMapping("startSpeed", () => startSpeed, false);
        AddMapping("minSpeed", () => minSpeed, false);
        AddMapping("maxSpeed", () => maxSpeed, false);
        AddMapping("incrementSpeed", () => incrementSpeed, false);
        AddMapping("decrementSpeed", () => decrementSpeed, false);
		  }
    }

    /// <summary>
    /// One switch per placement, matched by exact string against the location passed to
    /// CanShowInterstitialAtLocation; an unlisted location never shows.
    /// </summary>
    public class IntersitialLocation : ServerObjectBase
    {
      public string location;
      public bool canShow;

      protected override void AddMappings()
      {
        AddMapping("location", () => location, false);
        AddMapping("canShow", () => canShow, false);
      }
    }
	}
}
