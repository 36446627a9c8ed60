using UnityEngine;

public class ArmourManager : MonoBehaviour
{
    // The worn pieces: children named "<callsign>(Clone)", each with its ArmorLoadout (SaveManager cuts the name
    // at "(").
    public GameObject currentHEAD, currentTORSO, currentARMS, currentLEGS, currentPACK;
    public Color tintColourHead = Color.white, tintColourTorso = Color.white, tintColourArms = Color.white,
        tintColourLegs = Color.white, tintColourPack = Color.white;

    static string[] pieceNames = { "Helmet", "Chestplate", "Vambraces", "Leggings", "Pack" };
    const int piecesPerTier = 25;

    /// <summary>
    /// Wears the five pieces given as EquipmentManager.EquipmentIndexes values (head, torso, arms, legs, pack).
    /// The set is put on at once, so a save right after sees it. An index outside the table keeps the piece worn
    /// now, or falls back to the tier 1 piece of the marine's own class.
    /// </summary>
    public void QueueLoadCustomArmorSet(int head, int torso, int arms, int legs, int pack)
    {
        currentHEAD = WearPiece(currentHEAD, head, 0, typeof(ArmorHeadLoadout));
        currentTORSO = WearPiece(currentTORSO, torso, 1, typeof(ArmorTorsoLoadout));
        currentARMS = WearPiece(currentARMS, arms, 2, typeof(ArmorArmsLoadout));
        currentLEGS = WearPiece(currentLEGS, legs, 3, typeof(ArmorLegsLoadout));
        currentPACK = WearPiece(currentPACK, pack, 4, typeof(ArmorPackLoadout));
    }

    GameObject WearPiece(GameObject current, int index, int piece, System.Type loadoutType)
    {
        if (index < 0 || index >= 2 * piecesPerTier)
        {
            if (current != null)
            {
                return current;
            }
            Unit unit = GetComponent<Unit>();
            index = Mathf.Clamp(unit != null ? unit.marineClass : 0, 0, 4) * pieceNames.Length + piece;
        }
        if (current != null)
        {
            Destroy(current);
        }

        int marineClass = (index % piecesPerTier) / pieceNames.Length;
        string callsign = ((MarineClass)marineClass).ToString() + "_" + pieceNames[index % pieceNames.Length] +
            (index >= piecesPerTier ? "_T2" : string.Empty);

        GameObject pieceObject = new GameObject(callsign + "(Clone)");
        pieceObject.transform.SetParent(transform, false);
        ArmorLoadout loadout = (ArmorLoadout)pieceObject.AddComponent(loadoutType);
        loadout.callsign = callsign;
        return pieceObject;
    }
}
