using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Issue 2: the boot through the player, and the engine rules the game rests on.
public class EngineBootTests
{
    [Fact]
    public void BootShowsTutorialWithLevelAndCar_ThenHomeOnceTutorialIsDone()
    {
        using var server = new ServerRun();
        string dir = LifecycleTests.NewDataDir();
        string first = PlayerRun.Run("wait 0.5\nshow", dir, server.Url);
        Assert.Matches(@"(?m)^\s*FTUEScreen", first);
        Assert.Matches(@"(?m)^\s*Level\(Clone\)", first);
        Assert.Matches(@"(?m)^\s*CarDefault\(Clone\)", first);
        Assert.DoesNotMatch(@"(?m)^\s*HomeScreen", first);

        string done = LifecycleTests.NewDataDir();
        File.WriteAllText(Path.Combine(done, "save_BUCKET_PROGRESS.json"), "{\"ftue_done\":1}");
        string second = PlayerRun.Run("wait 0.5\nshow", done, server.Url);
        Assert.Matches(@"(?m)^\s*HomeScreen", second);
        Assert.DoesNotMatch(@"(?m)^\s*FTUEScreen", second);
    }

    public class EngineProbe : MonoBehaviour
    {
        public GameObject target, external;
        public int count;
        public bool destroyed, awakeSawTarget;
        void Awake() => awakeSawTarget = target != null;
        void OnDestroy() => destroyed = true;
    }

    [Fact]
    public void DestroyTakesEffectAtTheEndOfTheFrame()
    {
        Engine.Reset();
        var g = new GameObject("G");
        var c = g.AddComponent<EngineProbe>();
        Object.Destroy(g);
        Assert.False(g == null);
        Engine.Step();
        Assert.True(g == null && c == null && c.destroyed);
    }

    [Fact]
    public void InstantiateCopiesFieldsAndPointsInnerReferencesIntoTheCopy()
    {
        Engine.Reset();
        var other = new GameObject("Other");
        var p = new GameObject("P");
        new GameObject("C").transform.SetParent(p.transform);
        var probe = p.AddComponent<EngineProbe>();
        probe.target = p.transform.Find("C").gameObject; probe.external = other; probe.count = 5;
        var copy = Object.Instantiate(probe);
        Assert.NotSame(probe, copy);
        Assert.Equal("P(Clone)", copy.name);
        Assert.Same(copy.transform.Find("C").gameObject, copy.target);
        Assert.Same(other, copy.external);
        Assert.True(copy.awakeSawTarget);
        Assert.Equal(5, copy.count);
    }

    static IEnumerator WaitThen(float s, System.Action a) { yield return new WaitForSeconds(s); a(); }

    [Fact]
    public void WaitForSecondsRunsOnScaledTime()
    {
        Engine.Reset();
        Time.timeScale = 0.5f;
        bool done = false;
        new GameObject("W").AddComponent<EngineProbe>().StartCoroutine(WaitThen(0.1f, () => done = true));
        var sw = Stopwatch.StartNew();
        while (!done && sw.Elapsed.TotalSeconds < 2) { Engine.Step(); Thread.Sleep(5); }
        Time.timeScale = 1;
        Assert.True(done);
        Assert.InRange(sw.Elapsed.TotalSeconds, 0.18, 1.0);
    }
}
