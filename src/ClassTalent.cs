/*
 * Holds one talent slot of a marine (whether it is taken, which talent it is, which object owns
 * it) and, through UseTalent, applies an active talent's effect just before a shot. UseTalent
 * reads the summed values from TalentManager.GetTalentModifiers. It then raises the owner's
 * next-shot fields or changes the target's stats, and announces the result through the
 * GameController's dialogue manager. attacksAtLastUse is shared with TalentManager, which sets it
 * back to -1 on each new player turn. It is written here only when an effect actually happened.
 */
using System.Text.RegularExpressions;
using UnityEngine;

[System.Serializable]
public class ClassTalent
{
    /// <summary>
    /// TalentManager.GetTalentModifiers reads only this flag; it works out the talent from the slot
    /// and class, not from the talent field.
    /// </summary>
    public bool talentTaken;
    public TalentManager.MarineTalents talent;
    public GameObject owner;
    // Owner's Attack count when the talent was last used; a new use waits for an attack to be spent or for the
    // next player turn (TalentManager resets it), so the effect cannot be stacked without shooting.
    [System.NonSerialized] public int attacksAtLastUse = -1;

    public void SetTalent(GameObject owner, TalentManager.MarineTalents talent, bool taken)
    {
        this.owner = owner;
        this.talent = talent;
        talentTaken = taken;
    }

