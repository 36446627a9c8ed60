using UnityEngine;

public class ArmorLoadout : MonoBehaviour
{
    // "<Class>_<Piece>" or "<Class>_<Piece>_T2", e.g. "Leader_Helmet"; SaveManager maps it to EquipmentIndexes.
    public string callsign;
    // Armour integrity; EnemyController.ModArmor keeps it at 0 or above.
    public int integrity;
}
