using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// On "_Main_Menu_Buttons": continue the saved campaign or start a new one. The ship interior and the star map hold
/// one for their buttons to each other's scene.
/// </summary>
public class ButtonLoadScene : MonoBehaviour
{
    // The commander and difficulty chosen in the menu for a new campaign.
    public string commanderClassName = "Leader";
    public string commanderGivenName, commanderSurname, commanderCallsign;
    public int newGameMode = (int)GAME_MAIN.GameMode.Normal;
    // The captions of the class and difficulty buttons.
    public Text commanderClassText, newGameModeText;

    void Start()
    {
        if (commanderClassText != null)
        {
            ShowNewCampaignChoices();
        }
    }

    void ShowNewCampaignChoices()
    {
        commanderClassText.text = "Class: " + commanderClassName;
        newGameModeText.text = "Difficulty: " + (GAME_MAIN.GameMode)newGameMode;
    }

    /// <summary>
    /// The class button: the next of Unit.MarineClass after the chosen one, the last wrapping to the first.
    /// </summary>
    public void CycleCommanderClass()
    {
        string[] classes = System.Enum.GetNames(typeof(Unit.MarineClass));
        commanderClassName = classes[(System.Array.IndexOf(classes, commanderClassName) + 1) % classes.Length];
        ShowNewCampaignChoices();
    }

    /// <summary>
    /// The difficulty button: the next of GAME_MAIN.GameMode, Death wrapping to Easy.
    /// </summary>
    public void CycleNewGameMode()
    {
        newGameMode = (newGameMode + 1) % System.Enum.GetValues(typeof(GAME_MAIN.GameMode)).Length;
        ShowNewCampaignChoices();
    }

    SaveManager GetSaveManager()
    {
        return GameObject.Find("_SaveManager").GetComponent<SaveManager>();
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Opens the scene the save was made in: the tactical field (which then loads the stored map and units) or the
    /// ship. Nothing happens without a valid save.
    /// </summary>
    public void LoadGame()
    {
        SaveManager sm = GetSaveManager();
        if (!GAME_MAIN.HasValidSave(sm))
        {
            return;
        }
        SceneManager.LoadScene(sm.SavedInTacticalScene() ? "squareTileShipInterior" : "shipInteriorView");
    }

    /// <summary>
    /// Drops the old save and goes to the ship with "_PersistNewCampaignFlag" and "_PersistCommanderData", from
    /// which SaveManager builds the new crew. Personality stats are rolled 0..9.
    /// </summary>
    public void StartNewCampaign()
    {
        SaveManager sm = GetSaveManager();
        if (GAME_MAIN.HasValidSave(sm))
        {
            sm.DeleteSaveFile();
        }

        GameObject flag = new GameObject("_PersistNewCampaignFlag");
        flag.AddComponent<PersistObject>();

        GameObject commanderObject = new GameObject("_PersistCommanderData");
        commanderObject.AddComponent<PersistObject>();
        PersistCommanderData pcd = commanderObject.AddComponent<PersistCommanderData>();
        pcd.gameMode = newGameMode;
        pcd.className = commanderClassName;
        pcd.givenName = commanderGivenName;
        pcd.surname = commanderSurname;
        pcd.callsign = commanderCallsign;
        pcd.aggression = Random.Range(0, 10);
        pcd.initiative = Random.Range(0, 10);
        pcd.empathy = Random.Range(0, 10);
        pcd.confidence = Random.Range(0, 10);
        pcd.will = Random.Range(0, 10);

        SceneManager.LoadScene("shipInteriorView");
    }
}
