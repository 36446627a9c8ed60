using UnityEngine;

// Marks an item pickup under "_PickupSpawner"; the save writes each one's object name and position.
public class PickupBehavior : MonoBehaviour
{
}
