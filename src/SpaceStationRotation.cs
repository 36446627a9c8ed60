/*
 * Spins the object about its own up axis at 40 degrees per second.
 */
using UnityEngine;

public class SpaceStationRotation : MonoBehaviour 
{
    float rotationDriftSpeed;

    void Start()
    {
        rotationDriftSpeed = 40.0f;
    }

    void Update()
    {
        transform.RotateAround(transform.position, transform.up, Time.deltaTime * rotationDriftSpeed);
    }
}
