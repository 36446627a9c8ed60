/*
 * Runs the enemy side of a turn-based tactical fight, along with each enemy unit's attacks and
 * animation state. EnemyTurn starts the first living enemy in gc.units that has moves left.
 * EnemyUnitTurn then opens adjacent doors, tries a class-specific special action, and otherwise
 * attacks a visible player unit or asks its Unit to pick a tile. Attacks park their inputs in
 * fields and resolve one attackEffectDelay later through CalculateEnemyDamage. Polling methods
 * re-invoke themselves until no active enemy has moves or is acting, then enemies are reset and
 * the player turn starts after a quicksave.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemyController : MonoBehaviour
{
    #region "Variables"

    // Object References
    private GameController gc;
    /// <summary>
    /// gc holds the shared unit lists, indexed by GameController.Team, plus the camera and dialogue
    /// helpers. gm supplies the game mode, score and SFX volume. Both are looked up in Start from
    /// the object named GAME_MAIN, so every method that reads them depends on Start having run.
    /// </summary>
    private GAME_MAIN gm;
    // End Object References

    private int enemyIndex;
    /// <summary>
    /// Polling interval in seconds for WaitForCurrentEnemyActions and WaitForEnemyActions. At 0.1,
    /// each check re-invokes itself about ten times a second until its condition clears.
    /// </summary>
    private float enemyActionWaitTimer = 0.1f;
    /// <summary>
    /// Length of each of the four axis rays in CheckAndOpenDoors. With tileSize 1, this reaches one
    /// tile from the unit's position.
    /// </summary>
    private float doorOpenRange = 1f;
    /// <summary>
    /// World units per tile. Tile ranges such as maxTileRange and maxMeleeTileRange are multiplied
    /// by it before being compared with Vector3 distances.
    /// </summary>
    private float tileSize = 1f;

    private GameObject doorHandlerObject;
    /// <summary>
    /// Stays null when no object named _DoorHandler exists at Start. CheckAndOpenDoors calls it
    /// only after a ray's first hit is a collider tagged Door.
    /// </summary>
    private DoorController doorController;

    /// <summary>
    /// enemyType picks the attack routine in EnemyFireOnTarget and the label in GetEnemyUnitName.
    /// Special actions key on UnitClass.className and animation keys on the skeleton object's name
    /// instead, so all three must agree for a unit to behave consistently.
    /// </summary>
    [System.Serializable]
    public enum EnemyType { Leader, Scout, Grenadier, Support, Engineer, Brute, Torgon, TorSniper, Hulk, Bruton, Amputator, Ripsaw, Sapper, Patriarch, Brainien }
    public EnemyType enemyType;

    /// <summary>
    /// Capability flags read from the acting unit's controller in EnemyUnitTurn. canRanged is
    /// tested first, so a unit with both flags takes the ranged branch, and a unit with neither
    /// flag and no special action only waits. EnemyFireOnTarget tests the flags again per type.
    /// </summary>
    public bool canMelee;
    public bool hasShield;
    public bool canRanged;

    /// <summary>
    /// Attack reach in tiles for ranged and melee lock-on, both scaled by tileSize.
    /// maxMeleeTileRange only decides whether a target is locked; the strike itself also needs the
    /// target closer than maxMeleeAttackRange.
    /// </summary>
    public int maxTileRange;
    public int maxMeleeTileRange;
    /// <summary>
    /// World-unit distance that a locked melee target must be strictly below to be struck this
    /// turn, so a target exactly 2 units away is not struck. Farther locked targets make the unit
    /// pick a tile instead.
    /// </summary>
    private float maxMeleeAttackRange = 2f;
    public int experienceGivenUponKilled;

    // Animation vars.
    public GameObject unitObject;
    public GameObject headMaterialParentObject;
    public GameObject bodyMaterialParentObject;
    /// <summary>
    /// Added to the enemy's position to form the origin of the ranged line-of-sight ray, so that
    /// ray leaves half a unit above the transform's origin. The melee ray in EnemyUnitTurn uses the
    /// bare position.
    /// </summary>
    private Vector3 unitPositionBuffer = new Vector3(0f, 0.5f, 0f);

    /// <summary>
    /// Seconds between starting an attack and resolving its damage in PerformRangedAttack or
    /// PerformMeleeAttack. Weapon effects and sound are delayed by the same amount, and
    /// DelayDeActive is scheduled 2 seconds later, at 3 seconds.
    /// </summary>
    private float attackEffectDelay = 1f;

    public AudioClip weaponFireSFX1;
    public AudioClip weaponFireSFX2;
    public AudioClip weaponFireSFX3;

    /// <summary>
    /// PlayMoveSFX and PlayHitDamageSFX each pick one of these four clips with equal chance, using
    /// Random.Range(0, 4), which returns 0 to 3.
    /// </summary>
    public AudioClip moveSFX1;
    public AudioClip moveSFX2;
    public AudioClip moveSFX3;
    public AudioClip moveSFX4;

    public AudioClip hitDamageSFX1;
    public AudioClip hitDamageSFX2;
    public AudioClip hitDamageSFX3;
    public AudioClip hitDamageSFX4;

    /// <summary>
    /// Throttle for PlayMoveSFX. It is cleared when a move sound starts and set again by
    /// ResetCanPlayMoveSFX 0.25 seconds later, so rapid move calls produce at most one sound per
    /// quarter second.
    /// </summary>
    private bool canPlayMoveSFX = true;
    /// <summary>
    /// Delay in seconds between resetting enemy units in ResetPlayerTurn and the quicksave and
    /// player-turn start in TogglePlayerTurn.
    /// </summary>
    private float resetPlayerControlsDelayTimer = 0.2f;

    /// <summary>
    /// Current animation state. Every per-skeleton handler reads it to choose a clip, and the
    /// SetAnimationStateTo* methods and invoked transitions move it through idleToCombat,
    /// firePrimaryWeapon and combatToIdle, then back to idle.
    /// </summary>
    public Unit.AnimationStateType animationState;
    /// <summary>
    /// Name of the clip last started. A handler plays a new clip only when the chosen name differs,
    /// so repeated HandleAnimationState calls in the same state do not start the clip again.
    /// </summary>
    public string lastPlayedAnimationState = string.Empty;
    private string futureAnimationState;
    /// <summary>
    /// Phase timers used by FireWeapon and the animation chain. These are starting values only:
    /// every per-skeleton handler overwrites idleToCombatTimer, primaryWeaponFireTimer and
    /// combatToIdleTimer with its skeleton's own timings each time it runs.
    /// </summary>
    private float idleToCombatTimer = 0.08f;
    private float primaryWeaponFireTimer = 0.475f;
    private float combatToIdleTimer = 1.5f;
    private float stopMuzzleFlashDelay = 0.2f;
    private float stopCasingEffectDelay = 0.25f;
    private float attackTargetDelay = 0.1f;
    private float idleDelay = 0.7f;

    /// <summary>
    /// Set at the start of EnemyUnitTurn. It is cleared when WaitForCurrentEnemyActions sees the
    /// unit finished, or at once for an inactive unit. While it is set and the unit still has
    /// moves, that poll keeps waiting.
    /// </summary>
    private bool currentEnemyUnitActing = false;
    /// <summary>
    /// Components of the unit whose turn is running, cached by EnemyUnitTurn so
    /// PerformSpecialActions can read and change them without taking arguments.
    /// </summary>
    private EnemyController currentEnemyController;
    private Unit currentEnemyUnit;
    private UnitClass currentEnemyUnitClass;

    // Weapon Related Variables.
    public int weaponDamage;
    public int weaponAccuracy; // 0-100 value, 100 = 100%
    public int weaponCritDamage;
    public int weaponCritRange; // 0-100 value, 100 = 100%
    public int weaponDamageType;
    //Weapon Enums: 0=basic, 1=kinetic, 2=thermal, 3=energy

    // Talent Related Variables
    public const int guardDamageMitigation = 1;

    // Pending attack data used by the delayed attack methods.
    private EnemyController ec;
    private EnemyType et;
    private Unit enemyUnit;
    private Unit target;

    #endregion

    // Start is called before the first frame update
    void Start()
    {
        // Both components must sit on one object named exactly GAME_MAIN; the rest of the class
        // reads gc and gm without checking them.
        gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();

        // The door handler is optional at this point; without it, doorController stays unassigned.
        doorHandlerObject = GameObject.Find("_DoorHandler");
        if (doorHandlerObject != null)
        {
            doorController = doorHandlerObject.GetComponent<DoorController>();
        }
    }

    /// <summary>
    /// Returns the display name for the monster types listed in the switch. Leader, Scout,
    /// Grenadier, Support and Engineer fall to the default case and yield an empty string.
    /// </summary>
    public string GetEnemyUnitName()
    {
        string strRet = string.Empty;

        switch (enemyType)
        {
            case EnemyType.Brute:
                strRet = "Brute";
                break;
            case EnemyType.Torgon:
                strRet = "Torgon";
                break;
            case EnemyType.TorSniper:
                strRet = "TorSniper";
                break;
            case EnemyType.Hulk:
                strRet = "Hulk";
                break;
            case EnemyType.Bruton:
                strRet = "Bruton";
                break;
            case EnemyType.Amputator:
                strRet = "Amputator";
                break;
            case EnemyType.Ripsaw:
                strRet = "Ripsaw";
                break;
            case EnemyType.Sapper:
                strRet = "Sapper";
                break;
            case EnemyType.Patriarch:
                strRet = "Patriarch";
                break;
            case EnemyType.Brainien:
                strRet = "Brainien";
                break;
            default:
                break;
        }

        return strRet;
    }

    public void EnemyAction(Unit enemyUnit)
    {
    }

    /// <summary>
    /// Returns the grid indices within Manhattan distance range of currentIndex, excluding
    /// currentIndex itself. The grid is square and stored row by row, with mazeDimension cells per
    /// row.
    /// </summary>
    public int[] GetIndicesWithinRange(int currentIndex, int range, int mazeDimension)
    {
        // Specify array size.
        int arraySize = range * (range + 1) * 2;
        // A diamond of radius r holds 2r(r+1)+1 cells, so without the centre it holds
        // range*(range+1)*2, which the loops below fill exactly. Example: range 1 gives 4 slots
        // and range 2 gives 12.
        int[] indices = new int[arraySize];

        int counter = 0;
        // rowCounter is the half-width of the current diamond row. It grows by one per row until
        // the centre row, then shrinks back to 0.
        int rowCounter = 0;

        // Start range rows before the current row and go range rows past it.
        for (int i = currentIndex - (range * mazeDimension); i <= currentIndex + (range * mazeDimension); i += mazeDimension)
        {
            // Start projecting to the left to right of the row selected.
            for(int j = -1 * rowCounter; j <= rowCounter; j++)
            {
                // If we're not on the current index align, put this index in our array (exclude self).
                if((i + j) != currentIndex)
                {
                    // Trace for currentIndex 12, range 1, mazeDimension 5: rows start at 7, 12 and
                    // 17. Row 7 has half-width 0 and adds 7, row 12 has half-width 1 and adds 11
                    // and 13, and row 17 adds 17, giving [7, 11, 13, 17].
                    indices[counter] = i + j;
                    counter++;
                }
            }

            // Adjust the rowCounter for left-right direction of next set.
            if (i < currentIndex)
            {
                // Rows above the centre widen the next row; the centre row and the rows below
                // narrow it, so the row after the centre is one narrower again.
                rowCounter++;
            }
            else
            {
                rowCounter--;
            }
        }

        // Filter out indices that fall outside of the grid.
        int[] validIndices = new int[arraySize];
        int validIndicesCounter = 0;
        // Indices before the first cell or past the last cell are dropped. With currentIndex 2,
        // range 1 and mazeDimension 5, the first row yields -3, which is discarded, leaving [1, 3,
        // 7].
        int totalGridIndices = mazeDimension * mazeDimension;
        for (int i = 0; i < arraySize; i++)
        {
            if (indices[i] >= 0 && indices[i] < totalGridIndices)
            {
                validIndices[validIndicesCounter] = indices[i];
                validIndicesCounter++;
            }
        }

        // If there is remaining space in our valid indices array, return a smaller array.
        if(validIndicesCounter != arraySize)
        {
            int[] smallerArray = new int[validIndicesCounter];

            for(int i = 0; i < validIndicesCounter; i++)
            {
                smallerArray[i] = validIndices[i];
            }

            return smallerArray;
        }
        else
        {
            return indices;
        }
    }

    public int GetClosestEnemyMeleeTargetIndex(int[] validTilesInRange, int mapIndex, Vector3 position, int currMoves)
    {
        Unit closestMarineUnit = GetClosestMarineUnit(position);

        if(closestMarineUnit == null)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Delegates pathfinding to the enemy unit's map navigator, from the enemy's current node to
    /// the target's current node.
    /// </summary>
    public TileNode[] GetPathToTargetUnit(Unit enemyUnit, Unit targetUnit)
    {
        return enemyUnit.mapnav.GetPath(enemyUnit.node, targetUnit.node);
    }

    /// <summary>
    /// Scans every player unit for the smallest straight-line distance to position. Ties keep the
    /// earlier list entry because the comparison is strict, and an empty player list returns null.
    /// </summary>
    public Unit GetClosestMarineUnit(Vector3 position)
    {
        Unit closestMarine = null;
        // Starting bound: a unit 9999.9 world units away or more is never selected, so the method
        // returns null if every player unit is that far.
        float closestDistance = 9999.9f;
        float distance;

        for(int i = 0; i < gc.units[(int)GameController.Team.Player].Count; i++)
        {
            distance = Mathf.Abs(Vector3.Distance(position, gc.units[(int)GameController.Team.Player][i].gameObject.transform.position));
            if(distance < closestDistance)
            {
                closestDistance = distance;
                closestMarine = gc.units[(int)GameController.Team.Player][i];
            }
        }

        return closestMarine;
    }

    // initializes the beginning of every enemy turn
    public void InitializeEnemyTurn()
    {
        // this resets the isMoving bool for all units
        for (int i = 0; i < gc.units[(int)GameController.Team.Enemy].Count; i++)
        {
            // Clearing isMoving up front matters because WaitForCurrentEnemyActions keeps polling
            // while the current unit's isMoving is true.
            gc.units[(int)GameController.Team.Enemy][i].isMoving = false;
        }
    }

    // goes through all unmoved enemy units (that have moves left), if count 
    // stays 0 for all enemy units then it moves to the next step
    public void EnemyTurn()
    {
        // Scans enemies in list order and starts the first one that exists, has currMoves above
        // zero and is not flagged dead. Only one unit is started per call, and a unit stays
        // eligible on later calls until its currMoves reaches 0.
        for (int i = 0; i < gc.units[(int)GameController.Team.Enemy].Count; i++)
        {
            if ((gc.units[(int)GameController.Team.Enemy][i] != null) && (gc.units[(int)GameController.Team.Enemy][i].GetComponent<Unit>().currMoves > 0) && (!gc.units[(int)GameController.Team.Enemy][i].GetComponent<Unit>().enemyIsDead))
            {
                // enemyIndex is the shared cursor into gc.units for the enemy team. EnemyUnitTurn,
                // CheckAndOpenDoors and WaitForCurrentEnemyActions all read it, so it must be set
                // before EnemyUnitTurn runs.
                enemyIndex = i;
                EnemyUnitTurn();
                WaitForCurrentEnemyActions();
                return;
            }
        }

        // No candidate remains, so control passes to the end-of-turn poll. That poll still waits
        // for any active unit whose attack has not yet landed.
        WaitForEnemyActions();
    }

    private void WaitForCurrentEnemyActions()
    {
        // Once the turn has passed to the player, this chain stops without touching any flags.
        if (gc.isPlayerTurn)
            return;

        // Keeps waiting while the unit is mid-turn with moves left, still moving, or still acting
        // on an unresolved attack. When none of these holds, it clears the acting flag and
        // isMoving; it does not start the next enemy itself.
        if ((currentEnemyUnitActing && gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().currMoves > 0) || gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().isMoving || gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().isActing)
            Invoke("WaitForCurrentEnemyActions", enemyActionWaitTimer);
        else
        {
            currentEnemyUnitActing = false;
            gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().isMoving = false;
        }
    }

    // continues to call itself until all moves for enemy units are 0
    private void WaitForEnemyActions()
    {
        // Only units active in the hierarchy count, and one still acting (an attack landing) holds
        // the hand-off like a move left. A deactivated unit cannot block it.
        int movesLeftCount = 0;
        for (int i = 0; i < gc.units[(int)GameController.Team.Enemy].Count; i++)
        {
            if (gc.units[(int)GameController.Team.Enemy][i].gameObject.activeInHierarchy)
                movesLeftCount += gc.units[(int)GameController.Team.Enemy][i].GetComponent<Unit>().currMoves + (gc.units[(int)GameController.Team.Enemy][i].isActing ? 1 : 0);
        }

        // Example: two active enemies with currMoves 0 and 1, neither acting, sum to 1, so the
        // check repeats after 0.1 seconds. Once both are 0 and neither is acting, the sum is 0 and
        // ResetPlayerTurn runs.
        if (movesLeftCount > 0)
            Invoke("WaitForEnemyActions", enemyActionWaitTimer);
        else
        {
            ResetPlayerTurn();
        }
    }

    /// <summary>
    /// Casts four rays of length doorOpenRange along the world X and Z axes and starts the door
    /// sequence for each ray whose first hit is tagged Door. A ray reports only its nearest
    /// collider, so a door behind another collider is not opened. Up to four doors can open in one
    /// call.
    /// </summary>
    private void CheckAndOpenDoors()
    {
        // Uses the unit at enemyIndex, so EnemyTurn must set the index first. The origin is the
        // transform position with no height offset.
        Vector3 origin = gc.units[(int)GameController.Team.Enemy][enemyIndex].gameObject.transform.position;
        RaycastHit hit;

        // Right.
        if (Physics.Raycast(origin, Vector3.right, out hit, doorOpenRange))
        {
            if (hit.collider.gameObject.CompareTag("Door"))
                doorController.OpenDoorSequence(hit.collider.gameObject);
        }

        // Forward.
        if (Physics.Raycast(origin, Vector3.forward, out hit, doorOpenRange))
        {
            if (hit.collider.gameObject.CompareTag("Door"))
                doorController.OpenDoorSequence(hit.collider.gameObject);
        }

        // Left.
        if (Physics.Raycast(origin, Vector3.right * -1, out hit, doorOpenRange))
        {
            if (hit.collider.gameObject.CompareTag("Door"))
                doorController.OpenDoorSequence(hit.collider.gameObject);
        }

        // Backward.
        if (Physics.Raycast(origin, Vector3.forward * -1, out hit, doorOpenRange))
        {
            if (hit.collider.gameObject.CompareTag("Door"))
                doorController.OpenDoorSequence(hit.collider.gameObject);
        }
    }

    private void EnemyUnitTurn()
    {
        // Marked as acting before anything else, so WaitForCurrentEnemyActions waits for this
        // unit's moves even if a later step returns early.
        currentEnemyUnitActing = true;

        // An inactive unit skips its whole turn through the else branch below.
        if (gc.units[(int)GameController.Team.Enemy][enemyIndex].gameObject.activeInHierarchy)
        {
            CheckAndOpenDoors();

            Unit targetUnit = null;

            // The camera follows each acting enemy unless playerDeathLock holds it in place.
            if (!gc.camMover.playerDeathLock)
            {
                gc.camMover.Follow(gc.units[(int)GameController.Team.Enemy][enemyIndex].transform);
            }

            // Cached so PerformSpecialActions works on this unit. All three components come from
            // the same GameObject at enemyIndex.
            currentEnemyController = gc.units[(int)GameController.Team.Enemy][enemyIndex].gameObject.GetComponent<EnemyController>();
            currentEnemyUnit = gc.units[(int)GameController.Team.Enemy][enemyIndex].gameObject.GetComponent<Unit>();
            currentEnemyUnitClass = gc.units[(int)GameController.Team.Enemy][enemyIndex].gameObject.GetComponent<UnitClass>();

            // Check if any character specific actions should be performed instead of a normal attack or move.
            if (!PerformSpecialActions())
            {
                // A special action ends the turn itself and calls EnemyTurn; only when none fires
                // does the unit attack or move.
                if (currentEnemyController.canRanged)
                {
                    // Lock-on takes the first player unit in list order that is alive, within
                    // maxTileRange*tileSize world units and in line of sight, not the nearest one.
                    // Setting i to Count ends the loop at that first match.
                    bool enemyLockedOnTarget = false;

                    for (int i = 0; i < gc.units[(int)GameController.Team.Player].Count; i++)
                    {
                        // The bare Unity object test skips destroyed or missing entries before
                        // playerUnitIsDead is read.
                        if (gc.units[(int)GameController.Team.Player][i] && !gc.units[(int)GameController.Team.Player][i].playerUnitIsDead)
                        {
                            float distance = Mathf.Abs(Vector3.Distance(currentEnemyController.gameObject.transform.position, gc.units[(int)GameController.Team.Player][i].gameObject.transform.position));
                            RaycastHit hit;
                            // Range is in tiles, converted with tileSize (one world unit a tile): maxTileRange 5 means 5
                            // world units. The ray starts unitPositionBuffer (0.5 up) above the
                            // enemy's position, and the target only counts if the first thing hit
                            // is tagged "Player", so cover blocks the shot.
                            if (distance <= currentEnemyController.maxTileRange * tileSize && Physics.Raycast(currentEnemyController.gameObject.transform.position + unitPositionBuffer, gc.units[(int)GameController.Team.Player][i].gameObject.transform.position - currentEnemyController.gameObject.transform.position, out hit, 200) && hit.collider.gameObject.CompareTag("Player"))
                            {
                                targetUnit = gc.units[(int)GameController.Team.Player][i];
                                enemyLockedOnTarget = true;
                                i = gc.units[(int)GameController.Team.Player].Count;
                            }
                        }
                    }

                    // On lock, the enemy turns to face the target, starts the delayed attack,
                    // spends all remaining moves and at once looks for the next enemy. The damage
                    // itself lands later, while isActing is set.
                    if (enemyLockedOnTarget)
                    {
                        gc.units[(int)GameController.Team.Enemy][enemyIndex].transform.rotation = Quaternion.LookRotation(targetUnit.gameObject.transform.position - gc.units[(int)GameController.Team.Enemy][enemyIndex].transform.position);
                        currentEnemyController.EnemyFireOnTarget(gc.units[(int)GameController.Team.Enemy][enemyIndex], targetUnit);
                        gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().currMoves = 0;
                        EnemyTurn();
                    }
                    else
                    {
                        // With no visible target in range, the unit's own Unit component chooses a
                        // move tile. The wait below then holds while the unit is moving or still
                        // has moves.
                        gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().SelectEnemyMoveTile();
                    }
                }
                else if (currentEnemyController.canMelee)
                {
                    // distance is declared outside the loop, and the loop stops at the first
                    // locked target. After a lock it therefore holds that target's distance for
                    // the maxMeleeAttackRange test below.
                    bool enemyLockedOnTarget = false;
                    float distance = 9999.9f;

                    for (int i = 0; i < gc.units[(int)GameController.Team.Player].Count; i++)
                    {
                        if (gc.units[(int)GameController.Team.Player][i] && !gc.units[(int)GameController.Team.Player][i].playerUnitIsDead)
                        {
                            distance = Mathf.Abs(Vector3.Distance(currentEnemyController.gameObject.transform.position, gc.units[(int)GameController.Team.Player][i].gameObject.transform.position));
                            RaycastHit hit;
                            // Unlike the ranged check, this ray starts at the enemy's bare
                            // position without unitPositionBuffer. The target still has to be the
                            // first collider hit and be tagged Player.
                            if (distance <= currentEnemyController.maxMeleeTileRange * tileSize && Physics.Raycast(currentEnemyController.gameObject.transform.position, gc.units[(int)GameController.Team.Player][i].gameObject.transform.position - currentEnemyController.gameObject.transform.position, out hit, 200) && hit.collider.gameObject.CompareTag("Player"))
                            {
                                targetUnit = gc.units[(int)GameController.Team.Player][i];
                                enemyLockedOnTarget = true;
                                i = gc.units[(int)GameController.Team.Player].Count;
                            }
                        }
                    }

                    if (enemyLockedOnTarget)
                    {
                        // Example: maxMeleeTileRange 3 locks a target 2.5 units away, but 2.5 is
                        // not below 2, so the unit picks a tile instead of striking.
                        if (distance < maxMeleeAttackRange)
                        {
                            gc.units[(int)GameController.Team.Enemy][enemyIndex].transform.rotation = Quaternion.LookRotation(targetUnit.gameObject.transform.position - gc.units[(int)GameController.Team.Enemy][enemyIndex].transform.position);
                            currentEnemyController.EnemyFireOnTarget(gc.units[(int)GameController.Team.Enemy][enemyIndex], targetUnit);
                            gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().currMoves = 0;
                            EnemyTurn();
                        }
                        else if (gm.gameMode == GAME_MAIN.GameMode.Easy || gm.gameMode == GAME_MAIN.GameMode.Normal)
                        {
                            // On Easy or Normal, a locked but distant target makes the unit pick
                            // an ordinary move tile. In every other mode it picks a melee tile
                            // instead.
                            gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().SelectEnemyMoveTile();
                        }
                        else
                        {
                            gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().SelectEnemyMeleeTile();
                        }
                    }
                    else
                    {
                        // With no target in melee reach and sight, the unit seeks a melee tile in
                        // every mode.
                        gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().SelectEnemyMeleeTile();
                    }
                }

                // Polls until this unit has finished moving or acting. After an attack it runs
                // once the EnemyTurn call above has returned.
                WaitForCurrentEnemyActions();
            }
        }
        else
        {
            // Disabled unit, end its turn and advance to next enemy UNIT.
            gc.units[(int)GameController.Team.Enemy][enemyIndex].GetComponent<Unit>().currMoves = 0;
            // With currMoves and the acting flag cleared, the wait below ends on its first check,
            // and EnemyTurn skips this unit from now on.
            currentEnemyUnitActing = false;
            WaitForCurrentEnemyActions();
        }
    }

    private void EnemyFireOnTarget(Unit enemyUnit, Unit target)
    {
        // Routes the attack by enemyType. Amputator and Ripsaw strike through MeleeAttackTarget
        // when canMelee is set; the other listed types shoot through RangeAttackTarget when
        // canRanged is set. Any other type, or a listed type whose flag is off, starts no attack,
        // so isActing stays unset.
        EnemyController cc = enemyUnit.gameObject.GetComponent<EnemyController>();

        switch (enemyUnit.gameObject.GetComponent<EnemyController>().enemyType)
        {
            case EnemyController.EnemyType.Brute:
                if (cc.canRanged)
                    RangeAttackTarget(cc, EnemyController.EnemyType.Brute, enemyUnit, target);
                break;
            case EnemyController.EnemyType.Bruton:
                if (cc.canRanged)
                    RangeAttackTarget(cc, EnemyController.EnemyType.Bruton, enemyUnit, target);
                break;
            case EnemyController.EnemyType.Hulk:
                if (cc.canRanged)
                    RangeAttackTarget(cc, EnemyController.EnemyType.Hulk, enemyUnit, target);
                break;
            case EnemyController.EnemyType.Torgon:
                if (cc.canRanged)
                    RangeAttackTarget(cc, EnemyController.EnemyType.Torgon, enemyUnit, target);
                break;
            case EnemyController.EnemyType.TorSniper:
                if (cc.canRanged)
                    RangeAttackTarget(cc, EnemyController.EnemyType.TorSniper, enemyUnit, target);
                break;
            case EnemyController.EnemyType.Sapper:
                if (cc.canRanged)
                    RangeAttackTarget(cc, EnemyController.EnemyType.Sapper, enemyUnit, target);
                break;
            case EnemyController.EnemyType.Amputator:
                if (cc.canMelee)
                    MeleeAttackTarget(cc, EnemyController.EnemyType.Amputator, enemyUnit, target);
                break;
            case EnemyController.EnemyType.Ripsaw:
                if (cc.canMelee)
                    MeleeAttackTarget(cc, EnemyController.EnemyType.Ripsaw, enemyUnit, target);
                break;
            case EnemyController.EnemyType.Patriarch:
                if (cc.canRanged)
                    RangeAttackTarget(cc, EnemyController.EnemyType.Patriarch, enemyUnit, target);
                break;
            case EnemyController.EnemyType.Brainien:
                if (cc.canRanged)
                    RangeAttackTarget(cc, EnemyController.EnemyType.Brainien, enemyUnit, target);
                break;
            default:
                break;
        }
    }

    private bool PerformSpecialActions()
    {
        // Dispatches on UnitClass.className rather than enemyType. A special action that fires
        // replaces the unit's normal attack or move: it zeroes currMoves, refreshes the overlay,
        // shows dialogue and calls EnemyTurn. It then returns true, so EnemyUnitTurn skips its own
        // branch and wait.
        bool actionPerformed = false;

        switch(currentEnemyUnitClass.className)
        {
            case "Brainien":
                // Random.Range with int bounds returns 0 to 99, so <= 20 matches 21 values. A
                // damaged Brainien therefore heals fully on about 21% of its turns, and never when
                // already at full health.
                if(currentEnemyUnit.health < currentEnemyUnitClass.maximumHealth && Random.Range(0,100) <= 20)
                {
                    // Heal enemy up to full health and end this enemy's turn. Do a character dialogue message.
                    currentEnemyUnit.health = currentEnemyUnitClass.maximumHealth;
                    currentEnemyUnit.currMoves = 0;
                    currentEnemyUnit.UpdateUnitInfoOverlay();
                    gc.dm.UpdateDialogue(currentEnemyUnit.gameObject.transform, "Brainien heals itself!", true, false);
                    EnemyTurn();
                    actionPerformed = true;
                }
                break;
            case "Torgon":
                // 0 to 10 inclusive is 11 of 100 values, about an 11% chance per turn that the
                // Torgon spends its turn without attacking.
                if(Random.Range(0,100) <= 10)
                {
                    // Wasted ranged attack against player and end this enemy's turn. Do a character dialogue message.
                    currentEnemyUnit.currMoves = 0;
                    currentEnemyUnit.UpdateUnitInfoOverlay();
                    gc.dm.UpdateDialogue(currentEnemyUnit.gameObject.transform, "Torgon clears jammed weapon!", true, false);
                    EnemyTurn();
                    actionPerformed = true;
                }
                break;
            case "TorSniper":
                // 16 of 100 values pass, about a 16% chance per turn that the sniper spends its
                // turn without firing.
                if(Random.Range(0,100) <= 15)
                {
                    // Wasted ranged attack against player and end this enemy's turn. Do character dialogue message.
                    currentEnemyUnit.currMoves = 0;
                    currentEnemyUnit.UpdateUnitInfoOverlay();
                    gc.dm.UpdateDialogue(currentEnemyUnit.gameObject.transform, "Tor Sniper takes aim!", true, false);
                    EnemyTurn();
                    actionPerformed = true;
                }
                break;
            case "Bruton":
                // About an 11% chance per turn. ModArmor(4) on the unit's UnitClass is applied,
                // and the turn ends without an attack.
                if(Random.Range(0,100) <= 10)
                {
                    // Increase Armor Piercing Damage Mitigation temporarily.
                    currentEnemyUnitClass.ModArmor(4);
                    currentEnemyUnit.currMoves = 0;
                    currentEnemyUnit.UpdateUnitInfoOverlay();
                    gc.dm.UpdateDialogue(currentEnemyUnit.gameObject.transform, "Bruton armors up!", true, false);
                    EnemyTurn();
                    actionPerformed = true;
                }
                break;
            case "Sapper":
                // Check player units near current units. If they're almost about to attack me (within 3 ft.) then trigger an exploding targeting event ignoring aiming system.
                float triggerShipExplosionRange = 3f;
                // Unlike the other classes, this one is not random: any player unit within 3 world
                // units triggers it. The loop condition stops at the first match.
                bool playerUnitsNearby = false;

                for(int i=0;i<gc.units[(int)GameController.Team.Player].Count && !playerUnitsNearby;i++)
                {
                    if (Mathf.Abs(Vector3.Distance(gc.units[(int)GameController.Team.Player][i].gameObject.transform.position, currentEnemyUnit.gameObject.transform.position)) <= triggerShipExplosionRange)
                    {
                        playerUnitsNearby = true;
                    }
                }

                if (playerUnitsNearby)
                {
                    // Trigger ship explosion event with enemy unit as attacking instead of player unit.
                    ShipTargeting st = GameObject.Find("_ShipTargetingObject").GetComponent<ShipTargeting>();

                    // The ship explosion is aimed at the Sapper's own GameObject. An object named
                    // _ShipTargetingObject with a ShipTargeting component must exist when this
                    // fires.
                    st.TargetedExplosion(currentEnemyUnit.gameObject);
                    currentEnemyUnit.currMoves = 0;
                    currentEnemyUnit.UpdateUnitInfoOverlay();
                    gc.dm.UpdateDialogue(currentEnemyUnit.gameObject.transform, "Sapper cackles maniacally!", true, false);
                    EnemyTurn();
                    actionPerformed = true;
                }
                break;
            default:
                break;
        }

        return actionPerformed;
    }

    /// <summary>
    /// Returns -1 for a miss and otherwise a value of 0 or more, so callers can tell a miss from a
    /// fully absorbed hit. Talent values come from the target's modifier array, indexed by
    /// TalentClass.Modifiers.
    /// </summary>
    private int CalculateEnemyDamage(bool isRangedAttack, EnemyController ec, EnemyController.EnemyType et, Unit enemyUnit, Unit target)
    {
        // Talent
        int[] modifiers = TalentManager.GetTalentModifiers(target);
        int heroicMove = modifiers[(int)TalentClass.Modifiers.HeroicMove];
        int plating = modifiers[(int)TalentClass.Modifiers.Plating];
        int hardenedPlating = modifiers[(int)TalentClass.Modifiers.HardenedPlating];
        int critImmunity = modifiers[(int)TalentClass.Modifiers.CritImmunity];
        int thermalResistance = modifiers[(int)TalentClass.Modifiers.ThermalResistance];
        int wiredReflexesEvasion = modifiers[(int)TalentClass.Modifiers.Evasion];
        int redoubt = modifiers[(int)TalentClass.Modifiers.Redoubt];

        // Talents
        // Heroic Move will force all enemy damage to be 0.
        if (heroicMove != 0)
            return 0;

        // Check if this unit has evasion from Wired Reflexes. Only for ranged attacks.
        if (wiredReflexesEvasion != 0 && isRangedAttack)
        {
            // Evasion is a percent chance, tested as Random.Range(0, 100) <= value, so evasion 25
            // dodges on 26 of 100 rolls. A dodge returns 0, not -1, so callers treat it as a
            // zero-damage hit rather than a miss.
            if (Random.Range(0, 100) <= wiredReflexesEvasion)
            {
                target.TriggerMarineCustomDialogue(target.gameObject, "Wired Reflexes avoided the attack!", true);
                return 0;
            }
        }

        // The hit roll works the same way: weaponAccuracy 70 hits on 71 of 100 rolls, 100 always
        // hits, and 0 still hits on a roll of 0. weaponCritRange uses the same inclusive roll.
        int damage = ec.weaponDamage;
        if (Random.Range(0, 100) <= ec.weaponAccuracy)
        {
            // Check if this attack is a crit.
            if (Random.Range(0, 100) <= ec.weaponCritRange)
                damage += ec.weaponCritDamage;

            // Check armor rating and reduce.
            damage -= target.gameObject.GetComponent<UnitClass>().armorRating;
            // Reductions stack in this order: armor rating, one more for a commander, thermal
            // resistance (whatever the damage type), hardened plating, plating on a one-in-five
            // roll, then crit immunity for types 1 to 3. Example: 5 plus a crit of 3 is 8; armor 2
            // leaves 6; commander 5; thermal 1 leaves 4; plating 1 leaves 3; kinetic with
            // critImmunity 1 leaves 2.
            if (target.gameObject.GetComponent<UnitClass>().isCommander)
                damage--;

            // Talent Damage Mitigation
            if (thermalResistance != 0)
                damage -= thermalResistance;

            // Bonus Weapon/Item Mitigation
            damage -= hardenedPlating;

            // Check armor integrity damage reduction.
            if (Random.Range(0, 5) < 1)
            {
                // Random.Range(0, 5) returns 0 to 4, so < 1 applies plating on one roll in five.
                damage -= plating;
            }

            // Kinetic, thermal and energy weapons are reduced by crit immunity.
            if (ec.weaponDamageType == 1 || ec.weaponDamageType == 2 || ec.weaponDamageType == 3)
                damage -= critImmunity;

            // Check if target is in guard and negate one instance of damage, or 1 + redoubt damage if redoubt > 0.
            if (target.isGuarding && damage > 0)
            {
                // Guard applies only while damage is still positive at this point. With redoubt 1,
                // a guarding target removes 2, taking the example's 2 down to 0.
                if(redoubt != 0)
                {
                    damage -= (guardDamageMitigation + redoubt);
                }
                else
                {
                    damage -= guardDamageMitigation;
                }
            }
        }
        else
        {
            // Miss: -1 sends the attack methods to their miss branch.
            return -1;
        }

        // Final floor. Full mitigation leaves 0 here, and 0
        // also triggers the no-damage unlock below.
        if (damage < 0)
            damage = 0;

        // Only a hit that mitigation floors to 0 reaches this unlock; misses, dodges and Heroic
        // Move return earlier. An object named _DeveloperConsole with SteamScript must exist
        // whenever a hit is fully absorbed.
        if(damage == 0)
        {
            GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockTakeNoDamage();
        }

        return damage;
    }

    // Ranged Attack Function.
    private void RangeAttackTarget(EnemyController ec, EnemyController.EnemyType et, Unit enemyUnit, Unit target)
    {
        // isActing is set before the delay, so both wait polls hold until the hit has been
        // resolved.
        enemyUnit.isActing = true;
        // Invoke cannot pass arguments, so the pending attack is parked in fields and read back by
        // PerformRangedAttack one attackEffectDelay later. They are the attacker's own controller's,
        // so attacks by several enemies in one pass do not overwrite each other.
        this.ec = ec;
        this.et = et;
        this.enemyUnit = enemyUnit;
        this.target = target;
        // Timeline with attackEffectDelay 1: damage, weapon effects and sound at 1 second, and
        // DelayDeActive at 3 seconds. The animation starts now at idleToCombat, and the attack
        // step is reported to gc straight away.
        Invoke("PerformRangedAttack", attackEffectDelay);
        enemyUnit.DelayPlayWeaponFX(attackEffectDelay);
        enemyUnit.DelayPlayPrimaryWeaponSFX(attackEffectDelay);
        enemyUnit.DelayDeActive(attackEffectDelay + 2f);
        ec.SetAnimationStateToIdleToCombat();
        ec.HandleAnimationState();
        gc.HandleEnemyAttackStep(this);
    }

    /// <summary>
    /// Reads the parked fields, so it must run only through the Invoke scheduled by
    /// RangeAttackTarget. A negative result is a miss and only shows miss dialogue; anything else,
    /// including 0, counts as a hit.
    /// </summary>
    private void PerformRangedAttack()
    {
        int damage = CalculateEnemyDamage(true, ec, et, enemyUnit, target);

        // Check if this attack will miss.
        if (damage < 0)
        {
            target.TriggerMarineMissDialogue(target.gameObject, this.ec.weaponDamageType);
        }
        else
        {
            // Trigger damage for the Marine.
            // WILLPOWER ONLY DAMAGE REDUCTION BEGIN
            UnitClass uc = target.gameObject.GetComponent<UnitClass>();
            // When the target's will has triggered, the hit is reduced to 0, yet the armor loss
            // and meatshield gain below still apply because the hit branch continues.
            if (uc.willTriggered)
            {
                damage = 0;
                if (uc.willTriggered)
                    target.TriggerWillDamageReductionDialogue(damage);
            }
            // WILLPOWER ONLY DAMAGE REDUCTION END
            target.TriggerMarineDamageDialogue(damage, ec.weaponDamageType);
            // Every hit, even one of 0 damage, takes one point of armor from the target's
            // UnitClass before health changes.
            target.gameObject.GetComponent<UnitClass>().ModArmor(-1);
            target.ModHealth(-1 * damage);
            // Example: health 3 and damage 5 leave -2, so SetHealth(0) clamps it before the death
            // is credited to the attacking enemy unit. A surviving target instead gains 1
            // meatshield.
            if (target.health <= 0)
            {
                // Unit is dead, disable unit.
                target.SetHealth(0);
                target.TriggerDeath(enemyUnit);
            }
            else
            {
                // Unit was hit and still alive.
                target.gameObject.GetComponent<UnitClass>().IncreaseMeatshield(1);
            }
        }
    }

    // Melee Attack Function.
    // RANGED AND MELEE ATTACK FUNCTION USE A DELAY NOW. THEY WILL START THEIR ANIMATION AND THEN CALL A METHOD THAT PERFORMS HIT CALCS.
    private void MeleeAttackTarget(EnemyController ec, EnemyController.EnemyType et, Unit enemyUnit, Unit target)
    {
        // Parks the attack the same way as RangeAttackTarget, but plays no weapon effects and does
        // not report to gc. Damage resolves one attackEffectDelay later in PerformMeleeAttack.
        enemyUnit.isActing = true;
        this.ec = ec;
        this.et = et;
        this.enemyUnit = enemyUnit;
        this.target = target;
        Invoke("PerformMeleeAttack", attackEffectDelay);
        enemyUnit.DelayPlayPrimaryWeaponSFX(attackEffectDelay);
        enemyUnit.DelayDeActive(attackEffectDelay + 2f);
        ec.SetAnimationStateToIdleToCombat();
        ec.HandleAnimationState();
    }

    private void PerformMeleeAttack()
    {
        // Mirrors PerformRangedAttack, except CalculateEnemyDamage is told this is not a ranged
        // attack, so Wired Reflexes evasion never applies to melee.
        int damage = CalculateEnemyDamage(false, ec, et, enemyUnit, target);

        // Check if this attack will miss.
        if (damage < 0)
        {
            target.TriggerMarineMissDialogue(target.gameObject, this.ec.weaponDamageType);
        }
        else
        {
            // Trigger damage for the Marine.
            // WILLPOWER ONLY DAMAGE REDUCTION BEGIN
            UnitClass uc = target.gameObject.GetComponent<UnitClass>();
            if (uc.willTriggered)
            {
                damage = 0;
                if (uc.willTriggered)
                    target.TriggerWillDamageReductionDialogue(damage);
            }
            // WILLPOWER ONLY DAMAGE REDUCTION END
            target.TriggerMarineDamageDialogue(damage, ec.weaponDamageType);
            target.gameObject.GetComponent<UnitClass>().ModArmor(-1);
            target.ModHealth(-1 * damage);
            if (target.health <= 0)
            {
                // Unit is dead, disable unit.
                target.SetHealth(0);
                target.TriggerDeath(enemyUnit);
            }
            else
            {
                // Unit was hit and still alive.
                target.gameObject.GetComponent<UnitClass>().IncreaseMeatshield(1);
            }
        }
    }

    // initializes the beginning of the player turn
    private void ResetPlayerTurn()
    {
        // Rewinds the shared cursor to the first enemy before units are reset.
        enemyIndex = 0;

        // Each enemy unit is reset before the delayed player-turn start, so the quicksave in
        // TogglePlayerTurn sees the reset units.
        for (int i = 0; i < gc.units[(int)GameController.Team.Enemy].Count; i++)
            gc.units[(int)GameController.Team.Enemy][i].GetComponent<Unit>().Reset();

        Invoke("TogglePlayerTurn", resetPlayerControlsDelayTimer);
    }

    private void TogglePlayerTurn()
    {
        // Perform quicksave here after some delay of updating state variables for units.
        GameObject sg = GameObject.Find("_SaveManager");
        SaveManager sm = sg.GetComponent<SaveManager>();

        // No quicksave is made once the mission end is set, but the player turn still starts. An
        // object named _SaveManager with a SaveManager component must exist.
        if (!gc.missionEndSet)
        {
            sm.SaveGameFromTacticalField();
        }

        gc.StartPlayerTurn();
    }

    // Attempts to run animation & SFX for firing weapon or doing melee, then calls AttackTarget to run 
    // hit calculations.
    public void FireWeapon(Unit target)
    {
        // A null target does nothing, and so does any call while the unit is neither idle nor
        // turning in place. This keeps a second volley from overlapping one already in progress.
        if (target == null)
        {
            return;
        }

        if (animationState != Unit.AnimationStateType.idle && animationState != Unit.AnimationStateType.turnInPlace)
        {
            return;
        }

        // Effects are timed from idleToCombatTimer. At its initial 0.08, sound, flash and casing
        // start at 0.08 seconds, AttackTarget runs at 0.18, the flash stops at 0.28 and the casing
        // at 0.33. After any animation handler has run the timer is 0, giving 0, 0.1, 0.2 and 0.25
        // seconds.
        animationState = Unit.AnimationStateType.idleToCombat;

        Invoke("PlayPrimaryWeaponSFX", idleToCombatTimer);
        Invoke("PlayMuzzleFlash", idleToCombatTimer);
        Invoke("StopMuzzleFlash", idleToCombatTimer + stopMuzzleFlashDelay);
        Invoke("PlayCasingEject", idleToCombatTimer);
        Invoke("StopCasingEject", idleToCombatTimer + stopCasingEffectDelay);
        Invoke("AttackTarget", idleToCombatTimer + attackTargetDelay);
    }

    public void PlayMoveSFX()
    {
        if (canPlayMoveSFX)
        {
            // PreTriggerSFX runs on the unit before each move sound, which plays at the game's SFX
            // volume.
            this.gameObject.GetComponent<Unit>().PreTriggerSFX();
            canPlayMoveSFX = false;
            switch (Random.Range(0, 4))
            {
                case 0:
                    GetComponent<AudioSource>().PlayOneShot(moveSFX1, gm.GetSFXVolume());
                    break;
                case 1:
                    GetComponent<AudioSource>().PlayOneShot(moveSFX2, gm.GetSFXVolume());
                    break;
                case 2:
                    GetComponent<AudioSource>().PlayOneShot(moveSFX3, gm.GetSFXVolume());
                    break;
                case 3:
                    GetComponent<AudioSource>().PlayOneShot(moveSFX4, gm.GetSFXVolume());
                    break;
            }
            Invoke("ResetCanPlayMoveSFX", 0.25f);
        }
    }

    // Can be called from a variety of damage scenarios to play a short damage sound.
    public void PlayHitDamageSFX()
    {
        // No throttle here, unlike PlayMoveSFX: every call plays one of the four hit clips.
        this.gameObject.GetComponent<Unit>().PreTriggerSFX();
        switch (Random.Range(0, 4))
        {
            case 0:
                GetComponent<AudioSource>().PlayOneShot(hitDamageSFX1, gm.GetSFXVolume());
                break;
            case 1:
                GetComponent<AudioSource>().PlayOneShot(hitDamageSFX2, gm.GetSFXVolume());
                break;
            case 2:
                GetComponent<AudioSource>().PlayOneShot(hitDamageSFX3, gm.GetSFXVolume());
                break;
            case 3:
                GetComponent<AudioSource>().PlayOneShot(hitDamageSFX4, gm.GetSFXVolume());
                break;
        }
    }

    public void ResetCanPlayMoveSFX()
    {
        canPlayMoveSFX = true;
    }

    public void HandleAnimationState()
    {
        // Dispatch is by the GameObject name of unitObject, so a renamed skeleton object gets no
        // animation. Unknown names and a null unitObject do nothing. Bruton has its own handler
        // even though it plays Brute clips.
        if (unitObject != null)
        {
            switch (unitObject.name)
            {
                case "Brute_Skeleton":
                    HandleBruteAnimationState();
                    break;
                case "Torgon_Grunt_Skeleton":
                    HandleTorgonGruntAnimationState();
                    break;
                case "Torgon_Sniper_Skeleton":
                    HandleTorgonSniperAnimationState();
                    break;
                case "Hulk_Skeleton":
                    HandleHulkAnimationState();
                    break;
                case "Bruton_Skeleton":
                    HandleBrutonAnimationState();
                    break;
                case "Amputator_Skeleton":
                    HandleAmputatorAnimationState();
                    break;
                case "Ripsaw_Skeleton":
                    HandleRipsawAnimationState();
                    break;
                case "Torgon_Sapper_Skeleton":
                    HandleSapperAnimationState();
                    break;
                case "Patriarch_Skeleton":
                    HandlePatriarchAnimationState();
                    break;
                case "Brainien_Skeleton":
                    HandleBrainienAnimationState();
                    break;
                default:
                    break;
            }
        }
    }

    public void SetUnitDeath()
    {
        // Setting enemyIsDead first makes every handler pick the death clip, and makes EnemyTurn
        // skip this unit from then on.
        this.GetComponent<Unit>().enemyIsDead = true;
        animationState = Unit.AnimationStateType.death;
        HandleAnimationState();
    }

    private void HandleBruteAnimationState()
    {
        if (unitObject != null)
        {
            // Each handler first loads its skeleton's phase timings and clears
            // futureAnimationState; here firing lasts 2 seconds and the return to idle takes 4. A
            // state without a case leaves the name empty, and an empty name plays nothing.
            idleToCombatTimer = 0f;
            primaryWeaponFireTimer = 2f;
            combatToIdleTimer = 4f;
            futureAnimationState = string.Empty;
            // A dead unit plays its death clip whatever animationState says, and no timed
            // transition is scheduled, which ends the chain.
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                futureAnimationState = "Brute_Death_01";
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "Brute_Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "Brute_WalkLoop";
                        break;
                    case Unit.AnimationStateType.hit:
                        futureAnimationState = "Brute_HitReaction_01";
                        break;
                    case Unit.AnimationStateType.death:
                        futureAnimationState = "Brute_Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        futureAnimationState = "Brute_Idle_01";
                        // Chain step: with idleToCombatTimer at 0, the state becomes
                        // firePrimaryWeapon and the handler runs again. Both calls are scheduled
                        // with the same delay.
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        futureAnimationState = "Brute_ShieldBash";
                        // After primaryWeaponFireTimer the state moves to combatToIdle.
                        // SetAnimationStateToCombatToIdle also runs the handler itself, besides
                        // the separate HandleAnimationState invoked here.
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "Brute_Idle_01";
                        // After combatToIdleTimer the state returns to idle, unless the unit has
                        // died meanwhile. idleToCombat and combatToIdle both map to Brute_Idle_01,
                        // so those steps start no new clip when idle was already the last one
                        // played.
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            // Play with StopAll happens only when the chosen clip differs from
            // lastPlayedAnimationState.
            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    public void ReturnToIdleAnimationState()
    {
        // Death is never overridden here, so a unit killed during its attack chain stays dead when
        // the chain's last timer fires.
        if (animationState != Unit.AnimationStateType.death)
        {
            animationState = Unit.AnimationStateType.idle;
        }
        HandleAnimationState();
    }

    private void HandleTorgonGruntAnimationState()
    {
        if (unitObject != null)
        {
            idleToCombatTimer = 0f;
            // Torgon timings are longer than the others: 3.667 seconds of firing and 5.5 before
            // the return to idle.
            primaryWeaponFireTimer = 3.667f;
            combatToIdleTimer = 5.500f;
            futureAnimationState = string.Empty;
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                futureAnimationState = "TGrunt_Death_01";

                // Immediately play the death animation.
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
                return;
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "TGrunt_Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "TGrunt_Walk_01_loop";
                        break;
                    case Unit.AnimationStateType.hit:
                        futureAnimationState = "TGrunt_HitReaction_01";
                        break;
                    case Unit.AnimationStateType.death:
                        futureAnimationState = "TGrunt_Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        futureAnimationState = "TGrunt_Idle_01";
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        futureAnimationState = "TGrunt_FireWeapon_01";
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "TGrunt_Idle_01";
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    private void HandleTorgonSniperAnimationState()
    {
        if (unitObject != null)
        {
            idleToCombatTimer = 0f;
            primaryWeaponFireTimer = 3.667f;
            combatToIdleTimer = 5.500f;
            futureAnimationState = string.Empty;
            // Same timings and clips pattern as the grunt handler, but here death goes through the
            // shared lastPlayedAnimationState check at the end.
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                futureAnimationState = "TSniper_Death_01";
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "TSniper_Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "TSniper_Walk_01_loop";
                        break;
                    case Unit.AnimationStateType.hit:
                        futureAnimationState = "TSniper_HitReaction_01";
                        break;
                    case Unit.AnimationStateType.death:
                        futureAnimationState = "TSniper_Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        futureAnimationState = "TSniper_Idle_01";
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        futureAnimationState = "TSniper_FireWeapon_01";
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "TSniper_Idle_01";
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    private void HandleHulkAnimationState()
    {
        if (unitObject != null)
        {
            idleToCombatTimer = 0f;
            primaryWeaponFireTimer = 2f;
            combatToIdleTimer = 4f;
            futureAnimationState = string.Empty;
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                futureAnimationState = "Death_01";
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "Walk_01";
                        break;
                    case Unit.AnimationStateType.hit:
                        futureAnimationState = "HitReaction_01";
                        break;
                    case Unit.AnimationStateType.death:
                        futureAnimationState = "Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        // Hulk clips have no prefix, and its combat phases use their own
                        // transition clips, so each step of the attack chain plays a different
                        // clip from the one before.
                        futureAnimationState = "IdleToFlame";
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        futureAnimationState = "FlameThrowerLoop";
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "FlameToIdle";
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    private void HandleBrutonAnimationState()
    {
        if (unitObject != null)
        {
            idleToCombatTimer = 0f;
            primaryWeaponFireTimer = 2f;
            combatToIdleTimer = 4f;
            futureAnimationState = string.Empty;
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                // Bruton reuses the Brute clip names and timings in full.
                futureAnimationState = "Brute_Death_01";
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "Brute_Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "Brute_WalkLoop";
                        break;
                    case Unit.AnimationStateType.hit:
                        futureAnimationState = "Brute_HitReaction_01";
                        break;
                    case Unit.AnimationStateType.death:
                        futureAnimationState = "Brute_Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        futureAnimationState = "Brute_Idle_01";
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        futureAnimationState = "Brute_ShieldBash";
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "Brute_Idle_01";
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    private void HandleAmputatorAnimationState()
    {
        if (unitObject != null)
        {
            idleToCombatTimer = 0f;
            primaryWeaponFireTimer = 2f;
            combatToIdleTimer = 4f;
            futureAnimationState = string.Empty;
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                futureAnimationState = "Amputator_Death_01";
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "Amputator_Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "Amputator_WalkLoop";
                        break;
                    case Unit.AnimationStateType.hit:
                        futureAnimationState = "Amputator_HitReaction_01";
                        break;
                    case Unit.AnimationStateType.death:
                        futureAnimationState = "Amputator_Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        futureAnimationState = "Amputator_Idle_01";
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        // Random.Range(1, 4) returns 1 to 3, giving Amputator_Attack_01, _02 or
                        // _03 at random.
                        int attackChoice = Random.Range(1, 4);
                        futureAnimationState = "Amputator_Attack_0" + attackChoice.ToString();
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "Amputator_Idle_01";
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    private void HandleRipsawAnimationState()
    {
        if (unitObject != null)
        {
            idleToCombatTimer = 0f;
            primaryWeaponFireTimer = 2f;
            combatToIdleTimer = 4f;
            futureAnimationState = string.Empty;
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                futureAnimationState = "Ripsaw_Death_01";
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "Ripsaw_Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "Ripsaw_WalkLoop";
                        break;
                    case Unit.AnimationStateType.hit:
                        futureAnimationState = "Ripsaw_HitReaction_01";
                        break;
                    case Unit.AnimationStateType.death:
                        Debug.Log("Ripsaw death animation!");
                        futureAnimationState = "Ripsaw_Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        futureAnimationState = "Ripsaw_Idle_01";
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        // attackChoice is fixed at 1, so the clip is always Ripsaw_Attack_01.
                        int attackChoice = 1;
                        futureAnimationState = "Ripsaw_Attack_0" + attackChoice.ToString();
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "Ripsaw_Idle_01";
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                // Ripsaw plays through the Animation component on the first Transform returned by
                // GetComponentsInChildren on unitObject.
                Transform[] childArray = this.unitObject.GetComponentsInChildren<Transform>();
                childArray[0].gameObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    private void HandleSapperAnimationState()
    {
        if (unitObject != null)
        {
            idleToCombatTimer = 0f;
            primaryWeaponFireTimer = 2f;
            combatToIdleTimer = 4f;
            futureAnimationState = string.Empty;
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                futureAnimationState = "TSapper_Death_01";
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "TSapper_Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "TSapper_Walk_01_loop";
                        break;
                    case Unit.AnimationStateType.hit:
                        futureAnimationState = "TSapper_HitReaction_01";
                        break;
                    case Unit.AnimationStateType.death:
                        futureAnimationState = "TSapper_Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        futureAnimationState = "TSapper_Idle_01";
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        // Fixed at 1, so the sapper always plays TSapper_FireWeapon_01.
                        int attackChoice = 1;
                        futureAnimationState = "TSapper_FireWeapon_0" + attackChoice.ToString();
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "TSapper_Idle_01";
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    private void HandlePatriarchAnimationState()
    {
        if (unitObject != null)
        {
            idleToCombatTimer = 0f;
            primaryWeaponFireTimer = 2f;
            combatToIdleTimer = 4f;
            futureAnimationState = string.Empty;
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                futureAnimationState = "Patriarch_Death_01";
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "Patriarch_Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "Patriarch_WalkLoop";
                        break;
                    case Unit.AnimationStateType.hit:
                        futureAnimationState = "Patriarch_HitReaction_01";
                        break;
                    case Unit.AnimationStateType.death:
                        futureAnimationState = "Patriarch_Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        futureAnimationState = "Patriarch_Idle_01";
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        // Fixed at 1, so the Patriarch always plays Patriarch_Attack_01.
                        int attackChoice = 1;
                        futureAnimationState = "Patriarch_Attack_0" + attackChoice.ToString();
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "Patriarch_Idle_01";
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    private void HandleBrainienAnimationState()
    {
        if (unitObject != null)
        {
            idleToCombatTimer = 0f;
            primaryWeaponFireTimer = 2f;
            combatToIdleTimer = 4f;
            futureAnimationState = string.Empty;
            if (this.GetComponent<Unit>().enemyIsDead || animationState == Unit.AnimationStateType.death)
            {
                futureAnimationState = "Brainien_Death_01";
            }
            else
            {
                switch (animationState)
                {
                    case Unit.AnimationStateType.idle:
                        futureAnimationState = "Brainien_Idle_01";
                        break;
                    case Unit.AnimationStateType.walk:
                        futureAnimationState = "Brainien_WalkLoop";
                        break;
                    case Unit.AnimationStateType.hit:
                        // Brainien's hit state uses its large hit reaction clip.
                        futureAnimationState = "Brainien_HitReactionLarge";
                        break;
                    case Unit.AnimationStateType.death:
                        futureAnimationState = "Brainien_Death_01";
                        break;
                    case Unit.AnimationStateType.idleToCombat:
                        futureAnimationState = "Brainien_Idle_01";
                        Invoke("SetAnimationStateToPrimaryFire", idleToCombatTimer);
                        Invoke("HandleAnimationState", idleToCombatTimer);
                        break;
                    case Unit.AnimationStateType.firePrimaryWeapon:
                        futureAnimationState = "Brainien_Attack_01";
                        Invoke("SetAnimationStateToCombatToIdle", primaryWeaponFireTimer);
                        Invoke("HandleAnimationState", primaryWeaponFireTimer);
                        break;
                    case Unit.AnimationStateType.combatToIdle:
                        futureAnimationState = "Brainien_Idle_01";
                        Invoke("ReturnToIdleAnimationState", combatToIdleTimer);
                        Invoke("HandleAnimationState", combatToIdleTimer);
                        break;
                    default:
                        break;
                }
            }

            if (!futureAnimationState.Equals(string.Empty) && lastPlayedAnimationState != futureAnimationState)
            {
                unitObject.GetComponent<Animation>().Play(futureAnimationState, PlayMode.StopAll);
                lastPlayedAnimationState = futureAnimationState;
            }
        }
    }

    /// <summary>
    /// Only sets the state; callers such as RangeAttackTarget follow it with HandleAnimationState
    /// to start the chain.
    /// </summary>
    public void SetAnimationStateToIdleToCombat()
    {
        animationState = Unit.AnimationStateType.idleToCombat;
    }

    public void SetAnimationStateToPrimaryFire()
    {
        animationState = Unit.AnimationStateType.firePrimaryWeapon;
    }

    /// <summary>
    /// Unlike the other setters, this one also runs the handler, since it is reached through Invoke
    /// in the firing step.
    /// </summary>
    public void SetAnimationStateToCombatToIdle()
    {
        animationState = Unit.AnimationStateType.combatToIdle;
        HandleAnimationState();
    }

    /// <summary>
    /// Only sets the state; nothing plays until HandleAnimationState next runs.
    /// </summary>
    public void SetAnimationStateToDeath()
    {
        animationState = Unit.AnimationStateType.death;
    }

    public void SetAnimationStateToIdle()
    {
        // Used by TriggerHitAnimation's delayed return. A dead unit still shows its death clip,
        // because the handlers check enemyIsDead first.
        animationState = Unit.AnimationStateType.idle;
    }

    public void OnTargetTile()
    {

    }

    public void TriggerHitAnimation()
    {
        // Plays the hit clip at once, whatever phase was running, and returns to idle after
        // idleDelay (0.7 seconds). The state change and the handler call are both invoked with
        // that same delay.
        animationState = Unit.AnimationStateType.hit;
        HandleAnimationState();
        Invoke("SetAnimationStateToIdle", idleDelay);
        Invoke("HandleAnimationState", idleDelay);
    }

    public void TriggerDeath(Unit unitResponsible)
    {
        // Adds one to the score rating PlayerUnitKilled through gm and sets the death state; the
        // clip plays on the next HandleAnimationState call.
        gm.ModScore(GAME_MAIN.PlayerScoreRatings.PlayerUnitKilled, 1);
        this.SetAnimationStateToDeath();
    }

    public void ModArmor(int mod)
    {
        // Uses the first ArmorLoadout found under this object's root, so the root must hold one.
        // Integrity is floored at 0 with no upper cap: integrity 2 becomes 0 with mod -5 and 6
        // with mod 4.
        ArmorLoadout al = gameObject.transform.root.GetComponentInChildren<ArmorLoadout>();

        if ((al.integrity + mod) < 0)
        {
            al.integrity = 0;
        }
        else
        {
            al.integrity += mod;
        }
    }
}
