/*
 * Drives the developer console through scripted input on a TestGame and checks what the console
 * writes to its output text and input field, and what it changes in the camera, the screen and the
 * save files. Each test starts its own game in the main menu and opens the console with BackQuote
 * before typing. Field-only commands and the save/load soak need a campaign that has been
 * launched, which Saved builds by starting a new game, launching the mission, then returning to
 * the main menu. The using blocks dispose every game before the next test starts.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The developer console: typed commands, the scenes they run in, the keys it keeps from the game, and its life across scene loads.</summary>
public class ConsoleTests
{
    /// <summary>
    /// Looked up again on every access rather than cached, so the console is still found after a
    /// scene load; it depends on an object named _DeveloperConsole carrying the component.
    /// </summary>
    static DeveloperConsole Console { get { return GameObject.Find("_DeveloperConsole").GetComponent<DeveloperConsole>(); } }

    static string Output { get { return Console.outputText.text; } }

    /// <summary>
    /// Assumes the console is already open and its input focused: the whole line is typed, then
    /// Return submits it.
    /// </summary>
    static void Cmd(TestGame game, string line) { game.Run("type " + line, "key Return"); }

    /// <summary>Main menu with a saved campaign in the tactical field, the console open.</summary>
    static TestGame Saved()
    {
        TestGame game = new TestGame("mainMenu");
        // The ten-second wait lets the tactical field load and write its save before the game goes
        // back to the menu, where BackQuote opens the console.
        game.Run("click NewGameButton", "wait 3", "click LaunchMissionButton", "wait 10", "scene mainMenu", "key BackQuote");
        return game;
    }

    [Fact]
    public void ConsoleRunsTheTypedLineAndRecallsItWithUpArrow()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            game.Run("key BackQuote");
            Cmd(game, "help");
            Assert.Contains("help: This help command", Output);
            // The render path is read from the help text's setrenderpath entry instead of being
            // hard-coded: the regex takes the word between "render path to" and the comma.
            string path = Regex.Match(Output, @"render path to (\w+),").Groups[1].Value;
            Cmd(game, "setrenderpath " + path);
            // The advertised argument must select deferred lighting, both in the reply and in the
            // main camera's renderingPath checked below.
            Assert.EndsWith("Setting render path to deferred lighting!", Output);
            // UpArrow recalls the last submitted line into inputField, while the camera keeps the
            // path the command set.
            game.Run("key UpArrow");
            Assert.Equal(RenderingPath.DeferredLighting, Camera.main.renderingPath);
            Assert.Equal("setrenderpath " + path, Console.inputField.text);
        }
    }

    [Fact]
    public void OneWordAndManyWordCommandsMatchOnlyTheirOwnForm_OthersAreOnlyEchoed()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            game.Run("key BackQuote");
            // Upper case still matches the one-word version command; the reply comes straight
            // after the ">" that ends the echoed line.
            Cmd(game, "VERSION");
            Assert.EndsWith(">" + Console.GetGameVersion(), Output);
            // A one-word command with an extra word, a many-word command with no arguments, and an
            // unknown word are all just echoed, so the output ends with a newline and the line
            // itself.
            foreach (string echoed in new[] { "version now", "setres", "nosuchcommand" })
            {
                Cmd(game, echoed);
                Assert.EndsWith("\n" + echoed, Output);
            }
            // Width, height and a fullscreen flag of 1; Screen.width confirms that the resolution
            // really changed.
            Cmd(game, "setres 1280 720 1");
            Assert.EndsWith("Window resolution set to 1280, 720 fullscreen", Output);
            Assert.Equal(1280, Screen.width);
            // A word where the width should be is reported as 0, the height still applies, and
            // with no flag given no fullscreen is added.
            Cmd(game, "setres wide 600");
            Assert.EndsWith("Window resolution set to 0, 600", Output);
            // A cleared card matches nothing, so most hands clear within their ten turns.
            Cmd(game, "runshs");
            // The success count from 50000 random trials must fall between 25000 and 40000, a
            // loose band around a random result.
            Assert.InRange(int.Parse(Regex.Match(Output, @"Successes: (\d+)/50000").Groups[1].Value), 25000, 40000);
            // No fault may have been recorded while any of these commands ran.
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void FieldCommandsAreRefusedInTheMenuAndActInTheTacticalField()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            game.Run("key BackQuote");
            Cmd(game, "playerwin");
            // In the menu there is no field, so playerwin is only echoed.
            Assert.EndsWith("\nplayerwin", Output);
            game.Run("click NewGameButton", "wait 3", "click LaunchMissionButton", "wait 10");
            // Looked up only after the launch, once the field scene has loaded.
            GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
            Cmd(game, "alphasquad");
            // units[0] holds the marines; alphasquad lifts every one of them above 999 health.
            Assert.All(gc.units[0], u => Assert.True(u.GetComponent<Unit>().health > 999));
            int marines = gc.units[0].Count;
            // km 0 takes one marine off the list; the two-second wait lets the death play out
            // before the count and the EnemyWinText message are checked.
            Cmd(game, "km 0");
            game.Run("wait 2");
            Assert.Equal(marines - 1, gc.units[0].Count);
            Assert.Contains("has died", GameObject.Find("EnemyWinText").GetComponent<UnityEngine.UI.Text>().text);
            Cmd(game, "playerwin");
            Assert.EndsWith("Setting player level win!", Output);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void GameKeysAreHiddenWhileTheConsoleIsOpenOrInputLocked()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            DeveloperConsole dc = Console;
            Input.Press(KeyCode.T);
            // A key that was held before the lock still reads as held through it.
            dc.LockInput(true);
            Assert.True(dc.GetKey(KeyCode.T));
            Input.Release(KeyCode.T);
            // Its release is hidden while the lock is on, and it is reported once the lock is
            // lifted.
            Assert.False(dc.GetKeyUp(KeyCode.T));
            dc.LockInput(false);
            Assert.True(dc.GetKeyUp(KeyCode.T));
            game.Run("key BackQuote");
            // With the console open, both the press and the release are hidden from the game.
            Input.Press(KeyCode.T);
            Assert.False(dc.GetKey(KeyCode.T));
            Input.Release(KeyCode.T);
            Assert.False(dc.GetKeyUp(KeyCode.T));
        }
    }

    [Fact]
    public void AFailedLoadShowsTheCorruptSaveDialogInTheMainMenu()
    {
        using (TestGame game = Saved())
        {
            string save = Path.Combine(game.SaveFolder, "Save.bum");
            // The save and its backup both get a non-numeric SquadAmmo, so neither copy can be
            // loaded.
            foreach (string file in new[] { save, save + "backup" })
                File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), @"SquadAmmo \d+", "SquadAmmo x"));
            game.Run("click LoadGameButton", "wait 3");
            // The failed load keeps the game in the main menu and shows a dialog whose text starts
            // with "Uh-oh"; Return closes it.
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
            Assert.StartsWith("Uh-oh", GameObject.Find("CorruptSaveText").GetComponent<UnityEngine.UI.Text>().text);
            game.Run("key Return");
            Assert.Null(GameObject.Find("CorruptSaveText"));
        }
    }

    [Fact]
    public void SaveLoadSoakTestCyclesUntilStopped()
    {
        using (TestGame game = Saved())
        {
            Cmd(game, "startsaveloadtest");
            // After 16 seconds at least two cycles must have been logged.
            game.Run("wait 16");
            Assert.Contains("saveLoadCyclesTested = 2", game.Log);
            // The input field is clicked to give it focus again before the stop command is typed.
            game.Run("click ConsoleInput");
            Cmd(game, "stopsaveloadtest");
            // The 20-second wait shows that no third cycle starts once the test is stopped, and
            // that the game settles in the main menu.
            game.Run("wait 20");
            Assert.DoesNotContain("saveLoadCyclesTested = 3", game.Log);
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
        }
    }
}
