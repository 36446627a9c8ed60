using System.Collections.Generic;
using UnityEngine;

public class UnitClass : MonoBehaviour
{
    // Saved as int, so this order is the save format (the order every UnitAbilities switch uses).
    public enum UnitAbilities
    {
        Null, BasicAttack, AdrenalShot, Medkit, SecurityReset, AmmoCrate, FragBomb, FlashBomb, SmokeGrenade, AcidBomb,
        ArmorPlating, TorberryReserve, RoboLube, TacticsManual, LeadershipWhitepaper, Medstim, AtomPort, AlienPDA,
        MatrixJack, AlienSerum, NaniteSlurry, Hourglass, Multipass, SpaceStrike, Flamethrower, RocketLauncher,
        GravityBomb, Lasershot, MarineBeacon, MercenaryBeacon, RobotBeacon, AlienBeacon, LuckyDice, CursedDice,
        NanasGlasses, RhamanRay, BabhasBasket, BooseBomb, JozheesHandbook, AmmaalsPetal, ShohoniesNectar,
        KUPRIPetriDish, YusBeaker, KimsTheorem, MaPeisBlackHole, SpaceAvocado
    }

    // Abilities whose effect in UnitAbilities does more than print a line. Null, BasicAttack and SpaceStrike have
    // no effect there, and the placeholders (Flamethrower, beacons other than the marine one, ...) only talk.
    static UnitAbilities[] randomAbilityPool =
    {
        UnitAbilities.AdrenalShot, UnitAbilities.Medkit, UnitAbilities.SecurityReset, UnitAbilities.AmmoCrate,
        UnitAbilities.FragBomb, UnitAbilities.FlashBomb, UnitAbilities.SmokeGrenade, UnitAbilities.AcidBomb,
        UnitAbilities.ArmorPlating, UnitAbilities.TorberryReserve, UnitAbilities.RoboLube, UnitAbilities.TacticsManual,
        UnitAbilities.LeadershipWhitepaper, UnitAbilities.Medstim, UnitAbilities.AtomPort, UnitAbilities.AlienPDA,
        UnitAbilities.MatrixJack, UnitAbilities.AlienSerum, UnitAbilities.NaniteSlurry, UnitAbilities.Hourglass,
        UnitAbilities.MarineBeacon, UnitAbilities.LuckyDice, UnitAbilities.CursedDice, UnitAbilities.NanasGlasses,
        UnitAbilities.BooseBomb, UnitAbilities.JozheesHandbook, UnitAbilities.AmmaalsPetal, UnitAbilities.ShohoniesNectar,
        UnitAbilities.MaPeisBlackHole, UnitAbilities.SpaceAvocado
    };

    // Titles by level; the commander is always "Commander".
    static string[] rankTitles = { "Private", "Corporal", "Sergeant", "Lieutenant", "Captain" };
    public const int maxLevel = 4;
    public const int experiencePerLevel = 3;

    public string className, portrait, givenName, surName, callsign, militaryRank;
    public int serialNumber, level, experience;
    public int maximumHealth = 4, maximumAction = 4, maximumAttacks = 1, armorRating;
    public int weaponDamageMod, weaponCritDamageMod, weaponCritRangeMod, weaponAccuracyMod, weaponAmmoToFireMod;
    // Personality, 0..9 each (SaveManager.GenerateRandomMarine).
    public int aggression, initiative, empathy, confidence, will;
    // Bonuses for the next attack this turn, in percent.
    public int nextHitChance, nextCritChance;

    // Service counters and their medal ranks (0..3).
    public int promoted, speedy, assaulted, missed, lizEngland, meatshield, spotted, veteran, boarded, ammoHog,
        locked, hacked, lootMonger, hulked;
    public int promotedRank, speedyRank, assaultedRank, lizEnglandRank, meatshieldRank, veteranRank, ammoHogRank;
    public int humanDamageDealt, alienDamageDealt, robotDamageDealt, humanDamageTaken, alienDamageTaken, robotDamageTaken;

