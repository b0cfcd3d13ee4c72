/*
 * Drives the crash popup and its exits through the player process against a local server whose
 * game settings each test overrides, and checks the interstitial gate in-process. Run builds
 * server data by merging the given settings into game.json, feeds a command script to the player
 * and splits its output at each show dump. Check then asserts which substrings each piece has and
 * lacks. The string constants are script fragments that the tests chain: start Level3, tap to
 * start, finish a lap, crash, retry. The last test calls the settings manager's gate directly and
 * zeroes its private static fields before and after.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Core.Ads;
using Core.Utils;
using SkidzServerObjects;
using UnityEngine;
using Xunit;
using M = SkidzGameSettingsManager;
using L = SkidzServerObjects.SkidzGameSettings.IntersitialLocation;

// Issue 5: the crash popup and its ways out through the player; the interstitial gate in-process.
public class CrashTests
{
    /// <summary>
    /// Each fragment ends in a newline so fragments concatenate into one script. Start waits for
    /// boot, opens level select and picks Level3. Lap2 reaches the finish, moving to the second
    /// lap, and Crash hits the left wall and waits for the popup. G is the PlayerPrefs key counting
    /// games since the last interstitial.
    /// </summary>
    const string G = M.GAMES_SINCE_LAST_INTERSTITIAL, Start = "wait 1\ntap Play\nwait 0.5\ntap Level3\nwait 0.5\n", Go = "tap TapToStart\n",
        Lap2 = "hit CarBody Finish\nwait 0.2\n", Crash = "hit CarBody WallLeft\nwait 0.6\n", Retry = "tap Retry\nwait 1\n";

    // The server's data with these game settings.
    static string ServerData(string settings)
    {
        // The server data starts as a copy of the bundled data files, so only game.json differs
        // from the defaults.
        string dir = PlayerRun.NewDataDir();
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        string path = Path.Combine(dir, "game.json");
        JsonNode game = JsonNode.Parse(File.ReadAllText(path));
        // Single quotes become double so the settings can be written inline in C#. Each top-level
        // key replaces the one in game.json, and DeepClone is needed because a JsonNode that
        // already has a parent cannot be attached to another. For example
        // "{'crashPopupMinRaceTimeForAds':0}" changes just that key.
        foreach (var kv in JsonNode.Parse(settings.Replace('\'', '"')).AsObject()) game[kv.Key] = kv.Value.DeepClone();
        File.WriteAllText(path, game.ToJsonString());
        return dir;
    }

    static string PlayerDir()
    {
        // The save has the tutorial done and two levels complete, so Level3 is unlocked and the
        // script can start it.
        return PlayerRun.NewDataDir("{\"ftue_done\":1,\"max_level_completed\":2}");
    }

    // s[k] is the k-th `show` and the log after it.
    static string[] Run(string settings, string commands, int shows, string dir = null)
    {
        // The server is disposed when Run returns, after the player has exited, and "quit" is
        // appended so the player always ends the script. Passing dir lets a test reuse the same
        // save in a later run.
        using var server = new ServerRun("--data", ServerData(settings));
        string log = PlayerRun.Run(commands + "quit", dir ?? PlayerDir(), server.Url);
        return Shows(log, shows);
    }

    static string[] Shows(string log, int n)
    {
        // Each show dump begins with the Bootstrap and Canvas lines. Piece 0 is everything before
        // the first show, so piece k starts at the k-th show and also holds any log written after
        // it, up to the next dump.
        string[] s = log.Split("\nBootstrap\nCanvas\n");
        // The count must match exactly, and on failure the whole log is the message.
        Assert.True(s.Length == n + 1, log);
        return s;
    }

    // Each of has ('|' between) is in s, none of not.
    static void Check(string s, string has, string not = "")
    {
        foreach (string p in has.Split('|')) Assert.Contains(p, s);
        // Empty entries are dropped from not, so the default empty string checks nothing. has
        // keeps them, so an empty has only asserts that the text contains "".
        foreach (string p in not.Split('|', StringSplitOptions.RemoveEmptyEntries)) Assert.DoesNotContain(p, s);
    }

    [Fact]
    public void ContinueNeedsLap2AndRaceTime_VideoContinues_NoSecondOffer_Retry_LevelSelect()
    {
        // The continue needs both lap 2 and a race time of at least 1000. The first crash (1.2 s,
        // no lap 2) and the second (lap 2 right after the start) offer only Retry. The third has
        // both, so the video is offered and continues on lap 2. The next crash offers no second
        // chance, shows the interstitial and logs last_chance_used. Retry restarts at lap 1, and
        // the last crash leaves to level select.
        string[] s = Run("{'crashPopupMinRaceTimeForAds':1000}", Start + Go + "wait 1.2\n" + Crash + "tap NoAds\nwait 0.4\nshow\n" + Retry + Go + Lap2 + Crash
            + "show\n" + Retry + Go + "wait 1.2\n" + Lap2 + Crash + "show\ntap WatchVideoButton\nwait 1\nshow\n" + Go + "wait 0.3\n" + Crash
            + "show\n" + Retry + "show\n" + Go + Crash + "tap LevelSelect\nwait 1\nshow\n", 7);
        Check(s[0], "[Store] purchase of skidz_no_ads_1: not bought");
        Check(s[1], "Retry [button]|NoAdsSlideButton <SlideIn", "WatchVideoButton");
        Check(s[2], "Retry [button]", "WatchVideoButton");
        Check(s[3], "FailedLevel \"Level 3\"|WatchVideoButton [button]|Retry [button]|Lap \"Lap 2/2\"|[Ads] rewarded video Finished");
        // The XP amount may vary, so only the form "+N XP" is matched.
        Assert.Matches("FailedXP \"\\+\\d+ XP\"", s[3]);
        Check(s[4], "Lap \"Lap 2/2\"|Track1(Clone)", "LevelFailedWidget");
        Check(s[5], "LevelFailedWidget|Retry [button]|[Ads] interstitial at you_crashed_restart shown|"
            + "game_over result=failed reason=game_over next=retry level=3 lap=2 last_chance_used=True", "WatchVideoButton");
        Check(s[6], "Lap \"Lap 1/2\"|Track3(Clone)", "LevelFailedWidget");
        Check(s[7], "  LevelSelectScreen", "GameScreen");
    }

    [Fact]
    public void LayoutB_CountdownEndIsNoThanks_AlwaysOffersAgain()
    {
        // Layout b replaces Retry with NoThanks. Letting the 1.5 s button time run out acts as
        // NoThanks and leaves only Retry. Because showLastChanceAlways is set, the crash after a
        // watched video still offers the video again.
        string[] s = Run("{'crashPopupMinRaceTimeForAds':0,'crashPopupType':'b','showLastChanceAlways':true,'oneLastChanceButtonTime':1.5}",
            Start + Go + Lap2 + Crash + "show\nwait 1.5\nshow\n" + Retry + Go + Lap2 + Crash + "tap WatchVideoButton\nwait 1\n" + Go + Crash + "show\n", 3);
        Check(s[1], "NoThanks [button]|WatchVideoButton [button]", "Retry");
        Check(s[2], "Retry [button]", "NoThanks|WatchVideoButton");
        Check(s[3], "WatchVideoButton [button]");
    }

    [Fact]
    public void SkipAndHelperAfterTheirFails_Offline_NoConnection()
    {
        string dir = PlayerDir();
        // With skip after 2 fails and helper after 3, the fail count decides each state. Before
        // any fail both are hidden, and after one the skip stays hidden. The second crash slides
        // skip in, the third adds the helper with its video offer, and tapping it turns the racing
        // line on.
        string[] s = Run("{'numberFailsBeforeSkip':2,'numberFailsBeforeRaceHelper':3,'crashPopupMinRaceTimeForAds':0}",
            Start + "show\n" + Go + Crash + "show\n" + Retry + Go + Crash + "show\n" + Retry + "show\n" + Go + Crash + Retry
            + "show\ntap TrackHelper\nwait 1\nshow\ntap SkipLevel\nwait 1\nshow\ntap WinNext\nwait 1\nshow\n", 8, dir);
        Check(s[1], "SkipLevelButton <Hidden|ShowTrackHelperButton <Hidden");
        Check(s[2], "SkipLevelButton <Hidden");
        Check(s[3], "SkipLevelButton <SlideInB");
        Check(s[4], "SkipLevelButton <SlideIn|ShowTrackHelperButton <Hidden");
        Check(s[5], "ShowTrackHelperButton <RacingLineSlideIn|WatchForVideo", "RacingLine\n");
        // This piece also holds the log from the SkipLevel tap that follows the show, hence the
        // won game_over line with skip_level_used.
        Check(s[6], "RaceLineToggle <RaceLineSwitchOnState|RacingLine\n|game_over result=won reason=level_complete next=next level=3|skip_level_used=True");
        // Skipping still pays the level's XP and leads to the win panel.
        Check(s[7], "WinXP \"+20 XP\"|WinNext [button]");
        Check(s[8], "Lap \"Lap 1/2\"|Track1(Clone)");

        // The same save is reused, but offline and with no server. Skip and helper answer with the
        // no-connection popup, closed by OK, and the crash popup offers only Retry.
        string off = PlayerRun.Run(Start + "tap SkipLevel\nwait 0.3\nshow\ntap OK\nwait 0.3\ntap TrackHelper\nwait 0.3\nshow\n"
            + "tap OK\n" + Go + Lap2 + Crash + "show\nquit", dir, null, true);
        s = Shows(off, 3);
        Check(s[1], "PopUpNoConnection");
        Check(s[2], "PopUpNoConnection");
        Check(s[3], "Retry [button]", "WatchVideoButton");
    }

    [Fact]
    public void SkipAndHelperHiddenInALaterGameStayHiddenWhenItsRaceStarts()
    {
        using var server = new ServerRun();
        Environment.SetEnvironmentVariable("SKIDZ_SERVER_URL", server.Url);
        // The save already holds three fails under key 2, so entering Level3 slides both buttons
        // in at once.
        Environment.SetEnvironmentVariable("SKIDZ_DATA_DIR", PlayerRun.NewDataDir("{\"ftue_done\":1,\"max_level_completed\":2,\"fails_per_level.2\":3}"));
        try
        {
            Engine.Reset();
            Engine.LoadScene("Scene");
            Engine.Run(1);
            Engine.Tap("Play");
            Engine.Run(0.5);
            Engine.Tap("Level3");
            Engine.Run(0.5);
            Check(Engine.Show(), "SkipLevelButton <SlideIn|ShowTrackHelperButton <RacingLineSlideIn");
            // The connection is lost before the next game, as a continue starts it.
            Environment.SetEnvironmentVariable("SKIDZ_OFFLINE", "1");
            // A new game starts while offline, as a continue would, and the buttons must then hide
            // instead of keeping their earlier state.
            GameEvents.SendNewGameStartedEvent();
            Engine.Tap("TapToStart");
            Engine.Run(0.5);
            Check(Engine.Show(), "SkipLevelButton <Hidden|ShowTrackHelperButton <Hidden");
        }
        finally
        {
            // The engine is reset before the variables are cleared, so no later test inherits this
            // server, offline flag or save.
            Engine.Reset();
            Environment.SetEnvironmentVariable("SKIDZ_OFFLINE", null);
            Environment.SetEnvironmentVariable("SKIDZ_SERVER_URL", null);
            Environment.SetEnvironmentVariable("SKIDZ_DATA_DIR", null);
        }
    }

    static void ResetCooldowns()
    {
        // Every non-public static field of the manager is set to 0L, so cooldowns counted from an
        // earlier show in this process do not carry into this test.
        foreach (FieldInfo f in typeof(M).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) f.SetValue(null, 0L);
    }

    [Fact]
    public void InterstitialGateAndCooldowns()
    {
        Environment.SetEnvironmentVariable("SKIDZ_DATA_DIR", PlayerRun.NewDataDir());
        Engine.Reset();
        ResetCooldowns();
        try
        {
            SkidzSaveManager.Instance.Touch();
            var ads = new SkidzGameSettings.AdsSettings { minGamesBetweenInterstitials = 2, interstitialLocations = new[] {
                new L { location = "you_crashed_restart", canShow = true },
                new L { location = "off", canShow = false } } };
            M.Instance.GetGameSettings().adsSettings = ads;
            // With at least 2 games needed between interstitials, a count of 1 blocks every
            // location and a count of 2 passes this rule.
            PlayerPrefs.SetInt(G, 1);
            Assert.False(M.CanShowAnyInterstitial());
            PlayerPrefs.SetInt(G, 2);
            Assert.False(M.CanShowInterstitialAtLocation("off"));
            // A location that is off leaves the games counter as it is.
            Assert.Equal(2, PlayerPrefs.GetInt(G, -1));
            ads.minGamesBetweenInterstitials = 0;
            // An unlisted location cannot show even with no games required.
            Assert.False(M.CanShowInterstitialAtLocation("elsewhere"));
            ads.interstitialStartDelay = int.MaxValue;
            Assert.False(M.CanShowAnyInterstitial());
            ads.interstitialStartDelay = 0;

            // Shown through the ads manager: then its own and the global cooldown hold.
            AdsManager.Instance.SetCanShowIntersitialAtLocationDelegate(M.CanShowInterstitialAtLocation);
            AdsManager.Instance.LoadInterstitial();
            bool done = false;
            GameScreen.ShowInGameInterstitial("you_crashed_restart", () => done = true);
            Engine.Run(0.8);
            // Right after a real show, CanShowAnyInterstitial is still true because every cooldown
            // is zero. Each 60000 cooldown below then blocks alone, while the reward-ad cooldown
            // blocks only once a rewarded ad has been shown.
            Assert.True(done && SaveDataManager.GetInt("ads_watched") >= 1 && M.CanShowAnyInterstitial());
            ads.minTimeBetweenGameInterstitial = 60000;
            Assert.False(M.CanShowAnyInterstitial());
            ads.minTimeBetweenGameInterstitial = 0;
            ads.interstitialGlobalCoolDown = 60000;
            Assert.False(M.CanShowAnyInterstitial());
            ads.interstitialGlobalCoolDown = 0;
            ads.rewardAdsInterstitialCoolDown = 60000;
            Assert.True(M.CanShowAnyInterstitial());
            AdEvents.SendRewardAdShownEvent();
            Assert.False(M.CanShowAnyInterstitial());
        }
        finally { ResetCooldowns(); }
    }
}
