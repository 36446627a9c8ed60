// Small working replacement of the third-party tile-map navigation package's RadiusMarker:
// keeps where a range circle is shown; drawing it is visual only.
using UnityEngine;

public class RadiusMarker : MonoBehaviour
{
    public Vector3 center;
    public float radius;
    public bool isShown;
    public bool outlineShown;

    public void Show(Vector3 position, float range, bool asTargetRange)
    {
        center = position;
        radius = range;
        isShown = true;
    }

    public void ShowOutline(Vector3 position, float range, bool asTargetRange)
    {
        center = position;
        radius = range;
        outlineShown = true;
    }

    public void HideAll()
    {
        isShown = false;
        outlineShown = false;
    }
}
