/*
 * Flies a ship over a chosen target and blasts the area around it. StrafeTarget places the ship at
 * an offset point plus the target's position and turns the thrusters on. It then schedules the
 * blast for one second later and thrusters off for five seconds later. Update steers the ship
 * toward its target until it is within 5 units, then EndStrafeMovement retargets it to the
 * mirrored offset point. The blast damages player and enemy units within explosionRadius, never
 * leaving one below 1 health. It marks and removes wall tiles in a square around the target, then
 * refreshes fog of war and tile nodes. Start must run before StrafeTarget, because it creates the
 * offset object.
 */
using UnityEngine;

public class ShipStrafingRun : MonoBehaviour  
{
    private GameObject target;
	private GameObject originalPosition;
    public GameObject thrusters;
	private float distance;
	public static int wallTileRadius = 3;
    public static int shipStrafeDamage = 3;

    private GameController gc;
    private GAME_MAIN gm;
	private float minimumStrafingDistance = 5.0f;
	private float strafingSpeed = 9.0f;
	private float strafingRotationSpeed = 1.2f;
	private float targetElevation = 3.0f;

	public float explosionRadius = 3.5f;

	void Start () 
	{
		// An empty GameObject used only as a movable point: the strafe start offset, and later the
		// point the ship flies away to.
		originalPosition = new GameObject();
		originalPosition.transform.position = new Vector3(16.0f, targetElevation, 16.0f);

        gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
	}

	void Update () 
	{
		if(target != null)
		{
			// Below 5 units the run ends and the ship is sent elsewhere, so it never settles
			// exactly on the target.
			distance = Mathf.Abs(Vector3.Distance(target.transform.position, gameObject.transform.position));
			if(distance >= minimumStrafingDistance)
			{
				RotateTowardTarget();
				MoveTowardTarget();
			}
			else
			{
				EndStrafeMovement();
			}
		}
	}

	public void StrafeTarget(GameObject newTarget)
	{
		EnableThrusters();
		// Example: with the offset at (16, 3, 16) and the target at (4, 0, 7), the ship appears at
		// (20, 3, 23) and flies in from there.
		gameObject.transform.position = originalPosition.transform.position + newTarget.transform.position;
		target = newTarget;
		// Invoke by name calls the parameterless overload, which reads the target field when it
		// fires, one second from now.
		Invoke("DealExplosiveAoeDamage", 1.0f);
		Invoke("DisableThrusters", 5.0f);
		// This runs on every strike, looking up the SteamScript on the object named
		// "_DeveloperConsole" each time.
		GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockFireSuperiority();
	}

    /// <summary>
    /// Returns a negative health delta for ModHealth, capped so the unit keeps at least 1 health.
    /// Health 5 gives -3, health 3 gives -2, and health 1 gives 0.
    /// </summary>
    int GetCappedShipStrafeDamage(int unitHealth)
    {
        int returnShipStrafeDamage = ShipStrafingRun.shipStrafeDamage;
        if (returnShipStrafeDamage >= unitHealth)
        {
            returnShipStrafeDamage = unitHealth - 1;
        }

        return (-1) * returnShipStrafeDamage;
    }

    void DealExplosiveAoeDamage()
    {
        if (gc == null)
        {
            gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        }
       
        // Every player unit caught in the blast adds one FriendlyFire point to the score.
        for (int i = 0; i < gc.units[Constants.PLAYER].Count; ++i)
        {
            if(Mathf.Abs(Vector3.Distance(gc.units[Constants.PLAYER][i].gameObject.transform.position, target.transform.position)) <= explosionRadius)
            {
                Unit u = gc.units[Constants.PLAYER][i];
                int damageTakenWithCap = GetCappedShipStrafeDamage(u.health);
                u.ModHealth(damageTakenWithCap);
                u.TriggerMarineDamageDialogue((-1) * damageTakenWithCap, 0);
                gm.ModScore(GAME_MAIN.PlayerScoreRatings.FriendlyFire, 1);
            }
        }

        // Each enemy unit hit needs an EnemyController component for the hit animation.
        for (int i = 0; i < gc.units[Constants.ENEMY].Count; ++i)
        {
            if (Mathf.Abs(Vector3.Distance(gc.units[Constants.ENEMY][i].gameObject.transform.position, target.transform.position)) <= explosionRadius)
            {
                Unit u = gc.units[Constants.ENEMY][i];
                int damageTakenWithCap = GetCappedShipStrafeDamage(u.health);
                u.ModHealth(damageTakenWithCap);
                u.TriggerMarineDamageDialogue((-1) * damageTakenWithCap, 0);
                u.gameObject.GetComponent<EnemyController>().TriggerHitAnimation();
            }
        }

        // The world z coordinate serves as the maze's second index. Example: a target at (4.4, 0,
        // 6.6) gives x 4 and y 7, so the square scanned below covers x 1..7 and z 4..10, or 49
        // name lookups.
        int targetX = Mathf.RoundToInt(target.transform.position.x);
        int targetY = Mathf.RoundToInt(target.transform.position.z);

        // Mark the found tiles as destroyed in the maze
        for (int xTile = -1 * wallTileRadius + targetX; xTile <= wallTileRadius + targetX; ++xTile)
        {
            for (int zTile = -1 * wallTileRadius + targetY; zTile <= wallTileRadius + targetY; ++zTile)
            {
                GameObject tileToExplode = GameObject.Find("WallTile_" + xTile + "_" + zTile);
                if (tileToExplode != null)
                {
                    // The cell index comes from the tile's own position, truncated to int, not
                    // from the loop counters.
                    gc.lg.mazeRoom[(int)tileToExplode.transform.position.x, (int)tileToExplode.transform.position.z] = (int)LevelGenerator.NodeType.destroyed;
                }
            }
        }

        // Destroy all the found tiles
        for (int xTile = -1 * wallTileRadius + targetX; xTile <= wallTileRadius + targetX; ++xTile)
        {
            // A second full pass looks each tile up again by name, so every cell is marked before
            // any DestroyWallTile call.
            for (int zTile = -1 * wallTileRadius + targetY; zTile <= wallTileRadius + targetY; ++zTile)
            {
                GameObject tileToExplode = GameObject.Find("WallTile_" + xTile + "_" + zTile);
                if (tileToExplode != null)
                {
                    gc.lg.DestroyWallTile(tileToExplode);
                }
            }
        }

        // Update the FoW with the newly destroyed tiles.
        gc.lg.DelayedUpdateDestroyedTilesForFoW(2.0f);
        gc.RefreshTileNodes();
    }

