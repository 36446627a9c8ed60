/*
 * Resolves the consumable and ship abilities that a selected unit holds in its three action-bar
 * slots, and supplies the name, description and cost text shown for each ability. A slot button
 * passes its index to a shared handler. That handler checks the marine-beacon roster limit, pays
 * the cost by parsing the cost text back into Action and Attack numbers, runs the matching effect
 * through a switch, empties the slot, then refreshes tiles and tooltips. The effects work on the
 * GameController's selected unit and the unit lists it holds, and report back through its dialogue
 * manager. Start must have run before any ability is triggered, because that is where the
 * GameController and GAME_MAIN references are found.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The only values kept between calls are the cached controllers, the last computed costs and a
/// save manager that is found on first need.
/// </summary>
public class UnitAbilities : MonoBehaviour
{
    /// <summary>
    /// Both controllers are read from the scene object named GAME_MAIN in Start, and nearly every
    /// effect below goes through gc.selectedUnit.
    /// </summary>
    private GameController gc;
    private GAME_MAIN gm;

    //ability use variables
    private bool hasEnoughAction, hasEnoughAttack;
    /// <summary>
    /// DeductUnitAbilityCost overwrites these scratch values on every call and nothing else reads
    /// them, so they mean nothing between ability uses.
    /// </summary>
    private int actionCost, attackCost;

    /// <summary>
    /// This stays null until the first Marine Beacon is used; it is then found by name once and
    /// reused for later beacons.
    /// </summary>
    private SaveManager sm;

    void Start()
    {
        // Both lookups search by name for the same object. If that object is missing, Find returns
        // null and the GetComponent call throws, so the controllers are never set.
        gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        // The GameController provides units, selection, dialogue and tile refresh. GAME_MAIN
        // provides score, credits, ship ammo and the action-bar tooltips.
        gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
    }

    //onscreen trigger a unit ability
    public void TriggerUnitAbilitySlot1()
    {
        // These three public wrappers let parameterless UI events reach the shared handler. They
        // map buttons 1, 2 and 3 onto slot indices 0, 1 and 2.
        TriggerUnitAbilitySlot(0);
    }
    public void TriggerUnitAbilitySlot2()
    {
        TriggerUnitAbilitySlot(1);
    }
    public void TriggerUnitAbilitySlot3()
    {
        TriggerUnitAbilitySlot(2);
    }
    /// <summary>
    /// Assumes gc.selectedUnit is set and carries a UnitClass. The slot's ability type is read up
    /// to three times, and it must still be in the slot when TriggerUnitAbility runs.
    /// </summary>
    private void TriggerUnitAbilitySlot(int slot)
    {
        UnitClass uc = gc.selectedUnit.GetComponent<UnitClass>();
        // Costs are paid here before any effect runs. On failure the slot is kept and the unit
        // only gets a refusal message, as does a marine beacon on a full roster.
        if ((uc.GetUnitAbilitySlotType(slot) == UnitClass.UnitAbilities.MarineBeacon &&
            gc.units[Constants.PLAYER].Count >= GAME_MAIN.maxMarinesPerRoster) || !DeductUnitAbilityCost(uc.GetUnitAbilitySlotType(slot)))
        {
            // This is reached either through the roster check or through a failed cost check.
            // Because the || short-circuits, a Marine Beacon on a full roster never reaches
            // DeductUnitAbilityCost, so nothing is charged in that case.
            gc.dm.MarineCantUseSkillDialogue(gc.selectedUnit.transform, "Can't use ability!");
            
            return;
        }
        // The effect runs while the slot still holds the ability, so the switch sees the original
        // type rather than the cleared one.
        TriggerUnitAbility(uc.GetUnitAbilitySlotType(slot));
        // The slot is emptied only after a paid, resolved use; the refused path returns before
        // this line, so the item stays available.
        uc.ClearUnitAbilitySlot(slot);
        // Tiles are refreshed once after every successful use, after effects that may have changed
        // the unit's Action or moved it to another tile.
        gc.RefreshNearbyTileNodes();
        // Tooltips are rebuilt after the slot is cleared, so any tooltip built here sees the slot
        // already emptied.
        gm.RefreshActionBarTooltips();
    }




    //resolve a unit ability
    private void TriggerUnitAbility(UnitClass.UnitAbilities ua)
    {
        // The SkillsUsed score goes up by one before the switch, so it counts every ability routed
        // here, including values that have no case below.
        gm.ModScore(GAME_MAIN.PlayerScoreRatings.SkillsUsed, 1);

        // Null, BasicAttack and SpaceStrike have no case in this switch, so for them this call
        // only adds the score point. Every other listed value runs exactly one private effect
        // method.
        switch (ua)
        {
            /* TACTICAL */
            case UnitClass.UnitAbilities.AdrenalShot:
                UAAdrenalShot();
                break;
            case UnitClass.UnitAbilities.Medkit:
                UAMedkit();
                break;
            case UnitClass.UnitAbilities.SecurityReset:
                UASecurityReset();
                break;
            case UnitClass.UnitAbilities.AmmoCrate:
                UAAmmoCrate();
                break;
            case UnitClass.UnitAbilities.FragBomb:
                UAFragBomb();
                break;
            case UnitClass.UnitAbilities.FlashBomb:
                UAFlashBomb();
                break;
            case UnitClass.UnitAbilities.SmokeGrenade:
                UASmokeGrenade();
                break;
            case UnitClass.UnitAbilities.AcidBomb:
                UAAcidBomb();
                break;

            /* TORBERRY */
            case UnitClass.UnitAbilities.ArmorPlating:
                UAArmorPlating();
                break;
            case UnitClass.UnitAbilities.TorberryReserve:
                UATorberryReserve();
                break;
            case UnitClass.UnitAbilities.RoboLube:
                UARoboLube();
                break;
            case UnitClass.UnitAbilities.TacticsManual:
                UATacticsManual();
                break;
            case UnitClass.UnitAbilities.LeadershipWhitepaper:
                UALeadershipWhitepaper();
                break;
            
            /* MEDICAL */
            case UnitClass.UnitAbilities.Medstim:
                UAMedstim();
                break;
            case UnitClass.UnitAbilities.AtomPort:
                UAAtomport();
                break;
            
            /* PROHIBITED SUBJECT */
            case UnitClass.UnitAbilities.AlienPDA:
                UAAlienPDA();
                break;
            case UnitClass.UnitAbilities.MatrixJack:
                UAMatrixJack();
                break;
            case UnitClass.UnitAbilities.AlienSerum:
                UAAlienSerum();
                break;
            case UnitClass.UnitAbilities.NaniteSlurry:
                UANaniteSlurry();
                break;
            case UnitClass.UnitAbilities.Hourglass:
                UAHourglass();
                break;
            case UnitClass.UnitAbilities.Multipass:
                UAMultipass();
                break;

            //SHIP AUGMENT
            case UnitClass.UnitAbilities.Flamethrower:
                UAFlamethrower();
                break;
            case UnitClass.UnitAbilities.RocketLauncher:
                UARocketLauncher();
                break;
            case UnitClass.UnitAbilities.GravityBomb:
                UAGravityBomb();
                break;
            case UnitClass.UnitAbilities.Lasershot:
                UALasershot();
                break;
            case UnitClass.UnitAbilities.MarineBeacon:
                UAMarineBeacon();
                break;
            case UnitClass.UnitAbilities.MercenaryBeacon:
                UAMercenaryBeacon();
                break;
            case UnitClass.UnitAbilities.RobotBeacon:
                UARobotBeacon();
                break;
            case UnitClass.UnitAbilities.AlienBeacon:
                UAAlienBeacon();
                break;
            case UnitClass.UnitAbilities.LuckyDice:
                UALuckyDice();
                break;
            case UnitClass.UnitAbilities.CursedDice:
                UACursedDice();
                break;
            case UnitClass.UnitAbilities.NanasGlasses:
                UANanasGlasses();
                break;
            
            /* SUBSTORE */
            case UnitClass.UnitAbilities.RhamanRay:
                UARhamanRay();
                break;
            case UnitClass.UnitAbilities.BabhasBasket:
                UABabhasBasket();
                break;
            case UnitClass.UnitAbilities.BooseBomb:
                UABooseBomb();
                break;
            case UnitClass.UnitAbilities.JozheesHandbook:
                UAJozheesHandbook();
                break;
            case UnitClass.UnitAbilities.AmmaalsPetal:
                UAAmmaalsPetal();
                break;
            case UnitClass.UnitAbilities.ShohoniesNectar:
                UAShohoniesNectar();
                break;
            case UnitClass.UnitAbilities.KUPRIPetriDish:
                UAKUPRIPetriDish();
                break;
            case UnitClass.UnitAbilities.YusBeaker:
                UAYusBeaker();
                break;
            case UnitClass.UnitAbilities.KimsTheorem:
                UAKimsTheorem();
                break;
            case UnitClass.UnitAbilities.MaPeisBlackHole:
                UAMaPeisBlackHole();
                break;
            case UnitClass.UnitAbilities.SpaceAvocado:
                UASpaceAvocado();
                break;
        }
    }

    //retrieve a string describing an ability
    public string GetAbilityName(UnitClass.UnitAbilities unitAbility)
    {
        // Turns the enum identifier into display text by putting spaces at word boundaries; for
        // example, AdrenalShot becomes Adrenal Shot. Acronym handling is switched on because
        // identifiers such as KUPRIPetriDish start with a run of capitals.
        return AddSpacesToMultiWord(unitAbility.ToString(), true);
    }
    /// <summary>
    /// The input must be non-empty, because text[0] is read without a check. A space goes before an
    /// uppercase letter when the previous character is neither a space nor uppercase. With
    /// containsAcronyms, a space also goes before an uppercase letter that ends a run of capitals
    /// and is followed by a non-uppercase character.
    /// </summary>
    private string AddSpacesToMultiWord(string text, bool containsAcronyms)
    {
        // A capacity of twice the input length is an upper bound, because at most one space is
        // added per character.
        var newText = new System.Text.StringBuilder(text.Length * 2);
        newText.Append(text[0]);
        for (int i = 1; i < text.Length; i++)
        {
            if (char.IsUpper(text[i]))
            {
                if (text[i - 1] != ' ' && !char.IsUpper(text[i - 1]) ||
                    (containsAcronyms && char.IsUpper(text[i - 1]) &&
                     i < text.Length - 1 && !char.IsUpper(text[i + 1])))
                    newText.Append(' ');
            }
            newText.Append(text[i]);
        }
        return newText.ToString();
    }

    //retrieve a string describing an ability
    public string GetAbilityDescription(UnitClass.UnitAbilities unitAbility)
    {
        // Any enum member without a case below falls through and returns this empty string.
        string abilityDescription = string.Empty;
        switch (unitAbility)
        {
            case UnitClass.UnitAbilities.Null:
                abilityDescription = "Empty ability slot.";
                break;
            case UnitClass.UnitAbilities.BasicAttack:
                abilityDescription = "Targeted attack with this marine's primary weapon.";
                break;
            
            //TACTICAL
            case UnitClass.UnitAbilities.AdrenalShot:
                // Description text is display only, and nothing links it to the effect code. If a
                // number changes in an effect method, such as maxRestore in UAAdrenalShot, the
                // matching sentence here has to be edited by hand.
                abilityDescription = "Restores up to 3 Action.";
                break;
            case UnitClass.UnitAbilities.Medkit:
                abilityDescription = "Grants +3 Health.";
                break;
            case UnitClass.UnitAbilities.SecurityReset:
                abilityDescription = "Closes all doors in a 4 tile radius.";
                break;
            case UnitClass.UnitAbilities.AmmoCrate:
                abilityDescription = "Restores up to 20 Ammo.";
                break;
            case UnitClass.UnitAbilities.FragBomb:
                abilityDescription = "Drops a smart bomb that deals up to 3 damage to enemy units in a 2 tile radius.";
                break;
            case UnitClass.UnitAbilities.FlashBomb:
                abilityDescription = "Drops a smart bomb that strips up to 4 Action from enemy units in a 2 tile radius.";
                break;
            case UnitClass.UnitAbilities.SmokeGrenade:
                abilityDescription = "Drops a grenade that obscures units on all nearby tiles.";
                break;
            case UnitClass.UnitAbilities.AcidBomb:
                abilityDescription = "Drops a smart bomb that strips up to 2 Armor from enemy units in a 2 tile radius";
                break;
            
            //TORBERRY
            case UnitClass.UnitAbilities.ArmorPlating:
                abilityDescription = "Grants +2 Armor.";
                break;
            case UnitClass.UnitAbilities.TorberryReserve:
                abilityDescription = "A curious concoction of unknown origin.";
                break;
            case UnitClass.UnitAbilities.RoboLube:
                abilityDescription = "Increases sight range.";
                break;
            case UnitClass.UnitAbilities.TacticsManual:
                abilityDescription = "Grants +1 Attack.";
                break;
            case UnitClass.UnitAbilities.LeadershipWhitepaper:
                abilityDescription = "Grants +1 Empathy.";
                break;
            
            //MEDICAL
            case UnitClass.UnitAbilities.Medstim:
                abilityDescription = "Grants +5 Health and 20% chance to grant +1 Max Action.";
                break;
            case UnitClass.UnitAbilities.AtomPort:
                abilityDescription = "Teleports marine to a random location.";
                break;
            
            //PROHIBITED SUBSTANCE
            case UnitClass.UnitAbilities.AlienPDA:
                abilityDescription = "Confers a permanent +1 damage bonus against Alien units.";
                break;
            case UnitClass.UnitAbilities.MatrixJack:
                abilityDescription = "Confers a permanent +1 damage bonus against Robot units.";
                break;
            case UnitClass.UnitAbilities.AlienSerum:
                abilityDescription = "Inject for unknown results.";
                break;
            case UnitClass.UnitAbilities.NaniteSlurry:
                abilityDescription = "Inject for unknown results.";
                break;
            case UnitClass.UnitAbilities.Hourglass:
                abilityDescription = "Restores entire squad's Action but grants all enemies 2 Action.";
                break;
            case UnitClass.UnitAbilities.Multipass:
                abilityDescription = "Activates Robot and Alien systems.";
                break;

            //SHIP AUGMENTS
            case UnitClass.UnitAbilities.SpaceStrike:
                abilityDescription = "Calls down a space strike at the targeted location.";
                break;
            case UnitClass.UnitAbilities.Flamethrower:
                abilityDescription = "Area denial fire, single use weapon.";
                break;
            case UnitClass.UnitAbilities.RocketLauncher:
                abilityDescription = "Long range explosive, single use weapon.";
                break;
            case UnitClass.UnitAbilities.GravityBomb:
                abilityDescription = "Gravity distortion, single use weapon.";
                break;
            case UnitClass.UnitAbilities.Lasershot:
                abilityDescription = "Penetrating laser cannon, single use weapon.";
                break;
            case UnitClass.UnitAbilities.MarineBeacon:
                // The roster limit comes from GAME_MAIN.maxMarinesPerRoster, the same constant
                // TriggerUnitAbilitySlot checks, so the text always quotes the limit that is
                // actually enforced.
                abilityDescription = "Warps in a friendly marine unit (requires fewer than " + GAME_MAIN.maxMarinesPerRoster + " marines).";
                break;
            case UnitClass.UnitAbilities.MercenaryBeacon:
                abilityDescription = "Warps in a friendly mercenary unit.";
                break;
            case UnitClass.UnitAbilities.RobotBeacon:
                abilityDescription = "Warps in a hostile robot unit.";
                break;
            case UnitClass.UnitAbilities.AlienBeacon:
                abilityDescription = "Warps in a hostile alien unit.";
                break;
            case UnitClass.UnitAbilities.LuckyDice:
                abilityDescription = "Makes the next attack this turn have a +100% chance to hit.";
                break;
            case UnitClass.UnitAbilities.CursedDice:
                abilityDescription = "Makes the next attack this turn have a -100% chance to hit.";
                break;
            case UnitClass.UnitAbilities.NanasGlasses:
                abilityDescription = "Makes the next attack this turn have a +100% chance to crit.";
                break;


            //SUBSTORE
            case UnitClass.UnitAbilities.RhamanRay:
                abilityDescription = "Explosive energy beam cannon, single use weapon.";
                break;
            case UnitClass.UnitAbilities.BabhasBasket:
                abilityDescription = "Portable nuclear reactor, expensive!";
                break;
            case UnitClass.UnitAbilities.BooseBomb:
                abilityDescription = "Restores up to one extra space strike.";
                break;
            case UnitClass.UnitAbilities.JozheesHandbook:
                abilityDescription = "Fully restores squad health.";
                break;
            case UnitClass.UnitAbilities.AmmaalsPetal:
                abilityDescription = "Has a mysterious effect.";
                break;
            case UnitClass.UnitAbilities.ShohoniesNectar:
                abilityDescription = "Alien plant sap grants +1 Max Action.";
                break;
            case UnitClass.UnitAbilities.KUPRIPetriDish:
                abilityDescription = "Cures any disease.";
                break;
            case UnitClass.UnitAbilities.YusBeaker:
                abilityDescription = "Cures any poison.";
                break;
            case UnitClass.UnitAbilities.KimsTheorem:
                abilityDescription = "Reveals enemy locations.";
                break;
            case UnitClass.UnitAbilities.MaPeisBlackHole:
                abilityDescription = "Miniature black hole that devours any unit, single use weapon. Temporarily distorts time and space.";
                break;
            case UnitClass.UnitAbilities.SpaceAvocado:
                abilityDescription = "Sells at market price.";
                break;
        }
        return abilityDescription;
    }

    //retrieve a string containing the action and attack cost for a unit ability
    public string GetAbilityCost(UnitClass.UnitAbilities unitAbility)
    {
        // This text is more than a label, because DeductUnitAbilityCost parses it to decide what
        // to charge. It must be exactly No cost, or one digit, a space and then Action or Attack.
        // Editing a string here changes what the ability really costs.
        string abilityCost = string.Empty;
        // Unlisted values return an empty string, and the parsers call Substring(2, 6) on whatever
        // comes back. So every ability that can sit in a slot and be triggered needs a case in
        // this switch.
        switch (unitAbility)
        {
            case UnitClass.UnitAbilities.Null:
                abilityCost = "No cost";
                break;
            case UnitClass.UnitAbilities.BasicAttack:
                abilityCost = "1 Attack";
                break;
            
            //TACTICAL
            case UnitClass.UnitAbilities.AdrenalShot:           //restores 3 action
                abilityCost = "1 Action";
                break;
            case UnitClass.UnitAbilities.Medkit:                //+3 health
                abilityCost = "3 Action";
                break;
            case UnitClass.UnitAbilities.SecurityReset:         //close all nearby doors
                abilityCost = "4 Action";
                break;
            case UnitClass.UnitAbilities.AmmoCrate:             //refill 20 ammo
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.FragBomb:   //damage nearby enemies
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.FlashBomb:             //disable some Action from units in range
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.SmokeGrenade:          //obscure unit vision on nearby tiles
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.AcidBomb:              //acid bomb
                abilityCost = "3 Action";
                break;

            //TORBERRY
            case UnitClass.UnitAbilities.ArmorPlating:          //grants 2 armor
                abilityCost = "1 Action";
                break;
            case UnitClass.UnitAbilities.TorberryReserve:       //smart drug, random status, small action cost
                abilityCost = "1 Action";
                break;
            case UnitClass.UnitAbilities.RoboLube:              //increase sight range by 1
                abilityCost = "1 Action";
                break;
            case UnitClass.UnitAbilities.TacticsManual:         //increase Attack and max Attack by 1
                abilityCost = "4 Action";
                break;
            case UnitClass.UnitAbilities.LeadershipWhitepaper:  //increase Empathy by 1
                abilityCost = "1 Action";
                break;

            //MEDICAL
            case UnitClass.UnitAbilities.Medstim:               //+5 health, small chance to grant +1 Max Action
                abilityCost = "4 Action";
                break;
            case UnitClass.UnitAbilities.AtomPort:              //random location teleport
                abilityCost = "4 Action";
                break;

            //PROHIBITED SUBSTANCES
            case UnitClass.UnitAbilities.AlienPDA:              //+1 damage against Alien units
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.MatrixJack:            //+1 damage against Robot units
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.AlienSerum:            //random outcome
                abilityCost = "1 Action";
                break;
            case UnitClass.UnitAbilities.NaniteSlurry:          // +1 to +3 damage against Robots, chance of bonus Armor
                abilityCost = "1 Action";
                break;
            case UnitClass.UnitAbilities.Hourglass:             // Restore entire squad's Actions, but all enemies gain +2 Actions
                abilityCost = "1 Action";
                break;
            case UnitClass.UnitAbilities.Multipass:
                abilityCost = "1 Action";
                break;

            //SHIP AUGMENTS
            case UnitClass.UnitAbilities.SpaceStrike:
                // Both parsers match No cost literally and return 0 for it, so this entry charges
                // neither Action nor Attack.
                abilityCost = "No cost";
                break;
            case UnitClass.UnitAbilities.Flamethrower:
                abilityCost = "1 Attack";
                break;
            case UnitClass.UnitAbilities.RocketLauncher:
                abilityCost = "1 Attack";
                break;
            case UnitClass.UnitAbilities.GravityBomb:
                abilityCost = "1 Attack";
                break;
            case UnitClass.UnitAbilities.Lasershot:
                abilityCost = "1 Attack";
                break;
            case UnitClass.UnitAbilities.MarineBeacon:
                // Attack-priced entries are charged against currAttacks rather than Action. This
                // one needs two Attacks, checked after the separate roster condition.
                abilityCost = "2 Attack";
                break;
            case UnitClass.UnitAbilities.MercenaryBeacon:
                abilityCost = "2 Attack";
                break;
            case UnitClass.UnitAbilities.RobotBeacon:
                abilityCost = "2 Attack";
                break;
            case UnitClass.UnitAbilities.AlienBeacon:
                abilityCost = "2 Attack";
                break;
            case UnitClass.UnitAbilities.LuckyDice:
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.CursedDice:
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.NanasGlasses:
                abilityCost = "2 Action";
                break;
            
            //SUBSTORE
            case UnitClass.UnitAbilities.RhamanRay:
                abilityCost = "1 Attack";
                break;
            case UnitClass.UnitAbilities.BabhasBasket:
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.BooseBomb:
                abilityCost = "4 Action";
                break;
            case UnitClass.UnitAbilities.JozheesHandbook:
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.AmmaalsPetal:
                abilityCost = "1 Action";
                break;
            case UnitClass.UnitAbilities.ShohoniesNectar:
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.KUPRIPetriDish:
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.YusBeaker:
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.KimsTheorem:
                abilityCost = "2 Action";
                break;
            case UnitClass.UnitAbilities.MaPeisBlackHole:
                abilityCost = "2 Attack";
                break;
            case UnitClass.UnitAbilities.SpaceAvocado:
                abilityCost = "1 Action";
                break;
        }
        return abilityCost;
    }


    /***************** EFFECT LIST BELOW *****************/

    //deduct unit action and attack cost
    private bool DeductUnitAbilityCost(UnitClass.UnitAbilities unitAbility)
    {
        //set default bools
        hasEnoughAction = false;
        hasEnoughAttack = false;

        // Both costs come from parsing the same display string twice. For 3 Action, the action
        // parser returns 3 and the attack parser returns 0, because Substring(2, 6) yields Action.
        // Every cost string names a single resource, so at most one of the two blocks below
        // changes anything.
        actionCost = GetUnitAbilityActionCost(GetAbilityCost(unitAbility));
        attackCost = GetUnitAbilityAttackCost(GetAbilityCost(unitAbility));

        //cost checks
        if (gc.selectedUnit.currMoves >= actionCost)
        {
            // Each resource is checked and paid on its own. A cost of 0 passes for any count of 0
            // or more, and ModAction(0) leaves Action as it is.
            hasEnoughAction = true;
            gc.selectedUnit.ModAction(-1 * actionCost);
        }
        if(gc.selectedUnit.currAttacks >= attackCost)
        {
            hasEnoughAttack = true;
            // The result is true only when both checks passed. For 2 Attack with currAttacks at 1,
            // the attack check fails, nothing is taken, and false comes back so the handler
            // refuses the use.
            gc.selectedUnit.ModAttack(-1 * attackCost);
        }
        
        //return overall result
        return (hasEnoughAction && hasEnoughAttack);
    }

    //unit ability cost parsing
    private int GetUnitAbilityActionCost(string abilityCost)
    {
        // Substring(2, 6) takes the six characters after the digit and the space, which is Action
        // or Attack. No cost is tested first so it is never handed to the parse below.
        // Attack-priced strings give 0 here.
        if (abilityCost == "No cost" || abilityCost.Substring(2,6) == "Attack")
        {
            return 0;
        }
        // Only the first character is parsed, so costs must be single digits. If TryParse fails,
        // cost stays at 0 and the ability charges no Action.
        int cost; 
        string costSubstring = abilityCost.Substring(0, 1);
        int.TryParse(costSubstring, out cost);
        return cost;
    }

    /// <summary>
    /// Works the same way as the action parser with the roles swapped: Action-priced strings give
    /// 0, and 2 Attack gives 2.
    /// </summary>
    private int GetUnitAbilityAttackCost(string abilityCost)
    {
        if (abilityCost == "No cost" || abilityCost.Substring(2, 6) == "Action")
        {
            return 0;
        }
        int cost;
        string costSubstring = abilityCost.Substring(0, 1);
        int.TryParse(costSubstring, out cost);
        return cost;
    }


    /* on-screen unit abilities */

    /* TACTICAL */
    private void UAAdrenalShot()
    {
        // The cost was paid before this runs, so currMoves is read after the 1-Action charge.
        // Example: maximum 6 with 2 left before use. Paying leaves 1, diff is 5, it is capped to
        // 3, and the unit ends on 4. At or above the maximum nothing is restored.
        int maxRestore = 3;
        int maxActions = gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction;
        int diff = maxActions - gc.selectedUnit.currMoves;
        if (diff > 0)
        {
            if (diff > maxRestore)
            {
                diff = maxRestore;
            }
            gc.selectedUnit.ModAction(diff);
            gc.RefreshNearbyTileNodes();
        }
        // The message always quotes +3, whether the refill was full, partial or nothing.
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Adrenal Shot</color>: Restored up to +3 Action!");
    }

    private void UAMedkit()
    {
        // The talent table is an int array indexed by TalentClass.Modifiers. MedkitBonus adds
        // directly to the base 3, so a bonus of 2 heals 5 while the message still reads +3.
        int[] talentModifiers = TalentManager.GetTalentModifiers(gc.selectedUnit);
        int talentMod = talentModifiers[(int)TalentClass.Modifiers.MedkitBonus];
        int medkit = 3 + talentMod;
        gc.selectedUnit.ModHealth(medkit);
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Medkit</color>: Granted +3 Health!");
    }

    private void UASecurityReset()
    {
        //security reset close all doors
        int range = 4;
        // The unit's world x and z are rounded to grid coordinates, because door and tile objects
        // are named by those integer coordinates.
        int x = (int)Mathf.Round(gc.selectedUnit.gameObject.transform.position.x);
        int z = (int)Mathf.Round(gc.selectedUnit.gameObject.transform.position.z);
        // The scanned window is a square clamped to the 0 to 63 grid, not a circle. For example, a
        // unit at (2, 60) scans x from 0 to 6 and z from 56 to 63.
        int xLeft = x - range;
        if (xLeft < 0)
        {
            xLeft = 0;
        }
        int xRight = x + range;
        if (xRight > 63)
        {
            xRight = 63;
        }
        int zDown = z - range;
        if (zDown < 0)
        {
            zDown = 0;
        }
        int zUp = z + range;
        if (zUp > 63)
        {
            zUp = 63;
        }

        GameObject tempDoor;
        GameObject tempNode;
        for (int i = xLeft; i <= xRight; i++)
        {
            for (int j = zDown; j <= zUp; j++)
            {
                // The unit's own tile is never considered, so a door the unit stands in is not
                // closed by this loop.
                if (i == x && j == z)
                {
                    continue;
                }
                // Doors and tile nodes are located by name, cell by cell. That costs up to 80
                // cells with two scene searches each, and a cell with no door object is simply
                // passed over.
                tempDoor = GameObject.Find("door_" + i + "_" + j);
                tempNode = GameObject.Find("node_" + i + "_" + j);

                // A door is closed only when its tile node holds no units, so a door with someone
                // standing in it stays open. Doors that are already closed are left alone.
                if (tempDoor != null && tempNode.GetComponent<TileNode>().units.Count == 0)
                {
                    DoorHandler doorHandler = tempDoor.GetComponent<DoorHandler>();
                    if (doorHandler != null)
                    {
                        if (!doorHandler.doorClosed)
                        {
                            doorHandler.CloseDoor();
                        }
                    }
                }
            }
        }

        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Security Reset</color>: Nearby doors closed!");
    }

    private void UAAmmoCrate()
    {
        int[] talentModifiers = TalentManager.GetTalentModifiers(gc.selectedUnit);
        int talentMod = talentModifiers[(int)TalentClass.Modifiers.AmmoCrateDoubled];
        if (talentMod > 0)
        {
            // With the doubling talent, the same refill runs twice, which matches the +40 message
            // against the normal +20.
            gc.RefillAmmoCrate();
            gc.RefillAmmoCrate();
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ammo Crate, Pass the Ammunition</color>: Restored up to +40 Ammo!");
        }
        else
        {
            gc.RefillAmmoCrate();
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ammo Crate</color>: Restored up to +20 Ammo!");
        }
    }

    private void UAFragBomb()
    {
        //grenade damage
        int[] talentModifiers = TalentManager.GetTalentModifiers(gc.selectedUnit);
        // Talent slot 17 is added to the damage before capping.
        int damageBonus = talentModifiers[(int)TalentClass.Modifiers.FragBonus];

        //play animation
        ExplosionTrigger et = GameObject.Find("_ExplosionHandler").GetComponent<ExplosionTrigger>();
        // The animation starts before damage is applied, and targets are gathered around the
        // thrower's own position rather than a chosen tile.
        et.ThrowFragBombAtTarget(gc.selectedUnit.gameObject);

        //deal damage to enemies in range
        int dam = 3;
        int damageDealt;
        float range = 2.5f;
        // A radius of 2.5 around the unit's position. GameController's range query decides which
        // units count as enemies.
        List<Unit> targets = gc.GetEnemyUnitsInRange(gc.selectedUnit.gameObject.transform.position, range);

        Unit t = null;
        for (int i = 0; i < targets.Count; i++)
        {
            t = targets[i];
            // The base 3 plus the frag talent bonus is passed along with the target's current
            // health. Whatever GetCappedAoeDamage returns is applied to health as it is, and the
            // same value, negated, goes to the damage popup.
            damageDealt = gc.GetCappedAoeDamage(dam + damageBonus, t.health);
            t.ModHealth(damageDealt);
            t.TriggerMarineDamageDialogue(-1*damageDealt, 0);
            // Each target is expected to carry an EnemyController so its hit animation can play.
            t.gameObject.GetComponent<EnemyController>().TriggerHitAnimation();
        }
        // A non-zero bonus changes only which message is shown, choosing the talent-named variant.
        if (damageBonus != 0)
        {
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Frag Grenade, Frag It</color>: Blasted units nearby!");
        }
        else
        {
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Frag Grenade</color>: Blasted units nearby!");
        }
    }

    private void UAFlashBomb()
    {
        //play animation
        ExplosionTrigger et = GameObject.Find("_ExplosionHandler").GetComponent<ExplosionTrigger>();
        et.ThrowFlashBombAtTarget(gc.selectedUnit.gameObject);

        //strip action from enemies in range
        int flash = 4;
        float range = 2.5f;
        // Uses the same 2.5 radius and enemy query as the frag bomb. Targets are not damaged, only
        // drained of Action.
        List<Unit> targets = gc.GetEnemyUnitsInRange(gc.selectedUnit.gameObject.transform.position, range);

        for (int i = 0; i < targets.Count; i++)
        {
            Unit t = targets[i];
            // Action is stripped down to zero at most. With flash at 4, a unit on 3 loses 3 and a
            // unit on 6 loses 4, ending on 2.
            if (t.currMoves < flash)
            {
                t.ModAction(-1 * t.currMoves);
            }
            else
            {
                t.ModAction(-1 * flash);
            }
            t.gameObject.GetComponent<EnemyController>().TriggerHitAnimation();
        }

        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Flash Bang</color>: Disoriented units nearby!");
    }

    private void UASmokeGrenade()
    {
        //play animation
        ExplosionTrigger et = GameObject.Find("_ExplosionHandler").GetComponent<ExplosionTrigger>();
        et.ThrowSmokeGrenadeAtTarget(gc.selectedUnit.gameObject);

        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Smoke Grenade</color>: Smoke the ground, obscuring units nearby!");
    }

    private void UAAcidBomb()
    {
        //play animation
        ExplosionTrigger et = GameObject.Find("_ExplosionHandler").GetComponent<ExplosionTrigger>();
        et.ThrowAcidBombAtTarget(gc.selectedUnit.gameObject);

        //strip armor from enemies in range
        int dam = 2;
        float range = 2.5f;
        // Same 2.5 radius and enemy query as the other bombs. This time the UnitClass armorRating
        // field is edited directly instead of through ModArmor.
        List<Unit> targets = gc.GetEnemyUnitsInRange(gc.selectedUnit.gameObject.transform.position, range);

        UnitClass uc;
        for (int i = 0; i < targets.Count; i++)
        {
            Unit t = targets[i];
            uc = t.gameObject.GetComponent<UnitClass>();
            // Armor is floored at 0: armor 1 becomes 0 and armor 5 becomes 3. The popup always
            // reads -2, whatever was actually removed.
            if (uc.armorRating < dam)
            {
                uc.armorRating = 0;
            }
            else
            {
                uc.armorRating -= dam;
            }
            t.gameObject.GetComponent<EnemyController>().TriggerHitAnimation();
            t.TriggerMarineAcidBombDialogue(t.gameObject.transform, "-" + dam + " Armor!");
        }

        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Acid Bomb</color>: Acid splashed everywhere, eating through Armor!");
    }

    /* TORBERRY */
    private void UAArmorPlating()
    {
        // Armor is raised through UnitClass.ModArmor, the same path the Nanite Slurry and Ammaal's
        // Petal armor outcomes use.
        gc.selectedUnit.gameObject.GetComponent<UnitClass>().ModArmor(2);
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Armor Plating</color>: Gained +2 Armor!");
    }

    private void UATorberryReserve()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Torberry Reserve</color>: You feel dizzy!");

        //remember range .x is always 0, no need to change it
        int randomChance = Random.Range(0, 3);
        // Random.Range with int arguments excludes its upper bound, so randomChance is 0, 1 or 2,
        // each a third of the time. The dizzy message is always posted before the outcome message.
        switch (randomChance)
        {
            //increases sight
            case 0:
                // Only the first FOWRevealer among the unit's children is widened, by 2 on
                // range.y.
                gc.selectedUnit.gameObject.GetComponentsInChildren<FOWRevealer>()[0].range.y +=  2;
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Torberry Reserve</color>: Your eyesight seems... clearer.");
                break;
            //grants attack boost
            case 1:
                // Max Attack rises by 1 while current Attack rises by 2 in this outcome.
                gc.selectedUnit.gameObject.GetComponent<UnitClass>().ModMaxAttack(1);
                gc.selectedUnit.ModAttack(2);
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Torberry Reserve</color>: You suddenly feel a lot more aggressive!");
                break;
            //trips acrosss the level
            case 2:
                gc.selectedUnit.SendUnitToRandomTile();
                gc.RefreshNearbyTileNodes();
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Torberry Reserve</color>: ... oh.");
                break;
        }
    }

    private void UARoboLube()
    {
        gc.selectedUnit.gameObject.GetComponentsInChildren<FOWRevealer>()[0].range.y++;
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Robo-Lube</color>: You can suddenly see much more clearly, gain +1 Sight Range temporarily!");
    }

    private void UATacticsManual()
    {
        // Max and current Attack both rise by 1, so the extra Attack can be used in the same turn.
        gc.selectedUnit.gameObject.GetComponent<UnitClass>().ModMaxAttack(1);
        gc.selectedUnit.ModAttack(1);
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Tactics Manual</color>: You suddenly feel a lot more aggressive, gain +1 Max Attack!");
    }

    private void UALeadershipWhitepaper()
    {
        gc.selectedUnit.gameObject.GetComponent<UnitClass>().empathy++;
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Leadership Whitepaper</color>: Your Empathy has increased by one point!");
    }

    /* MEDICAL */

    private void UAMedstim()
    {
        // Random.Range(0, 100) gives 0 to 99, so the values 0 to 19 make the 20% bonus. The bonus
        // raises maximumAction by one and then sets current Action to that new maximum, refilling
        // it completely.
        gc.selectedUnit.ModHealth(5);
        //action boost 20% chance
        if (Random.Range(0, 100) < 20)
        {
            gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction++;
            gc.selectedUnit.SetAction(gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction);
            gc.RefreshNearbyTileNodes();
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Medstim BONUS</color>: +5 Health and +1 Bonus Action!");
        }
        else
        {
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Medstim</color>: 5 Health restored!");
        }
    }

    private void UAAtomport()
    {
        gc.selectedUnit.SendUnitToRandomTile();
        gc.RefreshNearbyTileNodes();
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Atomport</color>: You teleport to a random nearby location!");
    }

    /* PROHIBITED */

    private void UAAlienPDA()
    {
        gc.selectedUnit.gameObject.GetComponent<UnitClass>().alienDamageDealt++;
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Alien PDA</color>: You gain a permanent +1 damage bonus against Aliens!");
    }

    private void UAMatrixJack()
    {
        gc.selectedUnit.gameObject.GetComponent<UnitClass>().robotDamageDealt++;
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Matrix Jack</color>: You gain a permanent +1 damage bonus against Robots!");
    }

    private void UAAlienSerum()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Alien Serum</color>: You feel very strange!");

        //potential outcomes
        int randomChance = Random.Range(0, 6);
        // Six equally likely outcomes, numbered 0 to 5. The hit and crit bonuses use Range(20,
        // 101), so 20 to 100 inclusive, and are added to the next-attack chance instead of
        // replacing it.
        switch (randomChance)
        {
            //increases next attack to-hit
            case 0:
                int hitBonus = Random.Range(20, 101);
                gc.selectedUnit.gameObject.GetComponent<UnitClass>().nextHitChance += hitBonus;
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Alien Serum</color>: Next attack this turn hit chance increased by " + hitBonus + "!");
                break;
            //increases next attack crit
            case 1:
                int critBonus = Random.Range(20, 101);
                gc.selectedUnit.gameObject.GetComponent<UnitClass>().nextCritChance += critBonus;
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Alien Serum</color>: Next atack this turn crit chance increased by " + critBonus + "!");
                break;
            //max action increase
            case 2:
                gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction++;
                gc.selectedUnit.SetAction(gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction);
                gc.RefreshNearbyTileNodes();
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Alien Serum</color>: Max Action increased by +1!");
                break;
            //restore action
            case 3:
                // The same capped refill as Adrenal Shot, with a cap of 6. The message quotes the
                // cap, not the amount actually restored.
                int maxRestore = 6;
                int maxActions = gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction;
                int diff = maxActions - gc.selectedUnit.currMoves;
                if (diff > 0)
                {
                    if (diff > maxRestore)
                    {
                        diff = maxRestore;
                    }
                    gc.selectedUnit.ModAction(diff);
                    gc.RefreshNearbyTileNodes();
                }
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Alien Serum</color>: Restored up to +" + maxRestore + " Action!");
                break;
            //restore health
            case 4:
                // Range(1, 4) heals 1 to 3 Health.
                int health = Random.Range(1, 4);
                gc.selectedUnit.ModHealth(health);
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Alien Serum</color>: Restored " + health + " Health!");
                break;
            //nothing happens
            case 5:
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Alien Serum</color>: Nothing happened!");
                break;
        }
    }

    private void UANaniteSlurry()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Nanite Slurry</color>: You feel very odd!");

        //robot damage up 1-3
        int rdmDmg = Random.Range(1, 4);
        // Range(1, 4) gives a permanent robot damage bonus of 1 to 3, applied on every use.
        // Range(0, 2) == 0 then gives the 50% armor roll of 2 to 4.
        gc.selectedUnit.gameObject.GetComponent<UnitClass>().robotDamageDealt += rdmDmg;
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Nanite Slurry</color>: You gain a permanent +" + rdmDmg + " damage bonus against Robots!");

        //50% chance to gain +2 - 4 bonus Armor
        if (Random.Range(0, 2) == 0)
        {
            int rdmArmor = Random.Range(2, 5);
            gc.selectedUnit.gameObject.GetComponent<UnitClass>().ModArmor(rdmArmor);
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Nanite Slurry</color>: Gained +" + rdmArmor + " Armor!");
        }
    }

    private void UAHourglass()
    {
        int[] talentModifiers = TalentManager.GetTalentModifiers(gc.selectedUnit);
        int talentMod = talentModifiers[(int)TalentClass.Modifiers.HourglassEnemyAction];

        //marine action assignments
        for (int i = 0; i < gc.units[Constants.PLAYER].Count; i++)
        {
            // Player Action is written straight into the field, putting each squad member on its
            // own UnitClass maximum.
            gc.units[Constants.PLAYER][i].currMoves = gc.units[Constants.PLAYER][i].gameObject.GetComponent<UnitClass>().maximumAction;
        }
        //enemy action assignments
        for (int j = 0; j < gc.units[Constants.ENEMY].Count; j++)
        {
            // Enemies gain 2 plus the talent modifier on top of what they already have. A modifier
            // of -1 gives the +1 named in the talent message, and nothing here limits the result
            // to their maximum.
            gc.units[Constants.ENEMY][j].currMoves += 2 + talentMod;
        }

        // The loop already covered the selected unit; it is set again here through SetAction, the
        // setter the other effects use.
        gc.selectedUnit.SetAction(gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction);

        gc.RefreshNearbyTileNodes();
        if (talentMod != 0)
        {
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Hourglass, Sands of Time</color>: Squad Action restored, but enemies get +1 Action next turn!");
        }
        else
        {
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Hourglass</color>: Squad Action restored, but enemies get +2 Action next turn!");
        }
    }

    private void UAMultipass()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Multipass</color>: Shuts all nearby doors!");
    }

    /* SHIP ABILITY */
    private void UAFlamethrower()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Flamethrower</color>: BUUURRRRRRRNNNNNNNN!!!");
    }

    private void UARocketLauncher()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Rocket Launcher</color>: KA-BOOOOOOOMMMMMM!!!");
    }

    private void UAGravityBomb()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Gravity Bomb</color>: GRAVITY - HOW DOES IT WORK?!?");
    }

    private void UALasershot()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Lasershot</color>: BWWWWWAAAAARRRRRRRRNNNNNGGGGGG!!!");
    }

    private void UAMarineBeacon()
    {
        // The save manager is found by name only on first use and then cached in sm for later
        // beacons.
        if (sm == null)
        {
            sm = GameObject.Find("_SaveManager").GetComponent<SaveManager>();
        }
        // This runs only when the roster check in TriggerUnitAbilitySlot passed and the 2 Attack
        // were paid.
        sm.SpawnMarine();
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Marine Beacon</color>: Friendly marine unit arrives!");
    }

    private void UAMercenaryBeacon()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Mercenary Beacon</color>: !");
    }

    private void UARobotBeacon()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Robot Beacon</color>: !");
    }

    private void UAAlienBeacon()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Alien Beacon</color>: !");
    }

    private void UALuckyDice()
    {
        // The bonus is added to the pending hit chance rather than replacing it, so several uses
        // stack.
        gc.selectedUnit.gameObject.GetComponent<UnitClass>().nextHitChance += 100;
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Lucky Dice</color>: Makes the next attack this turn have a +100% chance to hit!");
    }

    private void UACursedDice()
    {
        int[] talentModifiers = TalentManager.GetTalentModifiers(gc.selectedUnit);
        int talentMod = talentModifiers[(int)TalentClass.Modifiers.CursedDiceHitBonus];
        // With the talent, the curse turns into a positive hit bonus equal to the modifier;
        // without it, 100 is subtracted.
        if (talentMod != 0)
        {
            gc.selectedUnit.gameObject.GetComponent<UnitClass>().nextHitChance += talentMod;
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Cursed Dice, Jinx</color>: Makes the next attack this turn have a +" + talentMod + "% chance to hit!");
        }
        else
        {
            gc.selectedUnit.gameObject.GetComponent<UnitClass>().nextHitChance -= 100;
            gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Cursed Dice</color>: Makes the next attack this turn have a -100% chance to hit!");
        }
    }

    private void UANanasGlasses()
    {
        gc.selectedUnit.gameObject.GetComponent<UnitClass>().nextCritChance += 100;
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Nanas Glasses</color>: Makes the next attack this turn have a +100% chance to crit!");
    }

    private void UARhamanRay()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Rhaman Ray</color>: Energy beam that penetrates walls and explodes on the other side!");
    }

    private void UABabhasBasket()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Babha's Basket</color>: Portable nuclear reactor, can be sold for credits.");
    }

    private void UABooseBomb()
    {
        // Ship strike charges are capped at 3. At 2 this makes 3; at 3 the use is spent with no
        // gain. The strike counter is refreshed either way.
        if (gm.shipAmmo < 3)
        {
            gm.shipAmmo++;
        }
        gc.shipTargeting.UpdateShipStrafeCounter();
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Boose Bomb</color>: Gives one extra space strike charge!");
    }

    private void UAJozheesHandbook()
    {
        // Every player unit, not just the selected one, is set to its UnitClass.maximumHealth
        // through SetHealth.
        for (int i = 0; i < gc.units[Constants.PLAYER].Count; i++)
        {
            gc.units[Constants.PLAYER][i].SetHealth(gc.units[Constants.PLAYER][i].GetComponent<UnitClass>().maximumHealth);
        }
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Jozhee's Handbook</color>: Fully restores squad's health to max levels!");
    }

    private void UAAmmaalsPetal()
    {
        // Seven equally likely outcomes, numbered 0 to 6.
        int rng = Random.Range(0, 7);
        switch (rng)
        {
            //does nothing!
            case 0:
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ammaal's Petal</color>: Does nothing!");
                break;
            //restore health
            case 1:
                int health = Random.Range(1, 4);
                // Range(1, 4) heals 1 to 3 Health, and the message quotes the rolled amount.
                gc.selectedUnit.ModHealth(health);
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ammaal's Petal</color>: Grants +" + health + " Health!");
                break;
            //gain armor
            case 2:
                // Range(1, 4) adds 1 to 3 Armor through ModArmor.
                int armor = Random.Range(1, 4);
                gc.selectedUnit.gameObject.GetComponent<UnitClass>().ModArmor(armor);
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ammaal's Petal</color>: Gained +" + armor + " Armor!");
                break;
            //teleport
            case 3:
                gc.selectedUnit.SendUnitToRandomTile();
                gc.RefreshNearbyTileNodes();
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ammaal's Petal</color>: You teleport to a random nearby area!");
                break;
            //restore ammo
            case 4:
                gc.RefillAmmoCrate();
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ammaal's Petal</color>: Restored up to +20 Ammo!");
                break;
            //action boost
            case 5:
                // The cap is rolled from 1 to 5. Example: maximum 6 with 4 left and a cap of 5
                // gives diff 2, so 2 is restored. The message reports diff, so when Action is
                // already at or above the maximum it shows 0 or a negative gap.
                int maxRestore = Random.Range(1, 6);
                int maxActions = gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction;
                int diff = maxActions - gc.selectedUnit.currMoves;
                if (diff > 0)
                {
                    if (diff > maxRestore)
                    {
                        diff = maxRestore;
                    }
                    gc.selectedUnit.ModAction(diff);
                    gc.RefreshNearbyTileNodes();
                }
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ammaal's Petal</color>: Restored up to +" + diff + " Action!");
                break;
            //SELL FOR CREDITS
            case 6:
                // Range(4000, 19000) gives 4000 to 18999 credits, added through
                // GAME_MAIN.ModCredits.
                int creditsBonus = Random.Range(4000, 19000);
                gm.ModCredits(creditsBonus);
                gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ammaal's Petal</color>: Sold for " + creditsBonus + " R-credits!");
                break;
        }
    }

    private void UAShohoniesNectar()
    {
        // Max Action rises permanently and current Action is refilled to the new maximum, as in
        // Medstim's bonus outcome.
        gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction++;
        gc.selectedUnit.SetAction(gc.selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction);
        gc.RefreshNearbyTileNodes();
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Shohonie's Nectar</color>: Alien plant sap that permanently grants +1 Max Action!");
    }

    private void UAKUPRIPetriDish()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>KUPRI Petri Dish</color>: Cures any disease.");
    }

    private void UAYusBeaker()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Yu's Beaker</color>: Cures any poison.");
    }

    private void UAKimsTheorem()
    {
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Kim's Theorem</color>: Mathematical theorem that reveals enemy locations!");
    }

    private void UAMaPeisBlackHole()
    {
        // Uses the same 2.5 radius and enemy query as the bombs but skips damage capping. Each
        // target's health is driven to exactly zero and its EnemyController is told to die
        // directly.
        float range = 2.5f;
        List<Unit> targets = gc.GetEnemyUnitsInRange(gc.selectedUnit.gameObject.transform.position, range);

        for(int i = 0; i < targets.Count; i++)
        {
            // Adding the negated current health brings health to zero before SetUnitDeath is
            // called on the same unit.
            targets[i].ModHealth(-1 * targets[i].health);
            targets[i].GetComponent<EnemyController>().SetUnitDeath();
        }

        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Ma Pei's Black Hole</color>: Miniature black hole devours all nearby units!");

        //apply screen distortion
        StartScreenDistortion();
    }

    private void UASpaceAvocado()
    {
        // Range(3000, 9000) gives 3000 to 8999 credits. This sale also triggers the eight-second
        // screen distortion.
        int creditsBonus = Random.Range(3000, 9000);
        gm.ModCredits(creditsBonus);
        gc.dm.UpdateDialogue(gc.selectedUnit.gameObject.transform, "<color=cyan>Space Avocado</color>: Sold for " + creditsBonus + " R-credits!");
        StartScreenDistortion();
    }

    //creates a temporary screen distortion effect
    private void StartScreenDistortion()
    {
        //add the script
        Camera.main.gameObject.AddComponent<OldTimeySquigglyLineMonitorDoohickeys>();
        // The distortion lives as a component on the main camera. It is configured right after
        // being added, and StopScreenDistortion removes it eight seconds later through Invoke.
        OldTimeySquigglyLineMonitorDoohickeys distortionScript = Camera.main.gameObject.GetComponent<OldTimeySquigglyLineMonitorDoohickeys>();
        distortionScript.SetHighMarines();
        //remove the script
        Invoke("StopScreenDistortion", 8);
    }
    /// <summary>
    /// Invoke calls this method by its string name, so renaming it would stop the timed removal
    /// without any compile error. Destroy removes whichever distortion component GetComponent
    /// returns from the camera.
    /// </summary>
    private void StopScreenDistortion()
    {
        Destroy(Camera.main.gameObject.GetComponent<OldTimeySquigglyLineMonitorDoohickeys>());
    }
}