    /// <summary>
    /// Fires an active talent ahead of the directed shot GameController makes right after. Active talents are the
    /// ones whose description is about the marine's ranged attack; each applies its stated value from
    /// TalentManager.GetTalentModifiers, on the target or on the next attack of the owner. The owner needs an
    /// Attack left. Passive talents (the rest) act through the modifier array alone, so nothing happens here.
    /// </summary>
    public void UseTalent(GameObject target)
    {
        Unit ownerUnit = owner != null ? owner.GetComponent<Unit>() : null;
        UnitClass ownerClass = owner != null ? owner.GetComponent<UnitClass>() : null;
        // Example: with 2 Attacks left a use stores 2, so a second call at 2 returns here; once
        // currAttacks is no longer 2 (say 1), a new use is allowed.
        if (!talentTaken || ownerUnit == null || ownerClass == null || ownerUnit.currAttacks <= 0 ||
            ownerUnit.currAttacks == attacksAtLastUse)
        {
            return;
        }

        // Indexed by TalentClass.Modifiers; entries for talents not taken are 0.
        int[] m = TalentManager.GetTalentModifiers(ownerUnit);
        // A target equal to the owner counts as no target.
        Unit targetUnit = target != null && target != owner ? target.GetComponent<Unit>() : null;
        UnitClass targetClass = targetUnit != null ? targetUnit.GetComponent<UnitClass>() : null;
        // Target-based cases do nothing without a living target with both components, which leaves
        // effect null.
        bool hasTarget = targetUnit != null && targetClass != null && targetUnit.health > 0;
        // The GameController supplies the subtarget mode and the dialogue manager used at the end.
        GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        bool centerMass = gc.subtargetMode == GameController.SubtargetMode.CenterMass;
        // Stays null when nothing was applied; only a non-null effect marks the talent as used.
        string effect = null;
        int value;

        switch (talent)
        {
            case TalentManager.MarineTalents.Scoped:
                // With Scoped taken this is 15, so nextHitChance rises by 15.
                value = m[(int)TalentClass.Modifiers.HitChanceBonus];
                ownerClass.nextHitChance += value;
                effect = "+" + value + "% chance to hit!";
                break;
            case TalentManager.MarineTalents.MassFire:
                value = m[(int)TalentClass.Modifiers.CenterMassAccuracyBonus];
                // Outside Center Mass this case changes nothing and the talent stays usable.
                if (centerMass)
                {
                    ownerClass.nextHitChance += value;
                    effect = "+" + value + "% chance to hit at Center Mass!";
                }
                break;
            case TalentManager.MarineTalents.BrainDrain:
                // "Massive damage" = a certain critical hit on the next attack.
                if (!centerMass && Random.Range(0, 100) < m[(int)TalentClass.Modifiers.HeadshotMassiveDamageChance])
                {
                    // Random.Range(0, 100) gives 0..99, so with 15 the roll succeeds on 15 of 100
                    // values; a failed roll leaves effect null, so the talent can be tried again
                    // at the same attack count.
                    ownerClass.nextCritChance += 100;
                    effect = "Massive headshot damage incoming!";
                }
                break;
            case TalentManager.MarineTalents.ServoBooster:
                // With ServoBooster taken this is 1, so the owner gets one Action.
                value = m[(int)TalentClass.Modifiers.ActionPerAttack];
                ownerUnit.ModAction(value);
                effect = "+" + value + " Action!";
                break;
            case TalentManager.MarineTalents.FlakCannon:
                // The three armor talents store negative values (-1, -2, -4), so the target loses
                // armor and the text reads, for example, "Target -1 Armor!".
                effect = ModTargetArmor(hasTarget, targetClass, m[(int)TalentClass.Modifiers.ArmorPenetration]);
                break;
            case TalentManager.MarineTalents.SmelterRounds:
                effect = ModTargetArmor(hasTarget, targetClass, m[(int)TalentClass.Modifiers.ArmorDestruction]);
                break;
            case TalentManager.MarineTalents.PointBlank:
                effect = ModTargetArmor(hasTarget, targetClass, m[(int)TalentClass.Modifiers.ArmorShred]);
                break;
            case TalentManager.MarineTalents.Pincer:
                if (hasTarget)
                {
                    value = m[(int)TalentClass.Modifiers.TargetActionReduction];
                    // The stored value is -1, so this removes one Action from the target.
                    targetUnit.ModAction(value);
                    effect = "Target " + value + " Action!";
                }
                break;
            case TalentManager.MarineTalents.SharkRounds:
                if (hasTarget)
                {
                    value = m[(int)TalentClass.Modifiers.MaxHealthReduction];
                    // Maximum health never drops below 1. For example, max 5 and health 5 become
                    // max 4 and health 4, while a max of 1 stays 1.
                    targetClass.maximumHealth = Mathf.Max(1, targetClass.maximumHealth + value);
                    if (targetUnit.health > targetClass.maximumHealth)
                    {
                        targetUnit.SetHealth(targetClass.maximumHealth);
                    }
                    effect = "Target " + value + " Max Health!";
                }
                break;
            case TalentManager.MarineTalents.StunShots:
                // The bonus damage never kills by itself; the shot that follows does (and scores the kill).
                if (hasTarget && targetClass.isRobot && targetUnit.health > 1)
                {
                    // Capped at health - 1. For example, health 2 with a bonus of 2 takes only 1
                    // damage and leaves the target at 1.
                    value = Mathf.Min(m[(int)TalentClass.Modifiers.MechanicalDamageBonus], targetUnit.health - 1);
                    targetUnit.ModHealth(-value);
                    targetUnit.TriggerMarineDamageDialogue(value, 0);
                    effect = "+" + value + " damage against the machine!";
                }
                break;
            case TalentManager.MarineTalents.SuppressingFire:
                // Needs an EnemyController on the target and a TalentManager on the owner. The
                // positive value (20) is subtracted there and recorded so it can be given back.
                EnemyController enemy = hasTarget ? targetUnit.GetComponent<EnemyController>() : null;
                TalentManager tm = owner.GetComponent<TalentManager>();
                if (enemy != null && tm != null)
                {
                    value = m[(int)TalentClass.Modifiers.TargetAccuracyReduction];
                    tm.SuppressEnemyAccuracy(enemy, value);
                    effect = "Target accuracy -" + value + "% until the next turn!";
                }
                break;
            case TalentManager.MarineTalents.ShotgunSurgeon:
                if (hasTarget && centerMass)
                {
                    value = m[(int)TalentClass.Modifiers.CenterMassStatPenalty];
                    // Random.Range(0, 3) returns 0, 1 or 2, picking Action, Attack or Armor with
                    // equal odds; value is positive, so it is negated here.
                    switch (Random.Range(0, 3))
                    {
                        case 0:
                            targetUnit.ModAction(-value);
                            effect = "Target -" + value + " Action!";
                            break;
                        case 1:
                            targetUnit.ModAttack(-value);
                            effect = "Target -" + value + " Attack!";
                            break;
                        default:
                            targetClass.ModArmor(-value);
                            effect = "Target -" + value + " Armor!";
                            break;
                    }
                }
                break;
        }

        if (effect != null)
        {
            // Recording the current count blocks a repeat use until that count changes.
            attacksAtLastUse = ownerUnit.currAttacks;
            // The regex puts a space between a lowercase and an uppercase letter, so "BrainDrain"
            // becomes "Brain Drain".
            string talentName = Regex.Replace(talent.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
            gc.dm.UpdateDialogue(owner.transform, "<color=cyan>" + talentName + "</color>: " + effect);
        }
    }

    /// <summary>
    /// Adds amount to the target's armor as given (the talent values are negative). Returns null
    /// without a target, so the caller records no use.
    /// </summary>
    static string ModTargetArmor(bool hasTarget, UnitClass targetClass, int amount)
    {
        if (!hasTarget)
        {
            return null;
        }
        targetClass.ModArmor(amount);
        return "Target " + amount + " Armor!";
    }
}
