/*
 * The first call to Field builds one field save by launching a real mission. It rewrites the
 * save's level and position lines with Cell and the index layout x + mazeDimension × z, then
 * caches the text in static fields. Every call writes that text into a fresh TestGame's config
 * folder and starts the ship interior scene. Put, Enemy and Marine rearrange units and set their
 * stats directly. The tests then drive the battle with clicks and waits.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player's battle on a saved field of a known shape: one room (x 1..20, z 1..12) with a wall stub at x = 10,
/// z 1..5, the squad at x = 2 (z 2, 5, 8, 11) and every enemy in a far room until a test brings one in.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// Shared by all tests: fieldSave holds the rewritten save text, and saveFolder holds its
    /// folder relative to the config home, so later games can recreate it under their own config
    /// home.
    /// </summary>
    static string fieldSave, saveFolder;

    /// <summary>
    /// The main room minus the wall stub, or the far room (x 40..55, z 40..50). For example, (10,
    /// 5) is not floor but (10, 6) is.
    /// </summary>
    static bool Floor(int x, int z)
    {
        return (x >= 1 && x <= 20 && z >= 1 && z <= 12 && !(x == 10 && z <= 5)) || (x >= 40 && x <= 55 && z >= 40 && z <= 50);
    }

    /// <summary>
    /// A non-floor tile touching floor on any of its eight sides becomes wall, and anything further
    /// becomes space. So (0, 0) is wall through (1, 1), (10, 3) is wall as part of the stub, and
    /// (30, 30) is space.
    /// </summary>
    static int Cell(int x, int z)
    {
        if (Floor(x, z)) return (int)LevelGenerator.NodeType.floor;
        for (int i = -1; i <= 1; i++)
            for (int j = -1; j <= 1; j++)
                if (Floor(x + i, z + j)) return (int)LevelGenerator.NodeType.wall;
        return (int)LevelGenerator.NodeType.space;
    }

    /// <summary>A launched mission's save, rewritten to the known field (made once), loaded into a fresh save folder.</summary>
    static TestGame Field()
    {
        if (fieldSave == null)
        {
            using (TestGame launch = new TestGame("mainMenu"))
            {
                launch.Run("click NewGameButton", "wait 3", "click LaunchMissionButton", "wait 10");
                saveFolder = Path.GetRelativePath(launch.ConfigHome, launch.SaveFolder);
                int marine = 0, enemy = 0;
                // Multiline anchors replace each matching line whole. LevelData_x_z takes Cell(x,
                // z). The k-th mapIndex (counting from 0) becomes x = 2, z = 2 + 3k, which gives
                // 2, 5, 8, 11 for the squad of four. The k-th enemyMapIndex becomes x = 40 + k, z
                // = 45, in the far room.
                fieldSave = Regex.Replace(File.ReadAllText(Path.Combine(launch.SaveFolder, "Save.bum")), @"^(LevelData_(\d+)_(\d+)|mapIndex|enemyMapIndex) .*$", m =>
                    m.Groups[2].Success ? m.Groups[1].Value + " " + Cell(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value))
                    : m.Groups[1].Value == "mapIndex" ? "mapIndex " + (2 + LevelGenerator.mazeDimension * (2 + 3 * marine++)) : "enemyMapIndex " + (40 + enemy++ + LevelGenerator.mazeDimension * 45), RegexOptions.Multiline);
            }
        }
        // The fresh game's config home gets the same relative folder, so the save sits where the
        // launch game kept its own.
        TestGame game = new TestGame();
        Directory.CreateDirectory(Path.Combine(game.ConfigHome, saveFolder));
        File.WriteAllText(Path.Combine(game.ConfigHome, saveFolder, "Save.bum"), fieldSave);
        GameHost.Start("squareTileShipInterior");
        game.Run("wait 3");
        return game;
    }

    /// <summary>
    /// Looked up on every use, since each test's game builds a new scene.
    /// </summary>
    static GameController GC { get { return GameObject.Find("GAME_MAIN").GetComponent<GameController>(); } }

    /// <summary>
    /// Same index layout as the mapIndex lines written in Field.
    /// </summary>
    static TileNode Node(int x, int z) { return GameObject.Find("MasterObject").GetComponent<LevelGenerator>().map[x + LevelGenerator.mazeDimension * z]; }

    /// <summary>Stands a unit on tile (x, z) as the spawner does.</summary>
    static Unit Put(Unit u, int x, int z)
    {
        // The old node's list must be left before node is reassigned; otherwise the unit would
        // stay listed on both tiles. mapIndex and position then follow the new node.
        u.node.units.Remove(u);
        u.node = Node(x, z);
        u.node.units.Add(u);
        u.mapIndex = u.node.idx;
        u.transform.position = u.node.transform.position;
        return u;
    }

    /// <summary>The first enemy brought onto (x, z), renamed so a click finds it, with the given health and armour.</summary>
    static Unit Enemy(int x, int z, int health, int armor)
    {
        // Always enemy number 0, so a second call moves the same unit; a test that needs another
        // enemy takes units[1][1] directly.
        Unit e = Put(GC.units[1][0], x, z);
        e.name = "Target";
        e.health = health;
        e.GetComponent<UnitClass>().armorRating = armor;
        GameHost.Wait(0.5f);
        return e;
    }

    /// <summary>A marine of the class and weapon given; a sure hit without crits unless the accuracy is set otherwise.</summary>
    static Unit Marine(int i, Unit.MarineClass cls, int accuracy = 100)
    {
        // The weapon loadout index is the class number, so the class picks the weapon. Accuracy
        // 100 hits for sure, 0 shows the base chances and −100 misses, as the tests use it.
        Unit m = GC.units[0][i];
        m.marineClass = (int)cls;
        m.GetComponent<WeaponLoadout>().index = (int)cls;
        UnitClass uc = m.GetComponent<UnitClass>();
        uc.weaponAccuracyMod = accuracy;
        uc.weaponCritRangeMod = -100;
        return m;
    }

    static bool Overlay(Unit u) { return u.transform.Find("UnitInfoOverlay").gameObject.activeSelf; }

    [Fact]
    public void ClickedMarineWalksToALitTileAndIsSelectedAgain()
    {
        using (TestGame game = Field())
        {
            Unit m = GC.units[0][1];
            Enemy(6, 8, 4, 1);
            game.Run("click " + m.name);
            Assert.Same(m, GC.selectedUnit);
            // Marine 1 starts at (2, 5): the lit area reaches (7, 5), five tiles away, but not (8,
            // 5).
            Assert.True(Node(7, 5).IsVisible && !Node(8, 5).IsVisible);

            game.Run("click node_4_5", "wait 1");
            Assert.Equal(Node(4, 5).idx, m.mapIndex);
            Assert.Same(Node(4, 5), m.node);
            Assert.Equal(3, m.currMoves);
            Assert.Same(m, GC.selectedUnit);
            Assert.True(Node(7, 5).IsVisible && !Node(8, 5).IsVisible);

            // (12, 5) is behind the stub and beyond the lit tiles; the click leaves the marine
            // where it was.
            game.Run("click node_12_5", "wait 1");
            Assert.Same(Node(4, 5), m.node);
            Assert.Same(m, GC.selectedUnit);

            game.Run("click Target");
            Assert.Same(m, GC.selectedUnit);
            game.Run("click SidePanel2");
            Assert.Same(GC.units[0][2], GC.selectedUnit);

            // No way leads into the far room; round the wall stub (9, 4) to (11, 5) is five steps, not three.
            Put(m, 9, 4).SetAction(100);
            game.Run("click " + m.name);
            Assert.False(Node(45, 48).IsVisible);
            // Tile by tile round the stub: (9, 4) → (9, 5) → (9, 6) → (10, 6) → (11, 6) → (11, 5)
            // costs 5, so 100 becomes 95.
            game.Run("click node_11_5", "wait 2");
            Assert.Same(Node(11, 5), m.node);
            Assert.Equal(95, m.currMoves);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void ShotAtACycledTargetTakesAmmoAndAttackAndKills()
    {
        using (TestGame game = Field())
        {
            Unit m = Put(Marine(1, Unit.MarineClass.Scout), 3, 8);
            Unit e = Enemy(6, 8, 6, 1);
            AmmoBarTween ammo = GC.ammoFill.GetComponent<AmmoBarTween>();
            game.Run("click " + m.name, "click AttackButton", "wait 1");
            Assert.Same(e, GC.currentTarget);
            Assert.False(Overlay(m));
            Assert.Equal(e.GetComponent<EnemyController>().GetEnemyUnitName(), GameObject.Find("TargetNameText").GetComponent<Text>().text);

            game.Run("click AttackButton", "wait 2.5");
            // Scout damage 4, less armour 1, takes 6 to 3 and strips the armour point. The shot
            // costs one attack and 10 ammo, the same 10 that 190 → 180 shows below.
            Assert.Equal(3, e.health);
            Assert.Equal(0, e.GetComponent<UnitClass>().armorRating);
            Assert.Equal(190, ammo.totalAmmoCount);
            Assert.Equal(1, m.currAttacks);
            Assert.True(Overlay(m) && Overlay(GC.units[0][0]));
            Assert.Equal(Unit.AnimationStateType.idle, m.animationState);
            game.Run("click OverlaysButton", "click " + GC.units[0][0].name, "click " + m.name);
            Assert.False(Overlay(m));
            game.Run("click OverlaysButton");

            // With no armour left, the next 4 damage ends the enemy's 3 health; the dead unit
            // leaves its node's list and is deactivated.
            game.Run("click CycleTargetButton", "wait 1", "click AttackButton", "wait 3");
            Assert.True(e.enemyIsDead && !e.gameObject.activeSelf);
            Assert.DoesNotContain(e, e.node.units);
            Assert.Contains(game.Log, l => l.EndsWith("Target down!"));
            Assert.Equal(180, ammo.totalAmmoCount);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void TargetsAreLimitedByClassRangeAndWalls()
    {
        using (TestGame game = Field())
        {
            // From (3, 8), the enemy at (8, 8) is five tiles off: out of the Leader's range but
            // within the Scout's.
            Unit m = Put(Marine(1, Unit.MarineClass.Leader), 3, 8);
            Unit e = Enemy(8, 8, 4, 1);
            GC.selectedUnit = m;
            GC.CycleNextTarget();
            Assert.Null(GC.currentTarget);
            m.marineClass = (int)Unit.MarineClass.Scout;
            GC.CycleNextTarget();
            Assert.Same(e, GC.currentTarget);

            GC.SetCurrentTarget(null);
            // Across the stub at (10, 3) the enemy is drawn but cannot be targeted; at z = 7, past
            // the stub, the same two-tile gap can be.
            Put(m, 9, 3);
            Put(e, 11, 3);
            GameHost.Wait(0.5f);
            GC.CycleNextTarget();
            Assert.True(e.GetComponentInChildren<Renderer>().enabled);
            Assert.Null(GC.currentTarget);
            Put(e, 11, 7);
            Put(m, 9, 7);
            GameHost.Wait(0.5f);
            GC.CycleNextTarget();
            Assert.Same(e, GC.currentTarget);
        }
    }

    [Fact]
    public void HitChanceAndDamageFollowAimDistanceAndArmour()
    {
        using (TestGame game = Field())
        {
            Unit m = Put(Marine(1, Unit.MarineClass.Scout, 0), 3, 8);
            Unit e = Enemy(8, 8, 9, 1);
            game.Run("click " + m.name, "click CycleTargetButton", "wait 1");
            // Scout rifle: 80 % less 4 per unit beyond 2 (5 away: 68), 15 less for the head; 4 damage, 2 more to the head.
            Assert.StartsWith("<size=32>53%", GameObject.Find("HeadShotTargetText").GetComponent<Text>().text);
            Assert.StartsWith("<size=32>68%", GameObject.Find("CenterMassTargetText").GetComponent<Text>().text);
            // Projected 3 is the 4 body damage less armour 1.
            Assert.Equal(3, m.GetTargetProjectedDamage(m, e, false));

            m.GetComponent<UnitClass>().weaponAccuracyMod = 100;
            // With accuracy 100 and a head aim, 4 + 2 − 1 = 5 takes 9 to 4, and the armour drops
            // to 0.
            game.Run("click SubtargetButton", "click AttackButton", "wait 2");
            Assert.Equal(4, e.health);
            Assert.Equal(0, e.GetComponent<UnitClass>().armorRating);

            Marine(1, Unit.MarineClass.Engineer);
            // Against armour 5, the Engineer's shot does no damage and takes 2 armour off (5 → 3).
            Put(e, 7, 8).GetComponent<UnitClass>().armorRating = 5;
            game.Run("click CycleTargetButton", "wait 1", "click AttackButton", "wait 2");
            Assert.Equal(4, e.health);
            Assert.Equal(3, e.GetComponent<UnitClass>().armorRating);
            Assert.Contains(game.Log, l => l.EndsWith(": No damage!"));

            m.SetAttack(1);
            m.SetAction(0);
            Marine(1, Unit.MarineClass.Scout, -100);
            game.Run("click CycleTargetButton", "wait 1", "click AttackButton", "wait 2");
            Assert.Equal(4, e.health);
            Assert.Equal(2, m.currMoves);
            Assert.Contains(game.Log, l => l.EndsWith(": Missed! Kinetic fire goes wide."));
        }
    }

    [Fact]
    public void NoAmmoOrNoAttackRefusesTheShotAndLeavesTheMarineFreeToMove()
    {
        using (TestGame game = Field())
        {
            Unit m = Put(Marine(1, Unit.MarineClass.Scout), 3, 8);
            Unit e = Enemy(6, 8, 4, 1);
            // Below the 10 a shot takes, so the attack is refused and both attacks are kept.
            GC.ammoFill.GetComponent<AmmoBarTween>().totalAmmoCount = 5;
            game.Run("click " + m.name, "click CycleTargetButton", "wait 1", "click AttackButton", "wait 1");
            Assert.Equal(4, e.health);
            Assert.Equal(2, m.currAttacks);
            Assert.Contains(game.Log, l => l.EndsWith("Squad ammo's too low to fire!"));
            game.Run("click node_3_9", "wait 1");
            Assert.Same(Node(3, 9), m.node);

            GC.ammoFill.GetComponent<AmmoBarTween>().totalAmmoCount = 200;
            m.SetAttack(0);
            // A painter who cannot fire paints nothing: the squad, sure to hit, holds its fire.
            m.marineClass = (int)Unit.MarineClass.Engineer;
            // Talent 7 is taken on the Engineer. With the whole squad at accuracy 100, the
            // unchanged health shows that no shot was fired.
            m.GetComponent<TalentManager>().talentList[7].talentTaken = true;
            foreach (Unit u in GC.units[0]) u.GetComponent<UnitClass>().weaponAccuracyMod = 100;
            game.Run("click CycleTargetButton", "wait 1", "click AttackButton", "wait 1");
            Assert.Equal(4, e.health);
            Assert.Contains(game.Log, l => l.EndsWith("No Attacks left!"));
            game.Run("click node_3_10", "wait 1");
            Assert.Same(Node(3, 10), m.node);
        }
    }

    [Fact]
    public void GuardNeedsFourActionAndTakesTheAttacks()
    {
        using (TestGame game = Field())
        {
            Unit m = GC.units[0][1];
            game.Run("click " + m.name);
            // 3 action is one short of the 4 that guard needs, so it is refused with nothing
            // spent.
            m.SetAction(3);
            game.Run("click GuardButton");
            Assert.False(m.isGuarding);
            Assert.Equal(3, m.currMoves);

            m.SetAction(5);
            game.Run("click GuardButton");
            Assert.True(m.isGuarding);
            // From 5 action, 4 are spent, leaving 1, and every attack is given up.
            Assert.Equal(1, m.currMoves);
            Assert.Equal(0, m.currAttacks);
        }
    }

    [Fact]
    public void MeleeBlastHurtsNeighboursWithoutKillingMarinesAndBreaksWalls()
    {
        using (TestGame game = Field())
        {
            // At (9, 3), the stub's (10, 2), (10, 3) and (10, 4) are among the Leader's eight
            // neighbours, while (10, 5) is two rows off.
            Unit m = Put(Marine(1, Unit.MarineClass.Leader), 9, 3);
            Unit near = Put(GC.units[0][2], 9, 4);
            near.health = 1;
            // A second enemy, killed before the blast, whose health must stay at 0; Enemy then
            // brings enemy 0 to (8, 3).
            Unit corpse = Put(GC.units[1][1], 8, 2);
            corpse.TriggerDeath(null);
            Unit e = Enemy(8, 3, 4, 1);
            LevelGenerator lg = GameObject.Find("MasterObject").GetComponent<LevelGenerator>();
            game.Run("click " + m.name, "click MeleeButton", "wait 2");
            // The blast costs one attack (2 → 1), takes one health from the enemy and leaves the
            // marine at (9, 4) on its last health point.
            Assert.Equal(3, e.health);
            Assert.Equal(1, near.health);
            Assert.Equal(0, corpse.health);
            Assert.Equal(1, m.currAttacks);
            foreach (int z in new[] { 2, 3, 4 })
            {
                Assert.Null(GameObject.Find("WallTile_10_" + z));
                Assert.Equal((int)LevelGenerator.NodeType.destroyed, lg.mazeRoom[10, z]);
            }
            Assert.NotNull(GameObject.Find("WallTile_10_5"));

            game.Run("click node_10_3", "wait 1");
            Assert.Same(Node(10, 3), m.node);

            m.SetAttack(0);
            game.Run("click MeleeButton");
            Assert.Contains(game.Log, l => l.EndsWith("No Attacks left for a beatdown!"));
        }
    }
}
