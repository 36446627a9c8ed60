// Small working replacement of the third-party tile-map navigation package's TileNode:
// one grid cell, its type, the units on it and its marker.
using System.Collections.Generic;
using UnityEngine;

public class TileNode : MonoBehaviour
{
    [System.Flags]
    public enum TileType
    {
        Normal = 1,
        Wall = 2,
        Water = 4
    }

    public int idx;
    public MapNav mapnav;
    public TileType tileTypeMask = TileType.Normal;
    public List<NaviUnit> units = new List<NaviUnit>();

    static readonly Color hoverColor = new Color(1f, 1f, 1f, 1f);
    bool visible;
    bool hovered;
    Color colorBeforeHover;

    // Shown as reachable (marker drawn). Hidden tiles keep their colliders: the pointer still hovers them (a strike
    // target), and GameController moves and highlights on shown tiles only.
    public bool IsVisible
    {
        get { return visible; }
    }

    public TileNode[] Neighbours
    {
        get { return mapnav != null ? mapnav.NeighboursOf(this) : new TileNode[0]; }
    }

    // Shows (or hides) the nodes within radius steps of this one, this node excluded. With checkMoves only free Normal
    // tiles are stepped on (the reach of a unit standing here), otherwise any node. The grid has one level: tileLevel
    // is accepted for the package's signature only.
    public void ShowNeighbours(int radius, int tileLevel, bool show, bool checkMoves)
    {
        if (mapnav == null)
        {
            return;
        }
        foreach (TileNode n in mapnav.Search(this, TileType.Normal, checkMoves, radius, null).Keys)
        {
            if (n != this)
            {
                n.Show(show);
            }
        }
    }

    public void ShowNeighbours(int radius, bool show)
    {
        ShowNeighbours(radius, 0, show, true);
    }

    // Tints the marker while the mouse is over it and restores its colour afterwards.
    public void OnHover(bool on)
    {
        Renderer r = GetComponent<Renderer>();
        if (r == null || on == hovered)
        {
            return;
        }
        hovered = on;
        if (on)
        {
            colorBeforeHover = r.material.color;
            r.material.color = hoverColor;
        }
        else
        {
            r.material.color = colorBeforeHover;
        }
    }

    internal void Show(bool show)
    {
        visible = show;
        MeshRenderer r = GetComponent<MeshRenderer>();
        if (r != null)
        {
            r.enabled = show;
        }
    }
}
