/*
 * Keeps a marine's eight talent slots, maps a slot and a class to a MarineTalents value, and sums
 * the stated values of the taken talents into a modifier array. ClassTalent.UseTalent reads
 * GetTalentModifiers and calls SuppressEnemyAccuracy. Update watches GameController.isPlayerTurn,
 * and on the first player-turn frame after an enemy turn it restores the recorded enemy accuracy
 * and resets every slot's attacksAtLastUse. The mapping from slot to talent is arithmetic on the
 * enum order. Reordering the enum therefore changes which talent each saved slot means and which
 * modifiers it adds.
 */
using System.Collections.Generic;
using UnityEngine;
using M = TalentClass.Modifiers;

public class TalentManager : MonoBehaviour
{
    // 0 = none; then eight per class in class order, each block in slot order tier 1 left/right .. tier 4 left/right,
    // so a talent's value is slot (1..8) + 8 * (int)Unit.MarineClass (CharacterSheetHandler.AssignTalentToMarine).
    public enum MarineTalents
    {
        None,
        FlakCannon, ArmoredFaceplate, FieldMedic, SmelterRounds, LaserLeader, DeflectorShield, ShotgunSurgeon, ImproviseAndAdapt,
        Scoped, SecondSkin, Jinx, Stealthy, Penetrator, Mobility, BrainDrain, Vigilance,
        Pincer, AblativeArmor, FragIt, WingIt, Boomer, HardenedShell, Chainsplosion, SmartBombs,
        PointBlank, Hulk, PassTheAmmunition, SharkRounds, SuppressingFire, MassFire, KillerInstinct, Sentry,
        ServoBooster, StunShots, SandsOfTime, ControlledBursts, VisorTech, WiredReflexes, EmergencyStim, TargetPainting
    }

    /// <summary>
    /// The number of slots per marine and also the size of each class block in MarineTalents.
    /// </summary>
    public const int talentSlots = 8;

    // Index 0-7 = tiers 11, 12, 21, 22, 31, 32, 41, 42.
    public List<ClassTalent> talentList = NewTalentList();

    // Enemy accuracy taken by Suppressing Fire, given back once an enemy turn has passed.
    List<EnemyController> suppressedEnemies = new List<EnemyController>();
    /// <summary>
    /// Matches suppressedEnemies index for index; an enemy suppressed twice appears twice, so both
    /// amounts come back.
    /// </summary>
    List<int> suppressedAmounts = new List<int>();
    /// <summary>
    /// Set on any frame outside the player turn; it lets the restore happen once per enemy turn.
    /// </summary>
    bool enemyTurnSeen;
    GameController gc;

    /// <summary>
    /// Gives each marine eight separate empty slots.
    /// </summary>
    static List<ClassTalent> NewTalentList()
    {
        List<ClassTalent> list = new List<ClassTalent>();
        for (int i = 0; i < talentSlots; i++)
        {
            list.Add(new ClassTalent());
        }
        return list;
    }

    public static MarineTalents GetTalentForSlot(int slot, int marineClass)
    {
        // Out-of-range input gives None, including the -1 used when the object has no Unit.
        if (slot < 0 || slot >= talentSlots || marineClass < 0 || marineClass > (int)Unit.MarineClass.Engineer)
        {
            return MarineTalents.None;
        }
        // Example: slot 6 (tier 4, left) with class value 1 gives 6 + 1 + 8 = 15, which is
        // BrainDrain.
        return (MarineTalents)(slot + 1 + talentSlots * marineClass);
    }

    // Index in talentList of the talent taken in tier 1..4, or -1 when that tier has none.
    public int GetIndexOfTalentSlot1()
    {
        return GetIndexOfTalentSlot(1);
    }

    public int GetIndexOfTalentSlot2()
    {
        return GetIndexOfTalentSlot(2);
    }

    public int GetIndexOfTalentSlot3()
    {
        return GetIndexOfTalentSlot(3);
    }

