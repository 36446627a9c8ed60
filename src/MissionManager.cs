using UnityEngine;

/// <summary>
/// On "_MissionManager": which mission the campaign is on. missionIndex is the saved MissionIndex: 0 the hub,
/// 1-4 the planets, 5-6 the enemy ships, 7 the space station (the final one).
/// </summary>
public class MissionManager : MonoBehaviour
{
    // Cast from the saved MissionIndex, so the values are the mission indices.
    [System.Serializable]
    public enum MissionLocation { Denison, MandrakeMoon, ScredMinor, MemikVox, KadoHel, AlienShip, RobotShip, SpaceStation }

    public int missionIndex;

    void Start()
    {
        SaveManager sm = GetSaveManager();
        if (GAME_MAIN.HasValidSave(sm))
        {
            missionIndex = (int)sm.GetSaveFileMissionLocation();
        }
    }

    SaveManager GetSaveManager()
    {
        return GameObject.Find("_SaveManager").GetComponent<SaveManager>();
    }

    /// <summary>
    /// The LevelGenerator.LevelType of the mission's maps, as an int.
    /// </summary>
    public int LoadCurrentGalaxyLocationMapType(MissionLocation location)
    {
        switch (location)
        {
            case MissionLocation.MandrakeMoon:
            case MissionLocation.KadoHel:
                return (int)LevelGenerator.LevelType.alienTempleRuins;
            case MissionLocation.ScredMinor:
                return (int)LevelGenerator.LevelType.firePlanet;
            case MissionLocation.MemikVox:
                return (int)LevelGenerator.LevelType.icePlanet;
            case MissionLocation.AlienShip:
                return (int)LevelGenerator.LevelType.alienShipInterior;
            case MissionLocation.RobotShip:
                return (int)LevelGenerator.LevelType.robotShipInterior;
            default:
                return (int)LevelGenerator.LevelType.humanShipInterior;
        }
    }

    /// <summary>
    /// Records in the save (already stripped of its tactical data) that the squad left the current mission: a
    /// mission not won is marked Failed. A won one, left when its set of levels is done, keeps its Success.
    /// </summary>
    public void SetAbortMissionSaveFile()
    {
        GAME_MAIN gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        SaveManager sm = GetSaveManager();
        if (missionIndex < 0 || missionIndex >= gm.missionStatusFlags.Length)
        {
            return;
        }
        if (gm.missionStatusFlags[missionIndex] != ShipCommunications.MissionStatus.Success)
        {
            gm.missionStatusFlags[missionIndex] = ShipCommunications.MissionStatus.Failed;
        }
        if (GAME_MAIN.HasValidSave(sm))
        {
            sm.SetMissionStatuses();
        }
    }
}
