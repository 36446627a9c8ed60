using UnityEngine;

/// <summary>
/// On "_ExplosionHandler": the blast and grenade effects. Purely visual: each shows its effect prefab, when one is
/// set, at the spot and removes it after effectLifetime; the damage is dealt by the callers.
/// </summary>
public class ExplosionTrigger : MonoBehaviour
{
    public GameObject blueExplosionPrefab;
    public GameObject fragBombPrefab;
    public GameObject flashBombPrefab;
    public GameObject smokeGrenadePrefab;
    public GameObject acidBombPrefab;
    public float effectLifetime = 3f;

    public void SpawnBlueExplosion(Vector3 position)
    {
        SpawnEffect(blueExplosionPrefab, position);
    }

    public void ThrowFragBombAtTarget(GameObject target)
    {
        SpawnEffect(fragBombPrefab, target.transform.position);
    }

    public void ThrowFlashBombAtTarget(GameObject target)
    {
        SpawnEffect(flashBombPrefab, target.transform.position);
    }

    public void ThrowSmokeGrenadeAtTarget(GameObject target)
    {
        SpawnEffect(smokeGrenadePrefab, target.transform.position);
    }

    public void ThrowAcidBombAtTarget(GameObject target)
    {
        SpawnEffect(acidBombPrefab, target.transform.position);
    }

    void SpawnEffect(GameObject prefab, Vector3 position)
    {
        if (prefab != null)
        {
            Destroy(Instantiate(prefab, position, Quaternion.identity), effectLifetime);
        }
    }
}
