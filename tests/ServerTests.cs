/*
 * Checks the level list, game settings, startup logs, offline cache, update popup and redirect
 * against a local server that each test starts with ServerRun and disposes at the end. The first
 * test drives the engine in-process, with environment variables pointing it at that server and at
 * a fresh data directory. The other tests launch the player through PlayerRun.Run with a scripted
 * command string and search its combined output. Expected level order always comes from
 * data/level_order.json beside the test binary, so the assertions follow that file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Kanga.Market;
using SkidzServerObjects;
using UnityEngine;
using Xunit;

// The backend SDK stand-in (stubs/Kanga) against the server stand-in (stubs/Server), through the player.
public class ServerTests
{
    /// <summary>
    /// Joins the ids in the array order of ordered_level_ids with commas; for example ["a","b"]
    /// gives "a,b", the same form as the joined objectIDs and the tail of the levels log line.
    /// </summary>
    private static string LevelOrder()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "data", "level_order.json");
        var ids = JsonDocument.Parse(File.ReadAllText(file)).RootElement.GetProperty("ordered_level_ids");
        return string.Join(",", ids.EnumerateArray().Select(e => e.GetString()));
    }

    [Fact]
    public void LevelManagerHoldsTheServedLevelsInLevelOrderAndTheSettingsTheServedValues()
    {
        using var server = new ServerRun();
        Environment.SetEnvironmentVariable("SKIDZ_SERVER_URL", server.Url);
        Environment.SetEnvironmentVariable("SKIDZ_DATA_DIR", PlayerRun.NewDataDir());
        try
        {
            // Resetting before and after the run, and clearing both variables in finally, keeps
            // engine state and settings from leaking into other tests.
            Engine.Reset();
            Engine.LoadScene("Scene");
            // Managers are read only after 1.5 seconds of engine time has run after the scene
            // loads.
            Engine.Run(1.5);
            var levels = LevelManager.Instance.GetLevelSettings();
            Assert.Equal(LevelOrder(), string.Join(",", levels.Select(l => l.objectID)));
            Assert.Equal(new[] { "Prefabs/Tracks/Track1" }, levels[0].prefabIDs);
            Assert.Equal(3, levels[15].prefabIDs.Length);
            // Level i must earn 10 + 5·i XP, so level 0 earns 10 and level 15 earns 85 across the
            // 16 levels.
            Assert.Equal(Enumerable.Range(0, 16).Select(i => 10 + 5 * i), levels.Select(l => l.xpEarned));

            SkidzGameSettings settings = SkidzGameSettingsManager.Instance.GetGameSettings();
            Assert.Equal("A", settings.crashPopupType);
            Assert.Equal(10000, settings.crashPopupMinRaceTimeForAds);
            Assert.Equal(3, settings.numberFailsBeforeRaceHelper);
            Assert.Equal(2, settings.numberFailsBeforeSkip);
            Assert.Equal(5, settings.xpPerCollectable);
            Assert.Equal("you_crashed_restart", settings.adsSettings.interstitialLocations[1].location);
            Assert.Equal(5f, settings.carSettings.maxSpeed);
            Assert.Equal("Push.Message1", settings.pushNotificationInfos[1].message);
            Assert.Equal(new[] { "car_default", "car_red" }, InventoryItemManager.Instance.GetInventoryItemsByCategory("car").Select(i => i.clientID));
        }
        finally
        {
            Engine.Reset();
            Environment.SetEnvironmentVariable("SKIDZ_SERVER_URL", null);
            Environment.SetEnvironmentVariable("SKIDZ_DATA_DIR", null);
        }
    }

    [Fact]
    public void TheFirstStartThroughThePlayerGetsLevelsNewPlayerAndPushSettings()
    {
        using var server = new ServerRun();
        string output = PlayerRun.Run("wait 1.5\npause\nquit", PlayerRun.NewDataDir(), server.Url);

        Assert.Contains("[Kanga] GET /toast/levels: 16 hits " + LevelOrder(), output);
        Assert.Contains("[Kanga] new player player_", output);
        Assert.Contains("[Push] scheduled in 86400000 ms: Your car is waiting", output);
    }

    [Fact]
    public void AStartWithTheServerDownGetsTheCachedLevels()
    {
        string dir = PlayerRun.NewDataDir();
        string url;
        // The first run, with the server up, fills the data directory; the server is disposed when
        // the block ends, so the second run gets the same url and directory but a failing request
        // and must fall back to the cached levels.
        using (var server = new ServerRun())
        {
            url = server.Url;
            PlayerRun.Run("wait 1.5\nquit", dir, url);
        }
        string output = PlayerRun.Run("wait 1\npause\nquit", dir, url);

        Assert.Contains("[Kanga] cache GET /toast/levels: 16 hits " + LevelOrder(), output);
        Assert.Contains("[Kanga] GET /toast/levels failed", output);
        Assert.Contains("[Push] scheduled in 86400000 ms: Your car is waiting", output);
    }

    [Fact]
    public void UpdateAvailableShowsTheForceUpgradePopup()
    {
        using var server = new ServerRun("--update");
        string output = PlayerRun.Run("wait 1.5\nshow\nquit", PlayerRun.NewDataDir(), server.Url);

        Assert.Contains("[Kanga] update available", output);
        // Searching only the text after the last update notice requires the popup to show up after
        // that notice.
        Assert.Contains("ForceUpgradePopup", output.Substring(output.LastIndexOf("[Kanga] update available")));
    }

    [Fact]
    public void RedirectSwitchesToUatAndTheQueueGoesOn()
    {
        string dir = PlayerRun.NewDataDir();
        using var server = new ServerRun("--redirect");
        // Both runs share one data directory, so the second run, which must not log a redirect,
        // checks that the switch made in the first run is kept there.
        string first = PlayerRun.Run("wait 1.5\nquit", dir, server.Url);
        string second = PlayerRun.Run("wait 1.5\nquit", dir, server.Url);

        Assert.Contains("redirected: https://live-server.example:743/ -> https://uat-server.example:743/", first);
        Assert.Contains("[Kanga] GET /toast/levels: 16 hits " + LevelOrder(), first);
        Assert.DoesNotContain("redirected", second);
        Assert.Contains("[Kanga] GET /toast/levels: 16 hits", second);
    }
}
