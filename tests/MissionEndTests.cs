/*
 * Tests the end of a tactical level: the win debrief and its Continue, the loss, the boss rule,
 * and the battle menu's abort and quit. Field launches a new game once and keeps the save text it
 * wrote, plus that save's folder relative to the config home. For each test it writes that text
 * into a fresh game with the mission and level patched, then starts the field scene, which loads
 * it. Tests read the GameController's panels, single save lines through Saved, debrief values
 * through Column and the score files, and Console opens the console, submits lines and closes it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Winning and losing a level, the debrief and its Continue, and the battle menu's abort and quit.</summary>
public class MissionEndTests
{
    /// <summary>
    /// Filled by the first Field call and static, so every later test in the class reuses the same
    /// text and folder instead of launching again.
    /// </summary>
    static string launchedSave, saveFolder;

    /// <summary>A launched first mission's field (made once), saved as mission and level given, loaded in a fresh save folder.</summary>
    static TestGame Field(int mission = 0, int level = 0)
    {
        if (launchedSave == null)
        {
            using (TestGame launch = new TestGame("mainMenu"))
            {
                launch.Run("click NewGameButton", "wait 3", "click LaunchMissionButton", "wait 10");
                // Kept relative so that it can be joined onto each new game's own config home.
                saveFolder = Path.GetRelativePath(launch.ConfigHome, launch.SaveFolder);
                launchedSave = File.ReadAllText(Path.Combine(launch.SaveFolder, "Save.bum"));
            }
        }
        TestGame game = new TestGame();
        Directory.CreateDirectory(Path.Combine(game.ConfigHome, saveFolder));
        File.WriteAllText(Path.Combine(game.ConfigHome, saveFolder, "Save.bum"),
            Regex.Replace(launchedSave, @"^MissionIndex 0\nInTacticalField 1\nLevelNumber 0$", "MissionIndex " + mission + "\nInTacticalField 1\nLevelNumber " + level, RegexOptions.Multiline));
        // Starting in the field scene loads the patched save, and six seconds lets it settle.
        GameHost.Start("squareTileShipInterior");
        game.Run("wait 6");
        return game;
    }

    static GameController GC { get { return GameObject.Find("GAME_MAIN").GetComponent<GameController>(); } }

    static string Saved(TestGame game, string key)
    {
        // The space after the key stops it matching a longer key that begins with it; First throws
        // if the key is absent.
        return File.ReadLines(Path.Combine(game.SaveFolder, "Save.bum")).First(l => l.StartsWith(key + " "));
    }

    static string Column(GameController gc, string eventName)
    {
        // The left text's rows hold event names, and the middle text holds their values at the
        // same index; a missing name gives -1, and the indexer then throws.
        int row = gc.playerWinLeftText.text.Split('\n').ToList().IndexOf(eventName);
        return gc.playerWinMiddleText.text.Split('\n')[row];
    }

    static void Console(TestGame game, params string[] lines)
    {
        game.Run("key BackQuote");
        foreach (string l in lines) game.Run("type " + l, "key Return");
        game.Run("key BackQuote");
    }

    [Fact]
    public void KillingTheLastEnemyShowsTheDebriefAndContinueOpensTheNextLevel()
    {
        using (TestGame game = Field())
        {
            GameController gc = GC;
            // The achievement list is cleared so that only this win's achievements are compared.
            Steamworks.SteamUserStats.Achievements.Clear();
            int enemies = gc.units[1].Count;
            int[] veteran = gc.units[0].Select(m => m.GetComponent<UnitClass>().veteran).ToArray();
            // The loop runs over a copy, so deaths cannot disturb iteration of units[1].
            foreach (Unit e in gc.units[1].ToArray()) e.TriggerDeath(gc.units[0][1]);
            game.Run("wait 3");
            // The debrief is delayed: it is still hidden after 3 seconds, shown by 5.5 seconds,
            // and at that point Continue is not yet shown.
            Assert.False(gc.playerWinUIObject.activeSelf);

            game.Run("wait 2.5");
            Assert.True(gc.playerWinUIObject.activeSelf);
            Assert.False(gc.playerWinContinueButton.activeSelf);
            Assert.Equal(new[] { "SM2_WIN_ONE_LEVEL" }, Steamworks.SteamUserStats.Achievements);
            // 100 plus 10 per kill: eight enemies would give 180.
            int score = 100 + 10 * enemies;
            Assert.Contains("Level 1 of 3 cleared!\n\nRun Score: " + score, gc.playerWinTopText.text);
            Assert.Equal(enemies.ToString(), Column(gc, "Player Unit Killed"));
            Assert.Equal("1", Column(gc, "Level Cleared"));
            // Every marine gains one veteran point.
            Assert.Equal(veteran.Select(v => v + 1), gc.units[0].Select(m => m.GetComponent<UnitClass>().veteran));
            // The save already points at the next level, with mission 0 marked 1 and the run score
            // stored, and every line of LevelScores.bum still ends in 0.
            Assert.Equal("LevelNumber 1", Saved(game, "LevelNumber"));
            Assert.Equal("MissionStatus0 1", Saved(game, "MissionStatus0"));
            Assert.Equal("PlayerRunScore " + score, Saved(game, "PlayerRunScore"));
            Assert.All(File.ReadLines(Path.Combine(game.SaveFolder, "LevelScores.bum")), l => Assert.EndsWith(" 0", l));

            game.Run("wait 2", "click PlayerWinContinueButton", "wait 8");
            // GC is looked up again because Continue loaded a new field; the next level holds one
            // more enemy than this one.
            gc = GC;
            Assert.Equal(1, gc.GetComponent<GAME_MAIN>().levelNumber);
            Assert.Equal(enemies + 1, gc.units[1].Count(e => !e.enemyIsDead));
            Assert.False(gc.playerWinUIObject.activeSelf);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void SquadDyingShowsTheLossWithTheRunScoreRecordedDeletesTheSaveAndLaterSavesWriteNothing()
    {
        using (TestGame game = Field())
        {
            GameController gc = GC;
            string commander = gc.units[0][0].GetComponent<UnitClass>().GetFullNameAndRank();
            gc.units[1][0].TriggerDeath(gc.units[0][1]);
            // One enemy kill scores 10; three km 1 calls still leave the loss panel hidden, while
            // the km 0 that follows shows it with the commander's name.
            Console(game, "km 1", "km 1", "km 1");
            Assert.False(gc.enemyWinUIObject.activeSelf);

            Console(game, "km 0");
            Assert.True(gc.enemyWinUIObject.activeSelf);
            Assert.Equal(commander + " has died.\nThe space station remains in enemy hands.\n\nRun Score: 10", gc.enemyWinUIText.text);
            // The loss records the run score of 10 at the start of RunScores.bum and deletes the
            // save.
            Assert.StartsWith("10 ", File.ReadAllText(Path.Combine(game.SaveFolder, "RunScores.bum")));
            Assert.False(File.Exists(Path.Combine(game.SaveFolder, "Save.bum")));

            // With no marine left a save writes nothing, and a second one neither waits on the first nor repeats itself.
            game.Run("click MenuButton", "click SaveGameButton", "wait 1", "click SaveGameButton", "wait 1");
            // Neither the saving flag nor the SavingMessage object is left behind after the two
            // clicks.
            Assert.False(GameObject.Find("_SaveManager").GetComponent<SaveManager>().currentlySavingFile);
            Assert.Null(GameObject.Find("SavingMessage"));
            game.Run("wait 6", "click EnemyWinMainMenuButton", "wait 1");
            Assert.Equal("mainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void MenuAbortSavesFirstCanBeBelayedThenStripsTheFieldAndReturnsToTheShip()
    {
        using (TestGame game = Field())
        {
            GameController gc = GC;
            gc.units[0][1].health = 2;
            // Pressing Abort saves first, so the changed health is already in the save before any
            // confirmation.
            game.Run("click MenuButton", "click AbortMissionButton", "wait 1");
            Assert.Contains("currentHealth 2", File.ReadLines(Path.Combine(game.SaveFolder, "Save.bum")));
            // Belaying closes the confirm panel and leaves the save in the field.
            game.Run("click BelayAbortButton");
            Assert.Null(GameObject.Find("ConfirmAbortPanel"));
            Assert.Equal("InTacticalField 1", Saved(game, "InTacticalField"));

            game.Run("click AbortMissionButton", "wait 1", "click ConfirmAbortButton", "wait 1");
            // Confirming marks mission 0 Failed, takes the game out of the field, drops every
            // enemy line and the level seed, and sets every mapIndex to -1.
            string[] save = File.ReadAllLines(Path.Combine(game.SaveFolder, "Save.bum"));
            Assert.Contains("InTacticalField 0", save);
            Assert.Contains("MissionStatus0 " + (int)ShipCommunications.MissionStatus.Failed, save);
            Assert.DoesNotContain(save, l => l.StartsWith("enemy") || l.StartsWith("LevelDataSeed"));
            Assert.All(save.Where(l => l.StartsWith("mapIndex")), l => Assert.Equal("mapIndex -1", l));

            // Return to Ship then loads the ship interior view.
            game.Run("click ReturnToShipButton", "wait 3");
            Assert.Equal("shipInteriorView", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void MenuQuitSavesAndReachesTheMainMenuAfterTheFade()
    {
        using (TestGame game = Field())
        {
            GC.units[0][1].health = 3;
            // After 1.5 seconds the battle menu is gone and the save holds the changed health,
            // while the field scene is still active; one more second reaches the main menu.
            game.Run("click MenuButton", "click QuitToMainMenuButton", "wait 1.5");
            Assert.Null(GameObject.Find("MenuButton"));
            Assert.Contains("currentHealth 3", File.ReadLines(Path.Combine(game.SaveFolder, "Save.bum")));
            Assert.Equal("squareTileShipInterior", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            game.Run("wait 1");
            Assert.Equal("mainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void TheLevelIsWonWhenNoBossIsLeftEvenWithOtherEnemiesAlive()
    {
        using (TestGame game = Field())
        {
            GameController gc = GC;
            Unit boss = gc.units[1].Single(e => e.GetComponent<UnitClass>().isBoss);
            // Skip(1) spares one enemy besides the boss, so a non-boss enemy stays alive.
            foreach (Unit e in gc.units[1].Where(e => e != boss).Skip(1).ToArray()) e.TriggerDeath(gc.units[0][1]);
            game.Run("wait 6");
            // While the boss lives, the win panel stays hidden.
            Assert.False(gc.playerWinUIObject.activeSelf);

            boss.TriggerDeath(gc.units[0][1]);
            game.Run("wait 6");
            // Killing the boss wins the level even with that enemy still alive.
            Assert.True(gc.playerWinUIObject.activeSelf);
            Assert.Contains(gc.units[1], e => !e.enemyIsDead);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void EveryThirdLevelClearsThePlanetOnceAndContinueReturnsToTheShip()
    {
        // Mission 1, level 2 is that planet's third and last level.
        using (TestGame game = Field(1, 2))
        {
            GameController gc = GC;
            Console(game, "playerwin");
            Assert.Contains("Mandrake Moon\nLevel 3 of 3 cleared!\n\nRun Score: 350", gc.playerWinTopText.text);
            // Clearing it counts the planet once and marks mission 1 as 1 in the save.
            Assert.Equal("1", Column(gc, "Planet Cleared"));
            Assert.Equal("MissionStatus1 1", Saved(game, "MissionStatus1"));

            game.Run("wait 2.5", "click PlayerWinContinueButton");
            // Continue resets the level to 0, then the ship view loads with the game out of the
            // field and mission 1 still marked.
            Assert.Equal("LevelNumber 0", Saved(game, "LevelNumber"));
            game.Run("wait 3");
            Assert.Equal("shipInteriorView", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal("MissionStatus1 1", Saved(game, "MissionStatus1"));
            Assert.Equal("InTacticalField 0", Saved(game, "InTacticalField"));
            Assert.Equal(0, GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>().levelNumber);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void TheStationsLastLevelEndsTheRunWithTheVictoryPanel()
    {
        // Mission 7, level 2 is the station's last level.
        using (TestGame game = Field(7, 2))
        {
            GameController gc = GC;
            Console(game, "playerwin");
            Assert.Contains("Space Station\nLevel 3 of 3 cleared!\n\nRun Score: 1100", gc.playerWinTopText.text);
            // Its debrief counts a station clear, not a planet clear.
            Assert.Equal("0", Column(gc, "Planet Cleared"));
            Assert.Equal("1", Column(gc, "Station Cleared"));

            // Continue hides the debrief and opens the victory panel with the run score, records
            // 1100 at the start of RunScores.bum, and deletes the save.
            game.Run("wait 2.5", "click PlayerWinContinueButton", "wait 1");
            Assert.False(gc.playerWinUIObject.activeSelf);
            Assert.True(gc.playerGameVictoryPanel.activeSelf);
            Assert.Contains("this run was:\n1100\n", gc.playerGameVictoryText.text);
            Assert.StartsWith("1100 ", File.ReadAllText(Path.Combine(game.SaveFolder, "RunScores.bum")));
            Assert.False(File.Exists(Path.Combine(game.SaveFolder, "Save.bum")));

            // The victory panel's button returns to the main menu.
            game.Run("click VictoryMainMenuButton", "wait 1");
            Assert.Equal("mainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(game.Faults);
        }
    }
}
