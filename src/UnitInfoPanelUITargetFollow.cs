using UnityEngine;

/// <summary>
/// Keeps a unit info panel over its target on screen. Side panels keep the component disabled and
/// only carry the target.
/// </summary>
public class UnitInfoPanelUITargetFollow : MonoBehaviour
{
    public GameObject target;
    public Vector3 worldOffset = new Vector3(0.0f, 2.0f, 0.0f);

    void LateUpdate()
    {
        if (target == null || Camera.main == null)
        {
            return;
        }

        Vector3 screenPoint = Camera.main.WorldToScreenPoint(target.transform.position + worldOffset);

        // Behind the camera there is no screen position.
        if (screenPoint.z > 0.0f)
        {
            transform.position = new Vector3(screenPoint.x, screenPoint.y, 0.0f);
        }
    }
}
