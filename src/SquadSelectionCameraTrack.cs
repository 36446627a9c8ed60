/*
 * Moves the camera among three modes, checked in order each frame. Hangar mode snaps it to a fixed
 * pose. Tracking moves it toward the target plus an offset at 2 units per second while turning to
 * face the target. Otherwise it turns back to its starting rotation and heads to a fixed home
 * point. Hangar mode wins over tracking without clearing the tracking flag.
 */
using UnityEngine;

public class SquadSelectionCameraTrack : MonoBehaviour 
{
    public Transform target;
    private float speed = 2.0f;
    private float returnSlowdown = 0.6f;
    private Vector3 lookTargetOffset = new Vector3(0.0f, 0.2f, 0.0f); // Default ( 0.0f, 0.2f, 0.0f )
    private Vector3 moveTargetOffset = new Vector3(0.0f, 0.9f, -0.9f); // Default ( 0.0f, 0.9f, -0.9f )
    private Vector3 originalCameraPosition = new Vector3(-5.0f, 1.8f, -3.0f);
    private Quaternion originalCameraRotation;

    private bool trackingTarget = false;
    private float smooth = 2.5f; // Default 2.5f

    public bool trackShipHangar;
    
    void Start()
    {
        originalCameraRotation = transform.rotation;
    }

    void Update()
    {
        // Hangar mode sets the fixed pose every frame and overrides both other modes.
        if (trackShipHangar)
        {
            transform.position = new Vector3(-19.0f, 10.0f, -12.0f);
            transform.rotation = Quaternion.identity;
        }
        else if (trackingTarget)
		{
			// Step size is equal to speed times frame time.
			float step = speed * Time.deltaTime;
			// GetSquadTargetPosition also turns the camera, as a side effect, before the move.
			transform.position = Vector3.MoveTowards(transform.position, GetSquadTargetPosition(), step);
		}
		else
		{
			// Just put it back in the same spot.
			transform.rotation = Quaternion.Slerp(transform.rotation, originalCameraRotation, Time.deltaTime * smooth);

			// Step size is equal to speed times frame time.
			float step = speed * returnSlowdown * Time.deltaTime;
			// The return is slowed to 2 times 0.6, or 1.2 units per second.
			transform.position = Vector3.MoveTowards(transform.position, originalCameraPosition, step);
		}
    }

    Vector3 GetSquadTargetPosition()
    {
        // Aims 0.2 above the direction to the target. target must be set before tracking.
        var targetRotation = Quaternion.LookRotation(target.position - transform.position + lookTargetOffset);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * smooth);
        return target.position + moveTargetOffset;
    }

    public void TrackTarget()
    {
        trackingTarget = true;
    }

    public void ToggleTrackShipHangar()
    {
        trackShipHangar = !trackShipHangar;
        if (trackShipHangar == false)
        {
            // Only a single slerp step is applied here, so the camera turns part of the way. Its
            // position jumps straight home.
            var targetRotation = Quaternion.LookRotation(target.position - transform.position + lookTargetOffset);
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * smooth);
            transform.position = originalCameraPosition;
        }
    }

    public void ReturnHome()
    {
        trackingTarget = false;
    }
}
