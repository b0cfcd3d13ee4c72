/*
 * Races a level in the player from level select to the win screen, then checks the level manager's
 * rules in-process: laps against the final win, progress saved only forward, and dynamic car speed
 * stepping. FreshLevel gives a new data folder and engine, instantiates the scene's LevelManager
 * from resources and adds two levels on the given tracks worth 10 XP each. Record subscribes to
 * the race events around a body and returns one tag for each event, in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using SkidzServerObjects;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Issue 4: a level raced from level select to its win (player), then its rules (in-process).
public class RaceTests
{
    // Each `show` output (from the Bootstrap root).
    public static string[] Shows(string log) => Regex.Split(log, "^Bootstrap$", RegexOptions.Multiline)[1..];

    [Fact]
    public void LevelFromLevelSelectIsRacedLapByLapToItsWin()
    {
        using var s = new ServerRun();
        string dir = PlayerRun.NewDataDir("{\"ftue_done\":1,\"max_level_completed\":2}");
        // The script steers left and right, touches the XP pickup twice, then crosses the finish
        // twice. It dumps on lap 1, on lap 2, on the win panel, and after WinNext.
        string log = PlayerRun.Run("wait 2\ntap Play\nwait 0.3\ntap Level3\nwait 0.3\ntap TapToStart\ndown Left\nwait 0.3\nup Left\n"
            + "down Right\nup Right\nhit CarBody XPPickup\nhit CarBody XPPickup\nwait 0.5\nshow\nhit CarBody Finish\nshow\nhit CarBody Finish\nwait 0.3\nshow\ntap WinNext\nwait 0.3\nshow", dir, s.Url);
        Assert.DoesNotContain("No active object", log);
        string[] shows = Shows(log);
        // Level 3 (lvl_08) has two tracks: Track3 then Track1; its XP is 20, the pickup's 5, once for two contacts.
        Assert.Contains("Lap \"Lap 1/2\"", shows[0]);
        Assert.DoesNotContain("XPPickup", shows[0]);
        Assert.Contains("Lap \"Lap 2/2\"", shows[1]);
        Assert.Matches("WinPanel\n.*\n *WinXP \"\\+25 XP\"\n *WinNext \\[button\\]", shows[2]);
        // Winning Level3 raises the saved max to 3 and stores the dynamic speed reached.
        string save = File.ReadAllText(Path.Combine(dir, "save_BUCKET_PROGRESS.json"));
        Assert.Contains("\"max_level_completed\":3", save);
        Assert.Contains("\"current_dynamic_speed\":310", save);
        // WinNext starts the next level back on lap 1.
        Assert.Contains("Lap \"Lap 1/2\"", shows[3]);
    }

    static LevelManager FreshLevel(params string[] tracks)
    {
        Environment.SetEnvironmentVariable("SKIDZ_DATA_DIR", PlayerRun.NewDataDir());
        Engine.Reset();
        SkidzSaveManager.Instance.Touch();
        var lm = Object.Instantiate(Resources.Load<GameObject>("Scene").transform.Find("LevelManager").gameObject).GetComponent<LevelManager>();
        // Two levels are added so that level index 1 exists for the progress test, both on the
        // same tracks.
        lm.m_levels.Add(new LevelSettings { prefabIDs = tracks, xpEarned = 10 });
        lm.m_levels.Add(new LevelSettings { prefabIDs = tracks, xpEarned = 10 });
        return lm;
    }

    // The race events during body, in order.
    public static List<string> Record(Action body)
    {
        var ev = new List<string>();
        Action<bool> lap = last => ev.Add(last ? "last" : "lap");
        Action race = () => ev.Add("race"), crash = () => ev.Add("crash"), won = () => ev.Add("won");
        GameEvents.LapDone += lap; GameEvents.RaceStarted += race; GameEvents.CarCrashed += crash; GameEvents.LevelWon += won;
        try { body(); }
        finally { GameEvents.LapDone -= lap; GameEvents.RaceStarted -= race; GameEvents.CarCrashed -= crash; GameEvents.LevelWon -= won; }
        return ev;
    }

    [Fact]
    public void EachFinishIsALapUntilTheLastTrackWins()
    {
        LevelManager lm = FreshLevel("Prefabs/Tracks/Track1", "Prefabs/Tracks/Track2", "Prefabs/Tracks/Track3");
        var ev = Record(() =>
        {
            // The level is generated and its car spawned before the start event, so the start is
            // recorded as "race".
            lm.GenerateCurrentLevel().SpawnCar();
            GameEvents.SendCarStartedEvent();
            for (int lap = 1; lap <= 3; lap++)
            {
                Engine.Step();
                Assert.Equal(lap, lm.GetCurrentLap());
                Assert.Equal(lap == 3, lm.GetLevel().IsOnLastTrack());
                Assert.NotNull(Engine.Find("Track" + lap));
                // Each win of a track that is not the last counts as a lap, and the third, on the
                // last track, raises the last lap and then the win.
                lm.WinTrack();
            }
        });
        Assert.Equal(new[] { "race", "lap", "lap", "last", "won" }, ev);
        Assert.Equal(3, lm.GetCurrentLap());
        // After the win the car's body is at rest.
        Assert.Equal(Vector2.zero, Engine.Find("CarDefault").GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void ProgressIsSavedOnlyForward()
    {
        LevelManager lm = FreshLevel("Prefabs/Tracks/Track1");
        // Level 0 is not yet complete and is then completed, raising the max to 1. Level 1 is not
        // complete and raises it to 2. Back on level 0 it counts as complete, and completing it
        // again must not lower the max.
        foreach (int level in new[] { 0, 1, 0 })
        {
            lm.SetCurrentLevel(level);
            Assert.Equal(level == 0 && SkidzSaveManager.GetMaxLevelUnlocked() > 0, lm.HasCompletedLevelPreviously());
            lm.SetCompletedLevelPreviously();
        }
        Assert.Equal(2, SkidzSaveManager.GetMaxLevelUnlocked());
        // Both added levels are done, so a max of 2 means all levels are complete.
        Assert.True(lm.HasCompleteAllLevels());
    }

    [Fact]
    public void DynamicSpeedStepsWithinBounds_FixedSpeedIsStartSpeed()
    {
        FreshLevel();
        // Trace: start 3. Ten steps of +0.1 would reach 4 but stop at the 3.3 maximum, and ten
        // steps of -0.2 stop at the 2.5 minimum. One more +0.1 gives 2.6. With dynamic speed off,
        // the speed returns to the start speed of 3.
        var cs = SkidzGameSettingsManager.Instance.GetGameSettings().carSettings = new SkidzGameSettings.CarSettings
            { dynamicSpeed = true, startSpeed = 3f, minSpeed = 2.5f, maxSpeed = 3.3f, incrementSpeed = 0.1f, decrementSpeed = 0.2f };
        Assert.Equal(3f, Car.GetSpeed(), 3);
        for (int i = 0; i < 10; i++) Car.IncrementCarSpeed(true);
        Assert.Equal(3.3f, Car.GetSpeed(), 3);
        for (int i = 0; i < 10; i++) Car.IncrementCarSpeed(false);
        Assert.Equal(2.5f, Car.GetSpeed(), 3);
        Car.IncrementCarSpeed(true);
        Assert.Equal(2.6f, Car.GetSpeed(), 3);
        cs.dynamicSpeed = false;
        Car.IncrementCarSpeed(true);
        Assert.Equal(3f, Car.GetSpeed(), 3);
    }
}