    public int GetIndexOfTalentSlot4()
    {
        return GetIndexOfTalentSlot(4);
    }

    /// <summary>
    /// Checks only the two slots of the tier and returns the first one taken, so the left slot wins
    /// if both are marked.
    /// </summary>
    int GetIndexOfTalentSlot(int tier)
    {
        // Loaded marines only get talentTaken, so owner and talent are filled in from the slot and the class here.
        Unit unit = GetComponent<Unit>();
        for (int i = 0; i < talentList.Count && i < talentSlots; i++)
        {
            talentList[i].owner = gameObject;
            talentList[i].talent = GetTalentForSlot(i, unit != null ? unit.marineClass : -1);
        }
        // For example, tier 2 checks indexes 2 and 3, and tier 4 checks 6 and 7.
        for (int i = 2 * tier - 2; i < 2 * tier && i < talentList.Count; i++)
        {
            if (talentList[i].talentTaken)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The modifier array (indexed by TalentClass.Modifiers) summed over the talents the unit has taken, with the
    /// values the character sheet descriptions state. A unit without talents gets all zeros.
    /// </summary>
    public static int[] GetTalentModifiers(Unit unit)
    {
        // Sized by TalentClass.modifierCount and starting at all zeros.
        int[] modifiers = new int[TalentClass.modifierCount];
        TalentManager tm = unit != null ? unit.GetComponent<TalentManager>() : null;
        if (tm == null)
        {
            return modifiers;
        }
        for (int i = 0; i < tm.talentList.Count && i < talentSlots; i++)
        {
            if (tm.talentList[i].talentTaken)
            {
                // Uses the slot and the class rather than the stored talent field, so marines
                // whose talent field was never filled in still count.
                AddTalentModifiers(modifiers, GetTalentForSlot(i, unit.marineClass));
            }
        }
        return modifiers;
    }

    static void AddTalentModifiers(int[] m, MarineTalents talent)
    {
        // Negative values are reductions that UseTalent applies to a target; None and any value
        // not listed add nothing.
        switch (talent)
        {
            case MarineTalents.FlakCannon: m[(int)M.ArmorPenetration] += -1; break;
            case MarineTalents.ArmoredFaceplate: m[(int)M.HeadshotDamageReduction] += 2; break;
            case MarineTalents.FieldMedic: m[(int)M.MedkitBonus] += 3; break;
            case MarineTalents.SmelterRounds: m[(int)M.ArmorDestruction] += -2; break;
            case MarineTalents.LaserLeader: m[(int)M.LaserDamageBonus] += 3; break;
            case MarineTalents.DeflectorShield: m[(int)M.ThermalResistance] += 1; break;
            case MarineTalents.ShotgunSurgeon: m[(int)M.CenterMassStatPenalty] += 1; break;
            case MarineTalents.ImproviseAndAdapt: m[(int)M.ImproviseAndAdapt] += 1; break;

            case MarineTalents.Scoped: m[(int)M.HitChanceBonus] += 15; break;
            case MarineTalents.SecondSkin: m[(int)M.Plating] += 2; break;
            case MarineTalents.Jinx: m[(int)M.CursedDiceHitBonus] += 50; break;
            case MarineTalents.Stealthy: m[(int)M.Evasion] += 20; m[(int)M.ThreatReduction] += 1; break;
            case MarineTalents.Penetrator: m[(int)M.HeadshotCritDamageBonus] += 5; break;
            case MarineTalents.Mobility: m[(int)M.MeleeDamageImmunity] += 1; break;
            case MarineTalents.BrainDrain: m[(int)M.HeadshotMassiveDamageChance] += 15; break;
            // Guard mitigation is 1 + Redoubt, so 2 makes it 3.
            case MarineTalents.Vigilance: m[(int)M.Redoubt] += 2; break;

            case MarineTalents.Pincer: m[(int)M.TargetActionReduction] += -1; break;
            case MarineTalents.AblativeArmor: m[(int)M.CritImmunity] += 2; break;
            case MarineTalents.FragIt: m[(int)M.FragBonus] += 2; break;
            case MarineTalents.WingIt: m[(int)M.WingItChance] += 40; break;
            case MarineTalents.Boomer: m[(int)M.SplashRadiusBonus] += 1; break;
            case MarineTalents.HardenedShell: m[(int)M.HardenedExoshell] += 2; m[(int)M.HardenedExoshellMax] += 4; break;
            case MarineTalents.Chainsplosion: m[(int)M.ChainExplosions] += 1; break;
            case MarineTalents.SmartBombs: m[(int)M.FriendlySplashImmunity] += 1; break;

            case MarineTalents.PointBlank: m[(int)M.ArmorShred] += -4; break;
            case MarineTalents.Hulk: m[(int)M.MeleeDamageBonus] += 2; break;
            case MarineTalents.PassTheAmmunition: m[(int)M.AmmoCrateDoubled] += 1; break;
            case MarineTalents.SharkRounds: m[(int)M.MaxHealthReduction] += -1; break;
            case MarineTalents.SuppressingFire: m[(int)M.TargetAccuracyReduction] += 20; break;
            case MarineTalents.MassFire: m[(int)M.CenterMassAccuracyBonus] += 50; break;
            case MarineTalents.KillerInstinct: m[(int)M.DoorOpenAttackBonus] += 2; break;
            case MarineTalents.Sentry: m[(int)M.CounterFire] += 1; break;

            case MarineTalents.ServoBooster: m[(int)M.ActionPerAttack] += 1; break;
            case MarineTalents.StunShots: m[(int)M.MechanicalDamageBonus] += 2; break;
            // Hourglass gives enemies 2 + this Action, so -1 leaves +1.
            case MarineTalents.SandsOfTime: m[(int)M.HourglassEnemyAction] += -1; break;
            case MarineTalents.ControlledBursts: m[(int)M.LowAmmoPenaltyImmunity] += 1; break;
            case MarineTalents.VisorTech: m[(int)M.RangeBonus] += 3; m[(int)M.SightRangeBonus] += 3; break;
            case MarineTalents.WiredReflexes: m[(int)M.Evasion] += 20; break;
            case MarineTalents.EmergencyStim: m[(int)M.EmergencyStimHealth] += 4; break;
            case MarineTalents.TargetPainting: m[(int)M.TargetPainting] += 1; break;
        }
    }

    public void SuppressEnemyAccuracy(EnemyController enemy, int amount)
    {
        // The accuracy drops at once; the pair is recorded so Update can add the same amount back.
        enemy.weaponAccuracy -= amount;
        suppressedEnemies.Add(enemy);
        suppressedAmounts.Add(amount);
    }

    // When a player turn begins after an enemy turn: suppressed accuracy comes back and active talents may be used
    // again.
    void Update()
    {
        // The GameController is looked up once and cached; without GAME_MAIN, nothing is restored
        // or reset.
        if (gc == null)
        {
            GameObject gameMain = GameObject.Find("GAME_MAIN");
            gc = gameMain != null ? gameMain.GetComponent<GameController>() : null;
            if (gc == null)
            {
                return;
            }
        }
        if (!gc.isPlayerTurn)
        {
            enemyTurnSeen = true;
            return;
        }
        if (!enemyTurnSeen)
        {
            return;
        }
        // Cleared first, so the block below runs only once per enemy turn.
        enemyTurnSeen = false;
        for (int i = 0; i < suppressedEnemies.Count; i++)
        {
            // Destroyed enemies compare equal to null in Unity and are skipped; their amounts are
            // dropped with the clear.
            if (suppressedEnemies[i] != null)
            {
                suppressedEnemies[i].weaponAccuracy += suppressedAmounts[i];
            }
        }
        suppressedEnemies.Clear();
        suppressedAmounts.Clear();
        foreach (ClassTalent ct in talentList)
        {
            // -1 never equals a real attack count, so each active talent can be used again this
            // turn.
            ct.attacksAtLastUse = -1;
        }
    }
}
