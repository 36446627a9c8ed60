using UnityEngine;

/// <summary>
/// On "_DoorHandler": opens the doors enemies walk into.
/// </summary>
public class DoorController : MonoBehaviour
{
    public void OpenDoorSequence(GameObject door)
    {
        DoorHandler handler = door != null ? door.GetComponent<DoorHandler>() : null;
        if (handler != null && handler.doorClosed)
        {
            handler.OpenDoor();
        }
    }
}
