/*
 * Launches a mission from a new campaign and checks the field's start: generation and enemy
 * loading done on the player's turn, four marines and a boss last among the enemies, every unit
 * linked to its map node, fog within 8 units, and an auto-save. Further tests reload the saved
 * field, fix the maze by seed and spawn displaced or dead enemies.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The tactical field's start: the level, the squad and enemies from the save, the fog and the auto-save.</summary>
public class TacticalFieldTests
{
    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    /// <summary>
    /// Waits ten seconds after launch so generation, enemy loading and the auto-save are done
    /// before any check.
    /// </summary>
    static TestGame Launch()
    {
        TestGame game = new TestGame("mainMenu");
        game.Run("click NewGameButton", "wait 3", "click LaunchMissionButton", "wait 10");
        return game;
    }

    static string SaveText(TestGame game) { return File.ReadAllText(Path.Combine(game.SaveFolder, "Save.bum")); }

    /// <summary>
    /// Snapshots each enemy as index, health, moves, armour and name, so the lists can be compared
    /// across a reload.
    /// </summary>
    static string[] Enemies()
    {
        return Find<UnitSpawner>("GAME_MAIN").units[1].Select(u => u.mapIndex + " " + u.health + " " + u.currMoves + " " + u.GetComponent<UnitClass>().armorRating + " " + u.name).ToArray();
    }

    [Fact]
    public void LaunchedMissionPlacesSquadAndEnemiesUnderFogAndSavesTheField()
    {
        using (TestGame game = Launch())
        {
            LevelGenerator lg = Find<LevelGenerator>("MasterObject");
            GameController gc = Find<GameController>("GAME_MAIN");
            Assert.True(lg.levelGenerationComplete && Find<SaveManager>("_SaveManager").enemyDataLoaded && gc.isPlayerTurn);
            Assert.Equal(4, gc.units[0].Count);
            Assert.True(gc.units[1].Count >= 5);
            Assert.Equal(new[] { gc.units[1].Last() }, gc.units[1].Where(u => u.GetComponent<UnitClass>().isBoss));
            foreach (Unit u in gc.units[0].Concat(gc.units[1]))
            {
                // A unit's node must be the very map entry at its index, and that node must list
                // the unit back.
                Assert.Same(lg.map[u.mapIndex], u.node);
                Assert.Contains(u, u.node.units);
            }
            foreach (Unit e in gc.units[1])
            {
                // All of an enemy's renderers are on exactly when some marine is within 8 units: a
                // marine 7.5 units away reveals it, one 8.5 away does not.
                bool seen = gc.units[0].Any(m => Vector3.Distance(m.transform.position, e.transform.position) <= 8f);
                Assert.All(e.GetComponentsInChildren<Renderer>(), r => Assert.Equal(seen, r.enabled));
            }
            for (int i = 0; i < 4; i++)
                Assert.Equal(gc.units[0][i].GetComponent<UnitClass>().className, Find<Text>("SidePanel" + i + "Name").text);

            string save = SaveText(game);
            Assert.Contains("InTacticalField 1", save);
            Assert.Contains("EnemyUnits " + gc.units[1].Count, save);
            Assert.Contains("ItemPickups " + GameObject.Find("_PickupSpawner").transform.childCount, save);
            Assert.Contains("LevelDataSeed " + lg.seed, save);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void SavedFieldReloadsAsItWas()
    {
        using (TestGame game = Launch())
        {
            LevelGenerator lg = Find<LevelGenerator>("MasterObject");
            // Cloned so the snapshot cannot change when the scene is rebuilt.
            int[,] maze = (int[,])lg.mazeRoom.Clone();
            string[] enemies = Enemies();
            int[] squad = Find<GameController>("GAME_MAIN").units[0].Select(u => u.mapIndex).ToArray();
            string save = SaveText(game);

            GameHost.Start("squareTileShipInterior");
            game.Run("wait 5");
            Assert.Equal(maze, Find<LevelGenerator>("MasterObject").mazeRoom);
            Assert.Equal(enemies, Enemies());
            Assert.Equal(squad, Find<GameController>("GAME_MAIN").units[0].Select(u => u.mapIndex));
            // Reloading must leave the save text exactly as it was.
            Assert.Equal(save, SaveText(game));
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void LevelHasWallsDoorsAndNodesWhereTheMazeSaysAndTheSeedFixesIt()
    {
        using (TestGame game = new TestGame("squareTileShipInterior"))
        {
            LevelGenerator lg = Find<LevelGenerator>("MasterObject");
            // GenerateLevel returns the seed it used, and the save manager records it.
            Assert.Equal(1234, lg.GenerateLevel(0, true, 1234, null));
            int[,] first = (int[,])lg.mazeRoom.Clone();
            Assert.Equal(1234, Find<SaveManager>("_SaveManager").seed);
            // Another seed gives another maze; seed 1234 again restores the first one.
            lg.GenerateLevel(0, true, 99, null);
            Assert.NotEqual(first, lg.mazeRoom);
            lg.GenerateLevel(0, true, 1234, null);
            GameHost.Frames(1);
            Assert.Equal(first, lg.mazeRoom);

            int doors = 0;
            for (int x = 0; x < LevelGenerator.mazeDimension; x++)
                for (int z = 0; z < LevelGenerator.mazeDimension; z++)
                {
                    // Each cell fixes what is built: a wall tile for a wall, a door object for a
                    // closed door, and a node for floor or door, with door nodes typed Wall.
                    LevelGenerator.NodeType cell = (LevelGenerator.NodeType)first[x, z];
                    bool door = cell == LevelGenerator.NodeType.closedDoor;
                    doors += door ? 1 : 0;
                    Assert.Equal(cell == LevelGenerator.NodeType.wall, GameObject.Find("WallTile_" + x + "_" + z) != null);
                    Assert.Equal(door, GameObject.Find("door_" + x + "_" + z) != null);
                    // The map is flat: cell (2, 1) sits at map[2 + mazeDimension].
                    TileNode node = lg.map[x + LevelGenerator.mazeDimension * z];
                    Assert.Equal(cell == LevelGenerator.NodeType.floor || door, node != null);
                    if (node != null) Assert.Equal(door ? TileNode.TileType.Wall : TileNode.TileType.Normal, node.tileTypeMask);
                }
            Assert.True(doors > 0);
            Assert.Equal(lg.map.Count(n => n != null), lg.mapNav.nodesCache.Length);

            int[,] stored = (int[,])first.Clone();
            // With false as the second argument the stored maze is used as given, seed aside;
            // making cell (0, 0) floor gives map[0] a node.
            stored[0, 0] = (int)LevelGenerator.NodeType.floor;
            lg.GenerateLevel(0, false, 99, stored);
            Assert.Equal(stored, lg.mazeRoom);
            Assert.NotNull(lg.map[0]);
        }
    }

    [Fact]
    public void EnemiesOffTheFloorGoFarFromTheSquadAndSavedDeadOnesStayHidden()
    {
        using (TestGame game = Launch())
        {
            UnitSpawner us = Find<UnitSpawner>("GAME_MAIN");
            Unit marine = us.units[0][0];
            // Asked for the first marine's cell, the enemy lands on another node at least 10 units
            // from every marine.
            Unit placed = us.SpawnEnemyUnitAtPosition(5, marine.mapIndex, 6, 4, 2, true, false, 0, false, false, 0, false, 0, false, false);
            Assert.NotSame(marine.node, placed.node);
            Assert.All(us.units[0], m => Assert.True(Vector3.Distance(m.transform.position, placed.transform.position) >= 10f));
            // Differing in map index 100 and a third argument of 0, this enemy is marked dead,
            // inactive and without a node, yet stays in the enemy list.
            Unit dead = us.SpawnEnemyUnitAtPosition(5, 100, 0, 4, 2, true, false, 0, false, false, 0, false, 0, false, false);
            Assert.True(dead.enemyIsDead && !dead.gameObject.activeSelf && dead.node == null);
            Assert.Contains(dead, us.units[1]);
        }
    }
}
