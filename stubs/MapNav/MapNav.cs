// Small working replacement of the third-party tile-map navigation package's MapNav:
// the grid of TileNodes, their neighbour links and the path search.
using System.Collections.Generic;
using UnityEngine;

public class MapNav : MonoBehaviour
{
    public int tilesLayer;
    public float tileSpacing = 1f;
    public float tileSize = 1f;
    public GameObject[] nodesCache;

    List<TileNode> nodes = new List<TileNode>();
    Dictionary<TileNode, TileNode[]> links = new Dictionary<TileNode, TileNode[]>();

    // Shortest path from 'from' to 'to' over linked nodes whose type intersects mask and that no other unit stands on.
    // The start is left out, the last element is the destination; null when there is no path or from == to.
    public TileNode[] GetPath(TileNode from, TileNode to, TileNode.TileType mask = TileNode.TileType.Normal)
    {
        if (from == null || to == null || from == to)
        {
            return null;
        }
        Dictionary<TileNode, TileNode> cameFrom = Search(from, mask, true, int.MaxValue, to);
        if (!cameFrom.ContainsKey(to))
        {
            return null;
        }
        List<TileNode> path = new List<TileNode>();
        for (TileNode n = to; n != from; n = cameFrom[n])
        {
            path.Add(n);
        }
        path.Reverse();
        return path.ToArray();
    }

    public void ShowAllTileNodes(bool show)
    {
        Refresh();
        foreach (TileNode n in nodes)
        {
            if (n != null)
            {
                n.Show(show);
            }
        }
    }

    internal TileNode[] NeighboursOf(TileNode node)
    {
        Refresh();
        TileNode[] result;
        return links.TryGetValue(node, out result) ? result : new TileNode[0];
    }

    // Breadth-first search from start, at most maxSteps steps; stops early once goal is reached. With checkTiles a node is
    // entered only if its type intersects mask and no unit other than those on start stands on it. Maps each reached node
    // (start included) to the node it was reached from.
    internal Dictionary<TileNode, TileNode> Search(TileNode start, TileNode.TileType mask, bool checkTiles, int maxSteps, TileNode goal)
    {
        Refresh();
        Dictionary<TileNode, TileNode> cameFrom = new Dictionary<TileNode, TileNode>();
        Dictionary<TileNode, int> steps = new Dictionary<TileNode, int>();
        Queue<TileNode> open = new Queue<TileNode>();
        cameFrom[start] = null;
        steps[start] = 0;
        open.Enqueue(start);
        while (open.Count > 0)
        {
            TileNode current = open.Dequeue();
            if (current == goal || steps[current] >= maxSteps)
            {
                continue;
            }
            TileNode[] next;
            if (!links.TryGetValue(current, out next))
            {
                continue;
            }
            foreach (TileNode n in next)
            {
                if (n == null || cameFrom.ContainsKey(n))
                {
                    continue;
                }
                if (checkTiles && ((n.tileTypeMask & mask) == 0 || IsOccupied(n, start)))
                {
                    continue;
                }
                cameFrom[n] = current;
                steps[n] = steps[current] + 1;
                if (n == goal)
                {
                    return cameFrom;
                }
                open.Enqueue(n);
            }
        }
        return cameFrom;
    }

    static bool IsOccupied(TileNode n, TileNode start)
    {
        foreach (NaviUnit u in n.units)
        {
            if (u != null && u.gameObject.activeInHierarchy && !start.units.Contains(u))
            {
                return true;
            }
        }
        return false;
    }

    // Rebuilds the 4-neighbour links from the node positions when the set of nodes has changed (nodesCache edited,
    // a node destroyed). Without a filled nodesCache the TileNodes below this object are used.
    void Refresh()
    {
        List<TileNode> current = new List<TileNode>();
        if (nodesCache != null)
        {
            foreach (GameObject go in nodesCache)
            {
                TileNode t = go != null ? go.GetComponent<TileNode>() : null;
                if (t != null)
                {
                    current.Add(t);
                }
            }
        }
        if (current.Count == 0)
        {
            current.AddRange(GetComponentsInChildren<TileNode>(true));
        }
        bool same = current.Count == nodes.Count;
        for (int i = 0; same && i < current.Count; i++)
        {
            same = nodes[i] != null && ReferenceEquals(current[i], nodes[i]);
        }
        if (same)
        {
            return;
        }

        nodes = current;
        links.Clear();
        if (nodes.Count == 0)
        {
            return;
        }
        float spacing = tileSpacing > 0f ? tileSpacing : 1f;
        Vector3 origin = nodes[0].transform.position;
        Dictionary<long, TileNode> byCell = new Dictionary<long, TileNode>();
        Dictionary<TileNode, long> cells = new Dictionary<TileNode, long>();
        foreach (TileNode t in nodes)
        {
            Vector3 p = t.transform.position - origin;
            long cell = Cell(Mathf.RoundToInt(p.x / spacing), Mathf.RoundToInt(p.z / spacing));
            cells[t] = cell;
            if (!byCell.ContainsKey(cell))
            {
                byCell[cell] = t;
            }
        }
        long[] offsets = { Cell(1, 0), Cell(-1, 0), Cell(0, 1), Cell(0, -1) };
        foreach (TileNode t in nodes)
        {
            List<TileNode> adjacent = new List<TileNode>();
            foreach (long offset in offsets)
            {
                TileNode n;
                if (byCell.TryGetValue(cells[t] + offset, out n))
                {
                    adjacent.Add(n);
                }
            }
            links[t] = adjacent.ToArray();
        }
    }

    static long Cell(int x, int z)
    {
        return (long)x * 1000003L + z;
    }
}