    public bool isCommander, isBoss, isAlien, isRobot;
    // Set by TriggerPersonalityEffects; while set, enemy hits on this marine deal 0 (EnemyController).
    public bool willTriggered;

    // Enemy state kept in the save.
    public int bossTier;
    public bool canSummon, isOnPlayerSide;
    public int turnsRemainingOnPlayerSide;
    public bool isChanneling;
    public int resurrections;
    public bool isLootPinata, hasDeathExplosion;

    public UnitAbilities[] unitAbilities = new UnitAbilities[3];
    // SaveManager.LoadMarineData skips exactly 39 marineAction lines, so this size is part of the save format.
    public int unitActionSize = 39;
    public bool[] unitActions = new bool[39];

    public string GetClassName()
    {
        return className;
    }

    public string GetRankTitle()
    {
        return isCommander ? "Commander" : rankTitles[Mathf.Clamp(level, 0, rankTitles.Length - 1)];
    }

    public string GetFullNameAndRank()
    {
        string rank = string.IsNullOrEmpty(militaryRank) ? GetRankTitle() : militaryRank;
        string quotedCallsign = string.IsNullOrEmpty(callsign) ? null : "\"" + callsign + "\"";
        List<string> parts = new List<string>();
        foreach (string part in new string[] { rank, givenName, quotedCallsign, surName })
        {
            if (!string.IsNullOrEmpty(part))
            {
                parts.Add(part.Trim());
            }
        }
        return string.Join(" ", parts.ToArray());
    }

    public void ModArmor(int amount)
    {
        armorRating = Mathf.Max(0, armorRating + amount);
        Unit unit = GetComponent<Unit>();
        if (unit != null)
        {
            unit.UpdateUnitInfoOverlay();
        }
    }

    public void ModMaxAttack(int amount)
    {
        maximumAttacks = Mathf.Max(0, maximumAttacks + amount);
    }

    public void IncreaseAmmoHog(int amount)
    {
        ammoHog += amount;
        ammoHogRank = GetCounterRank(ammoHog, 100);
    }

    public void IncreaseLizEngland(int amount)
    {
        lizEngland += amount;
        lizEnglandRank = GetCounterRank(lizEngland, 5);
    }

    public void IncreaseMeatshield(int amount)
    {
        meatshield += amount;
        meatshieldRank = GetCounterRank(meatshield, 5);
    }

    /// <summary>
    /// One call per level won. Each point is also experience: every experiencePerLevel points raise the level
    /// (up to maxLevel, which unlocks the four talent tiers on the character sheet) and count as a promotion.
    /// </summary>
    public void IncreaseVeteran(int amount)
    {
        veteran += amount;
        veteranRank = GetCounterRank(veteran, experiencePerLevel);
        experience += amount;
        int newLevel = Mathf.Min(maxLevel, experience / experiencePerLevel);
        if (newLevel > level)
        {
            promoted += newLevel - level;
            promotedRank = GetCounterRank(promoted, 1);
            level = newLevel;
            militaryRank = GetRankTitle();
        }
    }

    // Medal rank of a counter: 1 at firstTier, 2 at 5x, 3 at 25x.
    static int GetCounterRank(int count, int firstTier)
    {
        if (count >= firstTier * 25) return 3;
        if (count >= firstTier * 5) return 2;
        return count >= firstTier ? 1 : 0;
    }

    public void SetRandomAbilities()
    {
        if (unitAbilities == null || unitAbilities.Length < 3)
        {
            unitAbilities = new UnitAbilities[3];
        }
        List<UnitAbilities> pool = new List<UnitAbilities>(randomAbilityPool);
        for (int i = 0; i < unitAbilities.Length; i++)
        {
            int pick = Random.Range(0, pool.Count);
            unitAbilities[i] = pool[pick];
            pool.RemoveAt(pick);
        }
    }

    public UnitAbilities GetUnitAbilitySlotType(int slot)
    {
        if (unitAbilities == null || slot < 0 || slot >= unitAbilities.Length)
        {
            return UnitAbilities.Null;
        }
        return unitAbilities[slot];
    }

