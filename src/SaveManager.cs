/*
 * Saves and restores a campaign as a text file made of "Key value" lines, and edits single keys of
 * that file in place. SaveFile gathers the squad from GameController or from the _PlayerUnits
 * object, along with ship, mission, enemy, maze and relationship state. It builds the whole body
 * in a StringBuilder, writes a title line, appends the body, then fills a backup file the same
 * way. Start and LoadGameData choose the tactical or ship-interior path from InTacticalField and
 * read blocks of a fixed length that follow a count line, so the reader and the writer must keep
 * the same line order. Many steps are deferred with Invoke, so a value that a delayed method needs
 * is parked in a field first. It also keeps the run-score and level-score files and maps armour
 * callsigns to equipment indexes and back.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Derives from FileManager, which supplies gameSavePath, saveFileName, gameVersion,
/// isThreadedFileSaving and the read, write, split and key-lookup helpers used here. The key
/// searches written in this class match by line prefix and keep the last line that matches.
/// </summary>
public class SaveManager : FileManager {
	/// <summary>
	/// Holds a units array indexed by Constants.PLAYER and Constants.ENEMY, the same shape as
	/// GameController.units. This lets SaveFile fill it either from the tactical GameController or
	/// from the children of _PlayerUnits in the ship interior.
	/// </summary>
	struct GameControllerUnits
	{
		public List<Unit>[] units;
	}

	/// <summary>
	/// A plain copy of one marine's saved record. LoadMarineData fills one per marine outside the
	/// tactical scene, and GenerateRandomMarine builds new ones. Fields left unset keep their
	/// defaults, so a generated marine has currentHealth 0 and a null portrait until other code
	/// sets them.
	/// </summary>
	public struct MarineUnit
	{
		public int marineClass;
		public string portrait;
        public string givenName;
        public string surName;
        public string callsign;
        public string militaryRank;
		public int serialNumber;
        public int level;
        public int experience;
        public int currentHealth;
        public int maximumHealth;
        public int currentAction;
        public int maximumAction;
        public int currentAttacks;
        public int maximumAttacks;
        public int armorRating;
        public int weaponIndex;
        public int weaponDamageMod;
        public int weaponCritDamageMod;
        public int weaponCritRangeMod;
        public int weaponAccuracyMod;
        public int weaponAmmoToFireMod;
        public int aggression;
        public int initiative;
        public int empathy;
        public int confidence;
        public int will;
        public int mapIndex;
        /// <summary>
        /// The eight talent flags come from the talentTaken values of TalentManager.talentList
        /// entries 0 to 7. They are stored in the file as the text True or False.
        /// </summary>
        public bool talent11;
        public bool talent12;
        public bool talent21;
        public bool talent22;
        public bool talent31;
        public bool talent32;
        public bool talent41;
        public bool talent42;
        public int promoted;
        public int speedy;
        public int assaulted;
        public int missed;
        public int lizEngland;
        public int meatshield;
        public int spotted;
        public int veteran;
        public int boarded;
        public int ammoHog;
        public int locked;
        public int hacked;
        public int lootMonger;
        public int hulked;
        public int promotedRank;
        public int speedyRank;
        public int assaultedRank;
        public int lizEnglandRank;
        public int meatshieldRank;
        public int veteranRank;
        public int ammoHogRank;
        public int humanDamageDealt;
        public int alienDamageDealt;
        public int robotDamageDealt;
        public int humanDamageTaken;
        public int alienDamageTaken;
        public int robotDamageTaken;
        public bool isCommander;
        public int armor;
        public int unitAbility1;
        public int unitAbility2;
        public int unitAbility3;
        /// <summary>
        /// Each armour index is read from the second line of its six-line armour block, the number
        /// written after the armour callsign.
        /// </summary>
        public int headArmorIndex;
        public int torsoArmorIndex;
        public int armsArmorIndex;
        public int legsArmorIndex;
        public int packArmorIndex;
	}

	/// <summary>
	/// Set for the span of one SaveFile call. SaveFileInUse reports it, and the in-place edit and
	/// load methods use it to schedule a retry.
	/// </summary>
	public bool currentlySavingFile = false;
	/// <summary>
	/// Number of marines written under MarineData. In the tactical scene it counts live player
	/// units; in the ship interior it counts every tagged child of _PlayerUnits.
	/// </summary>
	public int rosterCount;
	LevelGenerator lg;
    /// <summary>
    /// Maze of room values, mazeDimension by mazeDimension. SetMazeRoom or LoadLevelData sets it,
    /// and SaveFile writes it as LevelData_i_j lines outside the ship interior.
    /// </summary>
    int[,] mazeRoom;
    int mazeDimension;
    /// <summary>
    /// -1 means no seed; SaveFile draws a new one before writing.
    /// </summary>
    public int seed;
    /// <summary>
    /// -1 means no level type; SaveFile then rereads it through GetFileLevelType and falls back to
    /// 0.
    /// </summary>
    public int levelType;
    public GameObject ammoFillObject;
    GameObject gameMainObject;
    GAME_MAIN game_main;
    public string[] surnamesList;
    public GameObject humanShipLightingPrefab;
    public GameObject alienShipLightingPrefab;
    public GameObject robotShipLightingPrefab;
    public GameObject alienTempleLightingPrefab;
    public GameObject firePlanetLightingPrefab;
    public GameObject icePlanetLightingPrefab;
    string[] marineArmorList;
    DeveloperConsole dc;
    /// <summary>
    /// SaveFile and ship-interior loads build this list afresh. SpawnMarine reads its serial
    /// numbers to avoid duplicates.
    /// </summary>
    public List<MarineUnit> marineRoster;

    Thread saveFileThread;
    /// <summary>
    /// Seconds between LoadUnitDataIntoScene and the enemy and marine spawns from the file.
    /// </summary>
    const float loadUnitDataIntoSceneDelay = 0.17f;
    /// <summary>
    /// Seconds between retries while the save file is marked in use.
    /// </summary>
    float saveFileInUseRetryDelay = 0.01f;
    /// <summary>
    /// Seconds before FillTileNodeUnits runs after a tactical marine load, and before the first
    /// save of a new campaign.
    /// </summary>
    float invokeDelay = 1.0f;
    /// <summary>
    /// Carries the newMapGeneration choice across the Invoke in LoadUnitDataIntoScene, because
    /// Invoke takes only a method name.
    /// </summary>
    private bool newMapGeneration;

    /// <summary>
    /// Path and text parked for QueuedThreadedSaveFile while another append is marked in progress.
    /// There is only one slot, so a later queued append replaces one that is still waiting.
    /// </summary>
    string savedFilePath;
    StringBuilder savedSB;

    /// <summary>
    /// Arguments kept for QueuedSaveFile when SaveFile is called while a save is already marked in
    /// progress.
    /// </summary>
    string lastSaveFilePath;
    bool lastSaveFromTacticalField = false;

    /// <summary>
    /// File path parked for DelayedItemPickupLoad, which Invoke calls without arguments.
    /// </summary>
    string itemsFilePath = string.Empty;

    /// <summary>
    /// True only while SetKeyValue is rewriting the file.
    /// </summary>
    public bool isSettingKeyValue;

    /// <summary>
    /// Set by CheckEnemyUnitsLoaded once the spawned enemy counts no longer exceed enemyUnitCount.
    /// </summary>
    public bool enemyDataLoaded;
    /// <summary>
    /// Enemy count taken from the EnemyUnits line, including entries skipped because their map
    /// index is 0 or less.
    /// </summary>
    public int enemyUnitCount;
    public Transform enemyUnitsTransform;
    /// <summary>
    /// Seconds before a waiting append is tried again.
    /// </summary>
    float queuedSaveFileDelay = 0.017f;

    /// <summary>
    /// When true, SaveFile logs its start time, its stop time and the duration.
    /// </summary>
    bool timeSaveProcess = false;
    public GameObject savingMessage;

    /// <summary>
    /// Runs once at scene start and first reads the seed and level type from the save. With a valid
    /// save, the ship interior is rebuilt from a non-tactical save, and universeView only takes the
    /// game mode. With no valid save and a _PersistNewCampaignFlag object present, a new campaign
    /// is built. The flag is renamed and disabled at once, so a GameObject.Find for its old name no
    /// longer returns it, even before Destroy takes effect at the end of the frame.
    /// </summary>
    void Start () {
		GameObject devConsoleObject = GameObject.Find("_DeveloperConsole");
		if (devConsoleObject != null)
		{
			dc = devConsoleObject.GetComponent<DeveloperConsole>();
			dc.PrintText("savePath = " + gameSavePath);
			dc.PrintText("configPath = " + GetConfigPath());
		}
		// GetFileSeed and GetFileLevelType only read the file, so they can run before
		// InitializeGameMain.
		seed = GetFileSeed();
        levelType = GetFileLevelType();
		
		GameObject masterObject = GameObject.Find ("MasterObject");

		InitializeGameMain();
		if (masterObject)
		{
			lg = masterObject.GetComponent<LevelGenerator> ();
		}	

		// False both when no file exists and when its SaveVersion differs from gameVersion, so a
		// save from another version is handled here like no save at all.
		bool fileExists = CheckSaveFile();

		if (fileExists) {
			// Ship-interior path. The marines are loaded into MarineUnit records and spawned in
			// the interior, and the stored SquadAmmo is set to 200 in the file. The game mode and
			// hangar data are read after that.
			if (!SavedInTacticalScene() && SceneManager.GetActiveScene().name == "shipInteriorView")
			{
                LoadMarineData(gameSavePath + saveFileName, false);
				RefillSquadAmmoInShipInteriorSaveFile();
                game_main.gameMode = (GAME_MAIN.GameMode)GetCurrentGameMode();
                LoadShipData();
            }
			else if (SceneManager.GetActiveScene().name == "universeView")
			{
				game_main.gameMode = (GAME_MAIN.GameMode)GetCurrentGameMode();
			}
		}
		else { // first time opening the game - generate a new universe, give a playerCrew of 4 marines
			GameObject persistNewCampaignFlag = GameObject.Find("_PersistNewCampaignFlag");
			
			if (persistNewCampaignFlag)
			{
				persistNewCampaignFlag.name = "_PersistNewCampaignFlag_Triggered";
				persistNewCampaignFlag.SetActive(false);
				Destroy(persistNewCampaignFlag);
				GenerateNewCampaign();
			}
		}

		// Surnames come from a Resources text asset split on '\n'. Without the asset surnamesList
		// is null, and GetRandomSurName cannot index it.
		TextAsset ta = Resources.Load("Names/Surnames") as TextAsset;

		if (ta)
		{
			string surnames = ta.text;
			surnamesList = surnames.Split(new char[] { '\n' });
		}
		else
		{
			surnamesList = null;
		}
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the index runs from 0 to Length - 1.
	/// This needs the surnames asset to have loaded.
	/// </summary>
	public string GetRandomSurName()
	{
		return surnamesList[UnityEngine.Random.Range(0, surnamesList.Length)];
	}

	/// <summary>
	/// Finds GAME_MAIN again on every call, so the cached game_main follows the current scene. It
	/// is null when no GAME_MAIN object exists.
	/// </summary>
	public void InitializeGameMain()
	{
		gameMainObject = GameObject.Find("GAME_MAIN");
		if (gameMainObject)
		{
			game_main = gameMainObject.GetComponent<GAME_MAIN>();
		}
		else
		{
			game_main = null;
		}
	}

	/// <summary>
	/// Returns the LevelDataSeed value, or -1 when there is no valid save. Any value that
	/// SafeParseInt yields as 0, including a stored 0, also comes back as -1.
	/// </summary>
	public int GetFileSeed()
	{ 
		if (CheckSaveFile())
		{
			string seedString = GetValueFromKey(gameSavePath + saveFileName, "LevelDataSeed", false);
			int seedInt = SafeParseInt(seedString);
			if (seedInt == 0)
				return -1;
			else
				return seedInt;
		}
		return -1;
	}

	/// <summary>
	/// Also stores the parsed value in the levelType field before mapping 0 to -1. After a stored
	/// 0, the field holds 0 while the method returns -1.
	/// </summary>
	public int GetFileLevelType()
	{ 
		if (CheckSaveFile())
		{
			string levelTypeString = GetValueFromKey(gameSavePath + saveFileName, "LevelDataType");
			levelType = SafeParseInt(levelTypeString);

			if (levelType == 0)
				return -1;

			return levelType;
		}
		return -1;
	}

	public int GetPlayerRunScore()
	{
		return GetIntegerValueByName("PlayerRunScore");
	}

	public int GetCredits()
	{
		return GetIntegerValueByName("Credits");
	}

	public int GetShipAmmo()
	{
		return GetIntegerValueByName("ShipAmmo");
	}

	public int GetLevelNumber()
	{
		return GetIntegerValueByName("LevelNumber");
	}

	/// <summary>
	/// Shared reader for the plain integer keys; it returns 0 when there is no valid save.
	/// </summary>
	int GetIntegerValueByName(string name)
	{
		if (CheckSaveFile())
		{
			return SafeParseInt(GetValueFromKey(gameSavePath + saveFileName, name));
		}
		return 0;
	}

	/// <summary>
	/// Called with the generated maze. SaveFile writes mazeRoom row by row using mazeDimension, so
	/// both values must describe the same array.
	/// </summary>
	public void SetMazeRoom(int[,] levelMazeRoom, int levelMazeDimension, int levelSeed)
	{
		mazeRoom = levelMazeRoom;
		mazeDimension = levelMazeDimension;
		seed = levelSeed;
	}

	/// <summary>
	/// Creates the save directory as a side effect. A save counts as valid only when its
	/// SaveVersion value equals gameVersion exactly; otherwise every reader gated on this method
	/// treats the file as absent.
	/// </summary>
	public bool CheckSaveFile() {
        if (!Directory.Exists(gameSavePath))
        {
            Directory.CreateDirectory(gameSavePath);
        }

        if (!File.Exists(gameSavePath + saveFileName))
        {
            return false;
        }

		string key = "SaveVersion";
		string value = GetValueFromKey(gameSavePath + saveFileName, key, false);

        if (string.Equals(gameVersion, value))
        {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reads InTacticalField without a validity check, and any non-zero value counts as tactical.
	/// FlagSaveFileAsInTactical and FlagSaveFileAsInShipInterior change this line in place.
	/// </summary>
	public bool SavedInTacticalScene() {
		int intValue = SafeParseInt(GetValueFromKey(gameSavePath + saveFileName, "InTacticalField"));

        if (intValue != 0) { 
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// Both public save entry points write to saveFilePath. The flag sets the InTacticalField value
	/// and decides whether squad ammo and item pickups are taken from the scene.
	/// </summary>
	public void SaveFromShipInterior() {
		SaveFile(saveFilePath, false);
	}

	public void SaveGameFromTacticalField()
	{
		SaveFile(saveFilePath, true);
	}

	/// <summary>
	/// Debug helper that prints the class of each unit in the list at index 0.
	/// </summary>
	void ShowMarineRosterClasses(GameControllerUnits gc) {
		
		Unit u = null;
		for (int i = 0; i < gc.units [0].Count; i++) {
			u = gc.units [0] [i].GetComponent<Unit> ();
			print ("ShowMarineRosterClasses::u.marineClass = " + u.marineClass);
		}
	}

	/// <summary>
	/// The append runs on the calling thread through SaveOnlyGame. If isThreadedFileSaving is
	/// already set, the path and text are parked and the call is tried again after
	/// queuedSaveFileDelay. Otherwise the flag is raised, the append runs, and SaveOnlyGame lowers
	/// the flag.
	/// </summary>
	void ThreadedSaveFile(string filePath, StringBuilder sb) {		
		if (isThreadedFileSaving) {
			savedFilePath = filePath;
			savedSB = sb;
			Invoke("QueuedThreadedSaveFile", queuedSaveFileDelay);
		} else {
			isThreadedFileSaving = true;
			SaveOnlyGame(filePath, sb);
        }
	}

	/// <summary>
	/// Retry target for Invoke, which cannot pass arguments; it replays the parked path and text.
	/// </summary>
	void QueuedThreadedSaveFile() {
		ThreadedSaveFile(savedFilePath, savedSB);
    }

	/// <summary>
	/// Appends rather than overwrites. SaveFile therefore writes the title line with WriteAllText
	/// first, and this adds the body after it.
	/// </summary>
	void SaveOnlyGame(string filePath, StringBuilder sb) {
		AppendAllText(filePath, sb.ToString());
		isThreadedFileSaving = false;
    }
    
	/// <summary>
	/// Invokes itself again every saveFileInUseRetryDelay seconds while saveFileThread is alive. It
	/// stops once the thread is null or has finished.
	/// </summary>
	void CheckSaveFileThread() {
		if (saveFileThread != null)
		{		
            if (saveFileThread.IsAlive)
            {
                Invoke("CheckSaveFileThread", saveFileInUseRetryDelay);
            }
		}
	}

	/// <summary>
	/// Only reflects currentlySavingFile, which SaveFile sets for the length of its own call.
	/// </summary>
	public bool SaveFileInUse() {
        bool fileInUse = false;        
        if (currentlySavingFile) {
            fileInUse = true;
        }
        return fileInUse;
	}
    
	/// <summary>
	/// Invoke target that replays SaveFile with the arguments kept in lastSaveFilePath and
	/// lastSaveFromTacticalField.
	/// </summary>
	private void QueuedSaveFile() {
		SaveFile(lastSaveFilePath, lastSaveFromTacticalField);
	}

	/// <summary>
	/// The null check lets scenes without a saving message still save.
	/// </summary>
	void ShowSavingMessage()
	{
		if (savingMessage != null)
		{
			savingMessage.SetActive(true);
		}
	}

	void HideSavingMessage()
	{
		if (savingMessage != null)
		{
			savingMessage.SetActive(false);
		}
	}

	/// <summary>
	/// Builds the whole save text in memory and then writes it: the title and version line replaces
	/// the file, and the body is appended. The backup is filled with the same two steps, and
	/// CheckSaveAndBackupFiles compares the two files once the appends have finished. The body
	/// order is fixed: version, game mode, hangar ships, warp system, mission index,
	/// InTacticalField, level number, mission statuses, ammo, pickups, marines, enemies, seed,
	/// level type, maze, score, resources, universe and relationships. Several loaders read a count
	/// line and then a fixed number of lines, and some edits rely on neighbouring keys, so this
	/// order must stay.
	/// </summary>
	void SaveFile (string filePath, bool saveFromTacticalField) {
		ShowSavingMessage();

		// realtimeSinceStartup ignores timeScale, so the timing stays correct while the game is
		// paused.
		float saveTime = Time.realtimeSinceStartup;

		if (timeSaveProcess)
		{
			Debug.Log ("START SAVE time = " + saveTime);
			Debug.Log ("saveFromTacticalField = " + saveFromTacticalField);
		}
		

		if (SaveFileInUse()) {
			lastSaveFilePath = filePath;
			lastSaveFromTacticalField = saveFromTacticalField;
			QueuedSaveFile();
			return;
        }

        // Raised before any scene object is read. Each early return below lowers it again and
        // hides the message.
        currentlySavingFile = true;		

		StringBuilder sb = new StringBuilder();

		marineRoster = new List<MarineUnit>();
		
		GameObject gm = GameObject.Find ("GAME_MAIN");
		GameControllerUnits gc = new GameControllerUnits();
		rosterCount = 0;

		// With no GAME_MAIN, or in the ship interior, the roster comes from _PlayerUnits. Any
		// other scene without GAME_MAIN cannot save and returns.
		if (gm == null || SceneManager.GetActiveScene().name == "shipInteriorView") { // save game from Ship Interior scene, use the _PlayerUnits object for reading in current roster gameobjects

			if (SceneManager.GetActiveScene().name == "shipInteriorView")
			{
				GameObject playerUnits = GameObject.Find("_PlayerUnits");

				if (playerUnits != null) {
					// GetComponentsInChildren also returns the transform of _PlayerUnits itself.
					// The name-length and Player tag test keeps only marine objects, and their
					// Unit components go into the player slot.
					Transform[] units = playerUnits.GetComponentsInChildren<Transform>();

					gc.units = new List<Unit>[2];
					gc.units[Constants.PLAYER] = new List<Unit>();
					gc.units[Constants.ENEMY] = new List<Unit>();

					foreach (Transform unit in units)
					{
						if (unit.gameObject.name.Length >= 6 && unit.gameObject.CompareTag("Player"))
						{
							gc.units[Constants.PLAYER].Add(unit.GetComponent<Unit>());
						}
					}

					UnitSpawner interiorSpawner = gameObject.GetComponent<UnitSpawner>();

					for (int i = 0; i < marineRoster.Count; i++)
					{
						interiorSpawner.SpawnMarineUnitInShipInterior(marineRoster[i], false);
					}

					// Every collected unit is counted here; dead units are left out only in the
					// tactical branch.
					rosterCount = gc.units[Constants.PLAYER].Count;
				}				
			}
			else
			{
				currentlySavingFile = false;
				HideSavingMessage();
				return; 
			}									
		}
		else {
			gc.units = new List<Unit>[2];
			// The array created on the line above is replaced by GameController's own array, so gc
			// shares the live unit lists rather than a copy.
			gc.units = gm.GetComponent<GameController>().units;

			if (gc.units[Constants.PLAYER] == null) {

			}
			else
			{
				// A tactical scene with no player units writes nothing and leaves the previous
				// file as it is.
				if (gc.units[Constants.PLAYER].Count <= 0) {
					currentlySavingFile = false;
					HideSavingMessage();
					return;
				}

				// rosterCount must equal the number of records the writing loop emits, and that
				// loop also skips dead units. For example, five units with one dead give
				// MarineData 4 and four records.
				int validMarineIndexes = 0;
				rosterCount = gc.units[Constants.PLAYER].Count;
				for (int i = 0; i < rosterCount; i++)
				{
					if (gc.units[Constants.PLAYER][i].GetComponent<Unit>().playerUnitIsDead == false)
					{
						validMarineIndexes++;
					}
				}
				rosterCount = validMarineIndexes;
			}
		}

        // CheckSaveFile treats a save whose version is not gameVersion as no save.
        WriteAllText(filePath, gameTitle + " " + gameVersion + Environment.NewLine);

        // The body starts here. The file already holds only the title line, and the finished body
        // is appended after it in one step near the end of the method.
        sb.Append("SaveVersion " + gameVersion + Environment.NewLine);
        sb.Append ("START Save" + Environment.NewLine);        

        // GAME_MAIN is looked up again here, so every path that reaches this point needs a
        // GAME_MAIN object.
        game_main = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        sb.Append("GameMode " + ((int)game_main.gameMode) + Environment.NewLine);

        ShipHangar.ShipData sd;
        // Writes every hangar slot up to shipHangarSizeLimit, three lines each. LoadShipData reads
        // them back by key, for example ShipName0, ShipType0 and ShipDuty0.
        for (int i  = 0; i < ShipHangar.shipHangarSizeLimit; i++)
        {
            sd = game_main.shipHangar.shipsControlled[i];
            sb.Append("ShipName" + i + " " + sd.name + Environment.NewLine);
            sb.Append("ShipType" + i + " " + (int)sd.type + Environment.NewLine);
            sb.Append("ShipDuty" + i + " " + (int)sd.duty + Environment.NewLine);            
        }        

        GameObject mm = GameObject.Find ("_MissionManager");
		MissionManager missionManager = mm.GetComponent <MissionManager> ();
		sb.Append ("CurrentWarpSystem " + ((int)game_main.currentWarpSystem) + Environment.NewLine);
		sb.Append ("MissionIndex " + missionManager.missionIndex + Environment.NewLine);

        // Stored as 1 or 0; SavedInTacticalScene treats any non-zero value as tactical.
        int inTacticalField = (saveFromTacticalField == true) ? 1 : 0;
		sb.Append ("InTacticalField " + inTacticalField + Environment.NewLine);
		sb.Append ("LevelNumber " + game_main.levelNumber + Environment.NewLine);

		// The numberOfMissions MissionStatus lines follow LevelNumber directly, and
		// SetMissionStatuses relies on that when it rewrites them.
		for (int i =  0; i < game_main.numberOfMissions; i++) {
			sb.Append ("MissionStatus" + i + " " + ((int)game_main.missionStatusFlags[i]) + Environment.NewLine);
		}

		// 200 is written whenever the save is not from the tactical field or no ammo bar exists.
		// This matches the value that RefillSquadAmmoInShipInteriorSaveFile forces.
		int ammoCount = 200;
		if (saveFromTacticalField && ammoFillObject != null) {
			AmmoBarTween abt = ammoFillObject.GetComponent<AmmoBarTween> ();
			ammoCount = abt.totalAmmoCount;
		}
		sb.Append ("SquadAmmo " + ammoCount + Environment.NewLine);

		// Pickups are written as a count line and then three lines per pickup: object name, x
		// position and z position. LoadItemPickupDataIntoScene reads this layout.
		if (saveFromTacticalField)
		{
			GameObject spawnerObject = GameObject.Find("_PickupSpawner");
			PickupBehavior[] pickups = spawnerObject.GetComponentsInChildren<PickupBehavior>();
			sb.Append("ItemPickups " + pickups.Length + Environment.NewLine);
			for (int i = 0; i < pickups.Length; i++)
			{
				sb.Append("ItemName " + pickups[i].gameObject.name + Environment.NewLine);
				sb.Append("ItemX " + pickups[i].gameObject.transform.position.x + Environment.NewLine);
				sb.Append("ItemZ " + pickups[i].gameObject.transform.position.z + Environment.NewLine);
			}
		}

		int MarineCount = rosterCount;
		sb.Append ("MarineData " + MarineCount + Environment.NewLine);

		Unit u;
		UnitClass uc;
		ArmourManager m;
		// Each record is "marine j", then the stats in a fixed order, the eight talent lines, the
		// counters, the three abilities, unitActionSize marineAction lines, and five 6-line armour
		// blocks. LoadMarineData depends on this exact order and length. Every unit is visited, so
		// the dead ones skipped leave exactly MarineCount records.
		for (int j = 0; j < gc.units[Constants.PLAYER].Count; j++) {
			u = gc.units[Constants.PLAYER][j].GetComponent<Unit>();
			if (u.playerUnitIsDead == false)
			{
				uc = gc.units[Constants.PLAYER][j].GetComponent<UnitClass>();
				m = gc.units[Constants.PLAYER][j].GetComponent<ArmourManager>();
				
				// The header carries the unit's list index j, so after skipped dead units the
				// numbers in a file can have gaps, such as marine 0 then marine 2. The loader
				// never reads this number.
				sb.Append("marine " + j + Environment.NewLine);
				sb.Append("class " + u.marineClass + Environment.NewLine);
				sb.Append("portrait " + uc.portrait + Environment.NewLine);
				sb.Append("givenName " + uc.givenName + Environment.NewLine);
				sb.Append("surName " + uc.surName + Environment.NewLine);
				sb.Append("callsign " + uc.callsign + Environment.NewLine);
				sb.Append("militaryRank " + uc.militaryRank + Environment.NewLine);
				sb.Append("serialNumber " + uc.serialNumber + Environment.NewLine);
				sb.Append("level " + uc.level + Environment.NewLine);
				sb.Append("experience " + uc.experience + Environment.NewLine);
				sb.Append("currentHealth " + u.health + Environment.NewLine);
				sb.Append("maximumHealth " + uc.maximumHealth + Environment.NewLine);
				sb.Append("currentAction " + u.currMoves + Environment.NewLine);
				sb.Append("maximumAction " + uc.maximumAction + Environment.NewLine);
				sb.Append("currentAttacks " + u.currAttacks + Environment.NewLine);
				sb.Append("maximumAttacks " + uc.maximumAttacks + Environment.NewLine);
				sb.Append("armorRating " + uc.armorRating + Environment.NewLine);
				sb.Append("weaponIndex " + gc.units[Constants.PLAYER][j].GetComponent<WeaponLoadout>().index + Environment.NewLine);
				sb.Append("weaponDamageMod " + uc.weaponDamageMod + Environment.NewLine);
				sb.Append("weaponCritDamageMod " + uc.weaponCritDamageMod + Environment.NewLine);
				sb.Append("weaponCritRangeMod " + uc.weaponCritRangeMod + Environment.NewLine);
				sb.Append("weaponAccuracyMod " + uc.weaponAccuracyMod + Environment.NewLine);
				sb.Append("weaponAmmoToFireMod " + uc.weaponAmmoToFireMod + Environment.NewLine);
				sb.Append("aggression " + uc.aggression + Environment.NewLine);
				sb.Append("initiative " + uc.initiative + Environment.NewLine);
				sb.Append("empathy " + uc.empathy + Environment.NewLine);
				sb.Append("confidence " + uc.confidence + Environment.NewLine);
				sb.Append("will " + uc.will + Environment.NewLine);
				sb.Append("mapIndex " + u.mapIndex + Environment.NewLine);
				// Needs at least eight entries in talentList. Entries 0 to 7 are written as True
				// or False, which LoadMarineData compares against the text True.
				List<ClassTalent> talentList = gc.units[Constants.PLAYER][j].GetComponent<TalentManager> ().talentList;
				sb.Append ("talent11 " + talentList [0].talentTaken + Environment.NewLine);
				sb.Append ("talent12 " + talentList [1].talentTaken + Environment.NewLine);
				sb.Append ("talent21 " + talentList [2].talentTaken + Environment.NewLine);
				sb.Append ("talent22 " + talentList [3].talentTaken + Environment.NewLine);
				sb.Append ("talent31 " + talentList [4].talentTaken + Environment.NewLine);
				sb.Append ("talent32 " + talentList [5].talentTaken + Environment.NewLine);
				sb.Append ("talent41 " + talentList [6].talentTaken + Environment.NewLine);
				sb.Append ("talent42 " + talentList [7].talentTaken + Environment.NewLine);
				sb.Append ("promoted " + uc.promoted + Environment.NewLine);
				sb.Append ("speedy " + uc.speedy + Environment.NewLine);
				sb.Append ("assaulted " + uc.assaulted + Environment.NewLine);
				sb.Append ("missed " + uc.missed + Environment.NewLine);
				sb.Append ("lizEngland " + uc.lizEngland + Environment.NewLine);
				sb.Append ("meatshield " + uc.meatshield + Environment.NewLine);
				sb.Append ("spotted " + uc.spotted + Environment.NewLine);
				sb.Append ("veteran " + uc.veteran + Environment.NewLine);
				sb.Append ("boarded " + uc.boarded + Environment.NewLine);
				sb.Append ("ammoHog " + uc.ammoHog + Environment.NewLine);
				sb.Append ("locked " + uc.locked + Environment.NewLine);
				sb.Append ("hacked " + uc.hacked + Environment.NewLine);
				sb.Append ("lootMonger " + uc.lootMonger + Environment.NewLine);
				sb.Append ("hulked " + uc.hulked + Environment.NewLine);
				sb.Append ("promotedRank " + uc.promotedRank + Environment.NewLine);
				sb.Append ("speedyRank " + uc.speedyRank + Environment.NewLine);
				sb.Append ("assaultedRank " + uc.assaultedRank + Environment.NewLine);
				sb.Append ("lizEnglandRank " + uc.lizEnglandRank + Environment.NewLine);
				sb.Append ("meatshieldRank " + uc.meatshieldRank + Environment.NewLine);
				sb.Append ("veteranRank " + uc.veteranRank + Environment.NewLine);
				sb.Append ("ammoHogRank " + uc.ammoHogRank + Environment.NewLine);
				sb.Append ("humanDamageDealt " + uc.humanDamageDealt + Environment.NewLine);
				sb.Append ("alienDamageDealt " + uc.alienDamageDealt + Environment.NewLine);
				sb.Append ("robotDamageDealt " + uc.robotDamageDealt + Environment.NewLine);
				sb.Append ("humanDamageTaken " + uc.humanDamageTaken + Environment.NewLine);
				sb.Append ("alienDamageTaken " + uc.alienDamageTaken + Environment.NewLine);
				sb.Append ("robotDamageTaken " + uc.robotDamageTaken + Environment.NewLine);
				// isCommander is written as 1 or 0, while the talent flags use the bool text.
				sb.Append ("isCommander " + ((uc.isCommander) ? "1" : "0") + Environment.NewLine);
				sb.Append("armor " + u.armor + Environment.NewLine);
				// Needs three entries in unitAbilities; the enum values are written as their
				// integers.
				sb.Append("unitAbility1 " + (int)uc.unitAbilities[0] + Environment.NewLine);
				sb.Append("unitAbility2 " + (int)uc.unitAbilities[1] + Environment.NewLine);
				sb.Append("unitAbility3 " + (int)uc.unitAbilities[2] + Environment.NewLine);
				// Writes unitActionSize lines. LoadMarineData passes over them with a fixed jump,
				// so this count and that jump must agree.
				for (int k = 0; k < uc.unitActionSize; k++)
				{
					int actionFlag = (uc.unitActions[k] == true) ? 1 : 0;
					sb.Append("marineAction" + k + " " + actionFlag + Environment.NewLine);
				}

				// Without an ArmourManager the five armour blocks are not written and only an
				// error is logged, so that record lacks its 30 armour lines.
				if (m != null)
				{
					string armorType = "head";
					// Each block uses the armour object's name up to its first '(' and the
					// callsign from its ArmorLoadout. Chest, arms, legs and pack follow the same
					// pattern with their own tint colours.
					string armorName = GetArmorStringFromArmorName(m.currentHEAD.name);
					string armorCallsign = m.currentHEAD.GetComponent<ArmorLoadout>().callsign;
					sb.Append(GetArmorStringToFile(armorType, armorName, armorCallsign, m.tintColourHead));

					armorType = "chest";
					armorName = GetArmorStringFromArmorName(m.currentTORSO.name);
					armorCallsign = m.currentTORSO.GetComponent<ArmorLoadout>().callsign;
					sb.Append(GetArmorStringToFile(armorType, armorName, armorCallsign, m.tintColourTorso));

					armorType = "arms";
					armorName = GetArmorStringFromArmorName(m.currentARMS.name);
					armorCallsign = m.currentARMS.GetComponent<ArmorLoadout>().callsign;
					sb.Append(GetArmorStringToFile(armorType, armorName, armorCallsign, m.tintColourArms));

					armorType = "legs";
					armorName = GetArmorStringFromArmorName(m.currentLEGS.name);
					armorCallsign = m.currentLEGS.GetComponent<ArmorLoadout>().callsign;
					sb.Append(GetArmorStringToFile(armorType, armorName, armorCallsign, m.tintColourLegs));

					armorType = "pack";
					armorName = GetArmorStringFromArmorName(m.currentPACK.name);
					armorCallsign = m.currentPACK.GetComponent<ArmorLoadout>().callsign;
					sb.Append(GetArmorStringToFile(armorType, armorName, armorCallsign, m.tintColourPack));
				}
				else
				{
					GameObject.Find("_DeveloperConsole").GetComponent<DeveloperConsole>()
						.PrintText("ArmourManager component not found when saving marine at index " + j + ", callsign = " + uc.callsign, (int)DeveloperConsole.ConsoleMessageTypes.Error);
				}
			}			
		}

		// The enemy roster is read from the UnitSpawner on GAME_MAIN, not from GameController.
		UnitSpawner us = GameObject.Find ("GAME_MAIN").GetComponent<UnitSpawner>();

		// save the enemy roster
		int savedEnemySize = us.units[Constants.ENEMY].Count;
		// Each enemy gets a header line and 14 value lines, and LoadEnemyData reads them in this
		// order after the EnemyUnits count.
		sb.Append("EnemyUnits " + savedEnemySize + Environment.NewLine);

		Unit eu;
		UnitClass euc;
		for (int j = 0; j < savedEnemySize; j++)
		{
			eu = us.units[Constants.ENEMY][j].GetComponent<Unit>();
			euc = us.units[Constants.ENEMY][j].GetComponent<UnitClass>();

			sb.Append("enemyUnit " + j + Environment.NewLine);			
			sb.Append("enemyType " + (int)eu.gameObject.GetComponent<EnemyController>().enemyType + Environment.NewLine);
			sb.Append("enemyMapIndex " + eu.mapIndex + Environment.NewLine);
			sb.Append("enemyHealth " + eu.health + Environment.NewLine);			
			sb.Append("enemyAction " + eu.currMoves + Environment.NewLine);
			sb.Append("enemyArmor " + euc.armorRating + Environment.NewLine);

			// Boolean enemy fields are written as 1 or 0 and read back as true for any non-zero
			// value.
			sb.Append("isBoss " + ((euc.isBoss) ? "1" : "0") + Environment.NewLine);
			sb.Append("bossTier " + euc.bossTier + Environment.NewLine);
			sb.Append("canSummon " + ((euc.canSummon) ? "1" : "0") + Environment.NewLine);
			sb.Append("isOnPlayerSide " + ((euc.isOnPlayerSide) ? "1" : "0") + Environment.NewLine);
			sb.Append("turnsRemainingOnPlayerSide " + euc.turnsRemainingOnPlayerSide + Environment.NewLine);
			sb.Append("isChanneling " + ((euc.isChanneling) ? "1" : "0") + Environment.NewLine);
			sb.Append("resurrections " + euc.resurrections + Environment.NewLine);
			sb.Append("isLootPinata " + ((euc.isLootPinata) ? "1" : "0") + Environment.NewLine);
			sb.Append("hasDeathExplosion " + ((euc.hasDeathExplosion) ? "1" : "0") + Environment.NewLine);
		}

		// Range(0, 64000) gives a value from 0 to 63999.
		if (seed == -1) {
			seed = UnityEngine.Random.Range (0, 64000);
		}

		sb.Append("LevelDataSeed " + seed + Environment.NewLine);

		// A -1 level type is reread through GetFileLevelType. If that still yields -1, the value
		// written is 0.
		if (levelType == -1) {
			levelType = GetFileLevelType ();
		}
		if (levelType == -1) {
			levelType = 0;
		}
		sb.Append("LevelDataType " + levelType + Environment.NewLine);

		// The ship interior has no maze, so no LevelData_i_j lines are written there. Other scenes
		// write mazeDimension squared lines, row i outer and column j inner, and LoadLevelData
		// reads them in the same order. For example, a dimension of 2 writes LevelData_0_0, _0_1,
		// _1_0 and _1_1.
		if (SceneManager.GetActiveScene().name != "shipInteriorView") {
			for (int i = 0; i < mazeDimension; i++) {
				for (int j = 0; j < mazeDimension; j++) {
					sb.Append ("LevelData_" + i + "_" + j + " " + mazeRoom [i, j] + Environment.NewLine);
				}
			}
		}

		GameObject inventoryManager = GameObject.Find("_InventoryManager");
		InventoryManager invManager = null;
		if (inventoryManager != null)
		{
			invManager = inventoryManager.GetComponent<InventoryManager>();
			if (invManager)
			{
				
			}
		}

		// The three section marker lines carry no value. Readers find their keys by name, so the
		// markers only group the text.
		sb.Append("PlaythroughData" + Environment.NewLine);
		sb.Append("PlayerRunScore " + game_main.playerRunScore + Environment.NewLine);
		
		sb.Append("ResourceData" + Environment.NewLine);
		sb.Append ("Credits " + game_main.credits + Environment.NewLine);
		sb.Append ("ShipAmmo " + game_main.shipAmmo + Environment.NewLine);
		
		sb.Append("UniverseData" + Environment.NewLine);
		// Entry 0 of shipInstanceList is saved as the player ship. X, Y and Z must stay on
		// consecutive lines for SetPlayerShipPosition and GetPlayerShipPosition.
		sb.Append("PlayerShipXPosition " + game_main.shipInstanceList[0].xPos + Environment.NewLine);
		sb.Append("PlayerShipYPosition " + game_main.shipInstanceList[0].yPos + Environment.NewLine);
		sb.Append("PlayerShipZPosition " + game_main.shipInstanceList[0].zPos + Environment.NewLine);
		sb.Append ("PlayerShipCrew " + game_main.shipInstanceList[0].crew + Environment.NewLine);
		sb.Append("PlayerShipCredits " + game_main.shipInstanceList[0].credits + Environment.NewLine);

		GAME_MAIN main = gm.GetComponent<GAME_MAIN>();
		// Relationships are written only when the handler exists: a count line and then five lines
		// per pair. LoadMarineRelationshipData skips loading when the count line is absent.
		if (main.marineRelationshipHandler != null) {			
			List<MarineRelationshipHandler.RelationshipRatings> relationshipList = main.marineRelationshipHandler.relationshipRatings;			
			sb.Append("MarineRelationships " + relationshipList.Count + Environment.NewLine);

			for (int i = 0; i < relationshipList.Count; i++) {
				sb.Append("relationSMSNFrom " + relationshipList[i].marineSerialNumberFrom + Environment.NewLine);
				sb.Append("relationSMSNTo " + relationshipList[i].marineSerialNumberTo + Environment.NewLine);
				sb.Append("romanceRating " + relationshipList[i].romanceRating + Environment.NewLine);
				sb.Append("likeRating " + relationshipList[i].likeRating + Environment.NewLine);
				sb.Append("dislikeRating " + relationshipList[i].dislikeRating + Environment.NewLine);
			}
		}

		// The closing line has no trailing newline.
		sb.Append("END Save");

		// The main file gets its body here. The saving message stays up for three seconds whether
		// or not the append has already ended.
		ThreadedSaveFile (filePath, sb);
		Invoke("HideSavingMessage", 3f);

		if (timeSaveProcess)
		{
			float saveTimeStop = Time.realtimeSinceStartup;
			float saveDuration = (saveTimeStop - saveTime);
			Debug.Log("STOP SAVE time = " + saveTimeStop);
			Debug.Log("Total save time = " + saveDuration);
		}

		// Only in the squareTileShipInterior scene, GameController's UnlockMissionEndState runs
		// five seconds later.
		if (SceneManager.GetActiveScene().name == "squareTileShipInterior")
        {
            Invoke("UnlockMissionEndState", 5f);
        }

        // IsSaveFileValid only rejects a null builder, and sb is never null here, so the backup
        // branch is the one taken.
        bool saveFileValid = IsSaveFileValid(sb);		

		if (saveFileValid)
		{
			// The backup goes to the same path plus saveFileNameBackupExtensionAddon, written the
			// same two-step way. If the first append is still marked in progress, this one queues
			// through ThreadedSaveFile.
			string backupSave = filePath + FileManager.saveFileNameBackupExtensionAddon;
            WriteAllText(backupSave, gameTitle + " " + gameVersion + Environment.NewLine);
			ThreadedSaveFile(backupSave, sb);
		}
		else
		{
			GameObject.Find("_DeveloperConsole").GetComponent<DeveloperConsole>()
				.PrintText("<color=red>Malformed save file detected!</color>", (int)DeveloperConsole.ConsoleMessageTypes.Error);
		}

		// The comparison starts after 0.1 seconds and keeps polling until no append is marked in
		// progress.
		Invoke("CheckSaveAndBackupFiles", 0.1f);
        // Lowered as soon as the text has been handed over, so a queued append may still be
        // pending after this point.
        currentlySavingFile = false;
    }

    /// <summary>
    /// Only tests for null; the content is not inspected.
    /// </summary>
    bool IsSaveFileValid(StringBuilder sb)
    {
        bool validSB = false;
        if (sb != null)
        {
            validSB = true;
        }
        return validSB;
    }
    
    /// <summary>
    /// Polls every 0.1 seconds while isThreadedFileSaving is set, so the comparison sees both files
    /// in full.
    /// </summary>
    void CheckSaveAndBackupFiles()
    {
		if (isThreadedFileSaving)
		{
			Invoke("CheckSaveAndBackupFiles", (0.1f));
			return;
		}

        AreSaveFileAndBackupDuplicates();
    }
	
	
	/// <summary>
	/// Invoke target that looks up GameController when it runs, five seconds after the save.
	/// </summary>
	void UnlockMissionEndState() {
		GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
		gc.UnlockMissionEndState();
	}

	/// <summary>
	/// Any exception from loading is reported through the string overload, which restores the
	/// backup and returns to the main menu.
	/// </summary>
	public void LoadCurrentGame() {
		try {
			LoadGameData (gameSavePath + saveFileName);
		} catch (Exception) {
			ThrowLoadSaveFileException("SaveManager.LoadCurrentGame().LoadGameData(" + gameSavePath +"Save.bum)");
		}		
	}

    /// <summary>
    /// Both overloads log the error, call RestoreLoadFromBackup, flag the save as corrupted in the
    /// developer console, and then load the mainMenu scene. Because of this order, the restore
    /// happens before the scene change.
    /// </summary>
    void ThrowLoadSaveFileException(System.Exception e)
    {
        DeveloperConsole dc = GameObject.Find("_DeveloperConsole").GetComponent<DeveloperConsole>();
        dc.PrintText("<color=red>SaveManager.ThrowLoadSaveFileException(System.Exception)=>System.Exception = " + e + "</color>", (int)DeveloperConsole.ConsoleMessageTypes.Error);

        RestoreLoadFromBackup();
        dc.FlagSaveFileCorrupted("SaveManager.ThrowLoadSaveFileException(): exception", true);

        SceneManager.LoadScene("mainMenu");
    }

    void ThrowLoadSaveFileException(string error)
	{
        DeveloperConsole dc = GameObject.Find("_DeveloperConsole").GetComponent<DeveloperConsole>();
        dc.PrintText("<color=red>SaveManager.ThrowLoadSaveFileException(string)=>error = " + error + "</color>", (int)DeveloperConsole.ConsoleMessageTypes.Error);
        
        RestoreLoadFromBackup();        
        dc.FlagSaveFileCorrupted(error, true);

		SceneManager.LoadScene("mainMenu");
	}

	/// <summary>
	/// Loads the current save into the current scene. A tactical save rebuilds the level from its
	/// stored seed, type and maze, or prepares a fresh map when _PersistFromInteriorFlag exists. It
	/// then restores ammo and, after delays, units and pickups. Other saves load only the
	/// ship-interior roster. Mission statuses follow after 0.5 seconds, while lighting, commander
	/// selection, relationships and hangar data run at once.
	/// </summary>
	void LoadGameData(string filePath) {
        GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>().gameMode = (GAME_MAIN.GameMode)GetCurrentGameMode();
        // This local hides the field of the same name. LoadUnitDataIntoScene copies it into the
        // field for the delayed call.
        bool newMapGeneration = false;

		if (SavedInTacticalScene()) {
            // Fills seed, levelType and mazeRoom from the file before LevelGenerator runs.
            LoadLevelData(filePath);

			GameObject masterObject = GameObject.Find ("MasterObject");

			if (masterObject)
			{
				lg = masterObject.GetComponent<LevelGenerator> ();
			}			

			if (lg) {
				GameObject persistFromInteriorFlag = GameObject.Find("_PersistFromInteriorFlag");
				// When _PersistFromInteriorFlag exists, the stored map is not rebuilt. The units
				// loaded later are then told to spawn randomly on a new map. The flag is used up
				// here, so a later load of this field rebuilds its stored map.
				if (!persistFromInteriorFlag)
				{
					// seed and levelType are read from the file again. A -1 seed is replaced with
					// a new random one, and the seed returned by GenerateLevel becomes the field
					// value.
					seed = GetFileSeed();
					if (seed == -1)
					{
						seed = GenerateNewSeed();
					}
					levelType = GetFileLevelType();
					seed = lg.GenerateLevel(levelType, false, seed, mazeRoom);
				}
				else
				{
					newMapGeneration = true;
					Destroy(persistFromInteriorFlag);
				}
			}			
	
            // Squad ammo is restored at once. Units follow after loadUnitDataIntoSceneDelay
            // seconds and pickups after 0.05 seconds.
            LoadSquadAmmo(filePath);

            LoadUnitDataIntoScene(newMapGeneration);

            itemsFilePath = filePath;
            Invoke("DelayedItemPickupLoad", 0.05f);
            
        }
		else {									
            LoadMarineData(filePath, false);
        }				

		// Mission statuses load half a second later and retry while a save is in progress.
		Invoke("LoadMissionStatusData", 0.5f);

		// Uses the levelType field as set by the reads above, or by Start when the save is not
		// tactical.
		SetLevelLighting();
        UnityEngine.GameObject.Find("GAME_MAIN").GetComponent<GameController>().DelaySelectCommanderMarine();

		LoadMarineRelationshipData();
        LoadShipData ();
    }

    public void DelaySaveFileAbortMission(float delay)
    {
        Invoke("SaveFileAbortMission", delay);
    }

    /// <summary>
    /// Writes to gameSavePath + saveFileName as a non-tactical save, so InTacticalField becomes 0.
    /// </summary>
    public void SaveFileAbortMission()
    {
        SaveFile(gameSavePath + saveFileName, false);
    }

    /// <summary>
    /// Stores the flag in a field because Invoke cannot pass it to the delayed method.
    /// </summary>
    void LoadUnitDataIntoScene(bool newMapGeneration)
    {
        this.newMapGeneration = newMapGeneration;
        Invoke("LoadUnitDataIntoScenePostDelay", loadUnitDataIntoSceneDelay);
    }

    /// <summary>
    /// Enemies load before marines, both from the main save path.
    /// </summary>
    void LoadUnitDataIntoScenePostDelay()
    {
        LoadEnemyData(gameSavePath + saveFileName, newMapGeneration);
        LoadMarineData(gameSavePath + saveFileName, true);
    }

    /// <summary>
    /// int.Parse throws when SquadAmmo is missing or not a whole number. The fill width is the
    /// fraction of the maximum; for example, 150 of 200 gives 0.75.
    /// </summary>
    void LoadSquadAmmo(string filePath)
    {
        AmmoBarTween at = ammoFillObject.GetComponent<AmmoBarTween>();
        at.totalAmmoCount = int.Parse(GetValueFromKey(filePath, "SquadAmmo"));
        at.currentAmmoFillWidth = (float)at.totalAmmoCount / at.maxAmmoCount;

        at.TweenCurrentAmmoBar();
    }

    void DelayedItemPickupLoad()
    {
        LoadItemPickupDataIntoScene(itemsFilePath);
    }

    /// <summary>
    /// Finds the last line that begins with ItemPickups, reads the count, then reads three lines
    /// per item: name, x and z. When no such line exists, as in a ship-interior save, nothing
    /// spawns.
    /// </summary>
    void LoadItemPickupDataIntoScene(string filePath)
    {
		GameObject spawnerObject = GameObject.Find("_PickupSpawner");
		PickupSpawner spawner = spawnerObject.GetComponent<PickupSpawner>();

		string data = ReadAllText(filePath);
		string[] lines = SplitStringNewlines(data);

		int lineIndex = -1;
		const string itemPickupsKey = "ItemPickups";
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Length >= itemPickupsKey.Length && (lines[i].Substring(0, itemPickupsKey.Length) == itemPickupsKey))
			{
				lineIndex = i;

			}
		}

		if (lineIndex != -1)
		{			

			int itemPickupsLength = GetIntValueFromString(lines[lineIndex]);
			
			for (int i = 0; i < itemPickupsLength; i++)
			{
				lineIndex++;
				string itemPrefabName = GetValueFromString(lines[lineIndex]);

				lineIndex++;
				int itemX = GetIntValueFromString(lines[lineIndex]);

				lineIndex++;
				int itemZ = GetIntValueFromString(lines[lineIndex]);

				spawner.SpawnItemAtLocation(itemPrefabName, itemX, itemZ);
			}
		}
		
	}

    /// <summary>
    /// Retries after saveFileInUseRetryDelay while a save is marked in progress. It then reads
    /// numberOfMissions consecutive lines starting at MissionStatus0, so three missions read
    /// MissionStatus0 to MissionStatus2. A file without MissionStatus0 leaves the flags as they
    /// are.
    /// </summary>
    public void LoadMissionStatusData()
    {        
        string filePath = gameSavePath + saveFileName;

        if (!game_main)
        {
            game_main = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        }
        
        if (SaveFileInUse())
        {
            Invoke("LoadMissionStatusData", saveFileInUseRetryDelay);
            return;
        }

        string data = ReadAllText(filePath);

        string[] lines = SplitStringNewlines(data);

        int lineIndex = -1;
        string missionStatus0Key = "MissionStatus0";
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length >= missionStatus0Key.Length && (lines[i].Substring(0, missionStatus0Key.Length) == missionStatus0Key))
            {
                lineIndex = i;                
            }
        }

        if (lineIndex != -1)
        {
            for (int i = 0; i < game_main.numberOfMissions; i++)
            {
                game_main.missionStatusFlags[i] = (ShipCommunications.MissionStatus)GetIntValueFromString(lines[lineIndex]);
                lineIndex++;
            }
        }

    }
    
    /// <summary>
    /// Returns every line of the file and reports through index the last line that begins with key,
    /// or -1 when none does. Because the test is a prefix test, a key also matches any longer key
    /// that starts with it.
    /// </summary>
    string[] GetFileLines(string filePath, string key, ref int index)
    {

        string data = ReadAllText(filePath);

        string[] lines = SplitStringNewlines(data);

        index = -1;
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length >= key.Length && (lines[i].Substring(0, key.Length) == key))
            {
                index = i;
            }
        }
        return lines;
    }

    /// <summary>
    /// Range(0, 32000) gives a value from 0 to 31999.
    /// </summary>
    int GenerateNewSeed()
    {
        return UnityEngine.Random.Range(0, 32000);
    }

    void LoadLevelData(string filePath) {

        mazeDimension = LevelGenerator.mazeDimension;
        int index = -1;        

        string[] lines = GetFileLines(filePath, "LevelDataSeed", ref index);

        if (lines.Length < index + (mazeDimension * mazeDimension))
        {
            return;
        }
        
        seed = GetIntValueFromString(lines[index]);
        mazeRoom = new int[mazeDimension, mazeDimension];

        // The level type is read from the LevelDataType line after the seed. The following index++
        // skips over it.
        levelType = GetIntValueFromString(lines[index + 1]);
        index++;
        for (int i = 0; i < mazeDimension; i++)
        {
            for (int j = 0; j < mazeDimension; j++)
            {
                index++;
                mazeRoom[i, j] = GetIntValueFromString(lines[index]);
            }
        }        
    }

	/// <summary>
	/// Rewrites the SquadAmmo line to 200 and writes all lines back. While a save is marked in
	/// progress it schedules another run after saveFileInUseRetryDelay and then continues with the
	/// rewrite.
	/// </summary>
	public void RefillSquadAmmoInShipInteriorSaveFile()
	{
        if (SaveFileInUse())
        {
            Invoke("RefillSquadAmmoInShipInteriorSaveFile", saveFileInUseRetryDelay);
        }

        if (CheckSaveFile())
        {
            string[] lines;
            const string key = "SquadAmmo";
            string data = ReadAllText(gameSavePath + saveFileName);
            lines = SplitStringNewlines(data);
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            lines[lineIndex] = "SquadAmmo 200";

            StringBuilder sb = new StringBuilder();

            // When the lines are joined back, every line gets a newline, the last one included.
            for (int i = 0; i < lines.Length; i++)
            {                
                sb.Append(lines[i] + Environment.NewLine);           
            }
            WriteAllText(gameSavePath + saveFileName, sb.ToString());
        }        
	}

	/// <summary>
	/// Sets InTacticalField to 1 by rewriting the whole file; FlagSaveFileAsInShipInterior writes 0
	/// the same way.
	/// </summary>
	public void FlagSaveFileAsInTactical()
	{
        if (SaveFileInUse())
        {
            Invoke("FlagSaveFileAsInTactical", saveFileInUseRetryDelay);
        }

        if (CheckSaveFile())
        {
            string[] lines;
            string key = "InTacticalField";
            string data = ReadAllText(gameSavePath + saveFileName);
            lines = SplitStringNewlines(data);
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            lines[lineIndex] = "InTacticalField 1";

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < lines.Length; i++)
            {                
                sb.Append(lines[i] + Environment.NewLine);
            }
            WriteAllText(gameSavePath + saveFileName, sb.ToString());
        }		
	}

	/// <summary>
	/// Writes InTacticalField 0, which makes SavedInTacticalScene return false on the next read.
	/// </summary>
	public void FlagSaveFileAsInShipInterior()
	{
        if (SaveFileInUse())
        {
            Invoke("FlagSaveFileAsInShipInterior", saveFileInUseRetryDelay);
        }

        if (CheckSaveFile())
        {
            string[] lines;
            string key = "InTacticalField";
            string data = ReadAllText(gameSavePath + saveFileName);
            lines = SplitStringNewlines(data);
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            lines[lineIndex] = "InTacticalField 0";

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < lines.Length; i++)
            {                
                sb.Append(lines[i] + Environment.NewLine);
            }
            WriteAllText(gameSavePath + saveFileName, sb.ToString());
        }        
	}

	/// <summary>
	/// Replaces the CurrentWarpSystem line; this method makes no in-use check.
	/// </summary>
	public void SetCurrentWarpIndex(int currentWarpSystem)
	{
        if (CheckSaveFile())
        {
            string[] lines;
            string key = "CurrentWarpSystem";
            string data = ReadAllText(gameSavePath + saveFileName);
            lines = SplitStringNewlines(data);
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            lines[lineIndex] = "CurrentWarpSystem " + currentWarpSystem;

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < lines.Length; i++)
            {                
                sb.Append(lines[i] + Environment.NewLine);
            }
            WriteAllText(gameSavePath + saveFileName, sb.ToString());
        }		
	}

	/// <summary>
	/// Splits on Environment.NewLine itself rather than calling SplitStringNewlines, then replaces
	/// the MissionIndex line.
	/// </summary>
	public void SetSaveFileMissionIndex(int missionIndex) {
        if (CheckSaveFile())
        {
            String[] lines;
            string key = "MissionIndex";
            string data = ReadAllText(gameSavePath + saveFileName);
            lines = data.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            lines[lineIndex] = "MissionIndex " + missionIndex;

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < lines.Length; i++)
            {                
                sb.Append(lines[i] + Environment.NewLine);
            }

            WriteAllText(gameSavePath + saveFileName, sb.ToString());
        }		
	}

	/// <summary>
	/// General replacement of one key with an integer value; isSettingKeyValue stays true while it
	/// runs. The key must already exist in the file.
	/// </summary>
	public void SetKeyValue(string key, int value)
	{
        if (CheckSaveFile())
        {
            isSettingKeyValue = true;
            string[] lines;            
            string data = ReadAllText(gameSavePath + saveFileName);
            lines = data.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            lines[lineIndex] = key + " " + value;

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < lines.Length; i++)
            {                
                sb.Append(lines[i] + Environment.NewLine);
            }

            WriteAllText(gameSavePath + saveFileName, sb.ToString());
            isSettingKeyValue = false;
        }		
	}

	public void SetMissionStatuses() {
        if (SaveFileInUse())
        {
            Invoke("SetMissionStatuses", saveFileInUseRetryDelay);
        }

        if (CheckSaveFile())
        {
			GAME_MAIN main = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>(); 
            string data = ReadAllText(gameSavePath + saveFileName);
            string[] lines = SplitStringNewlines(data);
            string key = "LevelNumber";
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            
            int firstStatusLine = lineIndex + 1;
            for (int i = firstStatusLine; i < main.numberOfMissions + firstStatusLine; i++)
            {
                lines[i] = "MissionStatus" + (i-firstStatusLine) + " " + ((int)main.missionStatusFlags[i-firstStatusLine]);
            }

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < lines.Length; i++)
            {                
                sb.Append(lines[i] + Environment.NewLine);
            }

            WriteAllText(gameSavePath + saveFileName, sb.ToString());
        }		
	}

	/// <summary>
	/// Rewrites the X line and the two lines below it from entry 0 of shipInstanceList, using the
	/// cached game_main.
	/// </summary>
	public void SetPlayerShipPosition()
	{
        if (SaveFileInUse())
        {
            Invoke("SetPlayerShipPosition", saveFileInUseRetryDelay);
        }

        if (CheckSaveFile())
        {
            string data = ReadAllText(gameSavePath + saveFileName);
            string[] lines = SplitStringNewlines(data);
            string key = "PlayerShipXPosition";
            int lineIndex = GetLineOfKeyFromLines(lines, key);

            lines[lineIndex] = key + " " + game_main.shipInstanceList[0].xPos;
            lines[lineIndex+1] = "PlayerShipYPosition " + game_main.shipInstanceList[0].yPos;
            lines[lineIndex+2] = "PlayerShipZPosition " + game_main.shipInstanceList[0].zPos;

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < lines.Length; i++)
            {
                
                sb.Append(lines[i] + Environment.NewLine);
            }

            WriteAllText(gameSavePath + saveFileName, sb.ToString());
        }        
	}

	/// <summary>
	/// Reads X, Y and Z from three consecutive lines. Without a valid save it returns (0, 0, 25).
	/// </summary>
	public Vector3 GetPlayerShipPosition()
	{
        if (CheckSaveFile())
        {
            string data = ReadAllText(gameSavePath + saveFileName);
            string[] lines = SplitStringNewlines(data);
            string key = "PlayerShipXPosition";
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            
            return new Vector3(GetIntValueFromString(lines[lineIndex]),
                GetIntValueFromString(lines[lineIndex+1]),
                GetIntValueFromString(lines[lineIndex+2]));
        }
        return new Vector3(0f, 0f, 25f);
	}

	/// <summary>
	/// Returns 1 when there is no valid save. A key index outside the lines sends the game to the
	/// main menu through ThrowLoadSaveFileException and also returns 1.
	/// </summary>
	public int GetCurrentWarpSystem()
	{
        if (CheckSaveFile())
        {
            string data = ReadAllText(gameSavePath + saveFileName);
            string[] lines = SplitStringNewlines(data);
            string key = "CurrentWarpSystem";
            int lineIndex = GetLineOfKeyFromLines(lines, key);

            if (lineIndex < 0 || lineIndex >= lines.Length)
            {
                ThrowLoadSaveFileException("SaveManager.GetCurrentWarpSystem()=>error = currentWarpSystem invalid!");
                return 1;
            }

            return GetIntValueFromString(lines[lineIndex]);
        }
        return 1;
	}

    /// <summary>
    /// Normal is the fallback when there is no valid save.
    /// </summary>
    public int GetCurrentGameMode()
    {
        if (CheckSaveFile())
        {
            string data = ReadAllText(gameSavePath + saveFileName);
            string[] lines = SplitStringNewlines(data);
            string key = "GameMode";
            int lineIndex = GetLineOfKeyFromLines(lines, key);

            return GetIntValueFromString(lines[lineIndex]);
        }
        else
        {
            return (int)GAME_MAIN.GameMode.Normal;
        }
    }

    /// <summary>
    /// Returns the whole line with its key, such as MissionIndex 3. GetSaveFileMissionLocation
    /// parses the number out of it.
    /// </summary>
    public string GetSaveFileMissionIndex() {
        if (CheckSaveFile())
        {
            string data = ReadAllText(gameSavePath + saveFileName);
            string[] lines = SplitStringNewlines(data);
            string key = "MissionIndex";
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            return lines[lineIndex];
        }
		return "MissionIndex 0";
	}

	/// <summary>
	/// Empties the file and then appends the edited lines, instead of using one WriteAllText. It
	/// returns without writing when LevelDataType is absent.
	/// </summary>
	public void FlagSaveFileAsInLevelType(LevelGenerator.LevelType levelType)
	{
        if (CheckSaveFile())
        {
            string data = ReadAllText(gameSavePath + saveFileName);
            string[] lines = SplitStringNewlines(data);
            string key = "LevelDataType";
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            if (lineIndex == -1)
            {
                return;
            }
            lines[lineIndex] = key + " " + (int)levelType;

            StringBuilder sb = new StringBuilder();
            WriteAllText(gameSavePath + saveFileName, string.Empty);
            for (int i = 0; i < lines.Length; i++)
            {
                
                sb.Append(lines[i] + Environment.NewLine);
            }
            AppendAllText(gameSavePath + saveFileName, sb.ToString());
        }   
	}

	/// <summary>
	/// Works like FlagSaveFileAsInLevelType with a plain int, but has no check for a missing key.
	/// </summary>
	public void SetSaveFileLevelDataType(int levelData) {
        if (CheckSaveFile())
        {
            string data = ReadAllText(gameSavePath + saveFileName);
            string[] lines = SplitStringNewlines(data);
            string key = "LevelDataType";            
            int lineIndex = GetLineOfKeyFromLines(lines, key);
            lines[lineIndex] = key + " " + levelData;

            StringBuilder sb = new StringBuilder();
            WriteAllText(gameSavePath + saveFileName, string.Empty);
            for (int i = 0; i < lines.Length; i++)
            {
                
                sb.Append(lines[i] + Environment.NewLine);
            }
            AppendAllText(gameSavePath + saveFileName, sb.ToString());
        }        
	}

	/// <summary>
	/// Casts the stored mission index to a MissionLocation.
	/// </summary>
	public MissionManager.MissionLocation GetSaveFileMissionLocation() {
		return (MissionManager.MissionLocation)GetIntValueFromString(GetSaveFileMissionIndex());
	}

	/// <summary>
	/// Turns a tactical save into a ship-interior save. Every mapIndex is set to -1 and
	/// InTacticalField is set to 0. Lines starting with lowercase "enemy" are dropped; the
	/// "EnemyUnits" header starts with a capital E, so it stays. The item pickup lines are dropped,
	/// so a new map does not bring back the old field's pickups. Every LevelData line except
	/// LevelDataType is dropped, and that includes LevelDataSeed, so GetFileSeed afterwards returns
	/// -1.
	/// </summary>
	public void StripSaveFileOfTacticalData() {
		
		// While a save is marked in progress this schedules another run, and it still strips the
		// file now.
		if (SaveFileInUse()) {
            Invoke("StripSaveFileOfTacticalData", saveFileInUseRetryDelay);
		}		

		if (CheckSaveFile()) {
			string data = ReadAllText(gameSavePath + saveFileName);
			string[] lines = SplitStringNewlines(data);
			StringBuilder sb = new StringBuilder ();
			// The file is emptied before the loop and refilled by a single append at the end.
			WriteAllText(gameSavePath + saveFileName, string.Empty);

			for (int i = 0; i < lines.Length; i++) {
				// The prefix tests run in order and the first match wins. A line is tested for
				// LevelData only when it is not a mapIndex, InTacticalField, enemy or Item line.
				if (lines[i].Length >= "mapIndex".Length && lines[i].Substring(0, "mapIndex".Length) == "mapIndex") {
					sb.Append ("mapIndex -1" + Environment.NewLine);
				} else if (lines[i].Length >= "InTacticalField".Length && lines[i].Substring(0, "InTacticalField".Length) == "InTacticalField") {
					sb.Append ("InTacticalField 0" + Environment.NewLine);
				} else if ((lines[i].Length >= "enemy".Length && lines[i].Substring(0, "enemy".Length) == "enemy") || lines[i].StartsWith("Item")) {
					continue;
				} else if (lines[i].Length >= "LevelData".Length && lines[i].Substring(0, "LevelData".Length) == "LevelData" 
					&& lines[i].Substring(0, "LevelDataType".Length) != "LevelDataType") {
					continue;
				} else {
					sb.Append (lines [i] + Environment.NewLine);
				}
			}
			AppendAllText (gameSavePath + saveFileName, sb.ToString());
		}
	}

	/// <summary>
	/// Replaces LevelDataSeed and then updates the seed field. When the key is absent or the save
	/// is not valid, it changes neither.
	/// </summary>
	public void SetSeed(int newSeed) {
		
        if (CheckSaveFile())
        {
            int index = -1;

            string[] lines = GetFileLines(gameSavePath + saveFileName, "LevelDataSeed", ref index);
            if (index == -1)
                return;

            lines[index] = "LevelDataSeed " + newSeed;
            StringBuilder sb = new StringBuilder();

            WriteAllText(gameSavePath + saveFileName, string.Empty);

            for (int i = 0; i < lines.Length; i++)
            {
                
                sb.Append(lines[i] + Environment.NewLine);
            }

            AppendAllText(gameSavePath + saveFileName, sb.ToString());

            seed = newSeed;
        }        
    }

    /// <summary>
    /// While a save is marked in progress it retries after saveFileInUseRetryDelay instead of
    /// deleting. Only the main file is deleted; the backup stays.
    /// </summary>
    public void DeleteSaveFile()
    {
        if (SaveFileInUse())
        {
            Invoke("DeleteSaveFile", saveFileInUseRetryDelay);
            return;
        }
        File.Delete(gameSavePath + saveFileName);
    }

    /// <summary>
    /// Calls InstantiateMarineRelationships on GAME_MAIN first. It then adds one relationship for
    /// each five-line entry after the MarineRelationships count. A file without that line leaves
    /// only what InstantiateMarineRelationships set up.
    /// </summary>
    public void LoadMarineRelationshipData()
    {
        if (SaveFileInUse())
        {
            Invoke("LoadMarineRelationshipData", saveFileInUseRetryDelay);
        }

        if (!SaveFileExists())
        {
            return;
        }

        GameObject gmObject = GameObject.Find("GAME_MAIN");
        string filePath = gameSavePath + saveFileName;
        GAME_MAIN game_main = gmObject.GetComponent<GAME_MAIN>();

        game_main.InstantiateMarineRelationships();

        string data = ReadAllText(filePath);
        string[] lines = SplitStringNewlines(data);

        string key = "MarineRelationships";
        int lineIndex = -1;
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length >= key.Length && (lines[i].Substring(0, key.Length) == key))
            {
                lineIndex = i;
            }
        }

        if (lineIndex != -1)
        {
            int lineCount = GetIntValueFromString(lines[lineIndex]);
            for (int i = 0; i < lineCount; i++)
            {
                lineIndex++;
                int serialNumberFrom = GetIntValueFromString(lines[lineIndex]);
                lineIndex++;
                int serialNumberTo = GetIntValueFromString(lines[lineIndex]);
                lineIndex++;
                int romanceInt = GetIntValueFromString(lines[lineIndex]);
                lineIndex++;
                int likeInt = GetIntValueFromString(lines[lineIndex]);
                lineIndex++;
                int dislikeInt = GetIntValueFromString(lines[lineIndex]);

                game_main.marineRelationshipHandler.AddRelationship(serialNumberFrom, serialNumberTo, romanceInt, likeInt, dislikeInt);
            }
            // Runs only when the relationship block was found.
            game_main.AssignTestMarineRelationshipValues();
        }
    }

	/// <summary>
	/// Reads MarineCount records laid out as SaveFile writes them. In the tactical scene each
	/// record becomes a unit through UnitSpawner.SpawnUnitAtPosition. Elsewhere each record becomes
	/// a MarineUnit in a new marineRoster, and the whole roster is then spawned in the ship
	/// interior and handed to the ship deck roster.
	/// </summary>
	void LoadMarineData(string filePath, bool loadInTacticalScene) {
        int index = -1;
        string[] lines = GetFileLines(filePath, "MarineData", ref index);
        int MarineCount = GetIntValueFromString(lines[index]);
        
		// index now sits on the first record's marine header line. Each record's first index++
		// steps past the header onto its class line.
		index++;
        UnitSpawner us = null;

		if (loadInTacticalScene)
		{
			GameObject gameMainObject = GameObject.Find("GAME_MAIN");
			if (gameMainObject)
			{
				us = gameMainObject.GetComponent<UnitSpawner>();
			}
			else
			{
				// Without GAME_MAIN in the tactical case, the method returns after calling
				// InitializeMainMenuSavePreview, whose body is empty.
				InitializeMainMenuSavePreview(); // preview save data stats in the main menu
				return;
			}			
		}
		else {
			marineRoster = new List<MarineUnit>();
		}
        
        // GAME_MAIN is needed in both cases.
        GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        
		Unit spawnedUnit = null;
		for (int j = 0; j < MarineCount; j++) {

			index++;
			int e_marineClass = GetIntValueFromString(lines[index]);
			index++;
			string e_portrait = GetValueFromString(lines[index]);
			index++;
			string e_givenName = GetValueFromString(lines[index]);
			index++;
			string e_surName = GetValueFromString(lines[index]);
			index++;
			string e_callsign = GetValueFromString(lines[index]);
			index++;
			string e_militaryRank = GetValueFromString(lines[index]);
			index++;
			int e_serialNumber = GetIntValueFromString(lines[index]);
			index++;
			int e_level = GetIntValueFromString(lines[index]);
			index++;
			int e_experience = GetIntValueFromString(lines[index]);
			index++;
			int e_currentHealth = GetIntValueFromString(lines[index]);
			index++;
			int e_maximumHealth = GetIntValueFromString(lines[index]);
			index++;
			int e_currentAction = GetIntValueFromString(lines[index]);
			index++;
			int e_maximumAction = GetIntValueFromString(lines[index]);
			index++;
			int e_currentAttacks = GetIntValueFromString(lines[index]);
			index++;
			int e_maximumAttacks = GetIntValueFromString(lines[index]);
			index++;
			int e_armorRating = GetIntValueFromString(lines[index]);
			index++;
			int e_weaponIndex = GetIntValueFromString(lines[index]);
			index++;
			int e_weaponDamageMod = GetIntValueFromString(lines[index]);
			index++;
			int e_weaponCritDamageMod = GetIntValueFromString(lines[index]);
			index++;
			int e_weaponCritRangeMod = GetIntValueFromString(lines[index]);
			index++;
			int e_weaponAccuracyMod = GetIntValueFromString(lines[index]);
			index++;
			int e_weaponAmmoToFireMod = GetIntValueFromString(lines[index]);
			index++;
			int e_aggression = GetIntValueFromString(lines[index]);
			index++;
			int e_initiative = GetIntValueFromString(lines[index]);
			index++;
			int e_empathy = GetIntValueFromString(lines[index]);
			index++;
			int e_confidence = GetIntValueFromString(lines[index]);
			index++;
			int e_will = GetIntValueFromString(lines[index]);
			index++;
			int e_mapIndex = GetIntValueFromString(lines[index]);
			index++;
			// A talent is true only when its value text is exactly True, the form SaveFile writes.
			bool talent11 = (GetValueFromString(lines[index]) == "True" ? true : false);
			index++;
			bool talent12 = (GetValueFromString(lines[index]) == "True" ? true : false);
			index++;
			bool talent21 = (GetValueFromString(lines[index]) == "True" ? true : false);
			index++;
			bool talent22 = (GetValueFromString(lines[index]) == "True" ? true : false);
			index++;
			bool talent31 = (GetValueFromString(lines[index]) == "True" ? true : false);
			index++;
			bool talent32 = (GetValueFromString(lines[index]) == "True" ? true : false);
			index++;
			bool talent41 = (GetValueFromString(lines[index]) == "True" ? true : false);
			index++;
			bool talent42 = (GetValueFromString(lines[index]) == "True" ? true : false);
			index++;
			int e_promoted = GetIntValueFromString(lines[index]);
			index++;
			int e_speedy = GetIntValueFromString(lines[index]);
			index++;
			int e_assaulted = GetIntValueFromString(lines[index]);
			index++;
			int e_missed = GetIntValueFromString(lines[index]);
			index++;
			int e_lizEngland = GetIntValueFromString(lines[index]);
			index++;
			int e_meatshield = GetIntValueFromString(lines[index]);
			index++;
			int e_spotted = GetIntValueFromString(lines[index]);
			index++;
			int e_veteran = GetIntValueFromString(lines[index]);
			index++;
			int e_boarded = GetIntValueFromString(lines[index]);
			index++;
			int e_ammoHog = GetIntValueFromString(lines[index]);
			index++;
			int e_locked = GetIntValueFromString(lines[index]);
			index++;
			int e_hacked = GetIntValueFromString(lines[index]);
			index++;
			int e_lootMonger = GetIntValueFromString(lines[index]);
			index++;
			int e_hulked = GetIntValueFromString(lines[index]);
			index++;
			int e_promotedRank = GetIntValueFromString(lines[index]);
			index++;
			int e_speedyRank = GetIntValueFromString(lines[index]);
			index++;
			int e_assaultedRank = GetIntValueFromString(lines[index]);
			index++;
			int e_lizEnglandRank= GetIntValueFromString(lines[index]);
			index++;
			int e_meatshieldRank= GetIntValueFromString(lines[index]);
			index++;
			int e_veteranRank = GetIntValueFromString(lines[index]);
			index++;
			int e_ammoHogRank = GetIntValueFromString(lines[index]);
			index++;
			int e_humanDamageDealt = GetIntValueFromString(lines[index]);
			index++;
			int e_alienDamageDealt = GetIntValueFromString(lines[index]);
			index++;
			int e_robotDamageDealt = GetIntValueFromString(lines[index]);
			index++;
			int e_humanDamageTaken = GetIntValueFromString(lines[index]);
			index++;
			int e_alienDamageTaken = GetIntValueFromString(lines[index]);
			index++;
			int e_robotDamageTaken = GetIntValueFromString(lines[index]);
			index++;
			// isCommander is true only when the stored value is 1.
			bool e_isCommander = GetIntValueFromString(lines[index]) == 1 ? true : false;
			index++;
			int e_armor = GetIntValueFromString(lines[index]);
			index++;
			int e_unitAbility1 = GetIntValueFromString(lines[index]);
			index++;
			int e_unitAbility2 = GetIntValueFromString(lines[index]);
			index++;
			int e_unitAbility3 = GetIntValueFromString(lines[index]);
			// 41 lines after unitAbility3 is the head block's index line when unitActionSize is
			// 39, since 39 marineAction lines and the head name line lie in between. Each later
			// index line is 6 lines further, one per armour block. The colour lines and armour
			// names are not read.
			index += 41;
			int e_headArmorIndex = GetIntValueFromString(lines[index]);
			index += 6;
			int e_torsoArmorIndex = GetIntValueFromString(lines[index]);
			index += 6;
			int e_armsArmorIndex = GetIntValueFromString(lines[index]);
			index += 6;
			int e_legsArmorIndex = GetIntValueFromString(lines[index]);
			index += 6;		
			int e_packArmorIndex = GetIntValueFromString(lines[index]);
			// From the pack index line, 5 lines pass its four colour lines and land on the next
			// record's marine header, which the next iteration's first index++ skips.
			index += 5;

            if (loadInTacticalScene)
            {
                spawnedUnit = us.SpawnUnitAtPosition(e_marineClass, e_portrait, e_givenName, e_surName, e_callsign, e_militaryRank, e_serialNumber, e_level, e_experience, e_currentHealth, e_maximumHealth,
                    e_currentAction, e_maximumAction, e_currentAttacks, e_maximumAttacks, e_armorRating, e_weaponIndex, e_weaponDamageMod, e_weaponCritDamageMod, e_weaponCritRangeMod,
                    e_weaponAccuracyMod, e_weaponAmmoToFireMod, e_mapIndex, talent11, talent12, talent21, talent22, talent31, talent32, talent41, talent42,
                    e_promoted, e_speedy, e_assaulted, e_missed, e_lizEngland, e_meatshield, e_spotted, e_veteran, e_boarded, e_ammoHog,
                    e_locked, e_hacked, e_lootMonger, e_hulked,
                    e_promotedRank, e_speedyRank, e_assaultedRank, e_lizEnglandRank, e_meatshieldRank, e_veteranRank, e_ammoHogRank,
                    e_humanDamageDealt, e_alienDamageDealt, e_robotDamageDealt, e_humanDamageTaken, e_alienDamageTaken, e_robotDamageTaken, e_isCommander, e_armor, e_aggression, e_initiative, e_empathy, e_confidence, e_will,
                    e_unitAbility1, e_unitAbility2, e_unitAbility3,
                    e_headArmorIndex, e_torsoArmorIndex, e_armsArmorIndex, e_legsArmorIndex, e_packArmorIndex);

                gc.units[Constants.PLAYER].Add(spawnedUnit);
            }
            else
            {
                MarineUnit mr;
                mr = new MarineUnit();
                mr.marineClass = e_marineClass;
                mr.portrait = e_portrait;
                mr.givenName = e_givenName;
                mr.surName = e_surName;
                mr.callsign = e_callsign;
                mr.militaryRank = e_militaryRank;
                mr.serialNumber = e_serialNumber;
                mr.level = e_level;
                mr.experience = e_experience;
                mr.currentHealth = e_currentHealth;
                mr.maximumHealth = e_maximumHealth;
                mr.currentAction = e_currentAction;
                mr.maximumAction = e_maximumAction;
                mr.currentAttacks = e_currentAttacks;
                mr.maximumAttacks = e_maximumAttacks;
                mr.armorRating = e_armorRating;
                mr.weaponIndex = e_weaponIndex;
                mr.weaponDamageMod = e_weaponDamageMod;
                mr.weaponCritDamageMod = e_weaponCritDamageMod;
                mr.weaponCritRangeMod = e_weaponCritRangeMod;
                mr.weaponAccuracyMod = e_weaponAccuracyMod;
                mr.weaponAmmoToFireMod = e_weaponAmmoToFireMod;
                mr.aggression = e_aggression;
                mr.initiative = e_initiative;
                mr.empathy = e_empathy;
                mr.confidence = e_confidence;
                mr.will = e_will;
                mr.mapIndex = e_mapIndex;
                mr.talent11 = talent11;
                mr.talent12 = talent12;
                mr.talent21 = talent21;
                mr.talent22 = talent22;
                mr.talent31 = talent31;
                mr.talent32 = talent32;
                mr.talent41 = talent41;
                mr.talent42 = talent42;
                mr.promoted = e_promoted;
                mr.speedy = e_speedy;
                mr.assaulted = e_assaulted;
                mr.missed = e_missed;
                mr.lizEngland = e_lizEngland;
                mr.meatshield = e_meatshield;
                mr.spotted = e_spotted;
                mr.veteran = e_veteran;
                mr.boarded = e_boarded;
                mr.ammoHog = e_ammoHog;
                mr.locked = e_locked;
                mr.hacked = e_hacked;
                mr.lootMonger = e_lootMonger;
                mr.hulked = e_hulked;
                mr.promotedRank = e_promotedRank;
                mr.speedyRank = e_speedyRank;
                mr.assaultedRank = e_assaultedRank;
                mr.lizEnglandRank = e_lizEnglandRank;
                mr.meatshieldRank = e_meatshieldRank;
                mr.veteranRank = e_veteranRank;
                mr.ammoHogRank = e_ammoHogRank;
                mr.humanDamageDealt = e_humanDamageDealt;
                mr.alienDamageDealt = e_alienDamageDealt;
                mr.robotDamageDealt = e_robotDamageDealt;
                mr.humanDamageTaken = e_humanDamageTaken;
                mr.alienDamageTaken = e_alienDamageTaken;
                mr.robotDamageTaken = e_robotDamageTaken;
                mr.isCommander = e_isCommander;
                mr.armor = e_armor;
                mr.unitAbility1 = e_unitAbility1;
                mr.unitAbility2 = e_unitAbility2;
                mr.unitAbility3 = e_unitAbility3;
                mr.headArmorIndex = e_headArmorIndex;
                mr.torsoArmorIndex = e_torsoArmorIndex;
                mr.armsArmorIndex = e_armsArmorIndex;
                mr.legsArmorIndex = e_legsArmorIndex;
                mr.packArmorIndex = e_packArmorIndex;

                marineRoster.Add(mr);            
            }          
        }

        // gc.units is replaced by UnitSpawner's array, so GameController and UnitSpawner share the
        // same lists from here on. Tile nodes are filled invokeDelay seconds later.
        if (loadInTacticalScene)
		{
			gc.units = us.units;

			Invoke("FillTileNodeUnits", invokeDelay); 

			gc.DelaySelectFirstUnit();
        }
		else {
			// This path spawns each MarineUnit with a second argument of true, while SaveFile and
			// GenerateNewCampaign pass false.
			us = gameObject.GetComponent<UnitSpawner>();
            Unit[] units = new Unit[marineRoster.Count];
            for (int i = 0; i < marineRoster.Count; i++)
            {
                units[i] = us.SpawnMarineUnitInShipInterior(marineRoster[i], true);
            }
            // Relationships are set up from the spawned units, and the deck UI updates the roster
            // armour two seconds later.
            InitializeGameMain();
            game_main.InitializeMarineRelationships(units);

            GameObject rosterObject = GameObject.Find("_Ship_Menu_Buttons");
            ShipDeckSelection rosterSelection = rosterObject.GetComponent<ShipDeckSelection>();
			rosterSelection.SetMarineRoster(units);
            rosterSelection.DelayUpdateAllRosterArmor(2f);
        }		
	}

    /// <summary>
    /// Reads three keys per hangar slot and reads and splits the whole file again for each key, so
    /// a hangar of n slots reads the file 3n times.
    /// </summary>
    public void LoadShipData()
    {
        InitializeGameMain();
        game_main.shipHangar.InitializeHangar();
        
        string[] lines;
        int lineIndex = -1;
        string filePath = gameSavePath + saveFileName;

        for (int i = 0; i < ShipHangar.shipHangarSizeLimit; i++)
        {
            lines = GetFileLines(filePath, "ShipName" + i, ref lineIndex);
            game_main.shipHangar.shipsControlled[i].name = GetValueFromString(lines[lineIndex]);
            lines = GetFileLines(filePath, "ShipType" + i, ref lineIndex);
            game_main.shipHangar.shipsControlled[i].type = (ShipHangar.ShipType)GetIntValueFromString(lines[lineIndex]);
            lines = GetFileLines(filePath, "ShipDuty" + i, ref lineIndex);
            game_main.shipHangar.shipsControlled[i].duty = (ShipHangar.ShipDuty)GetIntValueFromString(lines[lineIndex]);
        }        
    }

	/// <summary>
	/// Reads the EnemyUnits block. When newMapGeneration is true, the stored enemies are not
	/// spawned and the spawner places new enemies and pickups instead. Otherwise each 15-line entry
	/// is read and spawned when its map index is above 0.
	/// </summary>
	void LoadEnemyData(string filePath, bool newMapGeneration)
	{
        mazeDimension = LevelGenerator.mazeDimension;

		string data = ReadAllText(filePath);
		string[] lines = SplitStringNewlines(data);

		int lineIndex = -1;
        string enemyUnitsKey = "EnemyUnits";
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Length >= enemyUnitsKey.Length && (lines[i].Substring(0, enemyUnitsKey.Length) == enemyUnitsKey))
			{
				lineIndex = i;
			}
		}

		// lineIndex moves to the first enemyUnit header. Each entry reads 14 values after its
		// header, and the final lineIndex++ lands on the next header.
		int enemyCount = GetIntValueFromString(lines[lineIndex]);		
		lineIndex++;		

		int myType, myMapIndex, myHealth, myAction, myArmor;
		bool isBoss;
		int bossTier;
		bool canSummon;
		bool isOnPlayerSide;
		int turnsRemainingOnPlayerSide;
		bool isChanneling;
		int resurrections;
		bool isLootPinata;
		bool hasDeathExplosion;

		GameObject gameMainObject = GameObject.Find("GAME_MAIN");
		UnitSpawner us;
		if (gameMainObject)
		{
			us = gameMainObject.GetComponent<UnitSpawner>();
		}
		else
		{
			return;
		}

		// With a new map the saved entries are left unread, and enemyUnitCount and enemyDataLoaded
		// are not touched on this path.
		if (newMapGeneration)
		{
			us.DelayedEnemyUnitRandomSpawns();

			GameObject spawnerObject = GameObject.Find("_PickupSpawner");
			PickupSpawner spawner = spawnerObject.GetComponent<PickupSpawner>();

			spawner.DelayedItemPickupsSpawn();
		}
		else
		{
            GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();            

            Unit spawnedUnit;
			int skippedUnits = 0;
			// The full saved count, skipped entries included, is what CheckEnemyUnitsLoaded
			// compares against.
			enemyUnitCount = enemyCount;
			for (int i = 0; i < enemyCount; i++)
			{
				lineIndex++;				
				myType = GetIntValueFromString(lines[lineIndex]);
				lineIndex++;
				myMapIndex = GetIntValueFromString(lines[lineIndex]);
				lineIndex++;
				myHealth = GetIntValueFromString(lines[lineIndex]);
				lineIndex++;
				myAction = GetIntValueFromString(lines[lineIndex]);
				lineIndex++;
				myArmor = GetIntValueFromString(lines[lineIndex]);
				lineIndex++;
				isBoss = (GetIntValueFromString(lines[lineIndex]) != 0 ? true : false);
				lineIndex++;
				bossTier = GetIntValueFromString(lines[lineIndex]);
				lineIndex++;
				canSummon = (GetIntValueFromString(lines[lineIndex]) != 0 ? true : false);
				lineIndex++;
				isOnPlayerSide = (GetIntValueFromString(lines[lineIndex]) != 0 ? true : false);
				lineIndex++;
				turnsRemainingOnPlayerSide = GetIntValueFromString(lines[lineIndex]);
				lineIndex++;
				isChanneling = (GetIntValueFromString(lines[lineIndex]) != 0 ? true : false);
				lineIndex++;
				resurrections = GetIntValueFromString(lines[lineIndex]);
				lineIndex++;
				isLootPinata = (GetIntValueFromString(lines[lineIndex]) != 0 ? true : false);
				lineIndex++;
				hasDeathExplosion = (GetIntValueFromString(lines[lineIndex]) != 0 ? true : false);
				lineIndex++;

				// An entry with map index 0 or below is not spawned; it is only counted as
				// skipped.
				if (myMapIndex > 0) {
					spawnedUnit = us.SpawnEnemyUnitAtPosition(myType, myMapIndex, myHealth, myAction, myArmor, true,
                    isBoss, bossTier, canSummon, isOnPlayerSide, turnsRemainingOnPlayerSide, isChanneling, resurrections, isLootPinata, hasDeathExplosion);
					
					gc.units[Constants.ENEMY].Add(spawnedUnit);
				}
				else
                {
					skippedUnits++;
				}
			}
			enemyCount -= skippedUnits;
			if (enemyCount < 0)
            {
				enemyCount = 0;
			}
			CheckEnemyUnitsLoaded();
		}
	}

	/// <summary>
	/// Polls every 0.1 seconds until enemyUnitCount is at least both the child count of
	/// enemyUnitsTransform and the size of the spawner's enemy list, then sets enemyDataLoaded. For
	/// example, a saved count of 5 with 3 children and 3 listed enemies passes on the first check.
	/// </summary>
	public void CheckEnemyUnitsLoaded()
    {
		
		if(enemyUnitCount >= enemyUnitsTransform.childCount && 
            enemyUnitCount >= GameObject.Find("GAME_MAIN").GetComponent<UnitSpawner>().units[Constants.ENEMY].Count) {
			enemyDataLoaded = true;
		} else {
			Invoke("CheckEnemyUnitsLoaded", 0.1f);
		}
        
	}

	/// <summary>
	/// Turns the saved mission index into a location, asks MissionManager for that location's map
	/// type and writes it as LevelDataType. It then moves the player ship through game_main when
	/// game_main is set.
	/// </summary>
	public void LoadCurrentGalaxyLocationMapType() {
		MissionManager.MissionLocation location = GetSaveFileMissionLocation ();

		GameObject mm = GameObject.Find ("_MissionManager");
		MissionManager missionManager = mm.GetComponent <MissionManager> ();

		SetSaveFileLevelDataType(missionManager.LoadCurrentGalaxyLocationMapType (location));

		if (game_main)
		{
			game_main.SetPlayerShipPosition();
		}
	}

	/// <summary>
	/// The class name is looked up as its MarineClass index.
	/// </summary>
	int GetMarineClassBaseArmor(string className) {

		// Enum.Parse is case-sensitive here and throws for a name that is not a MarineClass
		// member.
		int result = 0;
		int classIndex = (int)System.Enum.Parse(typeof(MarineClass), className);		

		result = GetMarineClassBaseArmorRating(classIndex);

		return result;
	}

    /// <summary>
    /// Base armour per class: Leader 2, Scout 1, Grenadier 3, Support 3, Engineer 2. Any other
    /// index gives 1.
    /// </summary>
    int GetMarineClassBaseArmorRating(int classIndex)
    {

        int result = 1;

        switch (classIndex)
        {
            case (int)MarineClass.Leader:
                result = 2;
                break;
            case (int)MarineClass.Scout:
                result = 1;
                break;
            case (int)MarineClass.Grenadier:
                result = 3;
                break;
            case (int)MarineClass.Support:
                result = 3;
                break;
            case (int)MarineClass.Engineer:
                result = 2;
                break;
        }

        return result;
    }

    /// <summary>
    /// Builds the opening crew of four: a commander from _PersistCommanderData in slot 0 and three
    /// random marines with distinct serial numbers, all spawned in the ship interior. It then
    /// applies the chosen difficulty's offsets to every marine and hands the crew to the deck
    /// roster and to the relationship setup. It saves from the ship interior after invokeDelay
    /// seconds.
    /// </summary>
    public void GenerateNewCampaign()
    {		
        GameObject gm = GameObject.Find("GAME_MAIN");
        UnitSpawner us = gm.GetComponent<UnitSpawner>();

        // The level type is first written as humanShipInterior and then written again from the
        // mission location's map type in LoadCurrentGalaxyLocationMapType.
        levelType = (int)LevelGenerator.LevelType.humanShipInterior;
        SetSaveFileLevelDataType(levelType);
        LoadCurrentGalaxyLocationMapType();

        MarineUnit mr;
        mr = new MarineUnit();

        marineRoster = new List<MarineUnit>();
        
        // A random class is drawn first, and it stays only when pcd.className matches none of the
        // five class names.
        int me_class = us.GetRandomMarineClass();
        string me_militaryRank = string.Empty;
		int me_level = 0;
		int me_experience = 0;
        int me_maximumHealth = 4;
        int me_currentAction = 4;
        int me_maximumAction = 4;
        int me_currentAttacks = 1;
        int me_maximumAttacks = 1;
        int me_weaponIndex = me_class;
        int me_mapIndex = -1;
        bool me_talent11 = false;
        bool me_talent12 = false;
        bool me_talent21 = false;
        bool me_talent22 = false;
        bool me_talent31 = false;
        bool me_talent32 = false;
        bool me_talent41 = false;
        bool me_talent42 = false;
        int playerCrew = 4; 
        Unit[] units = new Unit[playerCrew];

		GameObject commanderDataObject = GameObject.Find("_PersistCommanderData");
		PersistCommanderData pcd = commanderDataObject.GetComponent<PersistCommanderData>();        

        if (commanderDataObject && pcd)
		{            
            GAME_MAIN main = gm.GetComponent<GAME_MAIN>();
            main.gameMode = (GAME_MAIN.GameMode)pcd.gameMode;
            main.SetGameModeChanges(main.gameMode);

            switch (pcd.className)
			{
				case "Leader":
					me_class = (int)MarineClass.Leader;
					break;
				case "Scout":
					me_class = (int)MarineClass.Scout;
					break;
				case "Grenadier":
					me_class = (int)MarineClass.Grenadier;
					break;
				case "Support":
					me_class = (int)MarineClass.Support;
					break;
				case "Engineer":
					me_class = (int)MarineClass.Engineer;
					break;
			}

            mr.marineClass = me_class;
            mr.givenName = pcd.givenName;
            mr.surName = pcd.surname;
            mr.callsign = pcd.callsign;
            mr.militaryRank = me_militaryRank;
            // The commander's serial number is not checked against any other. The random marines
            // below avoid it because usedIds is rebuilt from the roster on each pass.
            mr.serialNumber = GetCommanderSerialNumber();
            mr.level = me_level;
            mr.experience = me_experience;            
            mr.maximumHealth = me_maximumHealth;
            mr.currentAction = me_currentAction;
            mr.maximumAction = me_maximumAction;
            mr.currentAttacks = me_currentAttacks;
            mr.maximumAttacks = me_maximumAttacks;
            mr.armorRating = GetMarineClassBaseArmor(pcd.className);
            mr.weaponIndex = me_weaponIndex;
            mr.aggression = pcd.aggression;
            mr.initiative = pcd.initiative;
            mr.empathy = pcd.empathy;
            mr.confidence = pcd.confidence;
            mr.will = pcd.will;
            mr.mapIndex = me_mapIndex;
            mr.talent11 = me_talent11;
            mr.talent12 = me_talent12;
            mr.talent21 = me_talent21;
            mr.talent22 = me_talent22;
            mr.talent31 = me_talent31;
            mr.talent32 = me_talent32;
            mr.talent41 = me_talent41;
            mr.talent42 = me_talent42;

            marineRoster.Add(mr);

            // The commander's spawned UnitClass and Unit receive the persisted names and traits,
            // isCommander, and the class base armour in both armorRating and armor.
            units[0] = us.SpawnMarineUnitInShipInterior(marineRoster[0], false);
            UnitClass uc = units[0].gameObject.GetComponent<UnitClass>();
            Unit u = units[0].gameObject.GetComponent<Unit>();
            uc.isCommander = true;
            uc.armorRating = GetMarineClassBaseArmor(pcd.className);
            u.armor = GetMarineClassBaseArmor(pcd.className);
            uc.givenName = pcd.givenName;
            uc.callsign = pcd.callsign;
            uc.surName = pcd.surname;
            uc.serialNumber = mr.serialNumber;
            uc.aggression = pcd.aggression;
            uc.initiative = pcd.initiative;
            uc.empathy = pcd.empathy;
            uc.confidence = pcd.confidence;
            uc.will = pcd.will;
        }
        // Destroy with a delay of 0 removes the object at the end of the frame.
        Destroy(commanderDataObject, 0f);

        int[] usedIds;        
        // Fills slots 1 to 3. Each pass rebuilds usedIds, so each new serial number avoids every
        // marine already in the roster.
        for (int i = 1; i < playerCrew; i++)
        {
            usedIds = new int[marineRoster.Count];

            for (int j = 0; j < marineRoster.Count; j++)
            {
                usedIds[j] = marineRoster[j].serialNumber;
            }

            mr = GenerateRandomMarine(usedIds);
            marineRoster.Add (mr);			
            units[i] = us.SpawnMarineUnitInShipInterior (marineRoster[i], false);
		}

        InitializeGameMain();
        game_main.gameMode = (GAME_MAIN.GameMode)pcd.gameMode;
        int healthChanges = 0;
        int actionChanges = 0;
        int armorChanges = 0;
        int attacksChanges = 0;
        // Offsets per difficulty for health, action, armour and attacks: Easy +3 +2 +3 +2, Normal
        // +2 +1 +1 +1, Hard 0 for all, Brutal -1 -1 -1 0, Death -2 -2 -2 0. A mode not listed gets
        // no change.
        switch (game_main.gameMode)
        {
            case GAME_MAIN.GameMode.Easy:
                healthChanges = 3;
                actionChanges = 2;
                armorChanges = 3;
                attacksChanges = 2;
                break;
            case GAME_MAIN.GameMode.Normal:
                healthChanges = 2;
                actionChanges = 1;
                armorChanges = 1;
                attacksChanges = 1;
                break;
            case GAME_MAIN.GameMode.Hard:
                healthChanges = 0;
                actionChanges = 0;
                armorChanges = 0;
                attacksChanges = 0;
                break;
            case GAME_MAIN.GameMode.Brutal:
                healthChanges = -1;
                actionChanges = -1;
                armorChanges = -1;
                attacksChanges = 0;
                break;
            case GAME_MAIN.GameMode.Death:
                healthChanges = -2;
                actionChanges = -2;
                armorChanges = -2;
                attacksChanges = 0;
                break;
        }

        // Offsets go on both the current and the maximum values, so a marine spawned with maximum
        // health 4 on Normal ends with 6. The armour offset changes only armorRating, not
        // Unit.armor.
        for (int i = 0; i < playerCrew; i++)
        {                        
            units[i].GetComponent<Unit>().health += healthChanges;
            units[i].GetComponent<UnitClass>().maximumHealth += healthChanges;
            units[i].GetComponent<Unit>().currMoves += actionChanges;
            units[i].GetComponent<UnitClass>().maximumAction += actionChanges;
            units[i].GetComponent<UnitClass>().armorRating += armorChanges;            
            units[i].GetComponent<Unit>().currAttacks += attacksChanges;
            units[i].GetComponent<UnitClass>().maximumAttacks += attacksChanges;
        }

        SetMarineRoster(units);

        InitializeGameMain();
        game_main.InitializeMarineRelationships(units);

        // The first save of the new campaign is delayed by invokeDelay seconds.
        Invoke("SaveFromShipInterior", invokeDelay);
    }

	/// <summary>
	/// Replaces the whole roster on the ShipDeckSelection of _Ship_Menu_Buttons.
	/// </summary>
	void SetMarineRoster(Unit[] newMarineRoster) {
		GameObject rosterObject = GameObject.Find ("_Ship_Menu_Buttons");
		ShipDeckSelection rosterSelection = rosterObject.GetComponent<ShipDeckSelection> ();
		rosterSelection.SetMarineRoster (newMarineRoster);
	}

	/// <summary>
	/// Spawns the marine in the ship interior and gives ShipDeckSelection a copy of its roster that
	/// is one longer, with the new unit last. Nothing is written to the save file here.
	/// </summary>
	public Unit AddMarineToSaveFile(MarineUnit mr) {		
		
		GameObject gm = GameObject.Find("GAME_MAIN");
		UnitSpawner us = gm.GetComponent<UnitSpawner>();

		Unit spawnedUnit = us.SpawnMarineUnitInShipInterior(mr, false);

		GameObject rosterObject = GameObject.Find ("_Ship_Menu_Buttons");
		ShipDeckSelection rosterSelection = rosterObject.GetComponent<ShipDeckSelection> ();
		Unit[] updatedRoster = new Unit[rosterSelection.marineRoster.Length + 1];

		for (int i = 0; i < rosterSelection.marineRoster.Length; i++) {
			updatedRoster[i] = rosterSelection.marineRoster[i];
		}
		updatedRoster[updatedRoster.Length - 1] = spawnedUnit;
        SetMarineRoster(updatedRoster);

		return spawnedUnit;
	}

	/// <summary>
	/// Range with ints excludes the upper bound, giving 100000 to 999998, always six digits.
	/// </summary>
	int GetRandomMarineSerialNumber()
    {
        return UnityEngine.Random.Range(100000, 999999);
    }

    /// <summary>
    /// On a clash it draws again and sets i to -1, so the loop's i++ restarts the scan at 0 and the
    /// new number is checked against every entry. With an empty array the first draw is returned.
    /// For example, with used {123456} and a first draw of 123456, a second number is drawn and
    /// checked from the start.
    /// </summary>
    int GetRandomNonDuplicateMarineSerialNumber(int[] serialNumbers)
    {
        int result = GetRandomMarineSerialNumber();

        for(int i = 0; i < serialNumbers.Length; i++)
        {
            if (result == serialNumbers[i])
            {
                result = GetRandomMarineSerialNumber();
                i = -1;
            }
        }
        return result;
    }

    int GetCommanderSerialNumber() {
        return GetRandomMarineSerialNumber();
    }

    /// <summary>
    /// Builds a fresh recruit: random class, weapon index equal to the class, class base armour, a
    /// non-duplicate serial number and five traits each from 0 to 9. Names stay empty, level,
    /// experience and counters are 0, map index is -1, and maximum health 4, action 4 and attacks
    /// 1. currentHealth is not set and stays 0.
    /// </summary>
    public MarineUnit GenerateRandomMarine(int[] serialNumbers)
    {        
        UnityEngine.GameObject gm = UnityEngine.GameObject.Find("GAME_MAIN");
        UnitSpawner us = gm.GetComponent<UnitSpawner>();        
        
        MarineUnit mr;
        mr = new MarineUnit();

        int me_class = us.GetRandomMarineClass();
        string me_givenName = string.Empty;
        string me_surName = string.Empty;
        string me_callsign = string.Empty;
        string me_militaryRank = string.Empty;
        int me_serialNumber = GetRandomNonDuplicateMarineSerialNumber(serialNumbers);
		int me_level = 0;
		int me_experience = 0;
        int me_maximumHealth = 4;
        int me_currentAction = 4;
        int me_maximumAction = 4;
        int me_currentAttacks = 1;
        int me_maximumAttacks = 1;
        int me_armorRating = GetMarineClassBaseArmorRating(me_class);
        int me_weaponIndex = me_class;
        
        int me_aggression = UnityEngine.Random.Range(0, 10);
        int me_initiative = UnityEngine.Random.Range(0, 10);
        int me_empathy = UnityEngine.Random.Range(0, 10);
        int me_confidence = UnityEngine.Random.Range(0, 10);
        int me_will = UnityEngine.Random.Range(0, 10);
        int me_mapIndex = -1;
        bool me_talent11 = false;
        bool me_talent12 = false;
        bool me_talent21 = false;
        bool me_talent22 = false;
        bool me_talent31 = false;
        bool me_talent32 = false;
        bool me_talent41 = false;
        bool me_talent42 = false;
                                
        mr.marineClass = me_class;
        mr.givenName = me_givenName;
        mr.surName = me_surName;
        mr.callsign = me_callsign;
        mr.militaryRank = me_militaryRank;
        mr.serialNumber = me_serialNumber;
        mr.level = me_level;
        mr.experience = me_experience;
        mr.maximumHealth = me_maximumHealth;
        mr.currentAction = me_currentAction;
        mr.maximumAction = me_maximumAction;
        mr.currentAttacks = me_currentAttacks;
        mr.maximumAttacks = me_maximumAttacks;
        mr.armorRating = me_armorRating;
        mr.weaponIndex = me_weaponIndex;
        mr.aggression = me_aggression;
        mr.initiative = me_initiative;
        mr.empathy = me_empathy;
        mr.confidence = me_confidence;
        mr.will = me_will;
        mr.mapIndex = me_mapIndex;
        mr.talent11 = me_talent11;
        mr.talent12 = me_talent12;
        mr.talent21 = me_talent21;
        mr.talent22 = me_talent22;
        mr.talent31 = me_talent31;
        mr.talent32 = me_talent32;
        mr.talent41 = me_talent41;
        mr.talent42 = me_talent42;

        return mr;
    }

	/// <summary>
	/// Picks the lighting prefab for the levelType field, using the humanShipInterior one for any
	/// value not listed, and instantiates it at the origin. Each call adds another instance.
	/// </summary>
	public void SetLevelLighting() {
		GameObject lightingGameObject;

		switch ((LevelGenerator.LevelType)levelType) {			
			case LevelGenerator.LevelType.humanShipInterior:
				lightingGameObject = humanShipLightingPrefab;
				break;
			case LevelGenerator.LevelType.alienShipInterior:
				lightingGameObject = alienShipLightingPrefab;
				break;
			case LevelGenerator.LevelType.robotShipInterior:
				lightingGameObject = robotShipLightingPrefab;
				break;
			case LevelGenerator.LevelType.alienTempleRuins:
				lightingGameObject = alienTempleLightingPrefab;
				break;
			case LevelGenerator.LevelType.firePlanet:
				lightingGameObject = firePlanetLightingPrefab;
				break;
			case LevelGenerator.LevelType.icePlanet:
				lightingGameObject = icePlanetLightingPrefab;
				break;
			default:
				lightingGameObject = humanShipLightingPrefab;
				break;
		}
		Instantiate (lightingGameObject, new Vector3(0, 0, 0), Quaternion.identity);
	}

	/// <summary>
	/// Keeps the text before the first '(', so Helmet_A(Clone) gives Helmet_A. A name without '('
	/// makes IndexOf return -1, and Substring then throws.
	/// </summary>
	string GetArmorStringFromArmorName(string armorName) {
		return armorName.Substring(0, armorName.IndexOf('(', 0));
	}

	/// <summary>
	/// Produces one six-line armour block: the type and object name, the callsign with its
	/// equipment index, then the R, G, B and A values of the tint, such as headColorR 0.5.
	/// LoadMarineData reads only the number on the second line.
	/// </summary>
	string GetArmorStringToFile(string armorType, string armorName, string armorCallsign, Color armorColor) {
		int armorIndex = GetArmorIndexByCallsign(armorCallsign);
		return armorType + " " + armorName + Environment.NewLine +
			armorCallsign + " " + armorIndex + Environment.NewLine +
			armorType + "ColorR " + armorColor.r + Environment.NewLine +
			armorType + "ColorG " + armorColor.g + Environment.NewLine +
			armorType + "ColorB " + armorColor.b + Environment.NewLine +
			armorType + "ColorA " + armorColor.a + Environment.NewLine;
    }

    /// <summary>
    /// Maps the fifty callsigns, base and _T2, to EquipmentIndexes values. An unknown callsign
    /// gives -1, and that -1 is what goes into the file.
    /// </summary>
    public int GetArmorIndexByCallsign(string armorCallsign)
    {
        int armorIndex = -1;

        switch (armorCallsign)
        {
            case "Leader_Helmet":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderHelmet;
                break;

            case "Leader_Chestplate":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderChestplate;
                break;

            case "Leader_Vambraces":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderVambraces;
                break;

            case "Leader_Leggings":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderLeggings;
                break;

            case "Leader_Pack":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderPack;
                break;

            case "Scout_Helmet":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutHelmet;
                break;

            case "Scout_Chestplate":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutChestplate;
                break;

            case "Scout_Vambraces":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutVambraces;
                break;

            case "Scout_Leggings":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutLeggings;
                break;

            case "Scout_Pack":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutPack;
                break;

            case "Grenadier_Helmet":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierHelmet;
                break;

            case "Grenadier_Chestplate":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierChestplate;
                break;

            case "Grenadier_Vambraces":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierVambraces;
                break;

            case "Grenadier_Leggings":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierLeggings;
                break;

            case "Grenadier_Pack":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierPack;
                break;

            case "Support_Helmet":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportHelmet;
                break;

            case "Support_Chestplate":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportChestplate;
                break;

            case "Support_Vambraces":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportVambraces;
                break;

            case "Support_Leggings":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportLeggings;
                break;

            case "Support_Pack":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportPack;
                break;

            case "Engineer_Helmet":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerHelmet;
                break;

            case "Engineer_Chestplate":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerChestplate;
                break;

            case "Engineer_Vambraces":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerVambraces;
                break;

            case "Engineer_Leggings":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerLeggings;
                break;

            case "Engineer_Pack":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerPack;
                break;

            case "Leader_Helmet_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderHelmetT2;
                break;

            case "Leader_Chestplate_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderChestplateT2;
                break;

            case "Leader_Vambraces_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderVambracesT2;
                break;

            case "Leader_Leggings_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderLeggingsT2;
                break;

            case "Leader_Pack_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.LeaderPackT2;
                break;

            case "Scout_Helmet_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutHelmetT2;
                break;

            case "Scout_Chestplate_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutChestplateT2;
                break;

            case "Scout_Vambraces_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutVambracesT2;
                break;

            case "Scout_Leggings_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutLeggingsT2;
                break;

            case "Scout_Pack_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.ScoutPackT2;
                break;

            case "Grenadier_Helmet_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierHelmetT2;
                break;

            case "Grenadier_Chestplate_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierChestplateT2;
                break;

            case "Grenadier_Vambraces_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierVambracesT2;
                break;

            case "Grenadier_Leggings_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierLeggingsT2;
                break;

            case "Grenadier_Pack_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.GrenadierPackT2;
                break;

            case "Support_Helmet_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportHelmetT2;
                break;

            case "Support_Chestplate_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportChestplateT2;
                break;

            case "Support_Vambraces_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportVambracesT2;
                break;

            case "Support_Leggings_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportLeggingsT2;
                break;

            case "Support_Pack_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.SupportPackT2;
                break;

            case "Engineer_Helmet_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerHelmetT2;
                break;

            case "Engineer_Chestplate_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerChestplateT2;
                break;

            case "Engineer_Vambraces_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerVambracesT2;
                break;

            case "Engineer_Leggings_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerLeggingsT2;
                break;

            case "Engineer_Pack_T2":
                armorIndex = (int)EquipmentManager.EquipmentIndexes.EngineerPackT2;
                break;
        }
        return armorIndex;
    }

    /// <summary>
    /// Inverse of GetArmorIndexByCallsign; an index with no case gives an empty string.
    /// </summary>
    public string GetArmorCallsignByIndex(int armorIndex)
    {
        string armorCallsign = string.Empty;

        switch (armorIndex)
        {
            case (int)EquipmentManager.EquipmentIndexes.LeaderHelmet:
                armorCallsign = "Leader_Helmet";
                break;

            case (int)EquipmentManager.EquipmentIndexes.LeaderChestplate:
                armorCallsign = "Leader_Chestplate";
                break;

            case (int)EquipmentManager.EquipmentIndexes.LeaderVambraces:
                armorCallsign = "Leader_Vambraces";
                break;

            case (int)EquipmentManager.EquipmentIndexes.LeaderLeggings:
                armorCallsign = "Leader_Leggings";
                break;

            case (int)EquipmentManager.EquipmentIndexes.LeaderPack:
                armorCallsign = "Leader_Pack";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutHelmet:
                armorCallsign = "Scout_Helmet";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutChestplate:
                armorCallsign = "Scout_Chestplate";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutVambraces:
                armorCallsign = "Scout_Vambraces";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutLeggings:
                armorCallsign = "Scout_Leggings";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutPack:
                armorCallsign = "Scout_Pack";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierHelmet:
                armorCallsign = "Grenadier_Helmet";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierChestplate:
                armorCallsign = "Grenadier_Chestplate";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierVambraces:
                armorCallsign = "Grenadier_Vambraces";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierLeggings:
                armorCallsign = "Grenadier_Leggings";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierPack:
                armorCallsign = "Grenadier_Pack";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportHelmet:
                armorCallsign = "Support_Helmet";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportChestplate:
                armorCallsign = "Support_Chestplate";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportVambraces:
                armorCallsign = "Support_Vambraces";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportLeggings:
                armorCallsign = "Support_Leggings";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportPack:
                armorCallsign = "Support_Pack";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerHelmet:
                armorCallsign = "Engineer_Helmet";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerChestplate:
                armorCallsign = "Engineer_Chestplate";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerVambraces:
                armorCallsign = "Engineer_Vambraces";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerLeggings:
                armorCallsign = "Engineer_Leggings";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerPack:
                armorCallsign = "Engineer_Pack";
                break;

            case (int)EquipmentManager.EquipmentIndexes.LeaderHelmetT2:
                armorCallsign = "Leader_Helmet_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.LeaderChestplateT2:
                armorCallsign = "Leader_Chestplate_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.LeaderVambracesT2:
                armorCallsign = "Leader_Vambraces_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.LeaderLeggingsT2:
                armorCallsign = "Leader_Leggings_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.LeaderPackT2:
                armorCallsign = "Leader_Pack_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutHelmetT2:
                armorCallsign = "Scout_Helmet_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutChestplateT2:
                armorCallsign = "Scout_Chestplate_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutVambracesT2:
                armorCallsign = "Scout_Vambraces_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutLeggingsT2:
                armorCallsign = "Scout_Leggings_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.ScoutPackT2:
                armorCallsign = "Scout_Pack_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierHelmetT2:
                armorCallsign = "Grenadier_Helmet_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierChestplateT2:
                armorCallsign = "Grenadier_Chestplate_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierVambracesT2:
                armorCallsign = "Grenadier_Vambraces_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierLeggingsT2:
                armorCallsign = "Grenadier_Leggings_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.GrenadierPackT2:
                armorCallsign = "Grenadier_Pack_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportHelmetT2:
                armorCallsign = "Support_Helmet_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportChestplateT2:
                armorCallsign = "Support_Chestplate_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportVambracesT2:
                armorCallsign = "Support_Vambraces_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportLeggingsT2:
                armorCallsign = "Support_Leggings_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.SupportPackT2:
                armorCallsign = "Support_Pack_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerHelmetT2:
                armorCallsign = "Engineer_Helmet_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerChestplateT2:
                armorCallsign = "Engineer_Chestplate_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerVambracesT2:
                armorCallsign = "Engineer_Vambraces_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerLeggingsT2:
                armorCallsign = "Engineer_Leggings_T2";
                break;

            case (int)EquipmentManager.EquipmentIndexes.EngineerPackT2:
                armorCallsign = "Engineer_Pack_T2";
                break;
        }
        return armorCallsign;
    }

    void InitializeMainMenuSavePreview()
    {
    }

    /// <summary>
    /// Node names follow node_x_z, with the position truncated toward zero by the int cast, so 3.9
    /// becomes 3. The unit is added only if such a node exists.
    /// </summary>
    void FillTileNodeUnit(NaviUnit unit)
    {
        TileNode t;
        int x = (int)unit.gameObject.transform.position.x;
        int z = (int)unit.gameObject.transform.position.z;
        GameObject node = GameObject.Find("node_" + x + "_" + z);
        if (node != null)
        {
            t = node.GetComponent<TileNode>();
            t.units.Add(unit);
        }
    }

    /// <summary>
    /// For each player unit and then each enemy unit, clears the unit list of the node beneath it
    /// and adds that unit, so a node shared by two units ends up holding only the last one.
    /// DelaySelectFirstUnit runs between the two passes.
    /// </summary>
    void FillTileNodeUnits()
    {
        GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        Unit unit;
        GameObject node;
        TileNode t;
        int x;
        int z;

        for (int i = 0; i < gc.units[Constants.PLAYER].Count; i++)
        {
            unit = gc.units[Constants.PLAYER][i];
            x = (int)unit.transform.position.x;
            z = (int)unit.transform.position.z;
            node = GameObject.Find("node_" + x + "_" + z);
            

            if (node != null)
            {                
                t = node.GetComponent<TileNode>();                
                t.units.Clear();
                t.units.Add(unit);
            }
        }

		
		gc.DelaySelectFirstUnit ();		

        for (int j = 0; j < gc.units[Constants.ENEMY].Count; j++)
        {
            unit = gc.units[Constants.ENEMY][j];            
			x = (int)unit.transform.position.x;
			z = (int)unit.transform.position.z;
			node = GameObject.Find("node_" + x + "_" + z);

            if (node != null)
            {
                t = node.GetComponent<TileNode>();
                t.units.Clear();
                t.units.Add(unit);
            }
        }
    }

    /// <summary>
    /// Adds a random marine to the current scene through SpawnUnitAtPosition, avoiding serial
    /// numbers already in marineRoster. After InitializeUnitState, health, action and attacks are
    /// set to their maximums, because the generated record leaves currentHealth at 0.
    /// </summary>
    public void SpawnMarine()
    {        

        int[] usedIds = new int[marineRoster.Count];

        for (int i = 0; i < usedIds.Length; i++)
        {
            usedIds[i] = marineRoster[i].serialNumber;
        }

        MarineUnit mr = GenerateRandomMarine(usedIds);

        UnitSpawner us = null;
        GameObject gm = GameObject.Find("GAME_MAIN");
        if (gm)
        {
            us = gm.GetComponent<UnitSpawner>();
        }        

        Unit spawnedUnit = us.SpawnUnitAtPosition(mr.marineClass, mr.portrait, mr.givenName, mr.surName, mr.callsign, mr.militaryRank, mr.serialNumber, mr.level, mr.experience,
        mr.currentHealth, mr.maximumHealth,
        mr.currentAction, mr.maximumAction, mr.currentAttacks, mr.maximumAttacks, mr.armorRating,
        mr.weaponIndex, mr.weaponDamageMod, mr.weaponCritDamageMod, mr.weaponCritRangeMod, mr.weaponAccuracyMod, mr.weaponAmmoToFireMod,
        mr.mapIndex, mr.talent11, mr.talent12, mr.talent21, mr.talent22, mr.talent31, mr.talent32, mr.talent41, mr.talent42,
        mr.promoted, mr.speedy, mr.assaulted, mr.missed, mr.lizEngland, mr.meatshield, mr.spotted, mr.veteran, mr.boarded, mr.ammoHog,
        mr.locked, mr.hacked, mr.lootMonger, mr.hulked,
        mr.promotedRank, mr.speedyRank, mr.assaultedRank, mr.lizEnglandRank, mr.meatshieldRank, mr.veteranRank, mr.ammoHogRank,
        mr.humanDamageDealt, mr.alienDamageDealt, mr.robotDamageDealt, mr.humanDamageTaken, mr.alienDamageTaken, mr.robotDamageTaken,
        mr.isCommander, mr.armor, mr.aggression, mr.initiative, mr.empathy, mr.confidence, mr.will,
        mr.unitAbility1, mr.unitAbility2, mr.unitAbility3,
        mr.headArmorIndex, mr.torsoArmorIndex, mr.armsArmorIndex, mr.legsArmorIndex, mr.packArmorIndex);

        GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();

        spawnedUnit.GetComponent<UnitClass>().InitializeUnitState();
        spawnedUnit.health = spawnedUnit.GetComponent<UnitClass>().maximumHealth;
        spawnedUnit.currMoves = spawnedUnit.GetComponent<UnitClass>().maximumAction;
        spawnedUnit.currAttacks = spawnedUnit.GetComponent<UnitClass>().maximumAttacks;        

        // queue armor        
        mr.headArmorIndex = mr.marineClass * 5;
        // Each class takes five consecutive armour indexes starting at marineClass times 5, so
        // class 2 gives 10 to 14 for head, torso, arms, legs and pack. They are set after the
        // spawn and passed straight to QueueLoadCustomArmorSet.
        mr.torsoArmorIndex = (mr.marineClass * 5) + 1;
        mr.armsArmorIndex = (mr.marineClass * 5) + 2;
        mr.legsArmorIndex = (mr.marineClass * 5) + 3;
        mr.packArmorIndex = (mr.marineClass * 5) + 4;
        
        ArmourManager am = spawnedUnit.gameObject.GetComponent<ArmourManager>();
        am.QueueLoadCustomArmorSet(mr.headArmorIndex, mr.torsoArmorIndex, mr.armsArmorIndex, mr.legsArmorIndex, mr.packArmorIndex);

        // rosterCount is taken from GameController's player list, not from marineRoster.
        rosterCount = gc.units[Constants.PLAYER].Count;
    }

	/// <summary>
	/// When the run-score directory is missing, it creates it and returns false without checking
	/// for the file.
	/// </summary>
	public bool RunScoreFileExists()
	{
		if (!Directory.Exists(GetRunScoresPath()))
		{
			Directory.CreateDirectory(GetRunScoresPath());
			return false;
		}

		if (File.Exists(GetRunScoresPath() + runScoresFileName))
		{
			return true;
		}		
		return false;
	}

    public void SaveRunScore()
    {
        WriteRunScoreToFile(game_main.playerRunScore);
    }

    /// <summary>
    /// A missing file is first created empty by ClearRunScoresFile. The content is split on '\n',
    /// so a trailing newline leaves an empty last entry.
    /// </summary>
    public string[] GetRunScores()
    {
        string filePath = GetRunScoresPath() + runScoresFileName;
        if (!RunScoreFileExists())
        {
            ClearRunScoresFile();
        }

        string saveData = ReadAllText(filePath);

        return saveData.Split('\n');
    }
    
    /// <summary>
    /// Appends one "score version" line through ThreadedSaveFile, so it shares the wait-and-retry
    /// path used by save writes.
    /// </summary>
    void WriteRunScoreToFile(int runScore)
    {
        string filePath = GetRunScoresPath() + runScoresFileName;
        StringBuilder sb = new StringBuilder();

		sb.Append(runScore + " " + gameVersion + Environment.NewLine);
		ThreadedSaveFile(filePath, sb);
    }

    public void ClearRunScoresFile()
    {
        string filePath = GetRunScoresPath() + runScoresFileName;
        WriteAllText(filePath, string.Empty);
    }

    /// <summary>
    /// Appends up to records entries in reverse order, starting from the second-to-last element;
    /// the last element is empty when the source ended with a newline. For example, six entries
    /// with records 3 write entries 4, 3 and 2. Out-of-range indexes are skipped, nothing happens
    /// when the two arrays differ in length, and the file is appended to, not truncated.
    /// </summary>
    public void WriteRunScoresToFile(string[] runScores, string[] versions, int records)
    {
        if (runScores.Length == versions.Length)
        {
            string filePath = GetRunScoresPath() + runScoresFileName;
            StringBuilder sb = new StringBuilder();
            
            for (int i = runScores.Length-2; i > runScores.Length - records - 2; i--)
            {
                if (i >= 0 && i < runScores.Length)
                {
                	sb.Append (runScores[i] + " " + versions[i] + Environment.NewLine);        
                }
            }
			ThreadedSaveFile (filePath, sb);
        }
    }

    /// <summary>
    /// Plain append without the in-progress flag that ThreadedSaveFile uses.
    /// </summary>
    void ThreadedRunScoreSaveFile(string filePath, StringBuilder sb)
    {
        SaveOnlyRunScore(filePath, sb);
    }

    void SaveOnlyRunScore(string filePath, StringBuilder sb)
    {
        AppendAllText(filePath, sb.ToString());
    }

	/// <summary>
	/// Checks under GetLevelScoresPath. When that directory is missing, it creates it and returns
	/// false.
	/// </summary>
	public bool LevelScoresFileExists()
	{
		if (!Directory.Exists(GetLevelScoresPath()))
		{
			Directory.CreateDirectory(GetLevelScoresPath());
			return false;
		}

		if (File.Exists(GetLevelScoresPath() + levelScoresFileName))
		{
			return true;
		}
		return false;		
	}

	/// <summary>
	/// Writes one "Name 0" line per PlayerScoreRatings name, skipping entry 0. The file goes under
	/// GetRunScoresPath.
	/// </summary>
	public void ClearLevelScoreStats()
	{
		string keyDataLine = string.Empty;
		string[] levelScorePlayerKeys = Enum.GetNames(typeof(GAME_MAIN.PlayerScoreRatings));

		for (int i= 1; i < levelScorePlayerKeys.Length; i++)
		{
			keyDataLine += levelScorePlayerKeys[i] + " 0" + Environment.NewLine;
		}

		string filePath = GetRunScoresPath() + levelScoresFileName;
		WriteAllText(filePath, keyDataLine);
	}

	/// <summary>
	/// Adds value to the stored number for psr's key and writes all the lines back; a stored 12
	/// plus 3 becomes 15. Nothing is written when LevelScoresFileExists returns false.
	/// </summary>
	public void WriteLevelScoreStats(GAME_MAIN.PlayerScoreRatings psr, int value)
	{
		if (LevelScoresFileExists())
		{
			string[] currentDataLines = GetLevelScoreStats();
			string key = psr.ToString();
			int lineIndex = GetLineOfKeyFromLines(currentDataLines, key);

			int storedValue = GetIntValueFromString(currentDataLines[lineIndex]);
			currentDataLines[lineIndex] = key + " " + (storedValue + value);

			StringBuilder sb = new StringBuilder();
			string filePath = GetRunScoresPath() + levelScoresFileName;

			// last line ends without a newline
			for (int i = 0; i < currentDataLines.Length; i++)
			{				
				if (i < currentDataLines.Length - 1)
				{
					sb.Append(currentDataLines[i] + Environment.NewLine);				
				}
				else
				{
					sb.Append(currentDataLines[i]);
				}
			}

			WriteAllText(filePath, sb.ToString());
		}
	}

	public string[] GetLevelScoreStats()
	{	
		return SplitStringNewlines(ReadAllText(GetRunScoresPath() + levelScoresFileName));
	}

	/// <summary>
	/// Returns one row per line: the key passed through AddSpaceBeforeUpperChars, the stored value
	/// and the score value. Rows that are not exactly two space-separated tokens stay null.
	/// </summary>
	public string[,] GetSplitLevelScoreStats()
	{
		string[] levelScoreStatsData = GetLevelScoreStats();		
		// Row i matches enum entry i+1, so its score value is read from scoreValues[i + 1].
		string[,] tokens = new string[levelScoreStatsData.Length, 3];

		for (int i = 0; i < levelScoreStatsData.Length; i++)
        {
			string[] tokensRow = levelScoreStatsData[i].Split(' ');
			
			if (tokensRow.Length == 2)
			{
				tokens[i, 0] = AddSpaceBeforeUpperChars(tokensRow[0]);
				tokens[i, 1] = tokensRow[1];
				tokens[i, 2] = GAME_MAIN.scoreValues[i + 1].ToString();
			}
		}		
		return tokens;
	}
}
