using UnityEngine;

// Declared by GameController, never used.
public class TacticalEventLog : MonoBehaviour
{
}
