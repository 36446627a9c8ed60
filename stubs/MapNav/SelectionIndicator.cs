// Small working replacement of the third-party tile-map navigation package's SelectionIndicator:
// a marker that sits over the selected unit.
using UnityEngine;

public class SelectionIndicator : MonoBehaviour
{
    Transform target;

    public void Show(Transform selected)
    {
        target = selected;
        gameObject.SetActive(true);
        Follow();
    }

    public void Hide()
    {
        target = null;
        gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        Follow();
    }

    void Follow()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}
