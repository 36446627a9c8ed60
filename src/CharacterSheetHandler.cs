/*
 * Drives a talent-picking sheet for the marine currently selected in a ShipDeckSelection roster.
 * OpenCharacterSheet reads that marine's UnitClass and TalentManager, swaps in the class's button
 * sprites, lights rank markers up to the marine's level and locks both buttons of every tier where
 * one talent is already taken. Eight talent slots, two per tier across four tiers, each have
 * click, hover and exit handlers. Hovering shows the rich-text description built by the
 * GetTier..TalentDescription methods, and clicking passes a 1-based slot index to
 * AssignTalentToMarine, which records the pick and reports it in a message window. Start must have
 * found the ShipDeckSelection, and OpenCharacterSheet must run before any hover or exit handler,
 * since both read the talentManager field it sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSheetHandler : MonoBehaviour
{
    /// <summary>
    /// Root object of the sheet; opening and closing the sheet only toggle its active state, so the
    /// sheet's child objects keep whatever state they were last given until OpenCharacterSheet
    /// rewrites them.
    /// </summary>
    public GameObject characterSheet;
    public GameObject classTalentLabel;
    /// <summary>
    /// Cached Text of classTalentLabel, filled in Start and written by UpdateClassLabel.
    /// </summary>
    Text classTalentText;
    public GameObject selectedTalentDescription;
    /// <summary>
    /// Cached Text of selectedTalentDescription, written by every hover handler and cleared by
    /// every exit handler.
    /// </summary>
    Text talentText;
    /// <summary>
    /// Per-slot highlight overlays, named by tier then option (11 is tier 1 option 1, 42 is tier 4
    /// option 2); each stays on for a taken talent and otherwise shows only while its button is
    /// hovered.
    /// </summary>
    public GameObject talentHighlighter11;
    public GameObject talentHighlighter12;
    public GameObject talentHighlighter21;
    public GameObject talentHighlighter22;
    public GameObject talentHighlighter31;
    public GameObject talentHighlighter32;
    public GameObject talentHighlighter41;
    public GameObject talentHighlighter42;
    /// <summary>
    /// The eight slot buttons, in the same tier-then-option naming; each needs a Button and an
    /// Image component, because OpenCharacterSheet toggles the Button and
    /// SetClassTalentButtonImages replaces the Image sprite.
    /// </summary>
    public GameObject talent11;
    public GameObject talent12;
    public GameObject talent21;
    public GameObject talent22;
    public GameObject talent31;
    public GameObject talent32;
    public GameObject talent41;
    public GameObject talent42;
    /// <summary>
    /// One marker per tier; OpenCharacterSheet turns on each tier the marine's level reaches and
    /// then turns off each tier that already has a talent, so a lit marker means that tier is
    /// reached and still unspent.
    /// </summary>
    public GameObject talentRank1Highlighter;
    public GameObject talentRank2Highlighter;
    public GameObject talentRank3Highlighter;
    public GameObject talentRank4Highlighter;
    /// <summary>
    /// Source of the roster and the selected index that every method here reads; it is set only by
    /// Start.
    /// </summary>
    ShipDeckSelection sds;
    /// <summary>
    /// Set by OpenCharacterSheet to the selected marine's TalentManager and read by the hover and
    /// exit handlers; AssignTalentToMarine uses its own local lookup instead of this field.
    /// </summary>
    TalentManager talentManager;

    /// <summary>
    /// Each class array must hold at least eight sprites, indexed 0..7 in slot order 11, 12, 21,
    /// 22, 31, 32, 41, 42, or SetClassTalentButtonImages throws an index error for that class.
    /// </summary>
    public Sprite[] leaderClassTalentSprites;
    public Sprite[] scoutClassTalentSprites;
    public Sprite[] grenadierClassTalentSprites;
    public Sprite[] supportClassTalentSprites;
    public Sprite[] engineerClassTalentSprites;

    /// <summary>
    /// Window used to announce a talent just taken; closing it through CloseMessageWindow also
    /// closes the whole sheet.
    /// </summary>
    public GameObject messageWindow;
    public Text messageWindowText;

    /// <summary>
    /// Disabled-state tints for locked buttons: the taken talent stays fully opaque white, and the
    /// option not taken in the same tier is drawn at alpha 0.2 so it looks greyed out.
    /// </summary>
    Color disabledTakenTalentColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    Color disabledNotTakenTalentColor = new Color(1.0f, 1.0f, 1.0f, 0.2f);

    /// <summary>
    /// Caches the two Text components and locates the ShipDeckSelection on the object named
    /// "_Ship_Menu_Buttons". If either label object is unassigned, nothing is cached and sds stays
    /// null, and every later method that reads sds or the Text fields depends on this having run
    /// with both assigned.
    /// </summary>
    private void Start()
    {
        if (classTalentLabel != null && selectedTalentDescription != null)
        {
            classTalentText = classTalentLabel.GetComponent<Text>();
            talentText = selectedTalentDescription.GetComponent<Text>();
            sds = GameObject.Find("_Ship_Menu_Buttons").GetComponent<ShipDeckSelection>();
        }
    }

    public void CloseCharacterSheet()
    {
        characterSheet.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the whole sheet from the selected marine's saved state and then shows it. The steps
    /// run in a fixed order: rank markers are lit from the level, all buttons and slot highlights
    /// are reset, and only then are taken tiers locked. The locking step only ever disables and
    /// highlights, so without the reset a marine opened earlier could leave locks on the next
    /// marine's sheet.
    /// </summary>
    public void OpenCharacterSheet()
    {
        //back up the marine talents
        talentManager = sds.marineRoster[sds.marineRosterIndex].GetComponent<TalentManager>();

        //update the character sheet
        UnitClass uc = sds.marineRoster[sds.marineRosterIndex].GetComponent<UnitClass>();
        // The sprite swap keys on UnitClass.className, while the description text keys on
        // Unit.marineClass; the two must name the same class for the icons and the hover text to
        // match.
        SetClassTalentButtonImages(uc.className);

        //update the level of the talent ranks
        switch (uc.level)
        {
            // Marker n is lit when level is at least n. For example, level 2 lights markers 1 and
            // 2 and clears 3 and 4.
            case 0:
                talentRank1Highlighter.SetActive(false);
                talentRank2Highlighter.SetActive(false);
                talentRank3Highlighter.SetActive(false);
                talentRank4Highlighter.SetActive(false);
                break;
            case 1:
                talentRank1Highlighter.SetActive(true);
                talentRank2Highlighter.SetActive(false);
                talentRank3Highlighter.SetActive(false);
                talentRank4Highlighter.SetActive(false);
                break;
            case 2:
                talentRank1Highlighter.SetActive(true);
                talentRank2Highlighter.SetActive(true);
                talentRank3Highlighter.SetActive(false);
                talentRank4Highlighter.SetActive(false);
                break;
            case 3:
                talentRank1Highlighter.SetActive(true);
                talentRank2Highlighter.SetActive(true);
                talentRank3Highlighter.SetActive(true);
                talentRank4Highlighter.SetActive(false);
                break;
        }
        // Any level of 4 or more lights all four markers; the switch only covers 0 through 3, so
        // this check caps higher levels at four tiers.
        if (uc.level >= 4)
        {
            talentRank1Highlighter.SetActive(true);
            talentRank2Highlighter.SetActive(true);
            talentRank3Highlighter.SetActive(true);
            talentRank4Highlighter.SetActive(true);
        }

        //unblock all talent buttons
        talent11.GetComponent<Button>().interactable = true;
        talent12.GetComponent<Button>().interactable = true;
        talent21.GetComponent<Button>().interactable = true;
        talent22.GetComponent<Button>().interactable = true;
        talent31.GetComponent<Button>().interactable = true;
        talent32.GetComponent<Button>().interactable = true;
        talent41.GetComponent<Button>().interactable = true;
        talent42.GetComponent<Button>().interactable = true;
        // All slot highlights start off here; the checks below turn one back on for each tier that
        // has a taken talent.
        talentHighlighter11.SetActive(false);
        talentHighlighter12.SetActive(false);
        talentHighlighter21.SetActive(false);
        talentHighlighter22.SetActive(false);
        talentHighlighter31.SetActive(false);
        talentHighlighter32.SetActive(false);
        talentHighlighter41.SetActive(false);
        talentHighlighter42.SetActive(false);

        //block talent buttons that don't apply, remove rank highlighters
        if (talentManager.talentList[0].talentTaken)
        {
            // Each tier's pair lives at talentList indices 2t-2 and 2t-1. When either entry is
            // taken, that tier's rank marker goes off, both buttons become non-interactable, the
            // taken one keeps the opaque disabled tint and its sibling gets the faded one, and the
            // taken slot's highlight stays on. For example, talentList[0] taken locks talent11
            // opaque and talent12 faded.
            talentRank1Highlighter.SetActive(false);
            talent11.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent11.GetComponent<Button>(), disabledTakenTalentColor);
            talent12.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent12.GetComponent<Button>(), disabledNotTakenTalentColor);
            talentHighlighter11.SetActive(true);
        }
        // Mirror of the block above for the second option of tier 1; if both entries of a tier
        // were marked taken, the later block wins and its button is the one drawn opaque, although
        // both highlights stay on.
        if (talentManager.talentList[1].talentTaken)
        {
            talentRank1Highlighter.SetActive(false);
            talent12.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent12.GetComponent<Button>(), disabledTakenTalentColor);
            talent11.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent11.GetComponent<Button>(), disabledNotTakenTalentColor);
            talentHighlighter12.SetActive(true);
        }
        if (talentManager.talentList[2].talentTaken)
        {
            talentRank2Highlighter.SetActive(false);
            talent21.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent21.GetComponent<Button>(), disabledTakenTalentColor);
            talent22.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent22.GetComponent<Button>(), disabledNotTakenTalentColor);
            talentHighlighter21.SetActive(true);
        }
        if (talentManager.talentList[3].talentTaken)
        {
            talentRank2Highlighter.SetActive(false);
            talent22.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent22.GetComponent<Button>(), disabledTakenTalentColor);
            talent21.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent21.GetComponent<Button>(), disabledNotTakenTalentColor);
            talentHighlighter22.SetActive(true);
        }
        if (talentManager.talentList[4].talentTaken)
        {
            talentRank3Highlighter.SetActive(false);
            talent31.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent31.GetComponent<Button>(), disabledTakenTalentColor);
            talent32.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent32.GetComponent<Button>(), disabledNotTakenTalentColor);
            talentHighlighter31.SetActive(true);
        }
        if (talentManager.talentList[5].talentTaken)
        {
            talentRank3Highlighter.SetActive(false);
            talent32.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent32.GetComponent<Button>(), disabledTakenTalentColor);
            talent31.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent31.GetComponent<Button>(), disabledNotTakenTalentColor);
            talentHighlighter32.SetActive(true);
        }
        if (talentManager.talentList[6].talentTaken)
        {
            talentRank4Highlighter.SetActive(false);
            talent41.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent41.GetComponent<Button>(), disabledTakenTalentColor);
            talent42.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent42.GetComponent<Button>(), disabledNotTakenTalentColor);
            talentHighlighter41.SetActive(true);
        }
        if (talentManager.talentList[7].talentTaken)
        {
            talentRank4Highlighter.SetActive(false);
            talent42.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent42.GetComponent<Button>(), disabledTakenTalentColor);
            talent41.GetComponent<Button>().interactable = false;
            SetButtonDisabledColor(talent41.GetComponent<Button>(), disabledNotTakenTalentColor);
            talentHighlighter42.SetActive(true);
        }

        // The sheet is activated only after every button and marker has been set, so it never
        // shows a previous marine's state.
        characterSheet.SetActive(true);
    }

    /// <summary>
    /// Changes only the tint a button shows while it is non-interactable; the interactable flag
    /// itself is set separately by the caller.
    /// </summary>
    void SetButtonDisabledColor(Button button, Color newDisabledColor)
    {
        // Button.colors returns a ColorBlock struct, so the copy must be changed and then assigned
        // back for the new tint to take effect.
        ColorBlock cb = button.colors;
        cb.disabledColor = newDisabledColor;
        button.colors = cb;
    }

    /// <summary>
    /// Builds a rich-text heading by putting a class color tag in front of the shared suffix. For
    /// example, "Scout" gives "&lt;color=" + scoutClassColorHex + "&gt;Scout Class
    /// Talents&lt;/color&gt;".
    /// </summary>
    public void UpdateClassLabel(string className)
    {
        // The suffix already holds the closing ">" of the opening tag and the closing color tag,
        // so each case only adds "<color=" plus the hex value in front.
        string suffix = ">" + className + " Class Talents" + "</color>";

        switch (className)
        {
            case "Leader":
                suffix = "<color=" + TextCodes.leaderClassColorHex + suffix;
                break;
            case "Scout":
                suffix = "<color=" + TextCodes.scoutClassColorHex + suffix;
                break;
            case "Grenadier":
                suffix = "<color=" + TextCodes.grenadierClassColorHex + suffix;
                break;
            case "Support":
                suffix = "<color=" + TextCodes.supportClassColorHex + suffix;
                break;
            case "Engineer":
                suffix = "<color=" + TextCodes.engineerClassColorHex + suffix;
                break;
        }

        // A name matching no case is written as the bare suffix, which starts with ">" and has no
        // opening color tag.
        classTalentText.text = suffix;
    }

    /// <summary>
    /// Puts each class's eight icons on the eight slot buttons in slot order. A name matching none
    /// of the five cases changes nothing, so the buttons keep the sprites from the last class
    /// shown.
    /// </summary>
    void SetClassTalentButtonImages(string className)
    {
        switch (className)
        {
            case "Leader":
                talent11.GetComponent<Image>().sprite = leaderClassTalentSprites[0];
                talent12.GetComponent<Image>().sprite = leaderClassTalentSprites[1];
                talent21.GetComponent<Image>().sprite = leaderClassTalentSprites[2];
                talent22.GetComponent<Image>().sprite = leaderClassTalentSprites[3];
                talent31.GetComponent<Image>().sprite = leaderClassTalentSprites[4];
                talent32.GetComponent<Image>().sprite = leaderClassTalentSprites[5];
                talent41.GetComponent<Image>().sprite = leaderClassTalentSprites[6];
                talent42.GetComponent<Image>().sprite = leaderClassTalentSprites[7];
                break;
            case "Scout":
                talent11.GetComponent<Image>().sprite = scoutClassTalentSprites[0];
                talent12.GetComponent<Image>().sprite = scoutClassTalentSprites[1];
                talent21.GetComponent<Image>().sprite = scoutClassTalentSprites[2];
                talent22.GetComponent<Image>().sprite = scoutClassTalentSprites[3];
                talent31.GetComponent<Image>().sprite = scoutClassTalentSprites[4];
                talent32.GetComponent<Image>().sprite = scoutClassTalentSprites[5];
                talent41.GetComponent<Image>().sprite = scoutClassTalentSprites[6];
                talent42.GetComponent<Image>().sprite = scoutClassTalentSprites[7];
                break;
            case "Grenadier":
                talent11.GetComponent<Image>().sprite = grenadierClassTalentSprites[0];
                talent12.GetComponent<Image>().sprite = grenadierClassTalentSprites[1];
                talent21.GetComponent<Image>().sprite = grenadierClassTalentSprites[2];
                talent22.GetComponent<Image>().sprite = grenadierClassTalentSprites[3];
                talent31.GetComponent<Image>().sprite = grenadierClassTalentSprites[4];
                talent32.GetComponent<Image>().sprite = grenadierClassTalentSprites[5];
                talent41.GetComponent<Image>().sprite = grenadierClassTalentSprites[6];
                talent42.GetComponent<Image>().sprite = grenadierClassTalentSprites[7];
                break;
            case "Support":
                talent11.GetComponent<Image>().sprite = supportClassTalentSprites[0];
                talent12.GetComponent<Image>().sprite = supportClassTalentSprites[1];
                talent21.GetComponent<Image>().sprite = supportClassTalentSprites[2];
                talent22.GetComponent<Image>().sprite = supportClassTalentSprites[3];
                talent31.GetComponent<Image>().sprite = supportClassTalentSprites[4];
                talent32.GetComponent<Image>().sprite = supportClassTalentSprites[5];
                talent41.GetComponent<Image>().sprite = supportClassTalentSprites[6];
                talent42.GetComponent<Image>().sprite = supportClassTalentSprites[7];
                break;
            case "Engineer":
                talent11.GetComponent<Image>().sprite = engineerClassTalentSprites[0];
                talent12.GetComponent<Image>().sprite = engineerClassTalentSprites[1];
                talent21.GetComponent<Image>().sprite = engineerClassTalentSprites[2];
                talent22.GetComponent<Image>().sprite = engineerClassTalentSprites[3];
                talent31.GetComponent<Image>().sprite = engineerClassTalentSprites[4];
                talent32.GetComponent<Image>().sprite = engineerClassTalentSprites[5];
                talent41.GetComponent<Image>().sprite = engineerClassTalentSprites[6];
                talent42.GetComponent<Image>().sprite = engineerClassTalentSprites[7];
                break;
        }
    }

    /// <summary>
    /// Takes a 1-based slot index from 1 to 8, where tier is (index + 1) / 2 in integer math. It
    /// does not check the other talent of the same tier; that exclusion comes only from
    /// OpenCharacterSheet disabling both buttons of a tier when the sheet is next opened.
    /// </summary>
    private void AssignTalentToMarine(int talentIndex)
    {
        // The marineClass value read here does two jobs: it selects the description text, and it
        // offsets the TalentManager.MarineTalents value computed below.
        Unit.MarineClass marineClass = (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;

        TalentManager talentManager = sds.marineRoster[sds.marineRosterIndex].GetComponent<TalentManager>();
        UnitClass unitClass = sds.marineRoster[sds.marineRosterIndex].GetComponent<UnitClass>();

        //marine must be of sufficient level (don't allow user to take tier3 before getting both tier 2 talents)
        if((unitClass.level*2) < talentIndex)
        {
            // The level gate allows slot indices up to level * 2, so each level opens one more
            // tier. For example, level 1 allows indices 1 and 2, and level 2 allows up to 4; a
            // tier-3 click (index 5 or 6) at level 2 does nothing. Level 0 blocks every slot.
            return;
        }
        //can't take a talent twice
        if (talentManager.talentList[talentIndex-1].talentTaken == true)
        {
            // A repeat click on a slot already taken is ignored and shows no message; talentList
            // is 0-based, hence the minus one.
            return;
        }

        // The talent value is the slot index plus the class value times TalentManager.talentSlots.
        // For example, slot 3 for a class whose enum value is 1 gives 3 + talentSlots, so
        // MarineTalents must be laid out as consecutive blocks of talentSlots entries per class in
        // the same class order.
        talentManager.talentList[talentIndex-1].SetTalent(talentManager.gameObject,(TalentManager.MarineTalents)(talentIndex+((int)marineClass*TalentManager.talentSlots)), true);

        // The name comes from the first line of the description, which begins with an opening
        // color tag, so appending "</color>" below closes it. For example, Leader slot 1 shows
        // "<color=" + leaderClassColorHex + ">Flak Cannon taken!</color>".
        string talentName = GetTalentNameFromDescription(talentIndex, marineClass);
        ShowMessageWindow(talentName + " taken!" + "</color>");
    }

    /// <summary>
    /// Maps a 1-based slot index to its description and returns only the text before the first
    /// '\n', that is, the colored name with its opening tag. An index outside 1..8 or an unmatched
    /// class leaves the description empty, and the result is then an empty string.
    /// </summary>
    private string GetTalentNameFromDescription(int talentIndex, Unit.MarineClass marineClass)
    {
        string description = string.Empty;
        switch (talentIndex)
        {
            case 1:
                description = GetTier11TalentDescription(marineClass);
                break;
            case 2:
                description = GetTier12TalentDescription(marineClass);
                break;
            case 3:
                description = GetTier21TalentDescription(marineClass);
                break;
            case 4:
                description = GetTier22TalentDescription(marineClass);
                break;
            case 5:
                description = GetTier31TalentDescription(marineClass);
                break;
            case 6:
                description = GetTier32TalentDescription(marineClass);
                break;
            case 7:
                description = GetTier41TalentDescription(marineClass);
                break;
            case 8:
                description = GetTier42TalentDescription(marineClass);
                break;
        }

        //split the description at the first carriage return (after name)
        string[] descComponents = description.Split('\n');
        // The descriptions break lines with System.Environment.NewLine, which is "\r\n" on
        // Windows, so there the returned name still ends with a '\r' before " taken!" is appended.
        return descComponents[0];
    }

    /// <summary>
    /// Activates the window and replaces its text; nothing is queued, so a second call overwrites
    /// the first message.
    /// </summary>
    private void ShowMessageWindow(string message)
    {
        messageWindow.SetActive(true);
        messageWindowText.text = message;
    }

    public void CloseMessageWindow()
    {
        //close message window, close character sheet
        messageWindow.SetActive(false);
        // Dismissing the message also hides the sheet, so the next OpenCharacterSheet call
        // rebuilds the locks and markers with the talent just taken.
        CloseCharacterSheet();
    }

    /// <summary>
    /// Reads the class from the same roster entry the sheet uses; it reflects whatever
    /// marineRosterIndex holds at the time of the call.
    /// </summary>
    public Unit.MarineClass GetCurrentMarineClass()
    {
        return (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;
    }

    /// <summary>
    /// Takes a 0-based index, unlike the 1-based click handlers. Replacing the double line break
    /// with a space joins the heading and the body on one line, while the single break between the
    /// name and " [Tier n]" stays in place.
    /// </summary>
    public string GetCompactTalentDescriptionsFromIndex(Unit.MarineClass marineClass, int index)
    {
        return GetTalentDescriptionsFromIndex(marineClass, index).Replace((System.Environment.NewLine + System.Environment.NewLine), " ");
    }

    /// <summary>
    /// Same mapping as GetTalentNameFromDescription but 0-based: index 0 is slot 11 and index 7 is
    /// slot 42. Any other index returns an empty string.
    /// </summary>
    private string GetTalentDescriptionsFromIndex(Unit.MarineClass marineClass, int index)
    {
        string description = string.Empty;
        switch (index)
        {
            case 0:
                description = GetTier11TalentDescription(marineClass);
                break;
            case 1:
                description = GetTier12TalentDescription(marineClass);
                break;
            case 2:
                description = GetTier21TalentDescription(marineClass);
                break;
            case 3:
                description = GetTier22TalentDescription(marineClass);
                break;
            case 4:
                description = GetTier31TalentDescription(marineClass);
                break;
            case 5:
                description = GetTier32TalentDescription(marineClass);
                break;
            case 6:
                description = GetTier41TalentDescription(marineClass);
                break;
            case 7:
                description = GetTier42TalentDescription(marineClass);
                break;
        }
        return description;
    }

    /// <summary>
    /// Each tier method returns text in one layout: a class-colored name, a line break, " [Tier n]"
    /// and the closing color tag, a blank line, then the effect text. GetTalentNameFromDescription
    /// and GetCompactTalentDescriptionsFromIndex both depend on this layout. A class with no case
    /// returns an empty string.
    /// </summary>
    public string GetTier11TalentDescription(Unit.MarineClass marineClass)
    {
        string description = string.Empty;
        switch (marineClass)
        {
            case Unit.MarineClass.Leader:
                // The numbers are spliced in with ToString, so a negative literal such as (-1) is
                // printed with its minus sign, giving "by -1."; these strings only describe the
                // talents, and nothing here applies them.
                description = "<color=" + TextCodes.leaderClassColorHex + ">Flak Cannon" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged attacks penetrate target armor by " + (-1).ToString() + ".";
                break;
            case Unit.MarineClass.Scout:
                description = "<color=" + TextCodes.scoutClassColorHex + ">Scoped" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged attacks gain an extra " + 15.ToString() + "% chance to hit.";
                break;
            case Unit.MarineClass.Grenadier:
                description = "<color=" + TextCodes.grenadierClassColorHex + ">Pincer" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged attacks reduce targets' Action by " + (-1).ToString() + ".";
                break;
            case Unit.MarineClass.Support:
                description = "<color=" + TextCodes.supportClassColorHex + ">Point Blank" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged attacks shred target armor by " + (-4).ToString() + ".";
                break;
            case Unit.MarineClass.Engineer:
                description = "<color=" + TextCodes.engineerClassColorHex + ">Servo Booster" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Grants " + 1.ToString() + " Action per attack.";
                break;
        }
        return description;
    }
    /// <summary>
    /// Tier 1, second option; same layout as the tier 1 first-option method, and
    /// GetTalentDescriptionsFromIndex index 1 or click index 2 reaches it.
    /// </summary>
    public string GetTier12TalentDescription(Unit.MarineClass marineClass)
    {
        string description = string.Empty;
        switch (marineClass)
        {
            case Unit.MarineClass.Leader:
                description = "<color=" + TextCodes.leaderClassColorHex + ">Armored Faceplate" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Reduces headshot damage taken by " + 2.ToString() + ".";
                break;
            case Unit.MarineClass.Scout:
                description = "<color=" + TextCodes.scoutClassColorHex + ">Second Skin" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Increases natural armor by " + 2.ToString() + ".";
                break;
            case Unit.MarineClass.Grenadier:
                description = "<color=" + TextCodes.grenadierClassColorHex + ">Ablative Armor" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Reduces all non-physical damage by " + 2.ToString() + ".";
                break;
            case Unit.MarineClass.Support:
                description = "<color=" + TextCodes.supportClassColorHex + ">Hulk" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Melee attacks deal " + 2.ToString() + " bonus damage.";
                break;
            case Unit.MarineClass.Engineer:
                description = "<color=" + TextCodes.engineerClassColorHex + ">Stun Shots" + System.Environment.NewLine + " [Tier 1]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged damage is increased by " + 2.ToString() + " against mechanical targets.";
                break;
        }
        return description;
    }
    /// <summary>
    /// Tier 2, first option, reached by slot 21: description index 2, click index 3.
    /// </summary>
    public string GetTier21TalentDescription(Unit.MarineClass marineClass)
    {
        string description = string.Empty; ;
        switch (marineClass)
        {
            case Unit.MarineClass.Leader:
                description = "<color=" + TextCodes.leaderClassColorHex + ">Field Medic" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Medkits restores an extra " + 3.ToString() + " Health.";
                break;
            case Unit.MarineClass.Scout:
                description = "<color=" + TextCodes.scoutClassColorHex + ">Jinx" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Cursed Dice grant +50% chance to hit instead of -100%.";
                break;
            case Unit.MarineClass.Grenadier:
                description = "<color=" + TextCodes.grenadierClassColorHex + ">Frag It" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Frag Grenades deal an additional " + 2.ToString() + " damage.";
                break;
            case Unit.MarineClass.Support:
                description = "<color=" + TextCodes.supportClassColorHex + ">Pass the Ammunition" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ammo Crates are doubled.";
                break;
            case Unit.MarineClass.Engineer:
                description = "<color=" + TextCodes.engineerClassColorHex + ">Sands of Time" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Enemies only get +1 Action the following turn after using Hourglass.";
                break;
        }
        return description;
    }
    /// <summary>
    /// Tier 2, second option, reached by slot 22: description index 3, click index 4.
    /// </summary>
    public string GetTier22TalentDescription(Unit.MarineClass marineClass)
    {
        string description = string.Empty; ;
        switch (marineClass)
        {
            case Unit.MarineClass.Leader:
                description = "<color=" + TextCodes.leaderClassColorHex + ">Smelter Rounds" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged damage destroys " + (-2).ToString() + " Armor.";
                break;
            case Unit.MarineClass.Scout:
                description = "<color=" + TextCodes.scoutClassColorHex + ">Stealthy" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Increases evasion by " + 20.ToString() + "% and lowers perceived threat to nearby enemies.";
                break;
            case Unit.MarineClass.Grenadier:
                description = "<color=" + TextCodes.grenadierClassColorHex + ">Wing It" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Grants a " + 40.ToString() + "% chance to gain an additional Attack per turn.";
                break;
            case Unit.MarineClass.Support:
                description = "<color=" + TextCodes.supportClassColorHex + ">Shark Rounds" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged attacks reduce target's Max Health by " + (-1).ToString() + ".";
                break;
            case Unit.MarineClass.Engineer:
                description = "<color=" + TextCodes.engineerClassColorHex + ">Controlled Bursts" + System.Environment.NewLine + " [Tier 2]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Basic ranged attacks no longer get a damage penalty for low squad ammo.";
                break;
        }
        return description;
    }
    /// <summary>
    /// Tier 3, first option, reached by slot 31: description index 4, click index 5.
    /// </summary>
    public string GetTier31TalentDescription(Unit.MarineClass marineClass)
    {
        string description = string.Empty; ;
        switch (marineClass)
        {
            case Unit.MarineClass.Leader:
                description = "<color=" + TextCodes.leaderClassColorHex + ">Laser Leader" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Laser weapons gain a +" + 3.ToString() + " damage bonus.";
                break;
            case Unit.MarineClass.Scout:
                description = "<color=" + TextCodes.scoutClassColorHex + ">Penetrator" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged headshots gain a +" + 5.ToString() + " Critical Damage bonus.";
                break;
            case Unit.MarineClass.Grenadier:
                description = "<color=" + TextCodes.grenadierClassColorHex + ">Boomer" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged attacks gain a +" + 1.ToString() + " tile radius bonus.";
                break;
            case Unit.MarineClass.Support:
                description = "<color=" + TextCodes.supportClassColorHex + ">Suppressing Fire" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged attacks temporarily reduce the target's accuracy by " + 20.ToString() + "%.";
                break;
            case Unit.MarineClass.Engineer:
                description = "<color=" + TextCodes.engineerClassColorHex + ">Visor Tech" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Grants a sight and fire range bonus of " + 3.ToString() + " tiles.";
                break;
        }
        return description;
    }
    /// <summary>
    /// Tier 3, second option, reached by slot 32: description index 5, click index 6.
    /// </summary>
    public string GetTier32TalentDescription(Unit.MarineClass marineClass)
    {
        string description = string.Empty; ;
        switch (marineClass)
        {
            case Unit.MarineClass.Leader:
                description = "<color=" + TextCodes.leaderClassColorHex + ">Deflector Shield" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Prototype deflector shield mitigates up to " + 1.ToString() + " damage.";
                break;
            case Unit.MarineClass.Scout:
                description = "<color=" + TextCodes.scoutClassColorHex + ">Mobility" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Reduces all regular melee damage to 0.";
                break;
            case Unit.MarineClass.Grenadier:
                description = "<color=" + TextCodes.grenadierClassColorHex + ">Hardened Shell" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "At the end of player turn gain " + 2.ToString() + " Armor up to a max of " + 4.ToString() + ".";
                break;
            case Unit.MarineClass.Support:
                description = "<color=" + TextCodes.supportClassColorHex + ">Mass Fire" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ranged attacks have an extra " + 50.ToString() + "% accuracy when aiming at Center Mass.";
                break;
            case Unit.MarineClass.Engineer:
                description = "<color=" + TextCodes.engineerClassColorHex + ">Wired Reflexes" + System.Environment.NewLine + " [Tier 3]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Grants a " + 20.ToString() + "% chance to completely avoid a regular ranged attack.";
                break;
        }
        return description;
    }
    /// <summary>
    /// Tier 4, first option, reached by slot 41: description index 6, click index 7.
    /// </summary>
    public string GetTier41TalentDescription(Unit.MarineClass marineClass)
    {
        string description = string.Empty; ;
        switch (marineClass)
        {
            case Unit.MarineClass.Leader:
                description = "<color=" + TextCodes.leaderClassColorHex + ">Shotgun Surgeon" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Center Mass shots randomly penalize target stats.";
                break;
            case Unit.MarineClass.Scout:
                description = "<color=" + TextCodes.scoutClassColorHex + ">Brain Drain" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Headshots have a " + 15.ToString() + "% chance of dealing massive damage.";
                break;
            case Unit.MarineClass.Grenadier:
                description = "<color=" + TextCodes.grenadierClassColorHex + ">Chainsplosion" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Enemies hit by splash damage initiate their own explosions.";
                break;
            case Unit.MarineClass.Support:
                description = "<color=" + TextCodes.supportClassColorHex + ">Kiler Instinct" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Opening a door grants +" + 2.ToString() + " Attacks.";
                break;
            case Unit.MarineClass.Engineer:
                description = "<color=" + TextCodes.engineerClassColorHex + ">Emergency Stim" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "If dealt lethal damage with a Medstim skill slotted, Engineer will revive with " + 4.ToString() + " Health.";
                break;
        }
        return description;
    }
    /// <summary>
    /// Tier 4, second option, reached by slot 42: description index 7, click index 8.
    /// </summary>
    public string GetTier42TalentDescription(Unit.MarineClass marineClass)
    {
        string description = string.Empty; ;
        switch (marineClass)
        {
            case Unit.MarineClass.Leader:
                description = "<color=" + TextCodes.leaderClassColorHex + ">Improvise and Adapt" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Ending the turn cycles all skill slots.";
                break;
            case Unit.MarineClass.Scout:
                description = "<color=" + TextCodes.scoutClassColorHex + ">Vigilance" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Increases Guard damage mitigation to " + 3.ToString() + ".";
                break;
            case Unit.MarineClass.Grenadier:
                description = "<color=" + TextCodes.grenadierClassColorHex + ">Smart Bombs" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Normal ranged attacks no longer deal area-of-effect damage to friendly units.";
                break;
            case Unit.MarineClass.Support:
                description = "<color=" + TextCodes.supportClassColorHex + ">Sentry" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "Fires at any attacking enemy within range and line of sight.";
                break;
            case Unit.MarineClass.Engineer:
                description = "<color=" + TextCodes.engineerClassColorHex + ">Target Painting" + System.Environment.NewLine + " [Tier 4]</color>" + System.Environment.NewLine + System.Environment.NewLine + "All marines will fire on this marine's target.";
                break;
        }
        return description;
    }

    /// <summary>
    /// Click handlers pass the 1-based slot index, which is one more than the talentList entry and
    /// description index used by the hover handlers for the same slot.
    /// </summary>
    public void TalentButton11MouseClick()
    {
        AssignTalentToMarine(1);
    }
    /// <summary>
    /// Shows the full multi-line description for the hovered slot. The class is read fresh from the
    /// roster, but the taken flag comes from the talentManager field, so OpenCharacterSheet must
    /// have run first.
    /// </summary>
    public void TalentButton11MouseOver()
    {
        Unit.MarineClass marineClass = (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;
        talentText.text = GetTier11TalentDescription(marineClass);
        // The highlight is turned on only for an untaken talent, because a taken talent's
        // highlight is already on from OpenCharacterSheet.
        if(!talentManager.talentList[0].talentTaken)
        {
            talentHighlighter11.SetActive(true);
        }
    }
    /// <summary>
    /// Clears the description text for every exit, but turns the highlight off only for an untaken
    /// talent, so a taken talent stays marked after the pointer leaves.
    /// </summary>
    public void TalentButton11MouseExit()
    {
        talentText.text = string.Empty;
        if (!talentManager.talentList[0].talentTaken)
        {
            talentHighlighter11.SetActive(false);
        }
    }
    /// <summary>
    /// Second tier-1 slot; same pattern, with talentList index 1 for the hover and exit checks.
    /// </summary>
    public void TalentButton12MouseClick()
    {
        AssignTalentToMarine(2);
    }
    public void TalentButton12MouseOver()
    {
        Unit.MarineClass marineClass = (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;
        talentText.text = GetTier12TalentDescription(marineClass);
        if (!talentManager.talentList[1].talentTaken)
        {
            talentHighlighter12.SetActive(true);
        }
    }
    public void TalentButton12MouseExit()
    {
        talentText.text = string.Empty;
        if (!talentManager.talentList[1].talentTaken)
        {
            talentHighlighter12.SetActive(false);
        }
    }
    /// <summary>
    /// Tier-2 slot handlers for option 1 use talentList index 2; AssignTalentToMarine accepts this
    /// click from level 2 upward.
    /// </summary>
    public void TalentButton21MouseClick()
    {
        AssignTalentToMarine(3);
    }
    public void TalentButton21MouseOver()
    {
        Unit.MarineClass marineClass = (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;
        talentText.text = GetTier21TalentDescription(marineClass);
        if (!talentManager.talentList[2].talentTaken)
        {
            talentHighlighter21.SetActive(true);
        }
    }
    public void TalentButton21MouseExit()
    {
        talentText.text = string.Empty;
        if (!talentManager.talentList[2].talentTaken)
        {
            talentHighlighter21.SetActive(false);
        }
    }
    /// <summary>
    /// Tier-2 second option, with talentList index 3; its click needs level 2, because level * 2
    /// must be at least 4.
    /// </summary>
    public void TalentButton22MouseClick()
    {
        AssignTalentToMarine(4);
    }
    public void TalentButton22MouseOver()
    {
        Unit.MarineClass marineClass = (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;
        talentText.text = GetTier22TalentDescription(marineClass);
        if (!talentManager.talentList[3].talentTaken)
        {
            talentHighlighter22.SetActive(true);
        }
    }
    public void TalentButton22MouseExit()
    {
        talentText.text = string.Empty;
        if (!talentManager.talentList[3].talentTaken)
        {
            talentHighlighter22.SetActive(false);
        }
    }
    /// <summary>
    /// Tier-3 slot handlers for option 1 use talentList index 4; AssignTalentToMarine accepts this
    /// click from level 3 upward.
    /// </summary>
    public void TalentButton31MouseClick()
    {
        AssignTalentToMarine(5);
    }
    public void TalentButton31MouseOver()
    {
        Unit.MarineClass marineClass = (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;
        talentText.text = GetTier31TalentDescription(marineClass);
        if (!talentManager.talentList[4].talentTaken)
        {
            talentHighlighter31.SetActive(true);
        }
    }
    public void TalentButton31MouseExit()
    {
        talentText.text = string.Empty;
        if (!talentManager.talentList[4].talentTaken)
        {
            talentHighlighter31.SetActive(false);
        }
    }
    /// <summary>
    /// Tier-3 second option, with talentList index 5; its click needs level 3, because level * 2
    /// must be at least 6.
    /// </summary>
    public void TalentButton32MouseClick()
    {
        AssignTalentToMarine(6);
    }
    public void TalentButton32MouseOver()
    {
        Unit.MarineClass marineClass = (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;
        talentText.text = GetTier32TalentDescription(marineClass);
        if (!talentManager.talentList[5].talentTaken)
        {
            talentHighlighter32.SetActive(true);
        }
    }
    public void TalentButton32MouseExit()
    {
        talentText.text = string.Empty;
        if (!talentManager.talentList[5].talentTaken)
        {
            talentHighlighter32.SetActive(false);
        }
    }
    /// <summary>
    /// Tier-4 slot handlers for option 1 use talentList index 6; AssignTalentToMarine accepts this
    /// click from level 4 upward.
    /// </summary>
    public void TalentButton41MouseClick()
    {
        AssignTalentToMarine(7);
    }
    public void TalentButton41MouseOver()
    {
        Unit.MarineClass marineClass = (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;
        talentText.text = GetTier41TalentDescription(marineClass);
        if (!talentManager.talentList[6].talentTaken)
        {
            talentHighlighter41.SetActive(true);
        }
    }
    public void TalentButton41MouseExit()
    {
        talentText.text = string.Empty;
        if (!talentManager.talentList[6].talentTaken)
        {
            talentHighlighter41.SetActive(false);
        }
    }
    /// <summary>
    /// Last slot, with talentList index 6 + 1 = 7; its click needs level 4, because level * 2 must
    /// be at least 8.
    /// </summary>
    public void TalentButton42MouseClick()
    {
        AssignTalentToMarine(8);
    }
    public void TalentButton42MouseOver()
    {
        Unit.MarineClass marineClass = (Unit.MarineClass)sds.marineRoster[sds.marineRosterIndex].GetComponent<Unit>().marineClass;
        talentText.text = GetTier42TalentDescription(marineClass);
        if (!talentManager.talentList[7].talentTaken)
        {
            talentHighlighter42.SetActive(true);
        }
    }
    /// <summary>
    /// As with the other exit handlers, a taken tier-4 talent keeps its highlight, and only the
    /// description text is cleared.
    /// </summary>
    public void TalentButton42MouseExit()
    {
        talentText.text = string.Empty;
        if (!talentManager.talentList[7].talentTaken)
        {
            talentHighlighter42.SetActive(false);
        }
    }
}
