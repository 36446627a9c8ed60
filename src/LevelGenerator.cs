using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the 64 x 64 tactical map: the maze of NodeType cells (mazeRoom[x, z]) and its objects, node_x_z tiles for
/// every cell a unit can stand on, WallTile_x_z walls and door_x_z doors, one world unit per cell.
/// </summary>
public class LevelGenerator : MonoBehaviour
{
    // Saved as int in LevelData_i_j, so this order is the save format.
    [System.Serializable]
    public enum NodeType { space, floor, wall, openedDoor, closedDoor, blackSpace, destroyed }

    // Saved as int in LevelDataType.
    [System.Serializable]
    public enum LevelType { humanShipInterior, alienShipInterior, robotShipInterior, alienTempleRuins, firePlanet, icePlanet }

    public const int mazeDimension = 64;

    // Indexed by mapIndex = x + 64 * z; null where no unit can stand.
    public TileNode[] map = new TileNode[mazeDimension * mazeDimension];
    public int[,] mazeRoom;
    public bool levelGenerationComplete;
    public int seed;
    public int levelType;

    public MapNav mapNav;

    GameObject[] walls = new GameObject[mazeDimension * mazeDimension];
    List<GameObject> levelObjects = new List<GameObject>();

    /// <summary>
    /// Waits until every Start of the scene has run, then builds the level. A new map is made when the hub sent
    /// the squad on a mission (_PersistFromInteriorFlag) or there is no save; the save is then loaded, which rebuilds
    /// a stored map through GenerateLevel and places the units.
    /// </summary>
    void Start()
    {
        Invoke("BuildLevelAndLoadGame", 0f);
    }

    void BuildLevelAndLoadGame()
    {
        SaveManager sm = GetSaveManager();
        bool haveSave = GAME_MAIN.HasValidSave(sm);
        if (!haveSave || GameObject.Find("_PersistFromInteriorFlag") != null)
        {
            GenerateLevel(haveSave ? sm.GetFileLevelType() : 0, true, -1, null);
        }
        if (haveSave)
        {
            sm.LoadCurrentGame();
        }
    }

    SaveManager GetSaveManager()
    {
        return GameObject.Find("_SaveManager").GetComponent<SaveManager>();
    }

    /// <summary>
    /// Rebuilds storedMaze as it is when one is given and newMap is false; otherwise makes a new maze from the seed
    /// (the same seed and level type always give the same maze). A seed of 0 or less picks a new one. Returns the
    /// seed used.
    /// </summary>
    public int GenerateLevel(int newLevelType, bool newMap, int newSeed, int[,] storedMaze)
    {
        levelGenerationComplete = false;
        levelType = Mathf.Max(0, newLevelType);
        seed = newSeed > 0 ? newSeed : Random.Range(1, 32000);
        FindMapNav();
        ClearLevel();

        if (!newMap && storedMaze != null && storedMaze.GetLength(0) == mazeDimension && storedMaze.GetLength(1) == mazeDimension)
        {
            mazeRoom = storedMaze;
        }
        else
        {
            mazeRoom = BuildMaze(levelType, new System.Random(seed));
        }

        for (int z = 0; z < mazeDimension; z++)
        {
            for (int x = 0; x < mazeDimension; x++)
            {
                int cell = mazeRoom[x, z];
                if (cell == (int)NodeType.wall)
                {
                    CreateWall(x, z);
                }
                else if (IsWalkable(cell))
                {
                    CreateNode(x, z);
                    if (cell == (int)NodeType.openedDoor || cell == (int)NodeType.closedDoor)
                    {
                        CreateDoor(x, z, cell == (int)NodeType.closedDoor);
                    }
                }
            }
        }
        RefreshNodesCache();

        GetSaveManager().SetMazeRoom(mazeRoom, mazeDimension, seed);
        levelGenerationComplete = true;
        return seed;
    }

    static bool IsWalkable(int cell)
    {
        return cell == (int)NodeType.floor || cell == (int)NodeType.destroyed || cell == (int)NodeType.openedDoor || cell == (int)NodeType.closedDoor;
    }

