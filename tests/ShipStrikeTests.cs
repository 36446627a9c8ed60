/*
 * Tests the ship's strafe strike in the tactical field. It covers a painted strike with its costs,
 * damage and cleared walls, the refusals that spend nothing, and the console blast that skips
 * every cost. Launch starts a new game and enters the field. Put rewrites save lines by regex so a
 * test can place units on chosen tiles and restart the scene from that save. Strike clicks a tile,
 * presses B and confirms in the strafe menu.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Delhi's strike painted by the commander, its refusals, and the blast at no cost.</summary>
public class ShipStrikeTests
{
    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    static TestGame Launch()
    {
        TestGame game = new TestGame("mainMenu");
        game.Run("click NewGameButton", "wait 3", "click LaunchMissionButton", "wait 10");
        return game;
    }

    // Out of the squad's reach and blast, and clear of the enemies.
    static bool Far(GameController gc, int x, int z)
    {
        Vector3 p = new Vector3(x, 0f, z);
        // Example: a point at (3, 0, 10) with a marine at (3, 0, 4) is 6 away from that marine,
        // which is not over 7, so the point does not count as far.
        return gc.units[0].All(m => Vector3.Distance(m.transform.position, p) > 7f) && gc.units[1].All(e => Vector3.Distance(e.transform.position, p) > 2f);
    }

    // The n-th match of the pattern replaced by the n-th value, the later ones kept.
    static string Put(string save, string pattern, params string[] values)
    {
        int n = 0;
        // The counter n lives outside the evaluator, so it advances across matches, and Multiline
        // makes ^ and $ anchor at each line. With two values and three matches, the third match
        // keeps its own text.
        return Regex.Replace(save, pattern, mt => n < values.Length ? values[n++] : mt.Value, RegexOptions.Multiline);
    }

    static void Strike(TestGame game, string tile) { game.Run("click " + tile, "key B", "click ExecuteShipStrafeButton"); }

    [Fact]
    public void CommanderPaintsATileBesideAWallAndTwoEnemies()
    {
        using (TestGame game = Launch())
        {
            // A floor tile out of the squad's reach with a wall above it, floor on either side and below.
            GameController gc = Find<GameController>("GAME_MAIN");
            int[,] maze = Find<LevelGenerator>("MasterObject").mazeRoom;
            int floor = (int)LevelGenerator.NodeType.floor, wall = (int)LevelGenerator.NodeType.wall;
            // x and z run from 4 to 59, so the reads at x - 1 and z - 1 never go below index 0.
            var tile = Enumerable.Range(4, 56).SelectMany(x => Enumerable.Range(4, 56).Select(z => new { x, z }))
                .First(p => maze[p.x, p.z] == floor && maze[p.x, p.z + 1] == wall && maze[p.x - 1, p.z] == floor && maze[p.x + 1, p.z] == floor && maze[p.x, p.z - 1] == floor && Far(gc, p.x, p.z));
            int x0 = tile.x, z0 = tile.z;

            // A marine on the side away from the camera (a marine between would take the click), the two enemies (the
            // second at 2 health) on the other sides, on the saved field.
            Vector3 cam = Camera.main.transform.position;
            // A map index is x + mazeDimension * z. The three neighbours are sorted farthest from
            // the camera first, so at[0], the marine's tile, is the farthest, and at[1] and at[2]
            // go to the enemies.
            int[] at = new[] { x0 - 1 + LevelGenerator.mazeDimension * z0, x0 + 1 + LevelGenerator.mazeDimension * z0, x0 + LevelGenerator.mazeDimension * (z0 - 1) }.OrderBy(i => -Vector3.Distance(new Vector3(i % LevelGenerator.mazeDimension, cam.y, i / LevelGenerator.mazeDimension), cam)).ToArray();
            string path = Path.Combine(game.SaveFolder, "Save.bum");
            // Only the first two enemy records are rewritten, with health 6 and 2. The first two
            // mapIndex lines become the commander's current tile and at[0].
            string save = Put(File.ReadAllText(path), @"^enemyMapIndex \d+\nenemyHealth \d+$", "enemyMapIndex " + at[1] + "\nenemyHealth 6", "enemyMapIndex " + at[2] + "\nenemyHealth 2");
            File.WriteAllText(path, Put(save, @"^mapIndex \d+$", "mapIndex " + gc.units[0][0].mapIndex, "mapIndex " + at[0]));
            // Restarting the tactical scene loads the edited save; gc and the units are fetched
            // again because the old objects belong to the discarded scene.
            GameHost.Start("squareTileShipInterior");
            game.Run("wait 5");
            gc = Find<GameController>("GAME_MAIN");
            LevelGenerator lg = Find<LevelGenerator>("MasterObject");
            Unit commander = gc.units[0][0], marine = gc.units[0][1];
            Unit[] enemies = { gc.units[1][0], gc.units[1][1] };
            Assert.Same(commander, gc.selectedUnit);
            // The target tile is not visible to the squad, so the strike has to work on an unseen
            // tile.
            Assert.False(lg.map[x0 + LevelGenerator.mazeDimension * z0].IsVisible);

            Strike(game, "node_" + x0 + "_" + z0);
            game.Run("wait 3");
            // The strike uses one of three ship charges, leaving 2 as the fuel text shows, and 20
            // squad ammo, bringing 200 down to 180.
            Assert.Equal(2, gc.GetComponent<GAME_MAIN>().shipAmmo);
            Assert.Equal("Strafe Fuel 2 / 3", Find<Text>("StrafeFuelText").text);
            Assert.Equal(180, gc.ammoFill.GetComponent<AmmoBarTween>().totalAmmoCount);
            // The second enemy, saved at 2 health, is left at 1 and not marked dead. The strike
            // also leaves the commander with no attacks or moves.
            Assert.Equal(new[] { 3, 1 }, enemies.Select(e => e.health));
            Assert.False(enemies[1].enemyIsDead);
            Assert.Equal(new[] { 6, 3 }, new[] { commander.health, marine.health });
            Assert.Equal(0, commander.currAttacks + commander.currMoves);
            // Within 3 tiles of the target no wall remains, either in mazeRoom or as a WallTile
            // object, and the tile above, which was a wall, now has a map node.
            for (int x = x0 - 3; x <= x0 + 3; x++)
                for (int z = z0 - 3; z <= z0 + 3; z++)
                {
                    Assert.NotEqual(wall, lg.mazeRoom[x, z]);
                    Assert.Null(GameObject.Find("WallTile_" + x + "_" + z));
                }
            Assert.NotNull(lg.map[x0 + LevelGenerator.mazeDimension * (z0 + 1)]);
            // The level score counters record one space strike and one friendly-fire hit.
            string[] scores = Find<SaveManager>("_SaveManager").GetLevelScoreStats();
            Assert.Contains("SpaceStrikes 1", scores);
            Assert.Contains("FriendlyFire 1", scores);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void RefusedStrikesSpendNothing()
    {
        using (TestGame game = Launch())
        {
            GameController gc = Find<GameController>("GAME_MAIN");
            GAME_MAIN gm = gc.GetComponent<GAME_MAIN>();
            AmmoBarTween abt = gc.ammoFill.GetComponent<AmmoBarTween>();
            Unit commander = gc.units[0][0];
            string tile = Find<LevelGenerator>("MasterObject").map.First(n => n != null && Far(gc, (int)n.transform.position.x, (int)n.transform.position.z)).name;
            int score = gm.playerRunScore;

            // The pointer is moved to a point off the map so no tile is painted, and B is refused.
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(-40f, 0f, -40f));
            game.Run("wait 0.1", "key B");
            Assert.EndsWith("Need a tile to paint before the Delhi can strafe it!", game.Log.Last());
            // Selecting the second marine and painting a tile is refused because only the
            // commander may call the strike, so the strafe menu never opens.
            game.Run("click SidePanel1", "click " + tile, "key B");
            Assert.EndsWith("Only the commander can call in the Delhi!", game.Log.Last());
            Assert.Null(GameObject.Find("ShipStrafeMenu"));

            game.Run("click SidePanel0");
            // With no ship charges the strike is refused; with charges restored but only 10 squad
            // ammo, it is refused for lack of ammo.
            gm.shipAmmo = 0;
            Strike(game, tile);
            Assert.EndsWith("The ship's out of strike charges!", game.Log.Last());
            gm.shipAmmo = 3;
            abt.totalAmmoCount = 10;
            game.Run("wait 5");
            Strike(game, tile);
            Assert.EndsWith("Not enough squad ammo to paint a strike!", game.Log.Last());

            // Nothing was spent: the ship charges, the squad ammo, the commander's two attacks and
            // the run score are all unchanged.
            Assert.Equal(new[] { 3, 10, 2, score }, new[] { gm.shipAmmo, abt.totalAmmoCount, commander.currAttacks, gm.playerRunScore });
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void ConsoleBlastCostsNothingScoresNoFriendlyFireAndLeavesTheDeadDead()
    {
        using (TestGame game = Launch())
        {
            GameController gc = Find<GameController>("GAME_MAIN");
            GAME_MAIN gm = gc.GetComponent<GAME_MAIN>();
            // The units within 3.5 of marine 1, marine 1 included, are the ones its blast is
            // expected to leave at 3 health.
            Unit[] hit = gc.units[0].Where(u => Vector3.Distance(u.transform.position, gc.units[0][1].transform.position) <= 3.5f).ToArray();
            Unit dead = gc.units[1].OrderBy(e => Vector3.Distance(e.transform.position, gc.units[0][1].transform.position)).Last();
            // The enemy farthest from marine 1 is killed before the blast, so the check can show
            // that a blast leaves a dead enemy dead at 0 health.
            dead.TriggerDeath(null);
            int score = gm.playerRunScore;

            // The blasts use the numbers 0 and 1, each followed by a list index: 0 with marine 1's
            // index into units[0], and 1 with the dead enemy's index into units[1].
            game.Run("key BackQuote", "type explode 0 1", "key Return", "type explode 1 " + gc.units[1].IndexOf(dead), "key Return");
            Assert.All(hit, u => Assert.Equal(3, u.health));
            Assert.True(dead.enemyIsDead && dead.health == 0);
            // The blast spends no ship charge and no squad ammo, keeping 3 and 200, and adds
            // nothing to the run score.
            Assert.Equal(new[] { 3, 200, score }, new[] { gm.shipAmmo, gc.ammoFill.GetComponent<AmmoBarTween>().totalAmmoCount, gm.playerRunScore });
            Assert.Empty(game.Faults);
        }
    }
}
