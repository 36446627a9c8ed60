using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On "_PickupSpawner": the item pickups lying on the tactical map, kept as its children. Each is named after its
/// prefab (not "(Clone)"), since the save stores the name and respawns the pickup from it.
/// </summary>
public class PickupSpawner : MonoBehaviour
{
    public GameObject[] pickupPrefabs;
    public int randomPickupCount = 3;
    // No later than the enemies (UnitSpawner.enemySpawnDelay): their arrival lets TacticalFieldInit save the new field.
    public float randomSpawnDelay = 0.3f;

    /// <summary>
    /// Places the named pickup on tile (x, z). A name with no matching prefab still gets a plain marker object, so
    /// it survives the next save.
    /// </summary>
    public GameObject SpawnItemAtLocation(string prefabName, int x, int z)
    {
        Vector3 position = new Vector3(x, 0f, z);
        GameObject prefab = null;
        foreach (GameObject p in pickupPrefabs)
        {
            if (p != null && p.name == prefabName)
            {
                prefab = p;
            }
        }

        GameObject pickup;
        if (prefab != null)
        {
            pickup = Instantiate(prefab, position, Quaternion.identity);
        }
        else
        {
            pickup = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pickup.transform.position = position + new Vector3(0f, 0.25f, 0f);
            pickup.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            // A marker only: it must not block line of sight or door checks.
            pickup.GetComponent<Collider>().enabled = false;
        }
        pickup.name = prefabName;
        pickup.transform.SetParent(transform, true);
        if (pickup.GetComponent<PickupBehavior>() == null)
        {
            pickup.AddComponent<PickupBehavior>();
        }
        return pickup;
    }

    public void DelayedItemPickupsSpawn()
    {
        Invoke("SpawnRandomItemPickups", randomSpawnDelay);
    }

    /// <summary>
    /// A new map gets a few pickups, each a random prefab on a free floor tile no pickup holds yet.
    /// </summary>
    void SpawnRandomItemPickups()
    {
        LevelGenerator lg = GameObject.Find("MasterObject").GetComponent<LevelGenerator>();
        if (pickupPrefabs.Length == 0)
        {
            return;
        }

        HashSet<int> taken = new HashSet<int>();
        foreach (PickupBehavior p in GetComponentsInChildren<PickupBehavior>())
        {
            taken.Add(Mathf.RoundToInt(p.transform.position.x) + LevelGenerator.mazeDimension * Mathf.RoundToInt(p.transform.position.z));
        }
        List<TileNode> free = new List<TileNode>();
        foreach (TileNode node in lg.map)
        {
            if (node != null && node.tileTypeMask == TileNode.TileType.Normal && node.units.Count == 0 && !taken.Contains(node.idx))
            {
                free.Add(node);
            }
        }

        for (int i = 0; i < randomPickupCount && free.Count > 0; i++)
        {
            GameObject prefab = pickupPrefabs[Random.Range(0, pickupPrefabs.Length)];
            int pick = Random.Range(0, free.Count);
            if (prefab != null)
            {
                SpawnItemAtLocation(prefab.name, free[pick].idx % LevelGenerator.mazeDimension, free[pick].idx / LevelGenerator.mazeDimension);
            }
            free.RemoveAt(pick);
        }
    }
}