    /// <summary>
    /// Rooms joined one after another by L-shaped corridors, so every room is reachable; walls around all floor;
    /// doors where a one-wide corridor meets a room. Ship interiors have small rooms and many doors, ruins and
    /// planets large open rooms and few doors. Rooms stay inside cells 2..61, so the hull never touches the edge.
    /// </summary>
    int[,] BuildMaze(int type, System.Random rng)
    {
        int[,] maze = new int[mazeDimension, mazeDimension];
        bool[,] inRoom = new bool[mazeDimension, mazeDimension];
        bool open = type >= (int)LevelType.alienTempleRuins;
        int roomCount = open ? 9 : 13, minSize = open ? 5 : 4, maxSize = open ? 11 : 8;
        double doorChance = open ? 0.15 : 0.6;
        List<int[]> rooms = new List<int[]>();

        for (int attempt = 0; attempt < 300 && rooms.Count < roomCount; attempt++)
        {
            int w = rng.Next(minSize, maxSize + 1), h = rng.Next(minSize, maxSize + 1);
            int x = rng.Next(2, 62 - w), z = rng.Next(2, 62 - h);
            bool overlaps = false;
            foreach (int[] r in rooms)
            {
                overlaps |= x - 2 < r[0] + r[2] && r[0] - 2 < x + w && z - 2 < r[1] + r[3] && r[1] - 2 < z + h;
            }
            if (overlaps)
            {
                continue;
            }
            rooms.Add(new int[] { x, z, w, h });
            for (int i = x; i < x + w; i++)
            {
                for (int j = z; j < z + h; j++)
                {
                    maze[i, j] = (int)NodeType.floor;
                    inRoom[i, j] = true;
                }
            }
        }

        for (int r = 1; r < rooms.Count; r++)
        {
            int ax = rooms[r - 1][0] + rooms[r - 1][2] / 2, az = rooms[r - 1][1] + rooms[r - 1][3] / 2;
            int bx = rooms[r][0] + rooms[r][2] / 2, bz = rooms[r][1] + rooms[r][3] / 2;
            // The corner of the L is (bx, az) or (ax, bz).
            int cx = rng.Next(2) == 0 ? bx : ax, cz = cx == bx ? az : bz;
            CarveLine(maze, ax, az, cx, cz);
            CarveLine(maze, cx, cz, bx, bz);
        }

        for (int x = 0; x < mazeDimension; x++)
        {
            for (int z = 0; z < mazeDimension; z++)
            {
                if (maze[x, z] == (int)NodeType.space && TouchesFloor(maze, x, z))
                {
                    maze[x, z] = (int)NodeType.wall;
                }
            }
        }

        for (int x = 1; x < mazeDimension - 1; x++)
        {
            for (int z = 1; z < mazeDimension - 1; z++)
            {
                if (maze[x, z] != (int)NodeType.floor || inRoom[x, z])
                {
                    continue;
                }
                int f = (int)NodeType.floor, wl = (int)NodeType.wall;
                bool alongZ = maze[x - 1, z] == wl && maze[x + 1, z] == wl && maze[x, z - 1] == f && maze[x, z + 1] == f;
                bool alongX = maze[x, z - 1] == wl && maze[x, z + 1] == wl && maze[x - 1, z] == f && maze[x + 1, z] == f;
                bool atRoom = inRoom[x - 1, z] || inRoom[x + 1, z] || inRoom[x, z - 1] || inRoom[x, z + 1];
                if ((alongZ || alongX) && atRoom && rng.NextDouble() < doorChance)
                {
                    maze[x, z] = (int)NodeType.closedDoor;
                }
            }
        }
        return maze;
    }

    static void CarveLine(int[,] maze, int x0, int z0, int x1, int z1)
    {
        int dx = System.Math.Sign(x1 - x0), dz = System.Math.Sign(z1 - z0);
        for (int x = x0, z = z0; ; x += dx, z += dz)
        {
            maze[x, z] = (int)NodeType.floor;
            if (x == x1 && z == z1)
            {
                break;
            }
        }
    }

    static bool TouchesFloor(int[,] maze, int x, int z)
    {
        for (int i = x - 1; i <= x + 1; i++)
        {
            for (int j = z - 1; j <= z + 1; j++)
            {
                if (i >= 0 && j >= 0 && i < mazeDimension && j < mazeDimension && maze[i, j] != (int)NodeType.space && maze[i, j] != (int)NodeType.wall && maze[i, j] != (int)NodeType.blackSpace)
                {
                    return true;
                }
            }
        }
        return false;
    }

    void FindMapNav()
    {
        if (mapNav == null)
        {
            mapNav = GameObject.Find("GAME_MAIN").GetComponent<GameController>().map;
        }
    }

    void ClearLevel()
    {
        foreach (GameObject go in levelObjects)
        {
            if (go != null)
            {
                go.SetActive(false);
                Destroy(go);
            }
        }
        levelObjects.Clear();
        map = new TileNode[mazeDimension * mazeDimension];
        walls = new GameObject[mazeDimension * mazeDimension];
    }

