/*
 * Tests saving and loading a campaign through Save.bum and its backup, mostly from a mission
 * entered by Launch, which starts a new game and goes into the tactical field. Field turns the
 * squad, the enemies, the ammo count and the pickup count into strings so that a whole field can
 * be compared before and after a load. The tests edit the save by hand or through SaveManager's
 * setters. They then check what the game reads back, what it rewrites, and how a broken or
 * outdated save is restored from the backup or refused.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Saving and loading a campaign: Save.bum and its backup, the edits in place, recovery from a broken save.</summary>
public class SaveLoadTests
{
    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    static TestGame Launch()
    {
        TestGame game = new TestGame("mainMenu");
        // The 10-second wait lets the tactical level finish; the save written by the launch is
        // what the broken-save and abort tests then edit or read.
        game.Run("click NewGameButton", "wait 3", "click LaunchMissionButton", "wait 10");
        return game;
    }

    static string SavePath(TestGame game) { return Path.Combine(game.SaveFolder, "Save.bum"); }

    /// <summary>The squad, the enemies and the ammo as the field holds them.</summary>
    static string[] Field()
    {
        // Each marine row gives serial number, map index, health, moves left, armour and head
        // armour; enemy rows use the object name and leave out the head armour.
        GameController gc = Find<GameController>("GAME_MAIN");
        return gc.units[0].Select(u => "marine " + u.GetComponent<UnitClass>().serialNumber + " " + u.mapIndex + " " + u.health + " " + u.currMoves
                + " " + u.GetComponent<UnitClass>().armorRating + " " + u.GetComponent<ArmourManager>().currentHEAD.name)
            .Concat(gc.units[1].Select(u => "enemy " + u.name + " " + u.mapIndex + " " + u.health + " " + u.currMoves + " " + u.GetComponent<UnitClass>().armorRating))
            .Append("ammo " + gc.ammoFill.GetComponent<AmmoBarTween>().totalAmmoCount)
            .Append("pickups " + GameObject.Find("_PickupSpawner").transform.childCount).ToArray();
    }

    [Fact]
    public void FieldSavedFromTheBattleMenuComesBackWhenLoadedFromTheBattleOrTheMainMenu()
    {
        using (TestGame game = Launch())
        {
            game.Run("click MenuButton", "click SaveGameButton", "click ResumeButton");
            string save = File.ReadAllText(SavePath(game));
            // Saving from the battle menu writes Save.bum and a backup with identical text.
            Assert.Equal(save, File.ReadAllText(SavePath(game) + "backup"));
            string[] saved = Field();
            // The maze is cloned so the later comparisons are made against a snapshot; a reference
            // to the live array would match whatever a load left in it.
            int[,] maze = (int[,])Find<LevelGenerator>("MasterObject").mazeRoom.Clone();

            // A marine walks (the first one from the end of the squad with a free tile in reach) and the squad loses ammo.
            GameController gc = Find<GameController>("GAME_MAIN");
            TileNode to = null;
            // Marines are tried from the last one backward; TakeWhile stops the loop as soon as a
            // selected marine shows a visible tile with no unit on it.
            foreach (Unit u in gc.units[0].AsEnumerable().Reverse().TakeWhile(u => to == null))
            {
                game.Run("click " + u.name, "wait 1");
                to = Find<LevelGenerator>("MasterObject").map.FirstOrDefault(n => n != null && n.IsVisible && n.units.Count == 0);
            }
            game.Run("click " + to.name, "wait 3");
            // Both the move and the ammo change alter Field, and the next assert requires that, so
            // the load has something to restore.
            gc.ammoFill.GetComponent<AmmoBarTween>().TweenAmmoBar(120);
            Assert.NotEqual(saved, Field());

            game.Run("click MenuButton", "click LoadGameButton", "wait 6");
            // A load from the battle menu must bring back the saved rows and maze while leaving
            // Save.bum unchanged.
            Assert.Equal(saved, Field());
            Assert.Equal(maze, Find<LevelGenerator>("MasterObject").mazeRoom);
            Assert.Equal(save, File.ReadAllText(SavePath(game)));

            // The launch's flag was used up by the first load: the main menu's Load rebuilds the stored field too.
            game.Run("scene mainMenu", "click LoadGameButton", "wait 6");
            // Loading from the main menu also brings back the same rows and the same maze.
            Assert.Equal(saved, Field());
            Assert.Equal(maze, Find<LevelGenerator>("MasterObject").mazeRoom);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void ABrokenSaveIsReplacedByItsBackupAndTwoBrokenAlikeAreFlaggedInvalid()
    {
        using (TestGame game = Launch())
        {
            game.Run("scene mainMenu");
            string save = SavePath(game), backup = save + "backup", good = File.ReadAllText(save);
            // Only the SquadAmmo value is made unreadable, which is enough for the save to be
            // treated as broken.
            string broken = Regex.Replace(good, @"SquadAmmo \d+", "SquadAmmo x");
            File.WriteAllText(save, broken);
            game.Run("click LoadGameButton", "wait 3");
            Assert.NotNull(GameObject.Find("CorruptSaveText"));
            // Loading a broken save shows the corrupt-save notice and copies the good backup over
            // Save.bum, so the next Load succeeds with all four marines.
            Assert.Equal(good, File.ReadAllText(save));
            game.Run("key Return", "click LoadGameButton", "wait 6");
            Assert.Equal(4, Find<GameController>("GAME_MAIN").units[0].Count);

            game.Run("scene mainMenu");
            // When the save and its backup are broken alike, both are renamed with the
            // FLAGGED_AS_INVALID_ prefix and keep their text. No save remains afterward, so Load
            // stays on the main menu.
            File.WriteAllText(save, broken);
            File.WriteAllText(backup, broken);
            game.Run("click LoadGameButton", "wait 3", "key Return");
            Assert.False(File.Exists(save) || File.Exists(backup));
            Assert.Equal(broken, File.ReadAllText(Path.Combine(game.SaveFolder, "FLAGGED_AS_INVALID_Save.bum")));
            Assert.Equal(broken, File.ReadAllText(Path.Combine(game.SaveFolder, "FLAGGED_AS_INVALID_Save.bumbackup")));
            game.Run("click LoadGameButton", "wait 1");
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void ASaveOfAnotherVersionCountsAsNoSave()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            game.Run("click NewGameButton", "wait 3");
            string save = SavePath(game);
            // Only the version line changes, so the file still exists but fails CheckSaveFile. The
            // getters then return defaults, 0 credits and a ship position of (0, 0, 25), and Load
            // leaves the main menu as it is.
            File.WriteAllText(save, File.ReadAllText(save).Replace("SaveVersion v0.8.3.3.1a", "SaveVersion v0.8.3.2"));
            GameHost.Start("mainMenu");
            SaveManager sm = Find<SaveManager>("_SaveManager");
            Assert.True(sm.SaveFileExists());
            Assert.False(sm.CheckSaveFile());
            Assert.Equal((0, new Vector3(0f, 0f, 25f)), (sm.GetCredits(), sm.GetPlayerShipPosition()));
            game.Run("click LoadGameButton", "wait 1");
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void AbortStripsTheFieldFromTheSaveAndTheNextLevelHasOnlyItsOwnPickups()
    {
        using (TestGame game = Launch())
        {
            game.Run("click MenuButton", "click AbortMissionButton", "click ConfirmAbortButton");
            string[] lines = File.ReadAllLines(SavePath(game));
            // The abort rewrites the save to mark it outside the field and sets every mapIndex to
            // -1. It removes the enemy, item and level-data lines except a single LevelDataType,
            // so GetFileSeed reads -1.
            Assert.Contains("InTacticalField 0", lines);
            Assert.All(lines.Where(l => l.StartsWith("mapIndex")), l => Assert.Equal("mapIndex -1", l));
            Assert.DoesNotContain(lines, l => l.StartsWith("enemy") || l.StartsWith("Item") || l.StartsWith("LevelData_") || l.StartsWith("LevelDataSeed"));
            Assert.Single(lines, l => l.StartsWith("LevelDataType "));
            Assert.Equal(-1, Find<SaveManager>("_SaveManager").GetFileSeed());

            // Returning to a level from the stripped save must spawn only the spawner's random
            // count of pickups, with none carried over from the aborted field.
            game.Run("click ReturnToLevelButton", "wait 10");
            Assert.Equal(Find<PickupSpawner>("_PickupSpawner").randomPickupCount, GameObject.Find("_PickupSpawner").transform.childCount);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void EditsInPlaceChangeOnlyTheirLineAndAMissingKeyBringsBackTheBackup()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            game.Run("click NewGameButton", "wait 3");
            SaveManager sm = Find<SaveManager>("_SaveManager");
            string save = SavePath(game);
            string[] before = File.ReadAllLines(save);
            // Each setter edits its own line in place: the count of non-empty lines stays the
            // same, and exactly these four lines differ from before.
            sm.SetSaveFileMissionIndex(5);
            sm.SetSeed(777);
            sm.SetSaveFileLevelDataType(4);
            sm.FlagSaveFileAsInTactical();
            string[] after = File.ReadAllLines(save).Where(l => l.Length > 0).ToArray();
            Assert.Equal(before.Length, after.Length);
            Assert.Equal(new[] { "MissionIndex 5", "InTacticalField 1", "LevelDataSeed 777", "LevelDataType 4" },
                after.Except(before));
            // Mission index 5 reads back as the MissionLocation with that value.
            Assert.Equal((MissionManager.MissionLocation)5, sm.GetSaveFileMissionLocation());
            Assert.Equal((777, 4, true), (sm.GetFileSeed(), sm.GetFileLevelType(), sm.SavedInTacticalScene()));

            // A key the getter needs is gone: the backup is copied back and the main menu shows the dialog.
            File.WriteAllLines(save, before.Where(l => !l.StartsWith("ShipAmmo")));
            GameHost.Start("mainMenu");
            // Reading the missing ShipAmmo key gives 0. After a wait, Save.bum again matches its
            // backup and the corrupt-save dialog is showing.
            Assert.Equal(0, Find<SaveManager>("_SaveManager").GetShipAmmo());
            game.Run("wait 1");
            Assert.Equal(File.ReadAllText(save + "backup"), File.ReadAllText(save));
            Assert.NotNull(GameObject.Find("CorruptSaveText"));

            Find<SaveManager>("_SaveManager").DeleteSaveFile();
            Assert.False(File.Exists(save));
        }
    }
}
