/*
 * Checks gameplay options and score files by driving the main menu, the options panel and the
 * developer console, then reading the GameplayOptionsManager and the files on disk. Config looks
 * for ConfigGameplay.bum one directory above SaveFolder, while the score files sit inside it.
 * Restart loads the main menu again so the options are read back from disk. Rows drops the first
 * line and empty lines of a text, leaving the entries under a list's heading.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Gameplay options (ConfigGameplay.bum, the console's joystick flag) and scores (RunScores.bum, LevelScores.bum).</summary>
public class OptionsAndScoresTests
{
    static GameplayOptionsManager Gom() { return GameObject.Find("_GameplayOptionsManager").GetComponent<GameplayOptionsManager>(); }

    /// <summary>
    /// The config lives one directory above the save folder, not beside Save.bum.
    /// </summary>
    static string Config(TestGame game) { return Path.Combine(Path.GetDirectoryName(game.SaveFolder), "ConfigGameplay.bum"); }

    static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    /// <summary>The rows under a list's heading.</summary>
    static string[] Rows(string name) { return Text(name).Split('\n').Skip(1).Where(r => r.Length > 0).ToArray(); }

    /// <summary>
    /// A single wait after the start lets the main menu come up before a test reads the options or
    /// clicks.
    /// </summary>
    static void Restart(TestGame game) { GameHost.Start("mainMenu"); game.Run("wait 1"); }

    [Fact]
    public void SavedOptionsAreLoadedAfterARestart()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            // Only the action cam and joystick toggles are turned on; the checks below expect the
            // other two to stay off after the restart.
            game.Run("wait 1", "click OptionsButton", "click ActionCamToggle", "click UseJoystickToggle", "click SaveGameplayOptionsButton");
            Restart(game);
            // BackQuote opens the console, and getusejoystick prints the stored flag, which
            // ConsoleOutput then shows as True.
            game.Run("key BackQuote", "type getusejoystick", "key Return");
            GameplayOptionsManager gom = Gom();
            // The UI toggles and the getters are checked separately, so a load that set only one
            // of them fails.
            Assert.True(gom.actionCamToggle.isOn && gom.useJoystickToggle.isOn);
            Assert.False(gom.canvasConstantPixelSizeToggle.isOn || gom.enemyCameraToggle.isOn);
            Assert.True(gom.GetActionCamToggle() && gom.GetUseJoystickToggle());
            Assert.False(gom.GetEnemyCameraToggle() || gom.GetConstantPixelSizeToggle());
            Assert.Equal("True", Text("ConsoleOutput"));
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void ConsoleJoystickSettingIsTheOptionsSetting()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            // The console sets the same flag the options panel saves: opening the options and
            // saving without touching a toggle writes UseJoystick 1.
            game.Run("wait 1", "key BackQuote", "type setjoystickuse true", "key Return");
            Assert.True(GameObject.Find("_DeveloperConsole").GetComponent<DeveloperConsole>().CanUseJoystick());
            game.Run("click OptionsButton", "click SaveGameplayOptionsButton");
            Assert.Contains("UseJoystick 1", File.ReadAllText(Config(game)));
        }
    }

    [Fact]
    public void OldConfigIsRewrittenAndAMissingKeyReadsOffWithoutTouchingTheSave()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            game.Run("wait 1");
            string config = Config(game), save = Path.Combine(game.SaveFolder, "Save.bum");
            // Save.bum and its backup get plain marker text so the end check can show that
            // rewriting the config never touched the campaign save.
            File.WriteAllText(save, "a save");
            File.WriteAllText(save + "backup", "a save");
            // A config with an older version line and one with no version line are both handled as
            // outdated. The file is rewritten with the current version, and its values, all 1, are
            // not applied, so the action cam reads off.
            foreach (string version in new[] { "ConfigGameplayVersion v0.1\n", "" })
            {
                File.WriteAllText(config, version + "EnableActionCam 1\nEnableConstantPixelSize 1\nEnemyCameraTracking 1\nUseJoystick 1\n");
                Restart(game);
                Assert.Contains("ConfigGameplayVersion v0.3.5", File.ReadAllText(config));
                Assert.False(Gom().GetActionCamToggle() || Gom().actionCamToggle.isOn);
            }
            // With the current version the file is kept: EnableActionCam 1 turns the toggle on,
            // and keys missing from the file read as off.
            File.WriteAllText(config, "ConfigGameplayVersion v0.3.5\nEnableActionCam 1\n");
            Restart(game);
            Assert.True(Gom().actionCamToggle.isOn);
            Assert.False(Gom().enemyCameraToggle.isOn || Gom().GetUseJoystickToggle());
            Assert.Equal("a save", File.ReadAllText(save));
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void HighScoresShowTheBestTenInOrderAndKeepOnlyThem()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            string runs = Path.Combine(game.SaveFolder, "RunScores.bum");
            // Thirteen unsorted runs, one of them negative. Only the ten highest are kept, so 5,
            // 15 and -20 are dropped.
            int[] scores = { 120, 5, 900, 340, 77, 1500, 60, 410, -20, 880, 230, 999, 15 };
            File.WriteAllText(runs, string.Concat(scores.Select(s => s + " v" + s + "\n")));
            game.Run("click HighScoresButton");
            int[] best = { 1500, 999, 900, 880, 410, 340, 230, 120, 77, 60 };
            // Scores are shown as five zero-padded digits, so 120 becomes 00120.
            Assert.Equal(best.Select(s => s.ToString("D5")), Rows("ScoresText"));
            Assert.Equal(best.Select(s => "v" + s), Rows("VersionsText"));
            // The file is rewritten to hold just the ten shown, each line being the padded score
            // followed by its version.
            Assert.Equal(best.Select(s => s.ToString("D5") + " v" + s), File.ReadAllLines(runs));
        }
    }

    [Fact]
    public void HighScoresWithNineRunsOrNone()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            string runs = Path.Combine(game.SaveFolder, "RunScores.bum");
            // Nine runs, scored 10 to 90, are fewer than ten: all of them are shown highest first,
            // and the file keeps exactly nine lines with no placeholder lines added.
            File.WriteAllText(runs, string.Concat(Enumerable.Range(1, 9).Select(s => s * 10 + " v" + s + "\n")));
            game.Run("click HighScoresButton");
            Assert.Equal(Enumerable.Range(1, 9).Reverse().Select(s => (s * 10).ToString("D5")), Rows("ScoresText"));
            Assert.Equal(9, File.ReadAllLines(runs).Length);
            File.Delete(runs);
            Restart(game);
            game.Run("click HighScoresButton");
            // With no file present the list shows ten placeholder rows of five dashes, and an
            // empty RunScores.bum is created.
            Assert.Equal(Enumerable.Repeat("-----", 10), Rows("ScoresText"));
            Assert.Equal("", File.ReadAllText(runs));
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void DebriefListsEveryLevelCounterAndClearsThem()
    {
        using (TestGame game = new TestGame("squareTileShipInterior"))
        {
            // The playerwin console command ends the level and opens the debrief directly from the
            // tactical scene.
            game.Run("wait 1", "key BackQuote", "type playerwin", "key Return", "wait 1");
            string[] events = Rows("PlayerWinLeftText"), counts = Rows("PlayerWinMiddleText");
            // The event column and the count column line up row by row, so the index of "Level
            // Cleared" in one picks its count, 1, in the other.
            Assert.Equal("Skills Used", events[events.Length - 2]);
            Assert.Equal("1", counts[System.Array.IndexOf(events, "Level Cleared")]);
            // After the debrief, every counter line in LevelScores.bum is reset and ends in 0.
            Assert.All(File.ReadAllLines(Path.Combine(game.SaveFolder, "LevelScores.bum")), l => Assert.EndsWith(" 0", l));
            Assert.Empty(game.Faults);
        }
    }
}
