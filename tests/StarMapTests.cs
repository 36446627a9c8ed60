/*
 * Drives a new campaign through scripted clicks and waits to check the star map: a warp sets the
 * current system and is saved at once, blocks other warps until its travel time passes, and
 * survives a trip to the ship interior and back; a mission launch turns the save into a tactical
 * one for a fresh map of the mission's level type.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The star map's warps and the mission launch from the ship, on a campaign made from the main menu.</summary>
public class StarMapTests
{
    static readonly Vector3 Garkodd = new Vector3(-5600f, 0f, 2800f);

    /// <summary>
    /// Starts at the main menu and clicks New Game; callers read Save.bum straight after, so it
    /// must exist by then.
    /// </summary>
    static TestGame NewCampaign()
    {
        TestGame game = new TestGame("mainMenu");
        game.Run("click NewGameButton", "wait 3");
        return game;
    }

    static string SavePath(TestGame game) { return Path.Combine(game.SaveFolder, "Save.bum"); }

    static GAME_MAIN GameMain() { return GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>(); }

    [Fact]
    public void WarpSetsTheSystemAndRefusesAnotherUntilItsTimeHasPassed()
    {
        using (TestGame game = NewCampaign())
        {
            game.Run("scene universeView", "wait 1", "click WarpGarkoddButton");
            SystemListController slc = Object.FindObjectOfType<SystemListController>();
            Assert.True(slc.shipIsWarping);
            Assert.Equal(GAME_MAIN.WarpSystem.Garkodd, GameMain().currentWarpSystem);
            // The save holds the chosen system as 0 right after the click, before the warp has
            // finished.
            Assert.Contains("CurrentWarpSystem 0", File.ReadAllText(SavePath(game)));

            // 4 s + 6251 / 2800 = 6.23 s from Tioren (0, 0, 25) to Garkodd.
            game.Run("wait 6", "click WarpTiorenButton");
            // Six seconds is short of the warp time, so the Tioren click is ignored and the system
            // stays Garkodd.
            Assert.True(slc.shipIsWarping);
            Assert.Equal(GAME_MAIN.WarpSystem.Garkodd, GameMain().currentWarpSystem);
            // The total is now 6.3 s, past 6.23 s, so the warp has ended and the arrival position
            // is saved.
            game.Run("wait 0.3");
            Assert.False(slc.shipIsWarping);
            Assert.Contains("PlayerShipXPosition -5600", File.ReadAllText(SavePath(game)));
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void StarMapIsReachedFromTheShipAndTheWarpedSystemIsKeptThroughTheShip()
    {
        using (TestGame game = NewCampaign())
        {
            // Seven seconds outlasts the warp, so the ship has arrived before going back inside.
            game.Run("click StarMapButton", "wait 1", "click WarpGarkoddButton", "wait 7", "click ShipButton", "wait 3");
            Assert.Equal("shipInteriorView", SceneManager.GetActiveScene().name);
            Assert.Equal(GAME_MAIN.WarpSystem.Garkodd, GameMain().currentWarpSystem);
            game.Run("click SaveGameButton", "wait 1");
            Assert.Contains("CurrentWarpSystem 0", File.ReadAllText(SavePath(game)));

            game.Run("click StarMapButton", "wait 1");
            Assert.Equal(GAME_MAIN.WarpSystem.Garkodd, GameMain().currentWarpSystem);
            // Reopening the map puts the player ship exactly on Garkodd's coordinates.
            Assert.Equal(Garkodd, Object.FindObjectOfType<UniverseController>().playerShip.transform.position);
            game.Run("click WarpGarkoddButton");
            // Warping to the system already reached starts no warp.
            Assert.False(Object.FindObjectOfType<SystemListController>().shipIsWarping);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void LaunchFlagsTheSaveAndOpensANewMapOfTheMissionsLevelType()
    {
        using (TestGame game = NewCampaign())
        {
            string save = File.ReadAllText(SavePath(game));
            // The save is edited before the ship scene loads, so the launch reads mission index 3
            // rather than 0.
            File.WriteAllText(SavePath(game), save.Replace("MissionIndex 0", "MissionIndex 3"));
            game.Run("scene shipInteriorView", "wait 1", "click LaunchMissionButton", "wait 3");
            Assert.Equal("squareTileShipInterior", SceneManager.GetActiveScene().name);
            Assert.Null(GameObject.Find("_PersistFromInteriorFlag"));   // used up by the field's load
            // MemikVox is an ice planet: the map is made new for that type, and the save is a tactical one.
            LevelGenerator lg = Object.FindObjectOfType<LevelGenerator>();
            Assert.Equal((int)LevelGenerator.LevelType.icePlanet, lg.levelType);
            Assert.NotNull(GameObject.Find("IcePlanetLighting(Clone)"));
            // Checked against the pre-launch save; the newline keeps a seed that is a prefix of a
            // longer stored number from matching.
            Assert.DoesNotContain("LevelDataSeed " + lg.seed + "\n", save);
            save = File.ReadAllText(SavePath(game));
            Assert.Contains("InTacticalField 1", save);
            Assert.Contains("LevelDataType 5", save);
            Assert.Contains("LevelDataSeed " + lg.seed, save);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void LaunchWithoutASaveOpensTheFieldWithoutTheMissionFlag()
    {
        using (TestGame game = new TestGame("shipInteriorView"))
        {
            // No campaign is started, so there is no save, yet the field still opens.
            game.Run("click LaunchMissionButton", "wait 1");
            Assert.Equal("squareTileShipInterior", SceneManager.GetActiveScene().name);
            Assert.Null(GameObject.Find("_PersistFromInteriorFlag"));
        }
    }
}
