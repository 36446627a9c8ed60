using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On "_Ship_Menu_Buttons" in the hub: the roster of marines aboard and the one the menus act on.
/// </summary>
public class ShipDeckSelection : MonoBehaviour
{
    public Unit[] marineRoster = new Unit[0];
    public int marineRosterIndex;

    // The portrait choice list, and the image showing the current marine's portrait (both optional).
    public GameObject portraitSelectionPanel;
    public Image currentPortraitImage;
    public Text selectedMarineLabel;

    public void SetMarineRoster(Unit[] roster)
    {
        marineRoster = roster != null ? roster : new Unit[0];
        marineRosterIndex = Mathf.Clamp(marineRosterIndex, 0, Mathf.Max(0, marineRoster.Length - 1));
    }

    public void SelectPreviousMarine()
    {
        SelectMarine(marineRosterIndex - 1);
    }

    public void SelectNextMarine()
    {
        SelectMarine(marineRosterIndex + 1);
    }

    /// <summary>
    /// Makes the roster marine at index (wrapping at both ends) the one the menus act on: its label, the camera
    /// following it, the character sheet's class caption and its portrait.
    /// </summary>
    void SelectMarine(int index)
    {
        marineRosterIndex = (index + marineRoster.Length) % marineRoster.Length;
        Unit marine = marineRoster[marineRosterIndex];
        UnitClass uc = marine.GetComponent<UnitClass>();
        selectedMarineLabel.text = (marineRosterIndex + 1) + "/" + marineRoster.Length + " " + uc.className + ": " + (uc.givenName + " " + uc.surName).Trim();

        SquadSelectionCameraTrack track = Camera.main.GetComponent<SquadSelectionCameraTrack>();
        track.target = marine.transform;
        track.TrackTarget();
        GameObject.Find("_CharacterSheetHandler").GetComponent<CharacterSheetHandler>().UpdateClassLabel(uc.className);
        ShowPortrait(uc.portrait);
    }

    /// <summary>
    /// Pays GAME_MAIN's recruit price for a marine made as SaveManager makes the crew's, added at the end of the
    /// roster. With the credits short of the price, or the roster full, nothing changes.
    /// </summary>
    public void RecruitMarine()
    {
        GAME_MAIN gameMain = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        if (gameMain.credits < gameMain.recruitMarineCost || marineRoster.Length >= GAME_MAIN.maxMarinesPerRoster)
        {
            return;
        }
        gameMain.ModCredits(-(int)gameMain.recruitMarineCost);

        int[] serialNumbers = new int[marineRoster.Length];
        for (int i = 0; i < marineRoster.Length; i++)
        {
            serialNumbers[i] = marineRoster[i].GetComponent<UnitClass>().serialNumber;
        }
        SaveManager sm = GameObject.Find("_SaveManager").GetComponent<SaveManager>();
        sm.AddMarineToSaveFile(sm.GenerateRandomMarine(serialNumbers));
    }

    public void DelayUpdateAllRosterArmor(float delay)
    {
        Invoke("UpdateAllRosterArmor", delay);
    }

    /// <summary>
    /// Re-dresses every marine in the armour it wears, by the pieces' callsigns; a piece it lacks becomes the tier 1
    /// piece of its class (the set a new marine gets).
    /// </summary>
    void UpdateAllRosterArmor()
    {
        SaveManager sm = GameObject.Find("_SaveManager").GetComponent<SaveManager>();
        foreach (Unit marine in marineRoster)
        {
            ArmourManager am = marine != null ? marine.GetComponent<ArmourManager>() : null;
            if (am == null)
            {
                continue;
            }
            GameObject[] pieces = { am.currentHEAD, am.currentTORSO, am.currentARMS, am.currentLEGS, am.currentPACK };
            int[] indices = new int[pieces.Length];
            for (int i = 0; i < pieces.Length; i++)
            {
                ArmorLoadout al = pieces[i] != null ? pieces[i].GetComponent<ArmorLoadout>() : null;
                indices[i] = al != null ? sm.GetArmorIndexByCallsign(al.callsign) : -1;
                if (indices[i] < 0)
                {
                    indices[i] = Mathf.Clamp(marine.marineClass, 0, 4) * 5 + i;
                }
            }
            am.QueueLoadCustomArmorSet(indices[0], indices[1], indices[2], indices[3], indices[4]);
        }
    }

    public void HidePortraits()
    {
        if (portraitSelectionPanel != null)
        {
            portraitSelectionPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Gives the current roster marine the portrait "P_n" (the n-th imported picture; the name is what the save
    /// keeps) and shows its sprite when the image is wired.
    /// </summary>
    public void SetPortraitByName(string portraitName)
    {
        if (marineRosterIndex < 0 || marineRosterIndex >= marineRoster.Length || marineRoster[marineRosterIndex] == null)
        {
            return;
        }
        marineRoster[marineRosterIndex].GetComponent<UnitClass>().portrait = portraitName;
        ShowPortrait(portraitName);
    }

    /// <summary>
    /// The sprite of portrait "P_n" in the image when it is wired; none for a marine without a portrait.
    /// </summary>
    void ShowPortrait(string portraitName)
    {
        int number;
        ResourceLoader loader = GameObject.Find("_ResourceLoader").GetComponent<ResourceLoader>();
        Sprite sprite = null;
        if (loader.sprites != null && portraitName.StartsWith("P_") &&
            int.TryParse(portraitName.Substring(2), out number) && number >= 1 && number <= loader.sprites.Length)
        {
            sprite = loader.sprites[number - 1];
        }
        if (currentPortraitImage != null)
        {
            currentPortraitImage.sprite = sprite;
        }
    }
}
