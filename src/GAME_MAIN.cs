using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Campaign state of the run: difficulty, mission progress, score, credits, ship strikes and the player ship. The
/// values the save holds are read back from it in Start.
/// </summary>
public class GAME_MAIN : MonoBehaviour
{
    // Stored as int in the save and in PersistCommanderData.gameMode, so this order is the save format.
    [System.Serializable]
    public enum GameMode { Easy, Normal, Hard, Brutal, Death }

    // Entry 0 is a dummy: LevelScores.bum holds entries 1..n and row i is scored with scoreValues[i + 1].
    [System.Serializable]
    public enum PlayerScoreRatings { None, PlayerUnitKilled, SpaceStrikes, FriendlyFire, TurnsTaken, LevelCleared, PlanetCleared, ShipCleared, StationCleared, SkillsUsed }

    [System.Serializable]
    public enum WarpSystem { Garkodd, Tioren, denison }

    // One ship on the universe map; the save writes the first one's position (whole units), crew and credits.
    [System.Serializable]
    public class ShipInstance
    {
        public int xPos, yPos, zPos = 25;
        public int crew = 4;
        public int credits;
    }

    // Points per event, indexed by (int)PlayerScoreRatings.
    public static int[] scoreValues = { 0, 10, 5, -10, -1, 100, 250, 500, 1000, 2 };
    public static int maxMarinesPerRoster = 8;

    public GameMode gameMode = GameMode.Normal;
    public int levelNumber;
    // Mission index 0 (the hub) to 7 (the space station) each have a status.
    public int numberOfMissions = 8;
    public ShipCommunications.MissionStatus[] missionStatusFlags = new ShipCommunications.MissionStatus[8];
    public int playerRunScore;
    public int credits;
    public int shipAmmo = 3;
    public float recruitMarineCost = 750f;
    public float sfxVolume = 1f;
    public ShipHangar shipHangar = new ShipHangar();
    public WarpSystem currentWarpSystem = WarpSystem.Tioren;
    public List<ShipInstance> shipInstanceList = new List<ShipInstance> { new ShipInstance() };
    public MarineRelationshipHandler marineRelationshipHandler;
    // One text per ability slot of the action bar: name, cost and description of the selected marine's ability.
    public Text[] abilityTooltipTexts;

    void Awake()
    {
        shipHangar.InitializeHangar();
    }

    /// <summary>
    /// With a valid save, takes over what it holds; without one (a new campaign is being made) the defaults and
    /// SetGameModeChanges stand.
    /// </summary>
    void Start()
    {
        SaveManager sm = GetSaveManager();
        if (!HasValidSave(sm))
        {
            return;
        }
        gameMode = (GameMode)sm.GetCurrentGameMode();
        recruitMarineCost = GetRecruitMarineCost(gameMode);
        playerRunScore = sm.GetPlayerRunScore();
        credits = sm.GetCredits();
        shipAmmo = sm.GetShipAmmo();
        levelNumber = sm.GetLevelNumber();
        currentWarpSystem = (WarpSystem)sm.GetCurrentWarpSystem();
        Vector3 shipPosition = sm.GetPlayerShipPosition();
        shipInstanceList[0].xPos = (int)shipPosition.x;
        shipInstanceList[0].yPos = (int)shipPosition.y;
        shipInstanceList[0].zPos = (int)shipPosition.z;
    }

    /// <summary>
    /// True when sm holds a save of this version.
    /// </summary>
    public static bool HasValidSave(SaveManager sm)
    {
        return sm.CheckSaveFile();
    }

    SaveManager GetSaveManager()
    {
        return GameObject.Find("_SaveManager").GetComponent<SaveManager>();
    }

    /// <summary>
    /// Adds the rating's points per count to the run score and counts it in LevelScores.bum (made first when missing,
    /// so the mission debriefing can read it).
    /// </summary>
    public void ModScore(PlayerScoreRatings rating, int count)
    {
        playerRunScore += scoreValues[(int)rating] * count;

        SaveManager sm = GetSaveManager();
        if (rating != PlayerScoreRatings.None)
        {
            if (!sm.LevelScoresFileExists())
            {
                sm.ClearLevelScoreStats();
            }
            sm.WriteLevelScoreStats(rating, count);
        }
    }

    public void ModCredits(int amount)
    {
        credits = Mathf.Max(0, credits + amount);
    }

    public float GetSFXVolume()
    {
        return Mathf.Clamp01(sfxVolume);
    }

    public void FlagCurrentMissionSuccess()
    {
        MissionManager mm = GameObject.Find("_MissionManager").GetComponent<MissionManager>();
        if (mm.missionIndex >= 0 && mm.missionIndex < missionStatusFlags.Length)
        {
            missionStatusFlags[mm.missionIndex] = ShipCommunications.MissionStatus.Success;
        }
    }