    // Builds a cell object at (x, y, z): a cube whose box collider is given size and centre.
    GameObject CreateCellObject(string objectName, int x, float y, int z, Vector3 scale, Vector3 boxSize, Vector3 boxCenter, Transform parent)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.transform.position = new Vector3(x, y, z);
        go.transform.localScale = scale;
        BoxCollider box = go.GetComponent<BoxCollider>();
        box.size = boxSize;
        box.center = boxCenter;
        go.name = objectName;
        go.transform.SetParent(parent, true);
        levelObjects.Add(go);
        return go;
    }

    /// <summary>
    /// A tile the units stand on. Its collider lies just under y = 0 so line-of-sight checks at unit height pass over
    /// it. It starts hidden, as MapNav.ShowAllTileNodes(false) leaves it (marker off, collider on for the pointer).
    /// </summary>
    TileNode CreateNode(int x, int z)
    {
        GameObject go = CreateCellObject("node_" + x + "_" + z, x, 0f, z, new Vector3(1f, 0.1f, 1f), Vector3.one, new Vector3(0f, -0.6f, 0f),
            mapNav != null ? mapNav.transform : transform);
        go.tag = "Node";
        go.layer = mapNav != null ? mapNav.tilesLayer : 0;
        TileNode node = go.AddComponent<TileNode>();
        go.AddComponent<Animation>();
        node.idx = x + mazeDimension * z;
        node.mapnav = mapNav;
        node.tileTypeMask = mazeRoom[x, z] == (int)NodeType.closedDoor ? TileNode.TileType.Wall : TileNode.TileType.Normal;
        foreach (Renderer r in go.GetComponents<Renderer>())
        {
            r.enabled = false;
        }
        map[node.idx] = node;
        return node;
    }

    void CreateWall(int x, int z)
    {
        walls[x + mazeDimension * z] = CreateCellObject("WallTile_" + x + "_" + z, x, 0.5f, z, Vector3.one, new Vector3(1f, 2f, 1f), Vector3.zero, transform);
    }

    void CreateDoor(int x, int z, bool closed)
    {
        GameObject go = CreateCellObject("door_" + x + "_" + z, x, 0.5f, z, Vector3.one, new Vector3(1f, 2f, 1f), Vector3.zero, transform);
        go.tag = "Door";
        go.layer = 0;
        DoorHandler door = go.AddComponent<DoorHandler>();
        door.levelGenerator = this;
        door.ShowDoorState(closed);
    }

    // MapNav links the nodes listed here (it rebuilds its neighbours when the list changes).
    void RefreshNodesCache()
    {
        if (mapNav == null)
        {
            return;
        }
        List<GameObject> nodes = new List<GameObject>();
        foreach (TileNode node in map)
        {
            if (node != null)
            {
                nodes.Add(node.gameObject);
            }
        }
        mapNav.nodesCache = nodes.ToArray();
    }

    bool InMaze(int x, int z)
    {
        return mazeRoom != null && x >= 0 && z >= 0 && x < mazeDimension && z < mazeDimension;
    }

    /// <summary>
    /// The wall goes at once (renamed and hidden, so a later search by name in the same frame misses it) and its
    /// cell becomes destroyed floor with a node of its own.
    /// </summary>
    public void DestroyWallTile(GameObject wall)
    {
        if (wall == null)
        {
            return;
        }
        int x = Mathf.RoundToInt(wall.transform.position.x), z = Mathf.RoundToInt(wall.transform.position.z);
        wall.name = "DestroyedWallTile";
        wall.SetActive(false);
        Destroy(wall);
        if (!InMaze(x, z))
        {
            return;
        }
        int idx = x + mazeDimension * z;
        if (walls[idx] == wall)
        {
            walls[idx] = null;
        }
        mazeRoom[x, z] = (int)NodeType.destroyed;
        if (map[idx] == null)
        {
            CreateNode(x, z);
            RefreshNodesCache();
        }
    }

    public void DelayedUpdateDestroyedTilesForFoW(float delay)
    {
        Invoke("UpdateDestroyedTilesForFoW", delay);
    }

    /// <summary>
    /// Brings the objects in line with the maze after blasts: every destroyed cell loses its wall and has a node.
    /// FOWSystem recomputes visibility every frame, so it needs no call of its own.
    /// </summary>
    void UpdateDestroyedTilesForFoW()
    {
        if (mazeRoom == null)
        {
            return;
        }
        for (int x = 0; x < mazeDimension; x++)
        {
            for (int z = 0; z < mazeDimension; z++)
            {
                int idx = x + mazeDimension * z;
                if (mazeRoom[x, z] != (int)NodeType.destroyed)
                {
                    continue;
                }
                if (walls[idx] != null)
                {
                    DestroyWallTile(walls[idx]);
                }
                else if (map[idx] == null)
                {
                    CreateNode(x, z);
                }
            }
        }
        RefreshNodesCache();
    }
}
