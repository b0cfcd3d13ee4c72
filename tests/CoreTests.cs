/*
 * Exercises core services directly inside the test process: the device country code and native
 * share round trip, save buckets surviving a restart, the equipped inventory item, XP levelling,
 * localised text and the drag threshold. Each test starts with FreshEngine, which points
 * SKIDZ_DATA_DIR at a new empty folder and resets the engine. A later Engine.Reset, with that
 * variable left as it is, then acts as a restart over the same saved data. State lives in
 * singletons, static events and environment variables, so the tests rely on the assembly-wide
 * setting in PlayerRun that turns off parallel runs.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Core services in-process, on the engine stand-in.
public class CoreTests
{
    static void FreshEngine()
    {
        // The folder is set before the reset, so the engine starts over against an empty data
        // folder and not the one left by an earlier test.
        Environment.SetEnvironmentVariable("SKIDZ_DATA_DIR", PlayerRun.NewDataDir());
        Engine.Reset();
    }

    [Fact]
    public void NativeSharePostUrlReachesThePlatformAndItsAnswerComesBack_CountryCodeIsRaised()
    {
        FreshEngine();
        string country = null;
        Action<string> onCountry = code => country = code;
        // The handler is removed again straight after the message, so this static event does not
        // keep the lambda for later tests.
        DeviceSettings.RecievedCountryCode += onCountry;
        // SendMessage calls the handler on the manager's game object by method name, as a platform
        // callback would.
        DeviceSettingsManager.Instance.gameObject.SendMessage("_OnProductLocaleFetched", "GB");
        DeviceSettings.RecievedCountryCode -= onCountry;
        Assert.Equal("GB", country);
        Hashtable answer = null;
        // Reflection stores a callback in the private static result field, so the share answer
        // that comes back is captured in answer.
        typeof(AndroidNativeShare).GetField("s_onShareResult", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, (Action<Hashtable>)(args => answer = args));
        var output = new StringWriter();
        TextWriter stdout = Console.Out;
        // Console output is captured to read the platform's log line, and the finally block
        // restores it even if a call throws.
        Console.SetOut(output);
        try
        {
            NativeShare.PostUrl("https://skidz.example/track/3", "Beat my lap!");
            // Two engine steps run before the assertions, giving the share call and its answer
            // frames in which to be handled.
            Engine.Step();
            Engine.Step();
        }
        finally { Console.SetOut(stdout); }
        Assert.Matches(@"\[Platform\] platform\.share\.NativeShare\.postUrl\(.*https://skidz\.example/track/3.*Beat my lap!", output.ToString());
        Assert.Equal("postUrl", answer["method"]);
        Assert.Equal("done", answer["result"]);
    }

    [Fact]
    public void SaveBucketsKeepTheirKeysAcrossARestart()
    {
        FreshEngine();
        SkidzSaveManager.Instance.Touch();
        // Two fails on level 4 must read back as 2 after the restart, while level 5 was never
        // touched and reads the default 0.
        SkidzSaveManager.IncreaseFailsPerLevel(4);
        SkidzSaveManager.IncreaseFailsPerLevel(4);
        SkidzSaveManager.SetFTUECompeleted();
        // This reset leaves SKIDZ_DATA_DIR unchanged, so the following Touch reloads the buckets
        // written above, like an app restart.
        Engine.Reset();
        SkidzSaveManager.Instance.Touch();
        Assert.Equal(2, SkidzSaveManager.GetFailsPerLevel(4));
        Assert.Equal(0, SkidzSaveManager.GetFailsPerLevel(5));
        Assert.True(SkidzSaveManager.GetFTUECompeleted());
    }

    [Fact]
    public void EquippedCarIsRememberedAndDefaultsToTheDefaultCar()
    {
        FreshEngine();
        var prefab = Resources.Load<GameObject>("Prefabs/ThemeManager").GetComponent<InventoryItemThemeManager>();
        // The prefab is instantiated again after each reset, because the reset clears the manager
        // instance.
        UnityEngine.Object.Instantiate(prefab);
        Assert.Equal("car_default", InventoryItemThemeManager.Instance.GetCurrentlyEquippeditemFromCatagory("car").clientID);
        int equipped = 0;
        Action onEquipped = () => equipped++;
        Core.Events.UIEvents.ItemEquipped += onEquipped;
        InventoryItemThemeManager.Instance.Equip("car_red");
        Core.Events.UIEvents.ItemEquipped -= onEquipped;
        Engine.Reset();
        UnityEngine.Object.Instantiate(prefab);
        var car = InventoryItemThemeManager.Instance.GetCurrentlyEquippeditemFromCatagory("car") as SkidzInventoryItemAccessor;
        // The count is checked after the restart, but it was taken only while equipping, so
        // exactly one ItemEquipped is expected for one Equip.
        Assert.Equal(1, equipped);
        Assert.Equal("car_red", car.clientID);
        Assert.False(InventoryItemThemeManager.Instance.GetItemInformation("car_red").isDefault);
    }

    [Fact]
    public void XPLevelsUpEveryHundredAndStopsAtTheCap()
    {
        FreshEngine();
        XPManager xp = XPManager.Instance;
        // The 130 session XP is banked into the total. At 100 XP a level that gives level 2 with
        // 30 of the next 100, hence 0.3 progress.
        xp.GiveXPThisSession(130);
        xp.GiveXP(xp.GetXPAwardedThisSession());
        Assert.Equal(2, xp.GetLevel());
        Assert.Equal(0.3f, xp.GetLevelProgress(), 3);
        // 100000 XP is far past the cap, so the level must clamp to LEVEL_CAP instead of going on
        // rising.
        xp.GiveXP(100000);
        Assert.True(xp.HasUserHitLevelCap());
        Assert.Equal(XPManager.LEVEL_CAP, xp.GetLevel());
    }

    [Fact]
    public void TextAndDragThresholdComeFromTheirSettings()
    {
        // The DPI variable is set before FreshEngine and cleared in finally, so later tests start
        // without it.
        Environment.SetEnvironmentVariable("SKIDZ_DPI", "420");
        try
        {
            FreshEngine();
            Assert.Equal("Level {0}", TextManager.Get("Generic.LevelNumber"));
            // A key with no entry comes back unchanged instead of failing.
            Assert.Equal("No.Such.Key", TextManager.Get("No.Such.Key"));
            var go = new GameObject("EventSystem");
            go.AddComponent<EventSystem>();
            go.AddComponent<DragCorrector>();
            // One engine step gives DragCorrector a frame to set the threshold, which the test
            // expects to be 20 at a DPI of 420.
            Engine.Step();
            Assert.Equal(20, EventSystem.current.pixelDragThreshold);
        }
        finally { Environment.SetEnvironmentVariable("SKIDZ_DPI", null); }
    }
}
