using UnityEngine;

public class TMNController : MonoBehaviour
{
    public enum Team
    {
        Player = 0,
        Enemy = 1
    }

    public MapNav map;
    public DeveloperConsole developerConsole;

    protected bool turningTowardTarget;
    protected bool inTargetingMode;
    protected GameObject _hoverNodeGo;
    protected GameObject _selectedUnitGo;

    public virtual void Start()
    {
        developerConsole = GameObject.Find("_DeveloperConsole").GetComponent<DeveloperConsole>();

        if (map == null)
        {
            map = FindObjectOfType<MapNav>();
        }
    }

    // Mouse over the map: hover tracks the tile under the pointer; a click selects a unit, targets an enemy while
    // targeting, moves onto a tile, or clears the selection when it hits neither.
    protected void HandleInput()
    {
        Camera cam = Camera.main;
        if (cam == null || map == null)
        {
            return;
        }

        GameObject unitGo = null;
        GameObject tileGo = null;
        bool enemyHit = false;
        float unitDistance = Mathf.Infinity;
        float tileDistance = Mathf.Infinity;
        RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(Input.mousePosition), Mathf.Infinity, Physics.DefaultRaycastLayers | (1 << map.tilesLayer));
        foreach (RaycastHit hit in hits)
        {
            GameObject go = hit.collider.gameObject;
            NaviUnit unit = go.GetComponentInParent<NaviUnit>();
            if (unit != null)
            {
                if (hit.distance < unitDistance)
                {
                    unitDistance = hit.distance;
                    unitGo = unit.gameObject;
                    enemyHit = go.CompareTag("Enemy") || unitGo.CompareTag("Enemy");
                }
            }
            else if (go.GetComponent<TileNode>() != null && hit.distance < tileDistance)
            {
                tileDistance = hit.distance;
                tileGo = go;
            }
        }

        OnTileNodeHover(tileGo);

        if (!Input.GetMouseButtonDown(0))
        {
            return;
        }

        if (unitGo != null)
        {
            if (enemyHit && inTargetingMode)
            {
                TargetEnemyFromClick(unitGo);
            }
            else
            {
                OnNaviUnitClick(unitGo);
            }
        }
        else if (tileGo != null)
        {
            OnTileNodeClick(tileGo);
        }
        else
        {
            OnClearNaviUnitSelection(null);
        }
    }

    // Hook for a click on a tile; GameController moves the selected unit there.
    protected virtual void OnTileNodeClick(GameObject nodeGo)
    {
    }

    // nodeGo is the tile under the pointer, or null when there is none.
    protected virtual void OnTileNodeHover(GameObject nodeGo)
    {
        _hoverNodeGo = nodeGo;
    }

    // A unit becomes selected; selecting another unit first clears the previous selection, passing the clicked unit.
    public virtual void OnNaviUnitClick(GameObject unitGo)
    {
        if (_selectedUnitGo != null && _selectedUnitGo != unitGo)
        {
            OnClearNaviUnitSelection(unitGo);
        }
        _selectedUnitGo = unitGo;
    }

    // clickedAnotherUnit is the unit clicked while another was selected, or null for a plain deselect.
    protected virtual void OnClearNaviUnitSelection(GameObject clickedAnotherUnit)
    {
        _selectedUnitGo = null;
    }

    // Hooks for targeting and D-pad control; GameController implements them.
    public virtual void CycleNextTarget()
    {
    }

    public virtual void CyclePrevTarget()
    {
    }

    public virtual void ResetDPadControls()
    {
    }

    public virtual void TargetEnemyFromClick(GameObject target)
    {
    }

    // Selects the marine at index as a click on it would.
    public void SelectUnitAtIndex(int index)
    {
        GameController gc = this as GameController;
        if (gc == null || gc.units[Constants.PLAYER] == null || index < 0 || index >= gc.units[Constants.PLAYER].Count || gc.units[Constants.PLAYER][index] == null)
        {
            return;
        }
        OnNaviUnitClick(gc.units[Constants.PLAYER][index].gameObject);
    }

    // Selects the next living marine after the selected one, wrapping round.
    public void CycleNextMarineUnit()
    {
        GameController gc = this as GameController;
        if (gc == null || gc.units[Constants.PLAYER] == null || gc.units[Constants.PLAYER].Count == 0)
        {
            return;
        }
        int count = gc.units[Constants.PLAYER].Count;
        int start = gc.selectedUnit != null ? gc.units[Constants.PLAYER].IndexOf(gc.selectedUnit) : -1;
        for (int i = 1; i <= count; i++)
        {
            int index = ((start + i) % count + count) % count;
            Unit u = gc.units[Constants.PLAYER][index];
            if (u != null && !u.playerUnitIsDead && u.gameObject.activeInHierarchy)
            {
                SelectUnitAtIndex(index);
                return;
            }
        }
    }
}
