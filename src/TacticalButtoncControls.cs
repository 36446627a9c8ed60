/*
 * Handles the tactical screen's menu buttons: resume, save, load, abort or reset a mission, return
 * to the ship or to a new mission, and quit to the main menu. Scene-wide services such as
 * _SaveManager, _DeveloperConsole, _MusicManager(Clone) and _SceneTransition are looked up by name
 * on each click rather than cached. Abort and reset strip tactical data from the save, show the
 * mission overview and lock the developer console. ReturnToShip or ReturnToLevel then unlocks it
 * and loads a scene. A capsule named _PersistFromInteriorFlag carries the launch-a-mission signal
 * into squareTileShipInterior.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class TacticalButtoncControls : MonoBehaviour {
	
	public GameObject GAME_MAIN;

	public GameObject canvas;
	
	public GameObject missionManagerObject;
	private MissionManager missionManager;

	public GameObject MenuPanel;
	public GameObject saveGameButton;
	public GameObject missionOverviewPanel;
	public GameObject confirmAbortPanel;

	public GameObject tacticalElementControl;
	private TacticalElementControl tec;

	public GameObject attackButton;
	public GameObject skillsButton;
	public GameObject itemsButton;
	public GameObject defendButton;

	public Canvas tacticalCanvas;
	public bool tacticalCanvasIsActive;

	public bool escapeMenuIsActive;

	void Start () {
		missionManager = missionManagerObject.GetComponent<MissionManager>();
    }

    /// <summary>
    /// Closes the escape menu; the save button is hidden along with the panel and the flag is
    /// cleared.
    /// </summary>
    private void HideMenu() {
		MenuPanel.gameObject.SetActive(false);
		saveGameButton.gameObject.SetActive(false);
		escapeMenuIsActive = false;
	}

    public void Attack() {
	}

	public void Skills() {
	}

	public void Items() {

	}

	public void Defend() {

	}

	public void MenuResume() {
		HideMenu();
	}

	public void MenuSaveGame() {
		GameObject go = GameObject.Find("_SaveManager");
		go.GetComponent<SaveManager>().SaveGameFromTacticalField();
	}

	public void LoadSaveGame() {
		GameObject go = GameObject.Find("_SaveManager");
		// As the main menu's Load: the scene the save was made in is built afresh and loads it.
		SceneManager.LoadScene(go.GetComponent<SaveManager>().SavedInTacticalScene() ? "squareTileShipInterior" : "shipInteriorView");
	}

	public void ConfirmSuccessfulMission() {
	}

	/// <summary>
	/// Saves before the confirmation prompt is shown, so a current save exists whichever choice
	/// follows; BelayAbortMission only hides the panel again.
	/// </summary>
	public void ConfirmAbortMission() {
		// Saves game data
		GameObject go = GameObject.Find("_SaveManager");
		SaveManager sm = go.GetComponent<SaveManager>();
		sm.SaveGameFromTacticalField();

		// Show the confirm abort mission panel
		confirmAbortPanel.SetActive(true);
	}

	public void BelayAbortMission() {
		confirmAbortPanel.SetActive(false);
	}

	/// <summary>
	/// Drops tactical data from the save and leaves the player on the mission overview with console
	/// input locked until a return button is pressed.
	/// </summary>
	public void ResetMissionLevel() {
		GameObject go = GameObject.Find("_SaveManager");
		SaveManager sm = go.GetComponent<SaveManager>();
		sm.StripSaveFileOfTacticalData();

		missionOverviewPanel.SetActive(true);
		DestroyPersistFlags();
		GameObject devConsole = GameObject.Find("_DeveloperConsole");
		devConsole.GetComponent<DeveloperConsole>().LockInput(true);
	}

	/// <summary>
	/// Same steps as ResetMissionLevel, plus MissionManager's abort handling, which runs after the
	/// tactical data has been stripped.
	/// </summary>
	public void AbortMission() {
		GameObject go = GameObject.Find("_SaveManager");
		SaveManager sm = go.GetComponent<SaveManager>();
		sm.StripSaveFileOfTacticalData();
		missionManager.SetAbortMissionSaveFile();
		missionOverviewPanel.SetActive(true);
		DestroyPersistFlags();
		GameObject devConsole = GameObject.Find("_DeveloperConsole");
		devConsole.GetComponent<DeveloperConsole>().LockInput(true);
	}

	/// <summary>
	/// Removes any leftover launch flag so it is not found again later; GameObject.Find returns
	/// null when none exists, hence the check.
	/// </summary>
	public void DestroyPersistFlags() {
		GameObject persistFlag = GameObject.Find("_PersistFromInteriorFlag");
		if(persistFlag) {
			Destroy(persistFlag, 0.0f);
		}
	}
    
	public void ReturnToShip() {
		GameObject devConsole = GameObject.Find("_DeveloperConsole");
		devConsole.GetComponent<DeveloperConsole>().LockInput(false);
		SceneManager.LoadScene("shipInteriorView");
	}
    
	public void ReturnToLevel() {
		GameObject devConsole = GameObject.Find("_DeveloperConsole");
		devConsole.GetComponent<DeveloperConsole>().LockInput(false);
		InstantiateNewMission();		
	}

	/// <summary>
	/// Without a save file the scene still loads, but no flag is created and the save is left
	/// untouched.
	/// </summary>
	private void InstantiateNewMission() {
		SaveManager sm = GameObject.Find("_SaveManager").GetComponent<SaveManager>();
		if(sm.SaveFileExists()) {
			sm.LoadCurrentGalaxyLocationMapType();
			// We need to set up the persist-through-level flag to tell the squareTileShipInterior level to launch the Mission.
			sm.FlagSaveFileAsInTactical();

			// Parked far above the playfield at y 9999.9; the name is how DestroyPersistFlags and
			// the next scene find it.
			GameObject persistFlag = GameObject.CreatePrimitive(PrimitiveType.Capsule);
			persistFlag.transform.position = new Vector3(0.0f, 9999.9f, 0.0f);
			persistFlag.name = "_PersistFromInteriorFlag";
			persistFlag.AddComponent<PersistObject>();
		}
		SceneManager.LoadScene("squareTileShipInterior");
	}

	/// <summary>
	/// Hides the canvas, saves, fades the music and starts the outgoing transition, then loads
	/// mainMenu after 2 s so the fade can play.
	/// </summary>
	public void MenuQuitToMainMenu() {
		canvas.SetActive(false);
		MenuSaveGame();
		GameObject.Find("_MusicManager(Clone)").GetComponent<MusicManager>().FadeOutMusicChannel();
		GameObject.Find("_SceneTransition").GetComponent<SceneTransitionOut>().EndScene();
		Invoke("TransitionToMainMenu", 2.0f);
	}

	private void TransitionToMainMenu() {
		SceneManager.LoadScene("mainMenu");
	}
}
