using UnityEngine;

public class ShoulderCamera : MonoBehaviour 
{
    /// <summary>
    /// Moved camera, which can be separate from this object.
    /// </summary>
    public Transform cameraTransform;
    public Transform target;

    void Update()
    {
        // If we have a reference to the target
        if (target != null)
        {
            // Set the camera offset to be behind (in -z direction scaled by 1.5f) and up 1.5f in the y direction.
            cameraTransform.position = target.position + new Vector3(0.0f, 1.5f, 0.0f) + target.forward * -1.5f;
        }
    }
}
