using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The replacements of the navigation and fog-of-war packages on a 5 x 5 grid with a wall column at x = 2 (gap at z = 4).</summary>
public class NavigationTests
{
    MapNav map;
    TileNode[,] nodes = new TileNode[5, 5];

    public NavigationTests()
    {
        Engine.Reset();
        Engine.BeginBuild();
        map = new GameObject("Map").AddComponent<MapNav>();
        map.nodesCache = new GameObject[25];
        for (int x = 0; x < 5; x++)
            for (int z = 0; z < 5; z++)
            {
                GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
                go.name = "node_" + x + "_" + z;
                go.transform.position = new Vector3(x, 0f, z);
                TileNode t = go.AddComponent<TileNode>();
                t.mapnav = map;
                t.idx = x + 64 * z;
                t.tileTypeMask = x == 2 && z < 4 ? TileNode.TileType.Wall : TileNode.TileType.Normal;
                nodes[x, z] = t;
                map.nodesCache[x * 5 + z] = go;
            }
        Engine.EndBuild();
    }

    NaviUnit Place(string name, int x, int z)
    {
        NaviUnit u = new GameObject(name).AddComponent<NaviUnit>();
        u.transform.position = nodes[x, z].transform.position;
        u.node = nodes[x, z];
        u.mapnav = map;
        nodes[x, z].units.Add(u);
        return u;
    }

    [Fact]
    public void PathGoesAroundTheWallAndNoneLeadsIntoAClosedArea()
    {
        TileNode[] path = map.GetPath(nodes[0, 0], nodes[4, 0]);
        Assert.Equal(12, path.Length);
        Assert.Same(nodes[4, 0], path.Last());
        Assert.DoesNotContain(path, n => n.tileTypeMask != TileNode.TileType.Normal);
        Assert.Null(map.GetPath(nodes[0, 0], nodes[0, 0]));

        Place("Blocker", 2, 4);
        Assert.Null(map.GetPath(nodes[0, 0], nodes[4, 0]));
        Assert.NotNull(map.GetPath(nodes[0, 0], nodes[4, 0], TileNode.TileType.Normal | TileNode.TileType.Wall));
    }

    [Fact]
    public void NeighboursShownAreThoseReachableWithinTheMoves()
    {
        map.ShowAllTileNodes(false);
        nodes[0, 0].ShowNeighbours(3, 0, true, true);
        List<TileNode> shown = nodes.Cast<TileNode>().Where(n => n.IsVisible).ToList();
        Assert.Equal(6, shown.Count);
        Assert.DoesNotContain(nodes[0, 0], shown);
        Assert.True(shown.All(n => n.GetComponent<Collider>().enabled && n.GetComponent<MeshRenderer>().enabled));

        nodes[0, 0].ShowNeighbours(3, false);
        Assert.DoesNotContain(nodes.Cast<TileNode>(), n => n.IsVisible);
    }

    [Fact]
    public void MoveSpendsItsMovesAndEndsOnTheTarget()
    {
        NaviUnit unit = Place("Marine", 0, 0);
        List<int> events = new List<int>();
        unit.Init((u, code) => events.Add(code));
        int moves = 5;
        Assert.False(unit.MoveTo(nodes[4, 0], ref moves));
        Assert.Equal(5, moves);

        moves = 20;
        Assert.True(unit.MoveTo(nodes[4, 0], ref moves));
        Assert.Equal(8, moves);
        Assert.Equal(new[] { NaviUnit.EVENT_MOVEMENT_START }, events);
        GameHost.Wait(4f);
        Assert.Equal(new[] { NaviUnit.EVENT_MOVEMENT_START, NaviUnit.EVENT_MOVEMENT_END }, events);
        Assert.Same(nodes[4, 0], unit.node);
        Assert.Contains(unit, nodes[4, 0].units);
        Assert.Empty(nodes[0, 0].units);
        Assert.True(unit.transform.position == new Vector3(4f, 0f, 0f));
    }

    [Fact]
    public void FogHidesAnEnemyOutOfTheRevealersRange()
    {
        GameObject marine = new GameObject("Marine");
        FOWRevealer revealer = new GameObject("Revealer").AddComponent<FOWRevealer>();
        revealer.transform.SetParent(marine.transform);
        revealer.range = new Vector2(0f, 3f);
        NaviUnit enemy = Place("Enemy", 4, 4);
        MeshRenderer body = new GameObject("Body").AddComponent<MeshRenderer>();
        body.transform.SetParent(enemy.transform);
        FOWSystem fow = new GameObject("FoW").AddComponent<FOWSystem>();

        GameHost.Frames(2);
        Assert.False(body.enabled);
        revealer.range.y += 3f;
        GameHost.Frames(1);
        Assert.True(body.enabled);
        revealer.range.y = 1f;
        fow.showFogOfWar = false;
        GameHost.Frames(1);
        Assert.True(body.enabled);
    }
}
