using UnityEngine;

/// <summary>
/// One door of the tactical map (door_x_z, tag "Door"). Closed, its collider blocks sight and its tile is a wall to
/// the path search; open, the collider is off, the door is hidden and the tile is walkable. The maze cell follows, so
/// a save keeps the door's state. A closed door opens when the selected marine comes to a stop next to it.
/// </summary>
public class DoorHandler : MonoBehaviour
{
    public bool doorClosed = true;
    public LevelGenerator levelGenerator;

    GameController gc;
    bool selectedUnitWasNear;

    void Start()
    {
        GameObject gameMain = GameObject.Find("GAME_MAIN");
        gc = gameMain != null ? gameMain.GetComponent<GameController>() : null;
        if (levelGenerator == null)
        {
            levelGenerator = FindObjectOfType<LevelGenerator>();
        }
    }

    void Update()
    {
        if (gc == null)
        {
            return;
        }
        Unit selected = gc.selectedUnit;
        bool near = selected != null && !selected.isMoving && selected.IsPlayerUnit() && gc.IsSelectedUnitNearDoor(gameObject);
        // Only on arrival: a marine that closed the door from beside it does not reopen it by standing there.
        if (near && !selectedUnitWasNear && doorClosed)
        {
            OpenDoor();
            gc.TriggerDoorOpen();
            gc.RefreshNearbyTileNodes();
        }
        selectedUnitWasNear = near;
    }

    public void OpenDoor()
    {
        SetDoorClosed(false);
    }

    public void CloseDoor()
    {
        SetDoorClosed(true);
    }

    // The first-person demo has no tactical map; opening there only changes the door itself.
    public void FPSOpenDoor()
    {
        OpenDoor();
    }

    void SetDoorClosed(bool closed)
    {
        ShowDoorState(closed);
        if (levelGenerator == null || levelGenerator.mazeRoom == null)
        {
            return;
        }
        int x = Mathf.RoundToInt(transform.position.x), z = Mathf.RoundToInt(transform.position.z);
        if (x < 0 || z < 0 || x >= LevelGenerator.mazeDimension || z >= LevelGenerator.mazeDimension)
        {
            return;
        }
        levelGenerator.mazeRoom[x, z] = (int)(closed ? LevelGenerator.NodeType.closedDoor : LevelGenerator.NodeType.openedDoor);
        TileNode node = levelGenerator.map[x + LevelGenerator.mazeDimension * z];
        if (node != null)
        {
            node.tileTypeMask = closed ? TileNode.TileType.Wall : TileNode.TileType.Normal;
        }
    }

    /// <summary>
    /// Sets the door's own state and looks (collider and renderers on while closed) without touching the map.
    /// </summary>
    public void ShowDoorState(bool closed)
    {
        doorClosed = closed;
        foreach (Collider c in GetComponentsInChildren<Collider>(true))
        {
            c.enabled = closed;
        }
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = closed;
        }
    }
}
