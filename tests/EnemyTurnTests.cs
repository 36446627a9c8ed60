/*
 * Tests the enemy phase of a launched mission through the GameController. Field seeds Unity's
 * random state, launches a mission, stops the mission's own enemies and zeroes the marines'
 * personality stats, so only the enemies a test places act and damage stays plain. Spawn places
 * enemies of a given type with fixed accuracy. Tile, LockedOn and ShotAt pick free tiles by their
 * distance to the marines and by a physics ray, so a test knows in advance which marine each enemy
 * will hit. EndTurnAndWaitForPlayer clicks End Turn and polls until the turn comes back, while
 * other tests seed Random and call EnemyTurn or SetRandomTurnEvent directly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Ending the turn, the enemy phase (attacks, moves, special actions), the hand-back with its quicksave and the turn events.</summary>
public class EnemyTurnTests
{
    // A launched mission (the same one every time) whose own enemies hold still this turn and whose marines have no
    // personality effects.
    static TestGame Field(out GameController gc)
    {
        // The seed is set before the launch so that the mission layout, and therefore the tiles
        // found below, comes out the same; later Random calls carry on from this state.
        Random.InitState(4);
        TestGame game = new TestGame("mainMenu");
        game.Run("click NewGameButton", "wait 3", "click LaunchMissionButton", "wait 10");
        gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        foreach (Unit e in gc.units[1]) e.currMoves = 0;
        foreach (Unit m in gc.units[0])
        {
            UnitClass uc = m.GetComponent<UnitClass>();
            // With every stat and armour at zero and will not triggered, a hit takes exactly its
            // weapon damage, except for the commander's point handled in the tests.
            uc.aggression = uc.initiative = uc.empathy = uc.confidence = uc.will = uc.armorRating = 0;
            uc.willTriggered = false;
        }
        return game;
    }

    // An enemy of the type on tile idx (or far off for -1) that always hits and never crits.
    static Unit Spawn(GameController gc, EnemyController.EnemyType type, int idx)
    {
        UnitSpawner us = gc.GetComponent<UnitSpawner>();
        UnitClass template = us.enemyPrefabs[(int)type].GetComponent<UnitClass>();
        // Health, action and armour come from the type's prefab template, so a spawned enemy
        // matches the stock one apart from the accuracy and crit range set below.
        Unit u = us.SpawnEnemyUnitAtPosition((int)type, idx, template.maximumHealth, template.maximumAction, template.armorRating, true, false, 0, false, false, 0, false, 0, false, false);
        // An accuracy of 100 makes every roll a hit, and a crit range of -1 leaves no roll that
        // can crit.
        u.GetComponent<EnemyController>().weaponAccuracy = 100;
        u.GetComponent<EnemyController>().weaponCritRange = -1;
        // One frame lets the new unit initialise before the caller reads or changes it.
        GameHost.Frames(1);
        return u;
    }

    static float Dist(TileNode n, Unit u) { return Vector3.Distance(n.transform.position, u.transform.position); }

    // The marine an enemy on tile n locks on to: the first in the list within reach whose ray (lifted as the enemy's) meets a marine.
    static Unit LockedOn(GameController gc, TileNode n, float reach, float lift)
    {
        // The ray starts at the tile, raised by lift, and points at the marine, and the first
        // collider it meets must be tagged Player, so cover in between blocks the lock.
        // FirstOrDefault keeps list order, so the earliest marine in units[0] wins, and the result
        // is null when none qualifies.
        return gc.units[0].FirstOrDefault(m => Dist(n, m) <= reach &&
            Physics.Raycast(n.transform.position + Vector3.up * lift, m.transform.position - n.transform.position, out RaycastHit hit, 200f) && hit.collider.CompareTag("Player"));
    }

    // A free floor tile that passes the test.
    static TileNode Tile(GameController gc, System.Func<TileNode, bool> ok)
    {
        // Null map entries are skipped; First throws when no tile passes, which fails the test
        // instead of handing back null.
        return gc.lg.map.First(n => n != null && n.units.Count == 0 && n.tileTypeMask == TileNode.TileType.Normal && ok(n));
    }

    // A tile two to four units from every marine from which a Patriarch (range 4) shoots the given marine.
    static TileNode ShotAt(GameController gc, Unit marine)
    {
        // At least 2 units from every marine keeps the tile outside the under-2 distance used for
        // the blade, while the range-4 lock at lift 0.5 must land on exactly this marine.
        return Tile(gc, n => gc.units[0].All(m => Dist(n, m) >= 2f) && LockedOn(gc, n, 4f, 0.5f) == marine);
    }

    static void EndTurnAndWaitForPlayer(TestGame game, GameController gc)
    {
        game.Run("click EndTurnButton");
        // Polls every half second for up to 60 tries, about 30 seconds; the assert fails the test
        // if the turn never comes back.
        for (int i = 0; i < 60 && !gc.isPlayerTurn; i++) game.Run("wait 0.5");
        Assert.True(gc.isPlayerTurn);
    }

    [Fact]
    public void EndTurnLetsEnemiesInSightAttackOthersMoveThenQuicksavesAndHandsBackTheTurn()
    {
        using (TestGame game = Field(out GameController gc))
        {
            Unit sentry = gc.units[0][1];
            // The second marine becomes Support with this talent so that it turns to face the
            // Patriarch after that enemy's shot.
            sentry.marineClass = (int)Unit.MarineClass.Support;
            sentry.GetComponent<TalentManager>().talentList[7].talentTaken = true;   // Sentry: fires back at ranged attackers
            // A blade tile needs a marine within 2 units in sight at ground level; the same lookup
            // then names the marine the Ripsaw is expected to strike.
            TileNode bladeTile = Tile(gc, n => { Unit m = LockedOn(gc, n, 2f, 0f); return m != null && Dist(n, m) < 2f; });
            Unit bladeTarget = LockedOn(gc, bladeTile, 2f, 0f);
            Spawn(gc, EnemyController.EnemyType.Ripsaw, bladeTile.idx);
            // The Patriarch's tile is at least 2 units from every marine but has one in sight
            // within 4.
            TileNode shotTile = Tile(gc, n => gc.units[0].All(m => Dist(n, m) >= 2f) && LockedOn(gc, n, 4f, 0.5f) != null);
            Unit shotTarget = LockedOn(gc, shotTile, 4f, 0.5f);
            Unit patriarch = Spawn(gc, EnemyController.EnemyType.Patriarch, shotTile.idx);
            // In sight but past its four tiles: it closes in instead of firing.
            Unit mover = Spawn(gc, EnemyController.EnemyType.Patriarch, Tile(gc, n => gc.units[0].All(m => Dist(n, m) >= 5f) && LockedOn(gc, n, 8f, 0.5f) != null).idx);
            // Gap is the distance to the nearest marine; a smaller value after the turn shows that
            // the mover closed in.
            float Gap(Unit e) => gc.units[0].Min(m => Vector3.Distance(m.transform.position, e.transform.position));
            float gap = Gap(mover);
            int[] health = gc.units[0].Select(m => m.health).ToArray();
            // The commander takes one point less than the weapon deals, so the 3-point shot costs
            // him 2.
            int Hurt(Unit m, int damage) => m.GetComponent<UnitClass>().isCommander ? damage - 1 : damage;

            EndTurnAndWaitForPlayer(game, gc);
            // Each attacker's own hit lands on its own target: the Patriarch's energy shot (3) and the Ripsaw's blade (2).
            for (int i = 0; i < gc.units[0].Count; i++)
            {
                Unit m = gc.units[0][i];
                // Each attack is subtracted only from its own target, so a non-commander hit by
                // both enemies loses 3 + 2 = 5 and every other marine keeps its health.
                Assert.Equal(health[i] - (m == shotTarget ? Hurt(m, 3) : 0) - (m == bladeTarget ? Hurt(m, 2) : 0), m.health);
            }
            Assert.Contains(game.Log, l => l.EndsWith(": -" + Hurt(shotTarget, 3) + " Health Energy"));
            // The sentry's facing must point at the Patriarch to within one degree.
            Assert.True(Vector3.Angle(sentry.transform.forward, patriarch.transform.position - sentry.transform.position) < 1f);
            Assert.True(Gap(mover) < gap);
            // The quicksave written at hand-back already holds each marine's health after the
            // damage, in the same order as units[0].
            string[] saved = File.ReadLines(Path.Combine(game.SaveFolder, "Save.bum")).Where(l => l.StartsWith("currentHealth ")).ToArray();
            Assert.Equal(gc.units[0].Select(m => "currentHealth " + m.health), saved);
            // Every living enemy is refilled to its full action, including those that Field set to
            // zero.
            Assert.All(gc.units[1].Where(e => !e.enemyIsDead), e => Assert.Equal(e.GetComponent<UnitClass>().maximumAction, e.currMoves));
            // Once a short delay has passed, the first marine is selected again.
            game.Run("wait 1.2");
            Assert.Same(gc.units[0][0], gc.selectedUnit);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void HitsLoseArmourCommanderAndGuardPointsWhileAMissCostsNothing()
    {
        using (TestGame game = Field(out GameController gc))
        {
            Unit commander = gc.units[0][0];
            UnitClass uc = commander.GetComponent<UnitClass>();
            uc.armorRating = 2;
            commander.EnterGuardMode();
            EnemyController shooter = Spawn(gc, EnemyController.EnemyType.Patriarch, ShotAt(gc, commander).idx).GetComponent<EnemyController>();
            shooter.weaponDamage = 6;
            int health = commander.health;

            EndTurnAndWaitForPlayer(game, gc);
            // A 6-point hit less 2 armour, 1 for the commander and 1 for guarding costs 2 health;
            // it also takes one point of armour, leaves meatshield at 1 and ends guard mode.
            Assert.Equal(health - (6 - 2 - 1 - 1), commander.health);
            Assert.Equal(1, uc.armorRating);
            Assert.Equal(1, uc.meatshield);
            Assert.False(commander.isGuarding);

            // With an accuracy of -1 the shot misses, and a miss must leave health, armour and
            // meatshield unchanged.
            shooter.weaponAccuracy = -1;
            health = commander.health;
            EndTurnAndWaitForPlayer(game, gc);
            Assert.Contains(game.Log, l => l.EndsWith("Leader: Missed! Energy fire goes wide."));
            Assert.Equal(new[] { health, 1, 1 }, new[] { commander.health, uc.armorRating, uc.meatshield });
        }
    }

    [Fact]
    public void KillingTheCommanderTakesHimOffTheFieldAndEndsTheMissionWithoutAQuicksave()
    {
        using (TestGame game = Field(out GameController gc))
        {
            Unit commander = gc.units[0][0];
            // At 1 health, any hit from the Patriarch placed to shoot him kills the commander.
            commander.health = 1;
            Spawn(gc, EnemyController.EnemyType.Patriarch, ShotAt(gc, commander).idx);

            EndTurnAndWaitForPlayer(game, gc);
            Assert.True(commander.playerUnitIsDead);
            Assert.DoesNotContain(commander, gc.units[0]);
            // The commander's death ends the mission: the enemy win panel shows, Save.bum is gone,
            // and the selection has moved off him.
            Assert.True(gc.missionEndSet && GameObject.Find("EnemyWinPanel") != null);
            Assert.False(File.Exists(Path.Combine(game.SaveFolder, "Save.bum")));
            Assert.NotSame(commander, gc.selectedUnit);
        }
    }

    [Fact]
    public void SpecialActionsSpendTheTurnInsteadOfAnAttack()
    {
        using (TestGame game = Field(out GameController gc))
        {
            // Enemies placed far off (-1) act with their special actions; the Brainien loses a
            // point of health so that its heal has something to restore.
            Unit brainien = Spawn(gc, EnemyController.EnemyType.Brainien, -1);
            brainien.health--;
            Unit torgon = Spawn(gc, EnemyController.EnemyType.Torgon, -1), sniper = Spawn(gc, EnemyController.EnemyType.TorSniper, -1);
            Unit bruton = Spawn(gc, EnemyController.EnemyType.Bruton, -1);
            // The Sapper is placed within 3 units of some marine so that its blast can reach one.
            Unit sapper = Spawn(gc, EnemyController.EnemyType.Sapper, Tile(gc, n => gc.units[0].Any(m => Dist(n, m) < 3f)).idx);
            int[] health = gc.units[0].Select(m => m.health).ToArray();
            int armour = bruton.GetComponent<UnitClass>().armorRating;
            Unit[] specials = { brainien, torgon, sniper, bruton, sapper };
            int[] places = specials.Select(e => e.mapIndex).ToArray();

            // The four rolls come one after another: heal (0..20), jam (0..10), aim (0..15), armour (0..10).
            int seed = Enumerable.Range(0, 100000).First(s =>
            {
                Random.InitState(s);
                return Random.Range(0, 100) <= 20 && Random.Range(0, 100) <= 10 && Random.Range(0, 100) <= 15 && Random.Range(0, 100) <= 10;
            });
            Random.InitState(seed);
            // The turn is flipped by hand and EnemyTurn is called directly, so no other Random
            // draw comes between the seeding and the rolls.
            gc.isPlayerTurn = false;
            gc.EnemyTurn();

            Assert.Equal(brainien.GetComponent<UnitClass>().maximumHealth, brainien.health);
            // Armouring up adds 4 to the Bruton's armour.
            Assert.Equal(armour + 4, bruton.GetComponent<UnitClass>().armorRating);
            // No special enemy changed its tile, so the special action took the place of moving as
            // well.
            Assert.Equal(places, specials.Select(e => e.mapIndex));
            foreach (string said in new[] { "heals itself!", "clears jammed weapon!", "takes aim!", "armors up!", "cackles maniacally!" })
                Assert.Contains(game.Log, l => l.EndsWith(said));
            // Some marine within 3.5 units of the Sapper has lost health, compared against its own
            // health from before the turn.
            Assert.Contains(gc.units[0], m => Vector3.Distance(m.transform.position, sapper.transform.position) <= 3.5f && m.health < health[gc.units[0].IndexOf(m)]);
            game.Run("wait 1");
            Assert.True(gc.isPlayerTurn);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void TurnEventActsAndPausesTheGameUntilItsPopupIsClosed()
    {
        using (TestGame game = Field(out GameController gc))
        {
            int[] moves = gc.units[0].Concat(gc.units[1]).Select(u => u.currMoves).ToArray();
            // The first seed whose first Range(0, 5) draw equals GravityWell's index makes
            // SetRandomTurnEvent, after reseeding, pick that event.
            int seed = Enumerable.Range(0, 1000).First(s => { Random.InitState(s); return Random.Range(0, 5) == (int)GameController.TurnEvents.GravityWell; });
            Random.InitState(seed);
            gc.SetRandomTurnEvent();

            // Every marine and enemy loses 2 moves, floored at 0: 4 becomes 2 and 1 becomes 0.
            Assert.Equal(moves.Select(m => Mathf.Max(0, m - 2)), gc.units[0].Concat(gc.units[1]).Select(u => u.currMoves));
            Assert.Contains("Gravity Well", gc.popupText.text);
            float time = Time.time;
            game.Run("wait 2");
            // Time.time standing still over two seconds shows that the game is paused while the
            // popup is open.
            Assert.Equal(time, Time.time);
            game.Run("click ClosePopupButton", "wait 1");
            Assert.False(gc.popupMessageBox.activeSelf);
            // Closing the popup hides it and lets time run again.
            Assert.True(Time.time > time);
        }
    }
}
