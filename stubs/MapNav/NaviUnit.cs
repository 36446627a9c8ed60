// Small working replacement of the third-party tile-map navigation package's NaviUnit:
// a unit on the grid that walks paths and reports its moves.
using UnityEngine;

public class NaviUnit : MonoBehaviour
{
    public const int EVENT_MOVEMENT_START = 1;
    public const int EVENT_MOVEMENT_END = 2;

    public delegate void UnitEventDelegate(NaviUnit unit, int eventCode);

    public TileNode node;
    public MapNav mapnav;
    public int tileLevel;
    public int currMoves;
    public int maxMoves = 4;
    public int playerSide;
    public bool isMoving;
    public float moveSpeed = 5f;
    public TileNode.TileType tileMask = TileNode.TileType.Normal;

    UnitEventDelegate onUnitEvent;
    TileNode[] path;
    int pathStep;

    public void Init(UnitEventDelegate callback)
    {
        onUnitEvent = callback;
    }

    // Starts a walk to target when a path of at most 'moves' steps exists: its length is taken from moves at once,
    // EVENT_MOVEMENT_START is raised now and EVENT_MOVEMENT_END once the unit stands on target.
    public virtual bool MoveTo(TileNode target, ref int moves)
    {
        if (path != null || node == null || target == null)
        {
            return false;
        }
        MapNav nav = mapnav != null ? mapnav : node.mapnav;
        TileNode[] p = nav != null ? nav.GetPath(node, target, tileMask) : null;
        if (p == null || p.Length > moves)
        {
            return false;
        }
        moves -= p.Length;
        path = p;
        pathStep = 0;
        isMoving = true;
        RaiseEvent(EVENT_MOVEMENT_START);
        return true;
    }

    public virtual void Reset()
    {
        currMoves = maxMoves;
    }

    // Walks the current path one node at a time. A subclass that needs Update must override it and call base.Update().
    protected virtual void Update()
    {
        if (path == null)
        {
            return;
        }
        TileNode next = path[pathStep];
        if (next == null)
        {
            EndMove();
            return;
        }
        Vector3 target = next.transform.position;
        target.y = transform.position.y;
        Vector3 direction = target - transform.position;
        if (direction.sqrMagnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
        transform.position = Vector3.MoveTowards(transform.position, target, moveSpeed * Time.deltaTime);
        if (transform.position != target)
        {
            return;
        }
        if (node != null)
        {
            node.units.Remove(this);
        }
        next.units.Add(this);
        node = next;
        pathStep++;
        if (pathStep >= path.Length)
        {
            EndMove();
        }
    }

    void EndMove()
    {
        path = null;
        isMoving = false;
        RaiseEvent(EVENT_MOVEMENT_END);
    }

    void RaiseEvent(int eventCode)
    {
        if (onUnitEvent != null)
        {
            onUnitEvent(this, eventCode);
        }
    }
}
