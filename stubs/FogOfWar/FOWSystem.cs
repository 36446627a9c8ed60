// Small working replacement of the third-party fog-of-war package's FOWSystem:
// no fog is drawn; units outside every revealer's range are hidden.
using UnityEngine;

public class FOWSystem : MonoBehaviour
{
    public bool showFogOfWar = true;

    void LateUpdate()
    {
        FOWRevealer[] revealers = FindObjectsOfType<FOWRevealer>();
        foreach (NaviUnit unit in FindObjectsOfType<NaviUnit>())
        {
            if (!unit.gameObject.activeInHierarchy || unit.GetComponentsInChildren<FOWRevealer>().Length > 0)
            {
                continue;
            }
            bool seen = !showFogOfWar;
            for (int i = 0; i < revealers.Length && !seen; i++)
            {
                FOWRevealer r = revealers[i];
                seen = r.isActiveAndEnabled && Vector3.Distance(r.transform.position, unit.transform.position) <= r.range.y;
            }
            foreach (Renderer renderer in unit.GetComponentsInChildren<Renderer>())
            {
                renderer.enabled = seen;
            }
        }
    }
}
