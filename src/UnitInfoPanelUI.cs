/*
 * Fills three UI texts from the object held by the linked follow component, reading current health
 * from Unit and the name, maximum health and armour from UnitClass. Nothing here runs by itself,
 * so the texts change only when UpdatePanel is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitInfoPanelUI : MonoBehaviour
{
    public UnitInfoPanelUITargetFollow targetFollow;
    public Text nameText;
    public Text healthText;
    public Text armorText;

    /// <summary>
    /// Writes the followed unit's callsign (class name when it has none), health and armour.
    /// </summary>
    public void UpdatePanel()
    {
        if (targetFollow == null || targetFollow.target == null)
        {
            return;
        }

        Unit unit = targetFollow.target.GetComponent<Unit>();
        UnitClass unitClass = targetFollow.target.GetComponent<UnitClass>();

        // Both components are required. If either is missing, all three texts keep whatever they
        // showed before.
        if (unit == null || unitClass == null)
        {
            return;
        }

        if (nameText != null)
        {
            nameText.text = string.IsNullOrEmpty(unitClass.callsign) ? unitClass.className : unitClass.callsign;
        }

        if (healthText != null)
        {
            // For example, a health of 40 and a maximumHealth of 100 display as "40/100".
            healthText.text = unit.health + "/" + unitClass.maximumHealth;
        }

        if (armorText != null)
        {
            armorText.text = unitClass.armorRating.ToString();
        }
    }
}
