using UnityEngine;

// Marks the optional "_InventoryManager" object; the save looks it up but stores nothing from it yet.
public class InventoryManager : MonoBehaviour
{
}
