/*
 * Runs the player twice against a local server and dumps the scene after half a second. An empty
 * save boots into the tutorial with its level and the default car, while a save marked ftue_done
 * boots straight to home.
 */
using System.IO;
using Xunit;

// Issue 2: the boot through the player.
public class EngineBootTests
{
    [Fact]
    public void BootShowsTutorialWithLevelAndCar_ThenHomeOnceTutorialIsDone()
    {
        using var server = new ServerRun();
        string dir = PlayerRun.NewDataDir();
        string first = PlayerRun.Run("wait 0.5\nshow", dir, server.Url);
        Assert.Matches(@"(?m)^\s*FTUEScreen", first);
        Assert.Matches(@"(?m)^\s*Level\(Clone\)", first);
        Assert.Matches(@"(?m)^\s*CarDefault\(Clone\)", first);
        Assert.DoesNotMatch(@"(?m)^\s*HomeScreen", first);

        string done = PlayerRun.NewDataDir("{\"ftue_done\":1}");
        string second = PlayerRun.Run("wait 0.5\nshow", done, server.Url);
        Assert.Matches(@"(?m)^\s*HomeScreen", second);
        Assert.DoesNotMatch(@"(?m)^\s*FTUEScreen", second);
    }
}
