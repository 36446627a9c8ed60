/*
 * Each test starts a new game from the main menu and launches a mission with Launch. It then edits
 * live components directly (ability slots, talents, moves, enemy placement and health) and presses
 * buttons by name through Run. It asserts on unit state, score, UI text and log lines. The helpers
 * read or set scene objects found by name, so they are used after Launch and inside the test's
 * TestGame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using UA = UnitClass.UnitAbilities;

/// <summary>Marine abilities from the action bar and the talents taken on the sheet, in battle.</summary>
public class AbilityTests
{
    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    /// <summary>
    /// The menu flow of a new run: new game, then launch the mission. Each step is followed by a
    /// wait before the next step or the GAME_MAIN lookup reads the scene.
    /// </summary>
    static GameController Launch(TestGame game)
    {
        game.Run("click NewGameButton", "wait 3", "click LaunchMissionButton", "wait 10");
        return Find<GameController>("GAME_MAIN");
    }

    static int Score() { return Find<GAME_MAIN>("GAME_MAIN").playerRunScore; }

    /// <summary>
    /// Takes enemy number i from units[1], the enemy roster, and puts it at the commander's
    /// position plus offset. It sets the new maximum and the current health to the same value. Only
    /// the transform moves; the unit's node stays as it was.
    /// </summary>
    static Unit Enemy(GameController gc, int i, Vector3 offset, int health)
    {
        Unit e = gc.units[1][i];
        e.transform.position = gc.selectedUnit.transform.position + offset;
        e.GetComponent<UnitClass>().maximumHealth = e.health = health;
        return e;
    }

    /// <summary>
    /// Slots run two per tier, left then right, as the tests' comments show: left is 2 × (tier − 1)
    /// and right is one more. So tier 1 right is 1, tier 2 left is 2 and tier 3 right is 5.
    /// </summary>
    static void TakeTalent(Unit marine, Unit.MarineClass marineClass, int slot)
    {
        marine.marineClass = (int)marineClass;
        marine.GetComponent<TalentManager>().talentList[slot].talentTaken = true;
    }

    [Fact]
    public void AbilityFromTheActionBarIsPaidUsedScoredAndEmptiesItsSlot()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            GameController gc = Launch(game);
            Unit commander = gc.selectedUnit;
            UnitClass uc = commander.GetComponent<UnitClass>();
            uc.unitAbilities[0] = UA.ArmorPlating;
            gc.MarineUnitUIChange();
            Assert.Equal("Armor Plating (1 Action)\nGrants +2 Armor.", Find<Text>("AbilitySlot1Tooltip").text);
            (int moves, int armor, int score) = (commander.currMoves, uc.armorRating, Score());

            game.Run("click AbilitySlot1Button");
            // Armor Plating costs one move, adds 2 armour and 2 score, and empties its slot to
            // Null.
            Assert.Equal((moves - 1, armor + 2, score + 2, UA.Null), (commander.currMoves, uc.armorRating, Score(), uc.unitAbilities[0]));
            Assert.Equal((armor + 2).ToString(), Find<Text>("SidePanel0Armor").text);
            Assert.Equal("Null (No cost)\nEmpty ability slot.", Find<Text>("AbilitySlot1Tooltip").text);
            Assert.Contains("[Dialogue] Leader: Armor Plating: Gained +2 Armor!", game.Log);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void TalentsTakenGiveTheirModifiersInBattle()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            GameController gc = Launch(game);
            // Hulk (Support, tier 1 right): melee deals 1 + 2.
            TakeTalent(gc.selectedUnit, Unit.MarineClass.Support, 1);
            gc.MarineUnitUIChange();
            Assert.Equal("Hulk", Find<Text>("TalentSlot1ButtonText").text);
            // The enemy is one unit to the right of the commander; Hulk's 1 + 2 takes its 6 health
            // to 3.
            Unit enemy = Enemy(gc, 0, Vector3.right, 6);
            game.Run("click MeleeButton", "wait 1");
            Assert.Equal(3, enemy.health);

            // Hardened Shell (Grenadier, tier 3 right): +2 Armor at the end of the turn up to 4, never taking any away.
            Unit[] grenadiers = { gc.units[0][1], gc.units[0][2] };
            foreach (Unit g in grenadiers) TakeTalent(g, Unit.MarineClass.Grenadier, 5);
            // One grenadier below the cap and one above it: 3 + 2 = 5 is held to 4, while 6 stays
            // 6 instead of dropping to 4.
            grenadiers[0].GetComponent<UnitClass>().armorRating = 3;
            grenadiers[1].GetComponent<UnitClass>().armorRating = 6;
            game.Run("click EndTurnButton");
            Assert.Equal(new[] { 4, 6 }, grenadiers.Select(g => g.GetComponent<UnitClass>().armorRating));
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void CostIsChargedAsItsLineSaysAndRefusalsKeepTheSlot()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            GameController gc = Launch(game);
            // Three spawns on top of the launched squad leave one place below maxMarinesPerRoster.
            // The first beacon fills it and the second finds the roster full.
            for (int i = 0; i < 3; i++) Find<SaveManager>("_SaveManager").SpawnMarine();
            Unit commander = gc.selectedUnit;
            UnitClass uc = commander.GetComponent<UnitClass>();
            uc.unitAbilities = new[] { UA.Medkit, UA.Null, UA.MarineBeacon };
            commander.currMoves = 2;
            commander.currAttacks = 2;
            int score = Score();

            // "3 Action" with 2 left: refused, nothing paid or scored; an empty slot costs nothing, scores and does nothing.
            game.Run("click AbilitySlot1Button");
            Assert.Equal((2, 2, score, UA.Medkit), (commander.currMoves, commander.currAttacks, Score(), uc.unitAbilities[0]));
            game.Run("click AbilitySlot2Button");
            Assert.Equal((2, 2, score + 2), (commander.currMoves, commander.currAttacks, Score()));

            // "2 Attack": paid in attacks only; the eighth marine warps in beside the squad.
            game.Run("click AbilitySlot3Button");
            // The beacon takes both attacks (2 to 0) and no moves; the score has risen 2 for each
            // of the two slots used.
            Assert.Equal((2, 0, score + 4, UA.Null), (commander.currMoves, commander.currAttacks, Score(), uc.unitAbilities[2]));
            Assert.Equal(GAME_MAIN.maxMarinesPerRoster, gc.units[0].Count);
            Unit newcomer = gc.units[0].Last();
            Assert.Contains(newcomer, newcomer.node.units);

            // A full roster refuses the next beacon.
            uc.unitAbilities[2] = UA.MarineBeacon;
            commander.currAttacks = 2;
            game.Run("click AbilitySlot3Button");
            Assert.Equal((2, UA.MarineBeacon, GAME_MAIN.maxMarinesPerRoster), (commander.currAttacks, uc.unitAbilities[2], gc.units[0].Count));
            // Two refusals in all: the Medkit for its cost and the second beacon for the full
            // roster.
            Assert.Equal(2, game.Log.Count(l => l == "[Dialogue] Leader: Can't use ability!"));
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void FragBombHitsEnemiesWithinItsRadiusAndNeverKills()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            GameController gc = Launch(game);
            // Frag It (Grenadier, tier 2 left) adds 2 to the 3 before the cap at one health left.
            TakeTalent(gc.selectedUnit, Unit.MarineClass.Grenadier, 2);
            gc.selectedUnit.GetComponent<UnitClass>().unitAbilities[0] = UA.FragBomb;
            // Distances from the commander are 1, about 2.40 (√(1.7² + 1.7²)), 1 and 2.6, so only
            // the last is outside the radius. With 3 + 2 = 5 damage, capped to leave one health: 7
            // → 2, 3 → 1, 1 stays 1, and 6 is untouched.
            Unit[] enemies =
            {
                Enemy(gc, 0, Vector3.right, 7), Enemy(gc, 1, new Vector3(1.7f, 0f, 1.7f), 3),
                Enemy(gc, 2, Vector3.back, 1), Enemy(gc, 3, new Vector3(0f, 0f, 2.6f), 6)
            };
            game.Run("click AbilitySlot1Button");
            Assert.Equal(new[] { 2, 1, 1, 6 }, enemies.Select(e => e.health));
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void NaniteSlurryGivesOneToThreeDamageAgainstRobotsAndHalfTheTimeTwoToFourArmor()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            GameController gc = Launch(game);
            Unit marine = gc.selectedUnit;
            UnitClass uc = marine.GetComponent<UnitClass>();
            // Enemy 0 becomes a robot that is not an alien, with no armour to take from the
            // projected damage.
            UnitClass robot = gc.units[1][0].GetComponent<UnitClass>();
            (robot.isRobot, robot.isAlien, robot.armorRating) = (true, false, 0);
            // A fixed seed makes the 40 random rolls the same on every run.
            Random.InitState(11);
            int[] bonusSeen = new int[4], armorSeen = new int[5];
            for (int i = 0; i < 40; i++)
            {
                (uc.unitAbilities[0], marine.currMoves) = (UA.NaniteSlurry, 1);
                int damage = marine.GetTargetProjectedDamage(marine, robot.GetComponent<Unit>(), false), armor = uc.armorRating;
                game.Run("click AbilitySlot1Button");
                // Both values are counted per use: the bonus is the change in projected damage
                // over one use (index 1..3), and the armour gain is indexed 0..4.
                bonusSeen[marine.GetTargetProjectedDamage(marine, robot.GetComponent<Unit>(), false) - damage]++;
                armorSeen[uc.armorRating - armor]++;
            }
            Assert.Equal(0, bonusSeen[0]);
            Assert.All(bonusSeen.Skip(1), n => Assert.True(n > 0));
            Assert.Equal(0, armorSeen[1]);
            Assert.All(new[] { 0, 2, 3, 4 }, a => Assert.True(armorSeen[a] > 0));
            // Half the time means no armour gained in 10 to 30 of the 40 uses; a gain of exactly 1
            // never happens.
            Assert.InRange(armorSeen[0], 10, 30);
            Assert.Empty(game.Faults);
        }
    }
}
