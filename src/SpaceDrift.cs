/*
 * Sways the object along x around its starting position. Every 1 to 3 seconds, Update picks a new
 * random target up to 4 units left or right. Each frame the object moves 2% of the remaining
 * distance toward it.
 */
using UnityEngine;

public class SpaceDrift : MonoBehaviour  
{
    private Vector3 originalPosition;
    private Vector3 targetPosition;
    private float targetRandomTime;
    private float newTargetPositionTimer;

    float xRange;
    float driftSpeed;
    float lowerTimerRange;
    float upperTimerRange;

    void Start()
    {
        newTargetPositionTimer = 0.0f;
        originalPosition = transform.position;
        targetPosition = originalPosition;

        xRange = 4.0f;
        lowerTimerRange = 1.0f;
        upperTimerRange = 3.0f;

        driftSpeed = 0.02f;
    }

    void Update()
    {
        // Both values start at 0, so the first frame picks a target at once.
        if (Time.time >= targetRandomTime + newTargetPositionTimer)
        {
            SetNewTargetPositionTimer();
            SelectRandomTargetPosition();
        }
        DriftTowardTargetPosition();
    }

    void SetNewTargetPositionTimer()
    {
        newTargetPositionTimer = Random.Range(lowerTimerRange, upperTimerRange);
    }

    void SelectRandomTargetPosition()
    {
        targetRandomTime = Time.time;

        // Create a resulting target position from the original position plus the target position.
        float randomX = Random.Range(-1.0f * xRange, xRange);
        float randomY = 0.0f;
        float randomZ = 0.0f;
        targetPosition = new Vector3(randomX, randomY, randomZ) + originalPosition;
    }

    void DriftTowardTargetPosition()
    {
        // The fixed fraction is applied per frame, so the drift is faster at higher frame rates.
        transform.position = Vector3.Lerp(transform.position, targetPosition, driftSpeed);
    }
}
