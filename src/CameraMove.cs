using UnityEngine;

public class CameraMove : MonoBehaviour
{
    // Read by EnemyController before it follows an enemy; while set, enemy turns leave the camera alone.
    public bool playerDeathLock;

    public float moveSpeed = 4.0f;
    public float actionCamDisableDelay = 1.5f;

    private Transform followTarget;
    private Transform actionCamTarget;
    private Vector3 destination;
    private GameplayOptionsManager gom;

    void Start()
    {
        destination = transform.position;
        gom = GameObject.Find("_GameplayOptionsManager").GetComponent<GameplayOptionsManager>();
    }

    void Update()
    {
        if (actionCamTarget != null)
        {
            // The action cam frames the shot: halfway between the followed unit and the target.
            destination = (followTarget != null) ? (followTarget.position + actionCamTarget.position) * 0.5f : actionCamTarget.position;
        }
        else if (followTarget != null)
        {
            destination = followTarget.position;
        }

        // The pivot keeps its own height and glides over the floor plane.
        Vector3 goal = new Vector3(destination.x, transform.position.y, destination.z);
        transform.position = Vector3.Lerp(transform.position, goal, Time.deltaTime * moveSpeed);
    }

    /// <summary>
    /// Keeps the pivot on the target until ClearFollowTarget. Enemies are only tracked when the
    /// gameplay option "EnemyCameraTracking" is on.
    /// </summary>
    public void Follow(Transform target)
    {
        if (target.GetComponent<EnemyController>() != null && !gom.GetEnemyCameraToggle())
        {
            return;
        }

        followTarget = target;
    }

    public void ClearFollowTarget()
    {
        followTarget = null;
    }

    /// <summary>
    /// Glides once to where the target stands now, without following it afterwards.
    /// </summary>
    public void SetCameraTarget(Transform target)
    {
        followTarget = null;
        destination = target.position;
    }

    public void EnableActionCam(Transform target)
    {
        if (!gom.GetActionCamToggle())
        {
            return;
        }

        CancelInvoke("DisableActionCam");
        actionCamTarget = target;
    }

    public void DisableActionCam()
    {
        actionCamTarget = null;
    }

    public void DelayedDisableActionCam()
    {
        Invoke("DisableActionCam", actionCamDisableDelay);
    }
}