    /// <summary>
    /// Same blast as the timed version, but immediate and at a given object, with no ship movement and no friendly
    /// fire scored (a sapper's or the console's blast, not the player's strike).
    /// </summary>
    public void DealExplosiveAoeDamage(GameObject target)
    {
        // The controller may still be missing if this runs before Start, so it is fetched here. gm
        // is not used in this overload.
        if (gc == null)
        {
            gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        }
       
        for (int i = 0; i < gc.units[Constants.PLAYER].Count; ++i)
        {
            if (Mathf.Abs(Vector3.Distance(gc.units[Constants.PLAYER][i].gameObject.transform.position, target.transform.position)) <= explosionRadius)
            {
                Unit u = gc.units[Constants.PLAYER][i];
                int damageTakenWithCap = GetCappedShipStrafeDamage(u.health);
                u.ModHealth(damageTakenWithCap);
                u.TriggerMarineDamageDialogue((-1) * damageTakenWithCap, 0);
            }
        }

        for (int i = 0; i < gc.units[Constants.ENEMY].Count; ++i)
        {
            if (Mathf.Abs(Vector3.Distance(gc.units[Constants.ENEMY][i].gameObject.transform.position, target.transform.position)) <= explosionRadius)
            {
                Unit u = gc.units[Constants.ENEMY][i];
                int damageTakenWithCap = GetCappedShipStrafeDamage(u.health);
                u.ModHealth(damageTakenWithCap);
                u.TriggerMarineDamageDialogue((-1) * damageTakenWithCap, 0);
                u.gameObject.GetComponent<EnemyController>().TriggerHitAnimation();
            }
        }
        
        // Same 7 by 7 square as the timed blast, centred on the rounded x and z of the given
        // object.
        int targetX = Mathf.RoundToInt(target.transform.position.x);
        int targetY = Mathf.RoundToInt(target.transform.position.z);

        // Mark the found tiles as destroyed in the maze
        for (int xTile = -1 * wallTileRadius + targetX; xTile <= wallTileRadius + targetX; ++xTile)
        {
            for (int zTile = -1 * wallTileRadius + targetY; zTile <= wallTileRadius + targetY; ++zTile)
            {
                GameObject tileToExplode = GameObject.Find("WallTile_" + xTile + "_" + zTile);
                if (tileToExplode != null)
                {
                    gc.lg.mazeRoom[(int)tileToExplode.transform.position.x, (int)tileToExplode.transform.position.z] = (int)LevelGenerator.NodeType.destroyed;
                }
            }
        }

        // Destroy all the found tiles
        for (int xTile = -1 * wallTileRadius + targetX; xTile <= wallTileRadius + targetX; ++xTile)
        {
            for (int zTile = -1 * wallTileRadius + targetY; zTile <= wallTileRadius + targetY; ++zTile)
            {
                GameObject tileToExplode = GameObject.Find("WallTile_" + xTile + "_" + zTile);
                if (tileToExplode != null)
                {
                    gc.lg.DestroyWallTile(tileToExplode);
                }
            }
        }

        // Update the FoW with the newly destroyed tiles.
        gc.lg.DelayedUpdateDestroyedTilesForFoW(2.0f);
        gc.RefreshTileNodes();
    }

    void EnableThrusters()
	{
		thrusters.SetActive(true);
	}
	
	void DisableThrusters()
	{
		thrusters.SetActive(false);
	}
	
	void EndStrafeMovement()
	{
        // Flips the sign of x and z. (16, 3, 16) becomes (-16, 3, -16), so successive runs start
        // from alternate sides. The point is in world space, not relative to the struck target.
        originalPosition.transform.position = new Vector3(originalPosition.transform.position.x * -1.0f, targetElevation, originalPosition.transform.position.z * -1.0f);
		// Retargeting to the offset point keeps Update moving the ship. Once it comes within 5
		// units of this point, the point flips again.
		target = originalPosition;
	}
	
	void RotateTowardTarget()
	{
		var targetDirection = target.transform.position - transform.position;
		// At 1.2 radians per second the ship turns gradually. The 0 magnitude delta keeps the
		// forward vector's length unchanged.
		float step = strafingRotationSpeed * Time.deltaTime;
		
		Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDirection, step, 0.0f);
		transform.rotation = Quaternion.LookRotation(newDir);
	}
	
	void MoveTowardTarget()
	{
		float step = strafingSpeed * Time.deltaTime;
		// MoveTowards never overshoots, and covers at most 9 units per second.
		transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
	}
}
