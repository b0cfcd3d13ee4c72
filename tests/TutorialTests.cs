/*
 * Runs two tests: one scripts the player through the first-start tutorial, into level 1 and then a
 * second start; the other builds a car on a track in-process and steps the engine itself. The
 * in-process test sets a fresh data directory and resets the engine, then collects the game events
 * that RaceTests.Record captures while its callback runs.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Issue 6: the tutorial on a first start, then level 1; and the car that both jobs drive.
public class TutorialTests
{
    [Fact]
    public void TutorialHoldsAtEachPromptUntilThatSideIsPressed_ThenLevelOne_ThenHomeOnANewStart()
    {
        using var s = new ServerRun();
        string dir = PlayerRun.NewDataDir();
        // Five shows: Left prompt, then still Left after a Right press, then Right twice after the
        // Left press, then the game screen once Right is pressed.
        string log = PlayerRun.Run("wait 1\nshow\nwait 1\ndown Right\nup Right\nshow\ndown Left\nup Left\nwait 1.5\nshow\n"
            + "wait 1\nshow\ndown Right\nup Right\nwait 2.5\nshow", dir, s.Url);
        Assert.DoesNotContain("No active object", log);
        string[] shows = RaceTests.Shows(log);
        // Only the awaited prompt shows, twice: the tutorial holds there until that side is pressed.
        for (int i = 0; i < 4; i++) Assert.Matches("TutorialText .*\n *" + (i < 2 ? "Left" : "Right") + "Prompt .*\n\\S", shows[i]);
        Assert.DoesNotContain("FTUEScreen", shows[4]);
        Assert.Matches("GameScreen(\n.*)*Lap \"Lap 1/1\"", shows[4]);
        // A fresh run on the same data directory must start on the home screen with no tutorial,
        // since the first run finished it.
        string again = RaceTests.Shows(PlayerRun.Run("wait 0.5\nshow", dir, s.Url))[0];
        Assert.Contains("HomeScreen", again);
        Assert.DoesNotContain("FTUEScreen", again);
    }

    [Fact]
    public void CarDrivesWhenStarted_SteersWhileHeld_SkidsOnOil_CrashesOnce()
    {
        Environment.SetEnvironmentVariable("SKIDZ_DATA_DIR", PlayerRun.NewDataDir());
        Engine.Reset();
        var car = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Cars/CarDefault")).GetComponent<Car>();
        Object.Instantiate(Resources.Load<GameObject>("Prefabs/Tracks/Track2"));
        var ev = RaceTests.Record(() =>
        {
            // Each frame is one engine step followed by a 10 ms sleep, so real time passes between
            // steps.
            void Run(int frames) { for (int i = 0; i < frames; i++) { Engine.Step(); Thread.Sleep(10); } }
            Run(5);
            Assert.Equal(Vector3.zero, car.transform.position);
            GameEvents.SendCarStartedEvent();
            Run(10);
            Vector3 p = car.transform.position;
            // After the start event the car moves up along y with no sideways drift.
            Assert.True(p.y > 0.05f && Math.Abs(p.x) < 0.001f, p.ToString());
            InputEvents.SendInputEvent(InputEvents.PressType.DOWN, InputEvents.InputType.LEFT);
            Run(10);
            InputEvents.SendInputEvent(InputEvents.PressType.UP, InputEvents.InputType.LEFT);
            float angle = car.transform.rotation.eulerAngles.z;
            // Holding Left for 10 frames must turn the car counter-clockwise, to a z angle between
            // 5 and 180 degrees.
            Assert.True(angle > 5 && angle < 180, angle.ToString());
            Vector2 v = car.GetComponent<Rigidbody2D>().velocity;
            Engine.Hit("CarBody", "OilSpill");
            Run(5);
            // The oil hit leaves velocity unchanged but changes the rotation.
            Assert.Equal(v, car.GetComponent<Rigidbody2D>().velocity);
            Assert.NotEqual(angle, car.transform.rotation.eulerAngles.z);
            // Dead is called twice, yet the recorded events hold only one crash, and velocity ends
            // at zero.
            car.Dead(false);
            car.Dead(false);
            Assert.Equal(Vector2.zero, car.GetComponent<Rigidbody2D>().velocity);
        });
        Assert.Equal(new[] { "race", "crash" }, ev);
    }
}
