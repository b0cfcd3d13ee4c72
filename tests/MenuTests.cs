/*
 * Drives the menus through the player process against a local server: the home buttons, the level
 * select grid with its lock states and championship fanfare, customise, the feature promotion and
 * the forced-upgrade popup. Dir makes a save with the tutorial done plus optional progress keys,
 * Run adds a one-second boot wait, and Shows splits the output at each dump so piece i starts with
 * the i-th show. Several tests run the player twice on one data folder to check that a choice or
 * fanfare is remembered by the second start.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Issue 7 through the player: home, level select (blocks, lock states, fanfare) and customise.
public class MenuTests
{
    // A data dir whose save has the tutorial done, plus progress keys.
    static string Dir(string progress = "") => PlayerRun.NewDataDir("{\"ftue_done\":1" + progress + "}");

    // Piece i (from 1) starts with the i-th `show` and runs to the next one.
    static string[] Shows(string log) => log.Split("\nBootstrap\n");

    /// <summary>
    /// The one-second wait lets boot reach home before the first command.
    /// </summary>
    static string Run(string commands, string dir, ServerRun server) => PlayerRun.Run("wait 1\n" + commands, dir, server.Url);

    [Fact]
    public void HomeButtons_SettingsCustomiseAndPlay()
    {
        using var server = new ServerRun();
        // Back from customise returns home, so the following Play opens level select for the
        // fourth dump.
        var s = Shows(Run("show\ntap Settings\nshow\ntap Customise\nshow\ntap Back\ntap Play\nshow", Dir(), server));
        Assert.Contains("  HomeScreen", s[1]);
        Assert.Matches("Title \"Skidz\"\n *FeaturePromo\n *Stadium\n *AmbientPromo\n", s[1]);
        Assert.DoesNotContain("SettingsWidget", s[1]);
        Assert.Contains("SettingsWidget", s[2]);
        Assert.Contains("  CustomiseScreen", s[3]);
        Assert.DoesNotContain("  HomeScreen", s[3]);
        Assert.Contains("  LevelSelectScreen", s[4]);
        Assert.DoesNotContain("  HomeScreen", s[4]);
    }

    [Fact]
    public void LevelSelect_ListsServedLevelsInBlocks_StartsUnlockedRefusesLocked_EscapeGoesHome()
    {
        using var server = new ServerRun();
        // With 5 levels complete, levels 1 to 5 show as done, 6 is playable and 7 to 16 are
        // locked. Tapping the locked Level9 leaves level select in place.
        var s = Shows(Run("tap Play\nshow\ntap Level9\nshow\nkey Escape\nshow\ntap Play\ntap Level6\nwait 0.3\nshow", Dir(",\"max_level_completed\":5"), server));
        // 16 served levels, 4 a row, 3 rows a block, each block under its title.
        string layout = string.Join(" ", Regex.Matches(s[1], @"^ +(Title|Row|Level\d+)\b", RegexOptions.Multiline).Select(m => m.Groups[1].Value));
        string row(int first) => "Row " + string.Join(" ", Enumerable.Range(first, 4).Select(i => "Level" + i));
        // Sixteen levels in rows of four give three rows in the first block and one row under the
        // second title, and the first block reads 5 of 12 done.
        Assert.Equal($"Title {row(1)} {row(5)} {row(9)} Title {row(13)}", layout);
        Assert.Matches("Title \"Rookie Cup\"\n *Progress \"5/12\"", s[1]);
        for (int i = 1; i <= 5; i++) Assert.Contains($"Level{i} \"{i} done\" [button]", s[1]);
        Assert.Contains("Level6 \"6\" [button]", s[1]);
        for (int i = 7; i <= 16; i++) Assert.Contains($"Level{i} \"{i} locked\" [button, not interactable]", s[1]);
        Assert.DoesNotContain("ChampComplete", s[1]);
        Assert.Contains("  LevelSelectScreen", s[2]);
        Assert.DoesNotContain("  GameScreen", s[2]);
        Assert.Contains("  HomeScreen", s[3]);
        Assert.DoesNotContain("  LevelSelectScreen", s[3]);
        Assert.Contains("  GameScreen", s[4]);
        Assert.Contains("CarCont", s[4]);
    }

    [Fact]
    public void Customise_EquipsSecondCar_RememberedAndSpawnedInTheNextRace()
    {
        using var server = new ServerRun();
        // The first run equips car_red and logs the cosmetics event. The second run on the same
        // folder still shows it equipped, logs no event because nothing changed, and spawns CarRed
        // in the race.
        string dir = Dir(), log = Run("tap Customise\nshow\ntap car_red\nshow\ntap Back\nshow", dir, server);
        var s = Shows(log);
        Assert.Matches("car_default \"car_default equipped\"[^\n]*\n *car_red \"car_red\"", s[1]);
        Assert.Contains("car_red \"car_red equipped\"", s[2]);
        Assert.Contains("[Analytics] costmetics_changed", log);
        Assert.Contains("  HomeScreen", s[3]);

        log = Run("tap Customise\nshow\ntap Back\ntap Play\ntap Level1\nwait 0.3\nshow", dir, server);
        s = Shows(log);
        Assert.Contains("car_red \"car_red equipped\"", s[1]);
        Assert.DoesNotContain("costmetics_changed", log);
        Assert.Contains("CarRed", s[2]);
        Assert.DoesNotContain("CarDefault", s[2]);
    }

    [Fact]
    public void ChampionshipFanfare_PlaysOnceAfterTheBlocksLastLevel()
    {
        using var server = new ServerRun();
        // Twelve completed levels finish the first block, so the fanfare plays and its value 11 is
        // written to the progress save.
        string dir = Dir(",\"max_level_completed\":12");
        var s = Shows(Run("tap Play\nshow", dir, server));
        Assert.Contains("LevelSelectScreen <ChampComplete", s[1]);
        Assert.Contains("Championship \"Rookie Cup\"", s[1]);
        Assert.Contains("\"last_championship_fanfare\":11", File.ReadAllText(Path.Combine(dir, "save_BUCKET_PROGRESS.json")));

        // With the fanfare recorded, neither visit in the second run plays it.
        s = Shows(Run("tap Play\nshow\nkey Escape\ntap Play\nshow", dir, server));
        Assert.DoesNotContain("ChampComplete", s[1] + s[2]);
        Assert.Contains("  LevelSelectScreen", s[2]);

        // A fifth championship's banner takes the first block's colours again.
        string log = Run("tap Play\nshow", Dir(",\"max_level_completed\":60"), server);
        // Sixty completed levels must still play the fanfare without any exception in the log.
        Assert.Contains("LevelSelectScreen <ChampComplete", log);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void HomeShowsTheFeaturePromotionWhenTheSettingsAllowIt()
    {
        string data = Dir();
        // Every bundled data file has the "Boot" value replaced with "Feature" before the server
        // starts.
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            File.WriteAllText(Path.Combine(data, Path.GetFileName(f)), File.ReadAllText(f).Replace("\"Boot\"", "\"Feature\""));
        using var server = new ServerRun("--data", data);
        string dir = Dir();
        // The first start only fetches and caches the settings.
        Run("", dir, server);
        // The second start has the settings from the first one's cache.
        string home = Shows(Run("show", dir, server))[1];
        Assert.Contains("FeaturePromo\n      CrossPromoModel", home);
        Assert.DoesNotContain("Title", home);
    }

    [Fact]
    public void ForceUpgradePopup_ShowsOnUpdateAndClosesOnOK()
    {
        // The server's --update flag makes the player show the forced-upgrade popup on boot, and
        // OK must close it.
        using var server = new ServerRun("--update");
        var s = Shows(Run("show\ntap OK\nshow", Dir(), server));
        Assert.Contains("ForceUpgradePopup\n    Message", s[1]);
        Assert.DoesNotContain("ForceUpgradePopup", s[2]);
    }
}
