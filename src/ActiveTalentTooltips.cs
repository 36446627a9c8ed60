using UnityEngine;
using UnityEngine.UI;

public class ActiveTalentTooltips : MonoBehaviour
{
    // One text per active talent slot (1-4); filled from the children when left empty.
    public Text[] talentTooltipTexts;

    /// <summary>
    /// Shows the names of the marine's four active talent slots; null, or a unit without
    /// talents, hides them all.
    /// </summary>
    public void SetCurrentMarine(Unit marine)
    {
        if (talentTooltipTexts == null || talentTooltipTexts.Length == 0)
        {
            talentTooltipTexts = GetComponentsInChildren<Text>(true);
        }

        TalentManager tm = (marine != null) ? marine.GetComponent<TalentManager>() : null;
        int[] slots = (tm != null) ? new int[] { tm.GetIndexOfTalentSlot1(), tm.GetIndexOfTalentSlot2(), tm.GetIndexOfTalentSlot3(), tm.GetIndexOfTalentSlot4() } : new int[0];

        for (int i = 0; i < talentTooltipTexts.Length; i++)
        {
            int talentIndex = (i < slots.Length) ? slots[i] : -1;

            if (talentIndex == -1)
            {
                talentTooltipTexts[i].text = string.Empty;
                talentTooltipTexts[i].enabled = false;
            }
            else
            {
                // talentList index i holds talent (i + 1) of the class's block of eight, as CharacterSheetHandler assigns them.
                string talentName = ((TalentManager.MarineTalents)(talentIndex + 1 + TalentManager.talentSlots * marine.marineClass)).ToString();
                talentTooltipTexts[i].text = System.Text.RegularExpressions.Regex.Replace(talentName, "(?<=[a-z])([A-Z])", " $1");
                talentTooltipTexts[i].enabled = true;
            }
        }
    }
}
