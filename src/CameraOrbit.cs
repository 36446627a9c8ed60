using UnityEngine;

public class CameraOrbit : MonoBehaviour
{
    // The point orbited; the camera's parent (the CameraMove pivot) when left empty.
    public Transform pivot;
    public float alternateAngle = 80.0f;
    public float rotateSpeed = 180.0f;

    private float yawRemaining;
    private float pitchRemaining;
    private float originalAngle;
    private bool alternateAngleOn;

    void Start()
    {
        if (pivot == null)
        {
            pivot = transform.parent;
        }

        originalAngle = GetElevation();
    }

    void Update()
    {
        if (pivot == null)
        {
            return;
        }

        float yawStep = Mathf.MoveTowards(0.0f, yawRemaining, rotateSpeed * Time.deltaTime);
        transform.RotateAround(pivot.position, Vector3.up, yawStep);
        yawRemaining -= yawStep;

        float pitchStep = Mathf.MoveTowards(0.0f, pitchRemaining, rotateSpeed * Time.deltaTime);
        transform.RotateAround(pivot.position, transform.right, pitchStep);
        pitchRemaining -= pitchStep;
    }

    /// <summary>
    /// Turns the camera a quarter turn around the pivot over the next frames.
    /// </summary>
    public void RotateCameraQuadrant()
    {
        yawRemaining += 90.0f;
    }

    /// <summary>
    /// Switches between the scene's starting elevation and alternateAngle.
    /// </summary>
    public void ToggleCameraAngle()
    {
        alternateAngleOn = !alternateAngleOn;
        pitchRemaining = (alternateAngleOn ? alternateAngle : originalAngle) - GetElevation();
    }

    float GetElevation()
    {
        if (pivot == null)
        {
            return 0.0f;
        }

        Vector3 offset = transform.position - pivot.position;
        return Mathf.Atan2(offset.y, new Vector2(offset.x, offset.z).magnitude) * Mathf.Rad2Deg;
    }
}
