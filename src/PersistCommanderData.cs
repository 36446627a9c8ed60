using UnityEngine;

/// <summary>
/// The commander made in the main menu, carried into shipInteriorView on "_PersistCommanderData", where
/// SaveManager.GenerateNewCampaign reads and destroys it.
/// </summary>
public class PersistCommanderData : MonoBehaviour
{
    // (int)GAME_MAIN.GameMode
    public int gameMode = (int)GAME_MAIN.GameMode.Normal;
    // "Leader", "Scout", "Grenadier", "Support" or "Engineer"
    public string className = "Leader";
    public string givenName, surname, callsign;
    // Personality stats, 0..9 each.
    public int aggression, initiative, empathy, confidence, will;
}