    /// <summary>
    /// Redraws the action bar's talent and ability tooltips for the selected marine after its talents, abilities or
    /// costs changed.
    /// </summary>
    public void RefreshActionBarTooltips()
    {
        GameController gc = GetComponent<GameController>();
        if (gc != null && gc.activeTalentsPanel != null)
        {
            ActiveTalentTooltips tooltips = gc.activeTalentsPanel.GetComponent<ActiveTalentTooltips>();
            if (tooltips != null)
            {
                tooltips.SetCurrentMarine(gc.selectedUnit);
            }
        }
        UnitAbilities ua = gc != null && gc.selectedUnit != null ? gc.selectedUnit.GetComponent<UnitAbilities>() : null;
        for (int i = 0; ua != null && abilityTooltipTexts != null && i < abilityTooltipTexts.Length; i++)
        {
            UnitClass.UnitAbilities ability = ua.GetComponent<UnitClass>().GetUnitAbilitySlotType(i);
            abilityTooltipTexts[i].text = ua.GetAbilityName(ability) + " (" + ua.GetAbilityCost(ability) + ")\n" +
                ua.GetAbilityDescription(ability);
        }
    }

    /// <summary>
    /// Start of a campaign at this difficulty: credits, ship strikes and the recruit price. The marines' own stat
    /// offsets are added by SaveManager.GenerateNewCampaign (Easy most generous, Death harshest, as there).
    /// </summary>
    public void SetGameModeChanges(GameMode mode)
    {
        gameMode = mode;
        recruitMarineCost = GetRecruitMarineCost(mode);
        switch (mode)
        {
            case GameMode.Easy:
                credits = 3000;
                shipAmmo = 3;
                break;
            case GameMode.Normal:
                credits = 2000;
                shipAmmo = 3;
                break;
            case GameMode.Hard:
                credits = 1500;
                shipAmmo = 2;
                break;
            case GameMode.Brutal:
                credits = 1000;
                shipAmmo = 1;
                break;
            case GameMode.Death:
                credits = 500;
                shipAmmo = 0;
                break;
        }
    }

    float GetRecruitMarineCost(GameMode mode)
    {
        return 500f + 250f * (int)mode;
    }

    /// <summary>
    /// Takes the player ship's position from the universe map when it is in this scene, then writes the position
    /// held into the save.
    /// </summary>
    public void SetPlayerShipPosition()
    {
        UniverseController uc = FindObjectOfType<UniverseController>();
        if (uc != null && uc.playerShip != null)
        {
            Vector3 p = uc.playerShip.transform.position;
            shipInstanceList[0].xPos = Mathf.RoundToInt(p.x);
            shipInstanceList[0].yPos = Mathf.RoundToInt(p.y);
            shipInstanceList[0].zPos = Mathf.RoundToInt(p.z);
        }

        SaveManager sm = GetSaveManager();
        if (HasValidSave(sm))
        {
            sm.InitializeGameMain();
            sm.SetPlayerShipPosition();
        }
    }

    public void AssignNewWarpSystem(WarpSystem warpSystem)
    {
        currentWarpSystem = warpSystem;
        SaveManager sm = GetSaveManager();
        if (HasValidSave(sm))
        {
            sm.SetCurrentWarpIndex((int)warpSystem);
        }
    }

    public void InstantiateMarineRelationships()
    {
        marineRelationshipHandler = new MarineRelationshipHandler();
    }

    /// <summary>
    /// Fills pairs that have no ratings yet with stable test values derived from the two serial numbers, so the
    /// same pair gets the same values on every load.
    /// </summary>
    public void AssignTestMarineRelationshipValues()
    {
        if (marineRelationshipHandler == null)
        {
            return;
        }
        foreach (MarineRelationshipHandler.RelationshipRatings r in marineRelationshipHandler.relationshipRatings)
        {
            if (r.romanceRating == 0 && r.likeRating == 0 && r.dislikeRating == 0)
            {
                System.Random rng = new System.Random(r.marineSerialNumberFrom * 31 + r.marineSerialNumberTo);
                r.likeRating = rng.Next(0, 6);
                r.dislikeRating = rng.Next(0, 6);
            }
        }
    }

    /// <summary>
    /// Takes the saved relationships when none are held yet, then gives every ordered pair of these marines an entry.
    /// </summary>
    public void InitializeMarineRelationships(Unit[] marines)
    {
        if (marineRelationshipHandler == null || marineRelationshipHandler.relationshipRatings.Count == 0)
        {
            SaveManager sm = GetSaveManager();
            if (HasValidSave(sm))
            {
                sm.LoadMarineRelationshipData();
            }
        }
        if (marineRelationshipHandler == null)
        {
            InstantiateMarineRelationships();
        }

        for (int i = 0; i < marines.Length; i++)
        {
            for (int j = 0; j < marines.Length; j++)
            {
                UnitClass from = marines[i] != null ? marines[i].GetComponent<UnitClass>() : null;
                UnitClass to = marines[j] != null ? marines[j].GetComponent<UnitClass>() : null;
                if (i != j && from != null && to != null)
                {
                    marineRelationshipHandler.GetRelationship(from.serialNumber, to.serialNumber);
                }
            }
        }
    }
}