    public void ClearUnitAbilitySlot(int slot)
    {
        if (unitAbilities != null && slot >= 0 && slot < unitAbilities.Length)
        {
            unitAbilities[slot] = UnitAbilities.Null;
        }
    }

    /// <summary>
    /// Runs for every marine at the start of the player turn. The "next attack this turn" bonuses of the last turn
    /// lapse, then each personality stat (0..9) gives a chance of stat*5 % (will: stat*2 %) at its effect:
    /// initiative +1 Action, aggression +25 % crit chance and confidence +15 % hit chance for the next attack,
    /// empathy heals the most wounded squadmate by 1, will makes enemy hits deal 0 until the next player turn.
    /// </summary>
    public void TriggerPersonalityEffects()
    {
        Unit unit = GetComponent<Unit>();
        nextHitChance = 0;
        nextCritChance = 0;
        willTriggered = false;
        if (unit == null || unit.playerUnitIsDead || unit.health <= 0)
        {
            return;
        }

        if (Random.Range(0, 100) < initiative * 5)
        {
            unit.ModAction(1);
            unit.TriggerMarineCustomDialogue(gameObject, "Initiative: +1 Action!", true);
        }
        if (Random.Range(0, 100) < aggression * 5)
        {
            nextCritChance += 25;
            unit.TriggerMarineCustomDialogue(gameObject, "Aggression: +25% crit chance!", true);
        }
        if (Random.Range(0, 100) < confidence * 5)
        {
            nextHitChance += 15;
            unit.TriggerMarineCustomDialogue(gameObject, "Confidence: +15% hit chance!", true);
        }
        if (Random.Range(0, 100) < empathy * 5)
        {
            Unit patient = GetMostWoundedSquadmate(unit);
            if (patient != null)
            {
                patient.ModHealth(1);
                unit.TriggerMarineCustomDialogue(gameObject, "Empathy: patched up a squadmate, +1 Health!", true);
            }
        }
        if (Random.Range(0, 100) < will * 2)
        {
            willTriggered = true;
            unit.TriggerMarineCustomDialogue(gameObject, "Will: steeled against the next assault!", true);
        }
    }

    Unit GetMostWoundedSquadmate(Unit self)
    {
        GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        Unit best = null;
        int bestMissing = 0;
        foreach (Unit u in gc.units[Constants.PLAYER])
        {
            UnitClass uc = u != null ? u.GetComponent<UnitClass>() : null;
            if (u == null || u == self || uc == null || u.playerUnitIsDead || u.health <= 0)
            {
                continue;
            }
            int missing = uc.maximumHealth - u.health;
            if (missing > bestMissing)
            {
                best = u;
                bestMissing = missing;
            }
        }
        return best;
    }

    /// <summary>
    /// Readies a freshly recruited marine (SaveManager.SpawnMarine): class name from the Unit's class, rank title
    /// from its level, a surname when it has none, three random abilities when it has none, and cleared per-turn
    /// state and action flags. The caller then fills health, action and attacks to their maximums.
    /// </summary>
    public void InitializeUnitState()
    {
        Unit unit = GetComponent<Unit>();
        if (unit != null && unit.marineClass >= 0 && unit.marineClass <= (int)Unit.MarineClass.Engineer)
        {
            className = ((Unit.MarineClass)unit.marineClass).ToString();
        }
        if (string.IsNullOrEmpty(militaryRank))
        {
            militaryRank = GetRankTitle();
        }
        if (string.IsNullOrEmpty(surName))
        {
            SaveManager sm = GameObject.Find("_SaveManager").GetComponent<SaveManager>();
            if (sm.surnamesList != null && sm.surnamesList.Length > 0)
            {
                surName = sm.GetRandomSurName().Trim();
            }
        }
        bool hasAbility = false;
        for (int i = 0; unitAbilities != null && i < unitAbilities.Length; i++)
        {
            hasAbility |= unitAbilities[i] != UnitAbilities.Null;
        }
        if (!hasAbility)
        {
            SetRandomAbilities();
        }
        unitActions = new bool[unitActionSize];
        nextHitChance = 0;
        nextCritChance = 0;
        willTriggered = false;
    }
}
