/*
 * Checks lifecycle behaviour through the player process. A pause logs the session length, flushes
 * analytics and schedules two reminder pushes that the next resume cancels. Each start adds to the
 * session counters in the stats bucket, and the per-version count restarts when the stored app
 * version differs. Escape on level select goes back home.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// Issue 8 through the player: pause/resume, session counters, the back key.
public class LifecycleTests
{
    [Fact]
    public void PauseLogsSessionAndSchedulesPushes_ResumeCancelsThem()
    {
        using var server = new ServerRun();
        string log = PlayerRun.Run("wait 2\npause\nresume\npause\nquit", PlayerRun.NewDataDir(), server.Url);
        // The second pause comes straight after the resume restarted the clock: under a second, no event.
        MatchCollection sessions = Regex.Matches(log, @"\[Analytics\] session_length start_time=\d+ end_time=\d+ session_length=(\d+)");
        Assert.Single(sessions);
        // A 2-second wait gives at least 2000 ms, and the upper bound leaves room for a slow
        // start.
        Assert.InRange(long.Parse(sessions[0].Groups[1].Value), 2000, 30000);
        Assert.Contains("[Analytics] flushed", log);
        // 86400000 ms is one day and 259200000 ms is three days. The index of the first push is
        // also the start of the search for the cancel, so the cancel must come later in the log.
        int scheduled = log.IndexOf("[Push] scheduled in 86400000 ms: Your car is waiting: Come back and beat your next track!");
        Assert.True(scheduled > 0, log);
        Assert.Contains("[Push] scheduled in 259200000 ms: New tracks to race", log);
        Assert.True(log.IndexOf("[Push] cancelled 2 notifications", scheduled) > 0);
    }

    static JsonNode Stats(string dir) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "save_BUCKET_STATS.json")));

    [Fact]
    public void EachStartCountsASession_ThisVersionCountResetsOnANewVersion()
    {
        string dir = PlayerRun.NewDataDir();
        PlayerRun.Run("quit", dir, null, true);
        PlayerRun.Run("quit", dir, null, true);
        Assert.Equal(2, (int)Stats(dir)["sessions_played"]);
        Assert.Equal(2, (int)Stats(dir)["sessions_played_this_version"]);

        string prefsFile = Path.Combine(dir, "playerprefs.json");
        JsonNode prefs = JsonNode.Parse(File.ReadAllText(prefsFile));
        // Writing a different stored version makes the next start count as a new version: the
        // total rises to 3, while this version's count goes back to 1.
        prefs["kanga_app_version"] = "0.9";
        File.WriteAllText(prefsFile, prefs.ToJsonString());
        PlayerRun.Run("quit", dir, null, true);
        Assert.Equal(3, (int)Stats(dir)["sessions_played"]);
        Assert.Equal(1, (int)Stats(dir)["sessions_played_this_version"]);
        Assert.Contains("Debugger started", File.ReadAllText(Path.Combine(dir, "debug.log")));
    }

    [Fact]
    public void BackKeyOnLevelSelectReturnsHome()
    {
        string dir = PlayerRun.NewDataDir("{\"ftue_done\":1}");
        string log = PlayerRun.Run("tap Play\nwait 1\nshow\nkey Escape\nwait 1\nshow\nquit", dir, null, true);
        int back = log.IndexOf("[Audio] button_back");
        // InRange from 0 also fails when level select never appears (index -1). It must show
        // before the back sound, and afterwards only home.
        Assert.InRange(log.IndexOf("  LevelSelectScreen"), 0, back);
        Assert.Contains("\n  HomeScreen", log.Substring(back));
        Assert.DoesNotContain("  LevelSelectScreen", log.Substring(back));
    }
}
