using UnityEngine;

// Declared by GameController, never used.
public class DialogueBoxFollow : MonoBehaviour
{
}
