/*
 * Drives the player side of a turn-based tactical mission: the two team unit lists, the selected
 * marine, the current target, turn hand-over and mission end. Update polls end conditions about
 * once a second and, during the player's turn, routes keyboard and D-pad input through
 * HandlePlayerInput, while UI buttons call the same actions and tile or unit clicks arrive through
 * the base controller's overrides. A shot runs CycleNextTarget or a click, SetupTargetingUI, then
 * KeyedAttack or TriggerFireAction turning the marine each frame until it faces the target, then
 * SelectedUnitFireWeapon. EndPlayerTurn schedules EnemyTurn and StartPlayerTurn returns control.
 * Selection, targeting, action lock and overlay flags are shared fields reset together by
 * ResetTacticalAndTargeting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameController: TMNController
{
    /// <summary>
    /// Start overwrites both counts with 8 before base.Start runs, so these initial values only
    /// last until the component starts. SpawnRandomUnits passes the counts to the spawner.
    /// </summary>
    [HideInInspector] public int playerUnitCount = 8;
    [HideInInspector] public int enemyUnitCount = 18;

    public CameraMove camMover;
    public SelectionIndicator selectionMarker;
    public RadiusMarker attackRangeMarker;

    /// <summary>
    /// Prefab pool handed to UnitSpawner.SpawnRandomUnits together with the map and both unit
    /// counts.
    /// </summary>
    public GameObject[] unitFabs;

    /// <summary>
    /// useTurns decides how OnNaviUnitClick and OnClearNaviUnitSelection treat clicks. With turns,
    /// a unit on the current team is selected and a unit on any other side is an attack target.
    /// Without turns, an attack is tried first and the selection only changes when it fails.
    /// combatOn gates every attack-range marker and every click attack.
    /// </summary>
    public bool useTurns;
    public bool combatOn;

    /// <summary>
    /// When set, a unit that finishes moving immediately picks another random tile in OnUnitEvent,
    /// and Update stops passing input to HandleInput.
    /// </summary>
    public bool randomMovement;

    /// <summary>
    /// Both default to true. On a successful move the selection marker is hidden and the start
    /// tile's neighbour markers are cleared at once. With hideMarkersOnMove false, that clearing
    /// waits until the movement-end event.
    /// </summary>
    public bool hideSelectorOnMove = true;
    public bool hideMarkersOnMove = true;
    
    //Team units list
    public List<Unit>[] units = new List<Unit>[] { new List<Unit>(), new List<Unit>() };

    /// <summary>
    /// Cleared by EndPlayerTurn and set again by StartPlayerTurn. Update and every UI button check
    /// it, so no player input is handled while it is false.
    /// </summary>
    public bool isPlayerTurn = true;

    /// <summary>
    /// allowInput gates the base HandleInput call in Update. It is switched off after a successful
    /// click attack and back on by movement events. currPlayerTurn is a team index, 0 or 1, toggled
    /// by ChangeTurn.
    /// </summary>
    public bool allowInput { get; set; }
    public int currPlayerTurn { get; set; }

    /// <summary>
    /// Starts at Init in Start and becomes Running on the first player-turn Update, which also
    /// turns allowInput on.
    /// </summary>
    private State state;

    /// <summary>
    /// The marine that input acts on. Update clears it every frame outside the player's turn or
    /// while the ship strafe menu is shown, so code running then cannot rely on it.
    /// </summary>
    [NonSerialized]
    public Unit selectedUnit;
    /// <summary>
    /// hoverNode is the tile currently lit by OnTileNodeHover. prevNode is the tile a unit left on
    /// its last move, and is used to clear that tile's neighbour markers.
    /// </summary>
    TileNode hoverNode;
    TileNode prevNode;

    public float lastTimeCheck;
    public GameObject targetingIcon;
    public GameObject targetingIconPrefab;
    public GameObject tacticalElementControl;
    public bool spawnRandomUnits;
    public GameObject fow;
    public GameObject dialogueBox;
    public DialogueManager dm;
    DialogueBoxFollow dbf;
    public GameObject unitTargetPanel;
    public GameObject headShotTargetPanel;
    public GameObject headShotTargetDialogue;
    public GameObject centerMassTargetPanel;
    public GameObject centerMassTargetDialogue;
    EnemyController ec;
    public GameObject ammoBar;
    public GameObject ammoFill;
    public GameObject activeTalentsPanel;
    ActiveTalentTooltips activeTalentTooltips;
    public GameObject enemyTurnEffectObject;
    EnemyTurnEffect ete;
    public GameObject camPivot;
    CameraMove cm;
    public GameObject playerWinUIObject;
    public GameObject enemyWinUIObject;
    public LevelGenerator lg;
    public GameObject playerTurnEffectObject;
    public PlayerTurnEffect pte;
    CameraOrbit co;
    public MarineRelationshipEventHandler marineRelationshipEventHandler;
    public TacticalEventLog tel;
    public GameObject tertiaryCanvas;
    SidePanelController sidePanelController;
    public GameObject masterObject;
    /// <summary>
    /// Last path drawn by the D-pad preview in HandlePlayerInput. Its tiles are recoloured before a
    /// new path replaces it.
    /// </summary>
    TileNode[] tileNodePath;
    SkinnedMeshRenderer[] skinnedMeshRenderers;
    MeshRenderer[] meshRenderers;

    public GameObject selectedUnitPanel;
    public GameObject asidButtonControl;
    public Text playerWinTopText;
    public Text playerWinLeftText;
    public Text playerWinMiddleText;
    public Text playerWinRightText;
    public GameObject playerGameVictoryPanel;
    public Text playerGameVictoryText;
    public Text enemyWinUIText;

    [System.Serializable]
    enum State
    {
        Init,
        Running,
        DontRun,
    }

    /// <summary>
    /// Set only by DelayedPlayerWinState and DelayedEnemyWinState. IsMissionStateEnded reads it
    /// each frame and latches missionEndSet on the first non-neutral value.
    /// </summary>
    [System.Serializable]
    enum MissionState
    {
        Neutral,
        PlayerWin,
        EnemyWin,
    }

    /// <summary>
    /// Order matters: SetRandomTurnEvent casts a random index in 0..4 straight to this enum, so
    /// each value, Null included, has an even one-in-five chance once an event fires.
    /// </summary>
    [System.Serializable]
    public enum TurnEvents
    {
        Null,
        GammaRayBurst,
        GravityWell,
        SpookyAction,
        OvalineRain,
    }

    public TurnEvents currentTurnEvents;

    /// <summary>
    /// Wires up components found on this object, on inspector references and on scene objects named
    /// Main Camera, GAME_MAIN and QuinaryCanvas. If any of those objects is missing, the
    /// GetComponent call on the null result throws. selectedUnit is still null here, so the
    /// tooltips start with no marine.
    /// </summary>
    override public void Start()
    {
        playerUnitCount = 8;
        enemyUnitCount = 8;
        
        base.Start();

        allowInput = false;

        currPlayerTurn = 0;

        state = State.Init;

        ec = gameObject.GetComponent<EnemyController>();
        dm = gameObject.GetComponent<DialogueManager>();
        activeTalentTooltips = activeTalentsPanel.GetComponent<ActiveTalentTooltips>();
        
        activeTalentTooltips.SetCurrentMarine(selectedUnit);
        
        ete = enemyTurnEffectObject.GetComponent<EnemyTurnEffect>();

        cm = camPivot.GetComponent<CameraMove>();

        //re-established these dependencies when 'Select Squad' UI was implemented
        lg = masterObject.GetComponent<LevelGenerator>();

        pte = playerTurnEffectObject.GetComponent<PlayerTurnEffect>();

        co = GameObject.Find("Main Camera").GetComponent<CameraOrbit>();


        marineRelationshipEventHandler = GameObject.Find("GAME_MAIN").GetComponent<MarineRelationshipEventHandler>();


        // Looked up only when not assigned in the inspector. Update tolerates it staying null.
        if (dofScatter == null)
        {
            dofScatter = Camera.main.GetComponent<DepthOfFieldScatter>();
        }

        sidePanelController = GameObject.Find("QuinaryCanvas").GetComponent<SidePanelController>();
    }

    /// <summary>
    /// Clears only the targeting flags and the index. Unlike ResetTacticalAndTargeting it leaves
    /// the panel, action lock, camera and current target untouched, so a shot can still use
    /// currentTarget right after this call.
    /// </summary>
    public void ResetTargetingInfo()
    {
        turningTowardTarget = false;
        inTargetingMode = false;
        targetIndex = -1;
    }
    
    /// <summary>
    /// Replaces both team lists with the spawner's result, subscribes every unit to OnUnitEvent so
    /// movement events reach this controller, then selects the first marine. A unit not passed
    /// through Init would never report the end of a move here.
    /// </summary>
    private void SpawnRandomUnits()
    {
        units = gameObject.GetComponent<UnitSpawner>().SpawnRandomUnits(map, unitFabs, playerUnitCount, enemyUnitCount);
        
        for( int i = 0; i < units[ 0 ].Count; i++ )
        {
            units[ 0 ][i].Init( OnUnitEvent );
        }
        
        for( int i = 0; i < units[Constants.ENEMY].Count; i++ )
        {
            units[Constants.ENEMY][i].Init( OnUnitEvent );
        }

        SelectUnitAtIndex(0);
  
    }

    //Action Locks are useful when the player doesn't want to perform a tactical action
    //but instead wants to open dialogue
    [NonSerialized]
    public bool actionLocked = false;

    /// <summary>
    /// Remembers whether unit overlays were shown when the lock was engaged, so ReleaseActionLock
    /// can restore them. Defaults to true.
    /// </summary>
    bool overlayStatusAtLockTime = true;
    
    /// <summary>
    /// Restores overlays only if they were on at lock time and are off now. A release without a
    /// matching engage, or a second release, therefore does not toggle them again.
    /// </summary>
    public void ReleaseActionLock()
    {
        if( actionLocked == true && overlayStatusAtLockTime == true && GetUnitOverlayStatus() == false )
        {
            ToggleUnitOverlays();
        }
        actionLocked = false;
    }

    /// <summary>
    /// Hides overlays while a targeting action runs and records whether they had been shown.
    /// Calling it twice in a row records false the second time, because the first call already hid
    /// them.
    /// </summary>
    public void EngageActionLock()
    {
        overlayStatusAtLockTime = GetUnitOverlayStatus();
        if( overlayStatusAtLockTime == true )
        {
            ToggleUnitOverlays();
        }
        actionLocked = true;
    }

    /// <summary>
    /// Ignored unless locked. A toggle made during a lock changes what ReleaseActionLock will
    /// restore, while toggles outside a lock leave the stored value alone.
    /// </summary>
    public void SetOverlayStatusAtLockTime( bool overlayStatusAtLockTime )
    {
        if( actionLocked == true )
        {
            this.overlayStatusAtLockTime = overlayStatusAtLockTime;
        }
    }

    /// <summary>
    /// Weapon range by marine class, in world units. Engineers add the RangeBonus talent modifier:
    /// a bonus of 2 gives 4.5 + 2 = 6.5. No selection, or a class not listed, gives 0, which puts
    /// every target out of range.
    /// </summary>
    float GetMaxFireDistance()
    {
        float maxFireDistance = 0f;
        
        if (selectedUnit != null)
        {
            switch (selectedUnit.marineClass)
            {
                case ((int)Unit.MarineClass.Leader):
                    maxFireDistance = 4.5f;
                    break;
                case ((int)Unit.MarineClass.Scout):
                    maxFireDistance = 7.5f;
                    break;
                case ((int)Unit.MarineClass.Grenadier):
                    maxFireDistance = 5.5f;
                    break;
                case ((int)Unit.MarineClass.Support):
                    maxFireDistance = 4.5f;
                    break;
                case ((int)Unit.MarineClass.Engineer):
                    int[] modifiers = TalentManager.GetTalentModifiers(selectedUnit);
                    int engineerRangeBonus = modifiers[(int)TalentClass.Modifiers.RangeBonus];
                    int engineerRangeAdjustment = 0;
                    if (engineerRangeBonus != 0)
                    {
                        engineerRangeAdjustment = engineerRangeBonus;
                    }
                    maxFireDistance = 4.5f + engineerRangeAdjustment;
                    break;
            }
        }

        return maxFireDistance;
    }

    /// <summary>
    /// A clicked target is valid when it lies within the class range and a ray from the marine,
    /// raised by verticalShift, first hits a collider tagged Enemy whose Unit is not dead. A wall
    /// or another unit in the way makes the target invalid.
    /// </summary>
    bool IsTargetValid(NaviUnit target)
    {
        if (selectedUnit != null && target != null)
        {
            float maxFireDistance = GetMaxFireDistance();

            if (Mathf.Abs(Vector3.Distance(selectedUnit.gameObject.transform.position, target.gameObject.transform.position)) <= maxFireDistance)
            {
                RaycastHit rhit = new RaycastHit();
                //Perform a Los Check.
                Vector3 directionToTarget = target.gameObject.transform.position - selectedUnit.gameObject.transform.position;

                if (Physics.Raycast(selectedUnit.gameObject.transform.position + verticalShift,
                directionToTarget, out rhit))
                {
                    if (rhit.collider.gameObject.CompareTag("Enemy") && !rhit.collider.gameObject.GetComponent<Unit>().enemyIsDead)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Passed to Linecast as a layer mask in the target cycling methods; only colliders on its
    /// layers can block line of sight there.
    /// </summary>
    static LayerMask mask = 21;

    Unit enemyUnit;
    //static since we don't need this to persist between targeting cycles
    static float linecastHeight = 0.5f;
    /// <summary>
    /// Lifts ray and linecast origins, and the spawned targeting icon, 0.5 units above unit pivots.
    /// </summary>
    Vector3 verticalShift = new Vector3(0f, linecastHeight, 0f);
    
    /// <summary>
    /// Scratch state rebuilt by each cycle call. The array is sized to the enemy count, so
    /// losEnemyCount can never overrun it, and only the first losEnemyCount entries are valid.
    /// </summary>
    Unit[] losEnemyList;
    int losEnemyCount = 0;
    Unit targetedEnemyUnit;

    /// <summary>
    /// Rebuilds the list of enemies the selected marine can shoot, then steps targetIndex forward
    /// with wrap-around. Starting from -1 the first call picks entry 0; with three candidates and
    /// index 2 the next call wraps to 0. Because the list is rebuilt each call, the same index can
    /// name a different enemy after units move or die. With no candidates the action lock is
    /// released.
    /// </summary>
    public override void CycleNextTarget()
    {
        if ( selectedUnit == null )
        {
            return;
        }
        
        losEnemyList = new Unit[units[Constants.ENEMY].Count];
        losEnemyCount = 0;
        for (int i = 0; i < units[Constants.ENEMY].Count; i++)
        {
            enemyUnit = units[Constants.ENEMY][i];

            // Candidates must be active and alive, have a clear linecast at the raised height,
            // have their first renderer enabled, and lie within GetMaxFireDistance.
            if (enemyUnit.gameObject.activeInHierarchy && enemyUnit.enemyIsDead == false)
            {
                //true means no line of sight
                if (!Physics.Linecast(selectedUnit.transform.position + verticalShift, enemyUnit.transform.position + verticalShift, mask.value))
                {
                    // Units whose class name is Ripsaw are checked through their first
                    // SkinnedMeshRenderer, all others through their first MeshRenderer. A disabled
                    // or missing renderer keeps the enemy out of the list.
                    if (enemyUnit.gameObject.GetComponent<UnitClass>().GetClassName() == "Ripsaw")
                    {
                        skinnedMeshRenderers = enemyUnit.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

                        if (skinnedMeshRenderers != null && skinnedMeshRenderers.Length > 0)
                        {
                            if (skinnedMeshRenderers[0] != null)
                            {
                                if (skinnedMeshRenderers[0].enabled)
                                {
                                    if (Mathf.Abs(Vector3.Distance(selectedUnit.transform.position, enemyUnit.transform.position)) <= GetMaxFireDistance())
                                    {
                                        losEnemyList[losEnemyCount] = enemyUnit;
                                        losEnemyCount++;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        meshRenderers = enemyUnit.gameObject.GetComponentsInChildren<MeshRenderer>();

                        if (meshRenderers != null && meshRenderers.Length > 0)
                        {
                            if (meshRenderers[0] != null)
                            {
                                if (meshRenderers[0].enabled)//don't target units we don't see, they contribute nothing to the game for the player
                                {
                                    if (Mathf.Abs(Vector3.Distance(selectedUnit.transform.position, enemyUnit.transform.position)) <= GetMaxFireDistance())
                                    {
                                        losEnemyList[losEnemyCount] = enemyUnit;
                                        losEnemyCount++;
                                    }
                                    //If the enemy isn't in our selected class' max range, don't let it be targeted
                                }
                            }
                        }
                    }
                }
            }
        }
        
        
        
        if (losEnemyCount > 0)
        {
            targetIndex++;
            if (targetIndex >= losEnemyCount)
            {
                targetIndex = 0;
            }

            targetedEnemyUnit = losEnemyList[targetIndex];
            if (targetedEnemyUnit != null)
            {
                SetupTargetingUI(targetedEnemyUnit);
            }
        }
        else
        {
            ReleaseActionLock();
        }
    }

    /// <summary>
    /// Moves the targeting icon to the new enemy, sets the target on both this controller and the
    /// marine, turns on targeting and turning so KeyedAttack starts rotating the marine, and shows
    /// the hit-chance panel.
    /// </summary>
    private void SetupTargetingUI(Unit targetedEnemyUnit)
    {
        DestroyTargetingIcon();
        targetingIcon = GameObject.Instantiate(targetingIconPrefab,
        targetedEnemyUnit.transform.position + verticalShift,
        Quaternion.identity);

        SetCurrentTarget(targetedEnemyUnit);
        selectedUnit.SetCurrentTarget(currentTarget);
        inTargetingMode = true;
        turningTowardTarget = true;
        
        PopupUnitTargetPanel();
    }

    /// <summary>
    /// Same candidate scan as CycleNextTarget, but steps backwards. From -1 the index goes to -2,
    /// which wraps to the last candidate; from 0 it wraps to losEnemyCount - 1.
    /// </summary>
    public override void CyclePrevTarget()
    {
        if (selectedUnit == null)
        {
            return;
        }
        
        losEnemyList = new Unit[units[Constants.ENEMY].Count];
        losEnemyCount = 0;
        for (int i = 0; i < units[Constants.ENEMY].Count; i++)
        {
            enemyUnit = units[Constants.ENEMY][i];

            if (enemyUnit.gameObject.activeInHierarchy && enemyUnit.enemyIsDead == false)
            {
                //true means no line of sight
                if (!Physics.Linecast(selectedUnit.transform.position + verticalShift, enemyUnit.transform.position + verticalShift, mask.value))
                {
                    if (enemyUnit.gameObject.GetComponent<UnitClass>().GetClassName() == "Ripsaw")
                    {
                        skinnedMeshRenderers = enemyUnit.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

                        if (skinnedMeshRenderers != null && skinnedMeshRenderers.Length > 0)
                        {
                            if (skinnedMeshRenderers[0] != null)
                            {
                                if (skinnedMeshRenderers[0].enabled)
                                {
                                    if (Mathf.Abs(Vector3.Distance(selectedUnit.transform.position, enemyUnit.transform.position)) <= GetMaxFireDistance())
                                    {
                                        losEnemyList[losEnemyCount] = enemyUnit;
                                        losEnemyCount++;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        meshRenderers = enemyUnit.gameObject.GetComponentsInChildren<MeshRenderer>();

                        if (meshRenderers != null && meshRenderers.Length > 0)
                        {
                            if (meshRenderers[0] != null)
                            {
                                if (meshRenderers[0].enabled)
                                {
                                    if (Mathf.Abs(Vector3.Distance(selectedUnit.transform.position, enemyUnit.transform.position)) <= GetMaxFireDistance())
                                    {
                                        losEnemyList[losEnemyCount] = enemyUnit;
                                        losEnemyCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        
        if (losEnemyCount > 0)
        {
            targetIndex--;
            if (targetIndex < 0)
            {
                targetIndex = losEnemyCount - 1;
            }

            targetedEnemyUnit = losEnemyList[targetIndex];
            if (targetedEnemyUnit != null)
            {
                DestroyTargetingIcon();
                targetingIcon = GameObject.Instantiate(targetingIconPrefab,
                targetedEnemyUnit.transform.position + verticalShift,
                Quaternion.identity);

                SetCurrentTarget(targetedEnemyUnit);
                selectedUnit.SetCurrentTarget(currentTarget);
                inTargetingMode = true;
                turningTowardTarget = true;
                
                PopupUnitTargetPanel();
            }
        }
        else
        {
            ReleaseActionLock();
        }
    }

    /// <summary>
    /// Destroy with no delay still takes effect at the end of the current frame. The field keeps
    /// the destroyed object, which then compares equal to null.
    /// </summary>
    public void DestroyTargetingIcon()
    {
        if (targetingIcon != null)
        {
            GameObject.Destroy(targetingIcon, 0f);
        }
    }

    /// <summary>
    /// Starts locked, so HandleMissionEndStateTriggers does nothing until UnlockMissionEndState is
    /// called. An empty enemy or player list therefore cannot end the mission during setup.
    /// </summary>
    bool missionEndStateLocked = true;//despite the name, this is to prevent early win state

    public void UnlockMissionEndState()
    {
        missionEndStateLocked = false;
    }

    /// <summary>
    /// Rotates at most 220 degrees per second toward the target, so at 60 fps each call turns about
    /// 3.7 degrees and a 90 degree turn takes about 25 frames. It must be called every frame until
    /// KeyedAttack sees the angle under 0.1 degrees.
    /// </summary>
    void TurnTowardCurrentTarget()
    {
        selectedUnit.animationState = Unit.AnimationStateType.turnInPlace;
        float animationTurnSpeed = 220f;
        float animationTurnAmount = animationTurnSpeed * Time.deltaTime;
        Vector3 directionToTarget = currentTarget.transform.position - selectedUnit.transform.position;
        Quaternion toRotation = Quaternion.LookRotation(directionToTarget);
        selectedUnit.transform.rotation = Quaternion.RotateTowards(selectedUnit.transform.rotation, toRotation, animationTurnAmount);
    }

    /// <summary>
    /// Latches on the first non-neutral mission state. A player win runs ExecutePlayerMissionWin
    /// exactly once; an enemy win only sets the latch. It returns true only on the frame the latch
    /// is set, and that frame Update skips polling, input and the action bar; on later frames it
    /// returns false again.
    /// </summary>
    bool IsMissionStateEnded()
    {
        if (missionEndSet == false)
        {
            if (missionState == MissionState.PlayerWin)
            {
                missionEndSet = true;
                ExecutePlayerMissionWin();
                return true;
            }
            else if (missionState == MissionState.EnemyWin)
            {
                missionEndSet = true;
                return true;
            }
        }

        return false;
    }

    MissionState missionState = MissionState.Neutral;

    /// <summary>
    /// Set by IsMissionStateEnded, SlowLoadPlayerGameVictory and EnemyWinCommanderKilled. Once set,
    /// IsMissionStateEnded never runs a win handler again.
    /// </summary>
    [NonSerialized]
    public bool missionEndSet = false;

    /// <summary>
    /// Seconds between a win or loss condition being met and the mission state changing.
    /// </summary>
    const float winStateDelay = 4.0f;
    /// <summary>
    /// Schedules the enemy win when every marine in the list is flagged dead. It is polled about
    /// once a second, so while the condition holds a new delayed call is queued on each tick; each
    /// one only sets the same state.
    /// </summary>
    void CheckPlayerDead()
    {
        Unit u;
        int playerDeadCount = 0;
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            u = units[Constants.PLAYER][i];

            if (u.playerUnitIsDead == true)
            {
                playerDeadCount++;
            }
        }
        
        if (playerDeadCount >= units[Constants.PLAYER].Count)
        {
            Invoke("DelayedEnemyWinState", winStateDelay);
        }
    }

    /// <summary>
    /// Fields rather than locals, recounted from zero on each call.
    /// </summary>
    int enemyDeadCount = 0;
    int enemyBossCount = 0;
    /// <summary>
    /// The player wins when every enemy is dead or when no living enemy is a boss. For example,
    /// five enemies with two dead and none of the other three flagged isBoss gives enemyBossCount
    /// 0, so the win is scheduled even though three enemies remain.
    /// </summary>
    void CheckEnemyDead()
    {
        enemyDeadCount = 0;
        enemyBossCount = 0;
        for (int i = 0; i < units[Constants.ENEMY].Count; i++)
        {
            if (units[Constants.ENEMY][i].enemyIsDead == true)
            {
                enemyDeadCount++;
            }
            else
            {
                //check for boss
                if (units[Constants.ENEMY][i].gameObject.GetComponent<UnitClass>().isBoss)
                {
                    enemyBossCount++;
                }
            }
        }

        if (enemyDeadCount >= units[Constants.ENEMY].Count)
        {
            Invoke("DelayedPlayerWinState", winStateDelay);
        }
        else
        {
            if (enemyBossCount <= 0)
            {
                Invoke("DelayedPlayerWinState", winStateDelay);
            }
        }

    }

    /// <summary>
    /// Per-frame keyboard and D-pad handling for the player's turn. The end-turn key works even
    /// without a selected marine; everything else needs one and stops while handlePlayerInputLocked
    /// is set. An attack in progress returns early, so the pause key cannot undo it in the same
    /// frame.
    /// </summary>
    void HandlePlayerInput(bool playerUnitIsAvailable)
    {
        if (developerConsole && developerConsole.GetKeyUp(KeybindingManager.endTurnKeybind))
        {
            EndPlayerTurn();
        }

        
            if (playerUnitIsAvailable == true)
            {
                if (handlePlayerInputLocked == true)
                {
                    return;
                }

                //Using a tactical element doesn't consume, but it does let you target.
                if (developerConsole.GetKeyUp(KeyCode.Space) && !turningTowardTarget)
                {
                    // Space toggles the tactical panel: if it is open, a full
                    // ResetTacticalAndTargeting closes it and drops any target; otherwise it
                    // opens. The key is ignored while the marine is turning toward a target.
                    tacticalElementControl.GetComponent<TacticalElementControl>().state = 
                        TacticalElementControl.TacticalState.Neutral;

                    if (tacticalElementControl.GetComponent<TacticalElementControl>().tacticalElementPanelActive)
                    {
                        ResetTacticalAndTargeting();
                    }
                    else
                    {
                        tacticalElementControl.GetComponent<TacticalElementControl>().ShowTacticalElementPanel();
                    }
                }

                // While turning, KeyedAttack keeps rotating each frame and returns true, so
                // nothing below runs until the shot is taken or the target is lost.
                if (turningTowardTarget && KeyedAttack(false))
                {
                    return;//piggyback attack here and return to avoid any ESC de-initialization
                }

                if (developerConsole.GetKeyUp(KeybindingManager.pauseMenuKeybind))
                {
                    if (tacticalElementControl.GetComponent<TacticalElementControl>().tacticalElementPanelActive)
                    {
                        tacticalElementControl.GetComponent<TacticalElementControl>().state =
                            TacticalElementControl.TacticalState.Neutral;
                        tacticalElementControl.GetComponent<TacticalElementControl>().
                            HideTacticalElementPanel();
                    }
                }

                // Either key fires at the current target, or enters targeting when no target is
                // set.
                if (developerConsole.GetKeyUp(KeybindingManager.attackKeybind) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    KeyedAttack(false);
                }

                //handle the taking in of keyboard input to cycle marine subtargeting
                if (developerConsole && developerConsole.GetKeyUp(KeybindingManager.subselect1Keybind))
                {
                    SubtargetCycle();
                }
                else
                {
                    if (developerConsole && developerConsole.GetKeyUp(KeybindingManager.subselect2Keybind))
                    {
                        SubtargetPrevCycle();
                    }

                }

                // Keeps the tactical element anchored to the selected marine every frame.
                SetTacticalElementTarget(selectedUnit.gameObject.transform);

                // Time in milliseconds. D-pad steps are throttled to one per 150 ms, and the timer
                // only advances when a path was actually found.
                float t = Time.time * 1000;
                if (t - lastTimeCheck > 150)
                {
                    float xMove = Input.GetAxis("HorizontalDPad");
                    float yMove = Input.GetAxis("VerticalDPad");

                    int dir = 0;

                    // Only pure horizontal or pure vertical input counts; diagonals leave dir at
                    // 0. Horizontal moves one map index and vertical moves a whole row of
                    // mazeDimension. If mazeDimension were 20, pressing up from index 45 gives 25
                    // and pressing down gives 65.
                    if (xMove != 0 && yMove == 0)
                    {
                        dir = 1;
                        if (xMove < 0)
                        {
                            dir = -1;
                        }
                    }
                    else if (yMove != 0 && xMove == 0)
                    {
                        //DPAD is on a flipped coordinate system...ugh
                        dir = LevelGenerator.mazeDimension;

                        if (yMove > 0)
                        {
                            dir = -LevelGenerator.mazeDimension;
                        }
                    }
                    // Steps from the hovered tile if there is one, otherwise from the marine's own
                    // tile.
                    int idx = currentHoverNode;
                    if (currentHoverNode == -1)
                    {
                        idx = selectedUnit.mapIndex;
                    }

                    // The preview only updates when the pathfinder returns a path from the
                    // marine's tile to the new tile; otherwise the hover stays where it was.
                    if (lg.map[selectedUnit.mapIndex] != null && lg.map[dir + idx] != null)
                    {
                        TileNode theDestination = lg.map[dir + idx];
                        TileNode[] path = theDestination.mapnav.GetPath(lg.map[selectedUnit.mapIndex], lg.map[dir + idx], TileNode.TileType.Normal);

                        if (path != null)
                        {
                            currentHoverNode = dir + idx;

                            // The old path goes back to sky blue with its pulse stopped; then the
                            // new one is drawn green, with its last tile, the destination, in
                            // yellow, and every tile animated.
                            if (tileNodePath != null)
                            {
                                //reset current tiles
                                for (int i = 0; i < tileNodePath.Length; i++)
                                {
                                    if (tileNodePath[i])
                                    {
                                        //Set to sky blue, easy to see, removed the warning yellow
                                        tileNodePath[i].GetComponent<TileNode>().GetComponent<Renderer>().material.color = new Color(0f, 0.71f, 1f, 1f);
                                        tileNodePath[i].GetComponent<TileNode>().GetComponent<Animation>().Stop();
                                    }
                                }
                            }

                            //set to new tiles
                            tileNodePath = path;
                            for (int i = 0; i < tileNodePath.Length; i++)
                            {
                                if (i == tileNodePath.Length - 1)
                                {
                                    tileNodePath[i].GetComponent<TileNode>().GetComponent<Renderer>().material.color = Color.yellow;
                                }
                                else
                                {
                                    tileNodePath[i].GetComponent<TileNode>().GetComponent<Renderer>().material.color = Color.green;
                                }
                                tileNodePath[i].GetComponent<TileNode>().GetComponent<Animation>().Play();
                            }

                            lastTimeCheck = t;
                        }
                    }
                }

                // Keypad minus clears the preview and drops the hover.
                if (Input.GetKeyDown(KeyCode.KeypadMinus))
                {
                    ResetDPadControls();
                    currentHoverNode = -1;
                    lastTimeCheck = t;
                }

                //marine movement keybind
                if (currentHoverNode != -1 && Input.GetKeyDown(KeyCode.KeypadPeriod))
                {
                    // Keypad period sends a move to the hovered tile through OnTileNodeClick, then
                    // clears the hover. Pushing lastTimeCheck 150 ms ahead leaves 300 ms before
                    // the next D-pad step.
                    TileNode tileNode = lg.map[currentHoverNode];

                    if (tileNodePath != null)
                    {
                        for (int i = 0; i < tileNodePath.Length; i++)
                        {
                            tileNodePath[i] = null;
                        }
                    }

                    OnTileNodeClick(tileNode.gameObject);
                    currentHoverNode = -1;
                    ResetDPadControls();
                    lastTimeCheck = t + 150;
                }

                //handle abilities
                if (Input.GetKeyDown(KeybindingManager.abilitySlot1Keybind))
                {
                    TriggerUnitAbilitySlot1();
                }
                else if (Input.GetKeyDown(KeybindingManager.abilitySlot2Keybind))
                {
                    TriggerUnitAbilitySlot2();
                }
                else if (Input.GetKeyDown(KeybindingManager.abilitySlot3Keybind))
                {
                    TriggerUnitAbilitySlot3();
                }



                //Use your commander to paint the target with the space station so it can fire at it lol
                if (developerConsole && developerConsole.GetKeyUp(KeybindingManager.shipTargetingKeybind))
                {
                    // Ship strafe needs the commander, enough resources per CanPaintShipTarget,
                    // and a hovered tile; each failure has its own dialogue. On success, player
                    // input stays locked until the strafe menu is answered.
                    if (selectedUnit.gameObject.GetComponent<UnitClass>().isCommander)
                    {
                        if (selectedUnit.CanPaintShipTarget())
                        {
                            if (shipTargeting == null)
                            {
                                shipTargeting = shipTargetingObject.GetComponent<ShipTargeting>();
                            }

                            if (_hoverNodeGo != null)
                            {
                                LockHandlePlayerInput();
                                ShowShipStrafeMenu();
                            }
                            else
                            {
                                selectedUnit.TriggerPaintShipTargetFailNoTileDialogue(selectedUnit.gameObject);
                            }
                        }
                        else
                        {
                            selectedUnit.TriggerPaintShipTargetFailNoResourcesDialogue(selectedUnit.gameObject);
                        }
                    }
                    else
                    {
                        selectedUnit.TriggerPaintShipTargetFailNotCommanderDialogue(selectedUnit.gameObject);
                    }
                }



                if (developerConsole && developerConsole.GetKeyUp(KeybindingManager.guardKeybind))
                {
                    ActivateGuardMode();
                }

                if (developerConsole && developerConsole.GetKeyUp(KeybindingManager.meleeKeybind))
                {
                    ActivateMelee();
                }
            }
      
    }

    public int headShotDamageBonus = 2;
    public int headShotAimPenalty = -15;

    public GameObject shipTargetingObject;
    public ShipTargeting shipTargeting;

    /// <summary>
    /// Set while the strafe menu is open and for five seconds after a strafe. HandlePlayerInput
    /// returns before reading any unit-specific key while it is set.
    /// </summary>
    bool handlePlayerInputLocked = false;
    public GameObject shipStrafeMenu;
    public Text shipStrafeDescription;
    bool shipStrafeMenuOn;

    /// <summary>
    /// Opens the confirmation menu. While shipStrafeMenuOn is true, Update skips player input and
    /// clears selectedUnit. The text embeds the strafe damage and wall radius from ShipStrafingRun.
    /// </summary>
    void ShowShipStrafeMenu()
    {
        shipStrafeMenuOn = true;
        shipStrafeMenu.SetActive(shipStrafeMenuOn);
        shipStrafeDescription.text = "You are about" +
            Environment.NewLine + "to order the" +
            Environment.NewLine + "I.S.S. Delhi to" +
            Environment.NewLine + "strafe this tile," +
            Environment.NewLine + "destroying walls" +
            Environment.NewLine + "and dealing <color=red>[" +
            ShipStrafingRun.shipStrafeDamage + 
            " damage]</color>" +
            Environment.NewLine + "to any units within" +
            Environment.NewLine + "<color=orange>[" +
            ShipStrafingRun.wallTileRadius + 
            " tiles]</color>.\n\n" +
            "<color=#28FF00FF>Proceed?</color>";
    }

    void HideShipStrafeMenu()
    {
        shipStrafeMenuOn = false;
        shipStrafeMenu.SetActive(shipStrafeMenuOn);
    }

    /// <summary>
    /// Confirmation handler: fires at the hovered tile, refreshes tile overlays and closes the
    /// menu. Input stays locked for five seconds via Invoke.
    /// </summary>
    public void ExecuteShipStrafe()
    {
        LockHandlePlayerInput();
        Invoke("UnlockHandlePlayerInput", 5f);
        shipTargeting.TriggerShipTargeting(_hoverNodeGo);
        RefreshTileNodes();
        HideShipStrafeMenu();
    }

    /// <summary>
    /// Cancel handler: closes the menu, unlocks input and sets selectedUnit to the first marine in
    /// the player list.
    /// </summary>
    public void AbortShipStrafe()
    {
        selectedUnit = units[Constants.PLAYER][0];
        HideShipStrafeMenu();
        UnlockHandlePlayerInput();
    }

    void LockHandlePlayerInput()
    {
        handlePlayerInputLocked = true;
    }

    void UnlockHandlePlayerInput()
    {
        handlePlayerInputLocked = false;
    }

    /// <summary>
    /// Clears all tile overlays and redraws the selected marine's reachable tiles from its
    /// remaining moves. With no selection nothing is cleared or redrawn.
    /// </summary>
    public void RefreshTileNodes()
    {
        if (selectedUnit != null)
        {
            selectedUnit.
            node.mapnav.ShowAllTileNodes(false);

            selectedUnit.
            node.ShowNeighbours(selectedUnit.currMoves, selectedUnit.tileLevel, true, true);
        }
    }

    /// <summary>
    /// Guard costs 4 action and all remaining attacks; a marine with 3 or fewer moves gets the
    /// can't-guard dialogue instead. A marine already guarding is ignored. Guard ends for all
    /// marines when the next player turn starts.
    /// </summary>
    void ActivateGuardMode()
    {
        if (selectedUnit != null)
        {
            if (selectedUnit.isGuarding == false)
            {
                if (selectedUnit.currMoves >= 4)
                {
                    selectedUnit.ModAction(-4);
                    selectedUnit.SetAttack(0);
                    selectedUnit.
                    node.mapnav.ShowAllTileNodes(false);

                    selectedUnit.
                    node.ShowNeighbours(selectedUnit.currMoves, selectedUnit.tileLevel, true, true);
                    selectedUnit.EnterGuardMode();
                }
                else
                {
                    dm.MarineCantGuardDialogue(selectedUnit.transform);
                }
            }
        }
    }

    /// <summary>
    /// Spends one attack now and resolves the blast 0.79 seconds later through Invoke, so the
    /// marine selected at that moment is the one whose position and talents are used.
    /// </summary>
    void ActivateMelee()
    {
        if (selectedUnit != null)
        {
            if (selectedUnit.currAttacks >= 1)
            {
                selectedUnit.ModAttack(-1);
                ExecuteMelee();
            }
            else
            {
                dm.MarineCantMeleeDialogue(selectedUnit.transform);
            }
        }
    }

    void ExecuteMelee()
    {
        selectedUnit.animationState = Unit.AnimationStateType.melee;
        Invoke("ExecuteMeleeExplosion", 0.79f);
    }
    
    /// <summary>
    /// Scans units[1] by distance only, with dead units included. A radius of 0 returns only units
    /// standing exactly on the point.
    /// </summary>
    public List<Unit> GetEnemyUnitsInRange( Vector3 targetPosition, float radius  )
    {
        List<Unit> enemyUnitsWithinRange = new List<Unit>();
        for( int i = 0; i < units[ 1 ].Count; i++ )
        {
            if( Mathf.Abs(Vector3.Distance(  units[ 1 ][ i ].gameObject.transform.position , targetPosition ) ) <= radius )
            {
                enemyUnitsWithinRange.Add( units[ 1 ][ i ] );
            }
        }
        return enemyUnitsWithinRange;
    }

    int marineExplosiveMeleeAttackDamage = 1;
    
    /// <summary>
    /// Blast centred on the selected marine with a 1.5 unit radius. Other marines inside take 1
    /// damage, counted as friendly fire and as an Attacked relationship event; enemies take 1 plus
    /// MeleeDamageBonus. All damage goes through GetCappedAoeDamage, so this blast never kills.
    /// Walls in the 3x3 grid around the marine are then cleared.
    /// </summary>
    void ExecuteMeleeExplosion()
    {
        GameObject.Find("_ExplosionHandler").GetComponent<ExplosionTrigger>().
        SpawnBlueExplosion(selectedUnit.gameObject.transform.position);

        GameObject target = selectedUnit.gameObject;
        float range = 1.5f;//only between 1 and 2...it's not a splash weapon, don't touch this
        int wallBombRange = 1;
        //Units
        int i;
        int damage;
        Unit u;
        GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        for (i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            if (Mathf.Abs(Vector3.Distance(units[Constants.PLAYER][i].gameObject.transform.position, target.transform.position)) <= range)
            {
                u = units[Constants.PLAYER][i];
                if (gc.selectedUnit != u)
                {
                    damage = GetCappedAoeDamage(marineExplosiveMeleeAttackDamage, u.health);
                    u.ModHealth(damage);
                    u.TriggerMarineDamageDialogue(-1 * damage, 0);
                    marineRelationshipEventHandler.TriggerRelationshipEvent(MarineRelationshipEventHandler.RelationshipEvent.Attacked, gc.selectedUnit.gameObject, u.gameObject);
                    
                    gm.ModScore(GAME_MAIN.PlayerScoreRatings.FriendlyFire, 1);
                }
            }
        }

        int[] modifiers = TalentManager.GetTalentModifiers(gc.selectedUnit);
        int grenadierDamageBonus = modifiers[(int)TalentClass.Modifiers.MeleeDamageBonus];

        for (i = 0; i < units[Constants.ENEMY].Count; i++)
        {
            if (Mathf.Abs(Vector3.Distance(units[Constants.ENEMY][i].gameObject.transform.position, target.transform.position)) <= range)
            {
                u = units[Constants.ENEMY][i];
                damage = GetCappedAoeDamage((marineExplosiveMeleeAttackDamage + grenadierDamageBonus), u.health);
                u.ModHealth(damage);
                u.TriggerMarineDamageDialogue(-1 * damage, 0);
            }
        }

        //Walls
        Vector3 pos = target.transform.position;

        // Rounds to the tile grid: a marine at (4.6, 7.2) clears tiles x 4..6 and z 6..8, found by
        // their WallTile_x_z object names.
        int centerX = Mathf.RoundToInt(pos.x);
        int centerZ = Mathf.RoundToInt(pos.z);

        // The first pass marks each wall cell Nothing in mazeRoom and the second destroys the
        // objects, so every grid cell is updated before any wall is removed.
        for (i = -1 * wallBombRange + centerX; i <= wallBombRange + centerX; i++)
        {
            for (int j = -1 * wallBombRange + centerZ; j <= wallBombRange + centerZ; j++)
            {
                GameObject wallTile = GameObject.Find("WallTile_" + i + "_" + j);

                if (wallTile != null)
                {
                    lg.mazeRoom[(int)wallTile.transform.position.x, (int)wallTile.transform.position.z] = MapLoader.TileType.Nothing;
                }
            }
        }

        for (i = -1 * wallBombRange + centerX; i <= wallBombRange + centerX; i++)
        {
            for (int j = -1 * wallBombRange + centerZ; j <= wallBombRange + centerZ; j++)
            {
                GameObject wallTile = GameObject.Find("WallTile_" + i + "_" + j);
                if (wallTile != null)
                {
                    lg.DestroyWallTile(wallTile);
                }
            }
        }

        // Fog of war is updated two seconds later, while tile overlays refresh now so the opened
        // cells can be walked.
        lg.DelayedUpdateDestroyedTilesForFoW(2f);
        
        RefreshTileNodes();
        selectedUnit.ReturnToIdleAnimationState();
    }

    /// <summary>
    /// Returns the health change as a negative number, capped to leave the unit at 1 health. Damage
    /// 3 on health 5 returns -3, on health 2 returns -1, and on health 1 returns 0.
    /// </summary>
    public int GetCappedAoeDamage(int damage, int unitHealth)
    {
        int finalDamage = damage;
        if (finalDamage >= unitHealth)
        {
            finalDamage = unitHealth - 1;
        }
        return -1 * finalDamage;
    }

    /// <summary>
    /// Runs about once a second from Update. An empty team list counts as wiped out directly;
    /// otherwise the per-unit death checks run. Nothing happens until the end state is unlocked.
    /// </summary>
    void HandleMissionEndStateTriggers()
    {
        if (units[Constants.ENEMY].Count > 0 && missionEndStateLocked == false)
        {
            CheckEnemyDead();
        }
        else if (units[Constants.ENEMY].Count <= 0 && missionEndStateLocked == false)
        {
            Invoke("DelayedPlayerWinState", winStateDelay);
        }

        if (units[Constants.PLAYER].Count > 0 && missionEndStateLocked == false)
        {
            CheckPlayerDead();
        }
        else if (units[Constants.PLAYER].Count <= 0 && missionEndStateLocked == false)
        {
            Invoke("DelayedEnemyWinState", winStateDelay);
        }
    }

    void DelayedPlayerWinState()
    {
        missionState = MissionState.PlayerWin;
    }

    void DelayedEnemyWinState()
    {
        missionState = MissionState.EnemyWin;
    }

    /// <summary>
    /// Polling interval, in seconds, for the end-state checks.
    /// </summary>
    float missionStateCheckTick = 1f;
    float lastTimeMissionStateChecked = 0f;

    /// <summary>
    /// Order each frame: the end-state latch, the throttled end-condition check, input and depth of
    /// field during the player's turn, then the action bar. The side panel update sits outside that
    /// block and runs every frame.
    /// </summary>
    void Update()
    {
        if (IsMissionStateEnded() == false)
        {
            if (Time.time > lastTimeMissionStateChecked + missionStateCheckTick)
            {
                lastTimeMissionStateChecked = Time.time;
                HandleMissionEndStateTriggers();
            }

            if (isPlayerTurn == true && shipStrafeMenuOn == false)
            {
                if (state == State.Running && !randomMovement)
                {
                    if (allowInput)
                        HandleInput();
                }
                else
                {
                    // The first player-turn frame after Start switches to Running; input reaches
                    // HandleInput from the next frame.
                    if (state == State.Init)
                    {
                        state = State.Running;
                        allowInput = true;
                    }
                }

                HandlePlayerInput(selectedUnit != null);

                // Focus follows the selected marine, but a current target takes precedence because
                // it is assigned second.
                if (useDepthOfField == true)
                {
                    if (dofScatter != null)
                    {
                        dofScatter.enabled = true;
                        if (selectedUnit != null)
                        {
                            dofScatter.focalTransform = selectedUnit.gameObject.transform;
                        }
                        if (currentTarget != null)
                        {
                            dofScatter.focalTransform = currentTarget.gameObject.transform;
                        }
                    }
                }
                else if (useDepthOfField == false)
                {
                    if (dofScatter != null)
                    {
                        dofScatter.enabled = false;
                    }
                }

            }
            else
            {
                // Outside the player's turn, or while the strafe menu is up, the selection is
                // dropped every frame.
                selectedUnit = null;

                if (useDepthOfField == false)
                {
                    if (dofScatter != null)
                    {
                        dofScatter.enabled = false;
                    }
                }
            }

            HandleStateUI();
        }

        sidePanelController.UpdateSelectedMarinePanel(selectedUnit);
    }

    public bool useDepthOfField;
    public DepthOfFieldScatter dofScatter;

    void HandleStateUI()
    {
        ete.SetActionBarPanelActive(isPlayerTurn);
    }

    /// <summary>
    /// Editor helper on the F key: refills the selected marine's action and attacks to its class
    /// maximums and redraws its reachable tiles.
    /// </summary>
    void ExecuteEditorOnlyFunctionality()
    {
        if (developerConsole && developerConsole.GetKeyUp(KeyCode.F))
        {
            if (selectedUnit != null)
            {
                selectedUnit.node.mapnav.ShowAllTileNodes(false);
                selectedUnit.SetAction(selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction);
                selectedUnit.SetAttack(selectedUnit.gameObject.GetComponent<UnitClass>().maximumAttacks);
                selectedUnit.node.ShowNeighbours(selectedUnit.currMoves, selectedUnit.tileLevel, true, true);
            }
        }
    }

    /// <summary>
    /// True whenever a target is set, regardless of the tactical panel state.
    /// </summary>
    public bool IsFlaggedAsAttackState()
    {
        return currentTarget != null;
    }

    void FlagAsAttackState()
    {
        tacticalElementControl.GetComponent<TacticalElementControl>().state =
                        TacticalElementControl.TacticalState.Attack;
    }

    void FlagAsNeutralState()
    {
        tacticalElementControl.GetComponent<TacticalElementControl>().state =
                        TacticalElementControl.TacticalState.Neutral;
    }

    public void SelectFirstUnit()
    {
        SelectUnitAtIndex(0);
    }

    /// <summary>
    /// Waits 0.1 seconds, then selects the first marine through SelectUnitAtIndex.
    /// </summary>
    public void DelaySelectFirstUnit()
    {
        Invoke("SelectFirstUnit", 0.1f);
    }

    public void ShowSelectedUnitMovementNodes()
    {
        selectedUnit.node.mapnav.ShowAllTileNodes(false);

        selectedUnit.node.ShowNeighbours(selectedUnit.currMoves, selectedUnit.tileLevel, true, true);
    }

    /// <summary>
    /// Recomputes the path from the marine to the hovered tile and resets it to sky blue with the
    /// pulse stopped, then moves the hover onto the marine's own tile. Returns early when nothing
    /// is hovered.
    /// </summary>
    public override void ResetDPadControls()
    {
        if (currentHoverNode < 0)
            return;
        TileNode theDestination = lg.map[currentHoverNode];
        tileNodePath = theDestination.mapnav.GetPath(lg.map[selectedUnit.mapIndex], lg.map[currentHoverNode], TileNode.TileType.Normal);
        if (tileNodePath != null)
        {
            for (int i = 0; i < tileNodePath.Length; i++)
            {
                tileNodePath[i].GetComponent<TileNode>().GetComponent<Renderer>().material.color = new Color(0f, 0.71f, 1f, 1f);
                tileNodePath[i].GetComponent<TileNode>().GetComponent<Animation>().Stop();
            }
        }

        currentHoverNode = selectedUnit.mapIndex;
    }

    /// <summary>
    /// Index into the candidate list rebuilt by the cycle methods. -1 means no target picked yet,
    /// so the next forward cycle starts at 0.
    /// </summary>
    [NonSerialized]
    public int targetIndex = -1;

    //this code changes the current PLAYER TEAM, not the active unit
    public void ChangeTurn()
    {
        // Flips between team 0 and team 1, clears the selection and resets every unit on the new
        // team.
        currPlayerTurn = (currPlayerTurn == 0) ? 1 : 0;
        OnClearNaviUnitSelection(null);
        foreach (Unit u in units[currPlayerTurn])
        {
            u.Reset();
        }
    }

    /// <summary>
    /// Map index of the D-pad hover, or -1 when none.
    /// </summary>
    [NonSerialized]
    public int currentHoverNode = -1;

    /// <summary>
    /// Refuses to move while the selected marine is mid-animation. A move only happens for a
    /// visible tile; when MoveTo accepts it, the moving dialogue plays, markers are hidden per the
    /// hide flags, the camera follows the marine, its mapIndex is updated and the tactical panel
    /// closes.
    /// </summary>
    protected override void OnTileNodeClick(GameObject nodeGo)
    {
        if (selectedUnit != null)//don't let movement occur while the selected marine is mid-action
        {
            if (selectedUnit.animationState != Unit.AnimationStateType.idle)
                return;
        }//the above block is very important for locking the player into the current action
        //sequence...if a firing sequence were locked in and the player turned off the lock,
        //this would prevent them from creating a brand new sequence inside of that...

        base.OnTileNodeClick(nodeGo);

        TileNode tileNode = nodeGo.GetComponent<TileNode>();
        if (selectedUnit != null && tileNode.IsVisible)
        {
            // Saved before the move, so neighbour markers around the old tile can be cleared now
            // or at movement end.
            prevNode = selectedUnit.node;

            // currMoves is passed by reference, so MoveTo can change the marine's remaining moves
            // directly.
            if (selectedUnit.MoveTo(tileNode, ref selectedUnit.currMoves))
            {
                PreUnitMoving();//dialogue check
                if (hideMarkersOnMove)
                {
                    prevNode.ShowNeighbours(selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction, false);
                }

                if (hideSelectorOnMove)
                {
                    selectionMarker.Hide();
                }


                if (combatOn)
                {
                    attackRangeMarker.HideAll();
                }

                //this outsources to the camera move class that stands on the unit moving
                camMover.Follow(selectedUnit.transform);

                selectedUnit.GetComponent<Unit>().mapIndex = tileNode.idx;

                tacticalElementControl.GetComponent<TacticalElementControl>().state =
                TacticalElementControl.TacticalState.Neutral;

                tacticalElementControl.GetComponent<TacticalElementControl>().HideTacticalElementPanel();
                MarineUnitUIChange();
            }
        }
    }

    /// <summary>
    /// Keeps exactly one tile highlighted. Leaving the map, hovering an invisible tile or having no
    /// selection unhighlights the previous tile; a new visible tile takes over the highlight.
    /// </summary>
    protected override void OnTileNodeHover(GameObject nodeGo)
    {
        base.OnTileNodeHover(nodeGo);

        if (nodeGo == null)
        {
            if (hoverNode != null)
            {
                hoverNode.OnHover(false);
                hoverNode = null;
            }
            return;
        }

        TileNode tileNode = nodeGo.GetComponent<TileNode>();
        if (selectedUnit != null && tileNode.IsVisible)
        {
            if (hoverNode != tileNode)
            {
                if (hoverNode != null)
                {
                    hoverNode.OnHover(false);
                }

                hoverNode = tileNode;
                tileNode.OnHover(true);
            }
        }
        else if (hoverNode != null)
        {
            hoverNode.OnHover(false);
            hoverNode = null;
        }
    }

    /// <summary>
    /// Clicks on AI units are ignored here; enemies are targeted through TargetEnemyFromClick. With
    /// useTurns, a unit whose playerSide is currPlayerTurn + 1 is selected, so team 0 owns side 1;
    /// any other unit is attacked when combat is on.
    /// </summary>
    public override void OnNaviUnitClick(GameObject unitGo)
    {
        if (unitGo.GetComponent<Unit>().playerSide == (int)Unit.TeamSide.Ai)
        {
            return;
        }

        map.ShowAllTileNodes(false);//will simply clear node content, no redraw

        base.OnNaviUnitClick(unitGo);

        Unit clickedUnit = unitGo.GetComponent<Unit>();
        camMover.Follow(unitGo.transform);

        if (useTurns)
        {
            if (clickedUnit.playerSide == (currPlayerTurn + 1))
            {
                selectedUnit = unitGo.GetComponent<Unit>();
                MarineSelected();
                activeTalentTooltips.SetCurrentMarine(selectedUnit);
                selectionMarker.Show(unitGo.transform);
                selectedUnit.node.ShowNeighbours(selectedUnit.currMoves, selectedUnit.tileLevel, true, true);
                if (!selectedUnit.didAttack && combatOn)
                {
                    //show unit attack range
                    attackRangeMarker.Show(selectedUnit.transform.position, selectedUnit.attackRange, false);
                }
                MarineUnitUIChange();
            }
            else if (selectedUnit != null)
            {
                if (combatOn)
                {
                    if (selectedUnit.Attack(clickedUnit))
                    {
                        allowInput = false;
                        attackRangeMarker.HideAll();
                    }
                }
            }
        }

        else
        {
            // Without turns an attack is tried first. If it succeeds, the selection stays and
            // didAttack is cleared, so the same marine can attack again. Only when no attack
            // happens does the clicked unit become selected.
            bool updateSelection = true;
            if (selectedUnit != null)
            {
                if (combatOn)
                {
                    if (selectedUnit.Attack(clickedUnit))
                    {
                        updateSelection = false;
                        allowInput = false;
                        selectedUnit.didAttack = false;
                        attackRangeMarker.HideAll();
                    }
                }
            }
            if (updateSelection)
            {
                selectedUnit = clickedUnit;
                MarineSelected();
                activeTalentTooltips.SetCurrentMarine(selectedUnit);
                selectionMarker.Show(unitGo.transform);
                if (selectedUnit.node != null)
                {
                    selectedUnit.node.ShowNeighbours(selectedUnit.currMoves, selectedUnit.tileLevel, true, true);
                }
                if (combatOn)
                {
                    attackRangeMarker.ShowOutline(selectedUnit.transform.position, selectedUnit.attackRange, false);
                }
                if (!selectedUnit.didAttack && combatOn)
                {
                    //show unit attack range
                    attackRangeMarker.Show(selectedUnit.transform.position, selectedUnit.attackRange, false);
                }
                MarineUnitUIChange();
            }
        }
    }

    /// <summary>
    /// Clears the selection and removes the unit from the player list so later loops never see it.
    /// Only the first matching entry is removed.
    /// </summary>
    public void PreUnitDestructionDeselect(Unit unitToDestruct)
    {
        OnClearNaviUnitSelection(null);
        selectedUnit = null;
        _selectedUnitGo = null;

        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            if (units[Constants.PLAYER][i] == unitToDestruct)
            {
                units[Constants.PLAYER].RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// When the click lands on a unit the current marine could attack, an enemy side with turns or
    /// a CanAttack unit without, the selection and highlights stay. Otherwise markers, tactical
    /// state and the selection are all cleared and the side panel is emptied.
    /// </summary>
    protected override void OnClearNaviUnitSelection(GameObject clickedAnotherUnit)
    {
        DestroyTargetingIcon();

        DisableSelectedUnitPanel();


        base.OnClearNaviUnitSelection(clickedAnotherUnit);

        camMover.ClearFollowTarget();

        bool clear = true;
        //keep highlight when attacking
        if (clickedAnotherUnit != null && selectedUnit != null)
        {
            Unit u = clickedAnotherUnit.GetComponent<Unit>();
            if (useTurns)
            {
                if (u.playerSide != selectedUnit.playerSide)
                {
                    clear = false;
                }
            }
            else if (selectedUnit.CanAttack(u))
            {
                clear = false;
            }
        }

        if (clear)
        {
            selectionMarker.Hide();
            if (combatOn && attackRangeMarker)
            {
                attackRangeMarker.HideAll();
            }
            if (selectedUnit != null)
            {
                selectedUnit.node.ShowNeighbours(selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction, false);
                //These are necessary bundled functions
                ResetTacticalAndTargeting();
                selectedUnit = null;
                activeTalentTooltips.SetCurrentMarine(selectedUnit);
            }
            else
            {
                map.ShowAllTileNodes(false);
            }

            sidePanelController.UpdateSelectedMarinePanel(null);
        }
    }
    
    /// <summary>
    /// Full cancel of targeting: flags, index, hit-chance panel, action lock, animation, tactical
    /// panel, current target, action camera and subtarget mode, in that order. The lock is released
    /// before the target is cleared.
    /// </summary>
    public void ResetTacticalAndTargeting()
    {
        //This was in Esc Input handling conditional, which you can't always get around canceling, so moved here
        turningTowardTarget = false;
        inTargetingMode = false;
        targetIndex = -1;
        DisablePopupUnitTargetPanel();
        ReleaseActionLock();
        if (selectedUnit)
        {
        selectedUnit.ReturnToIdleAnimationState();
        }
        tacticalElementControl.GetComponent<TacticalElementControl>().state =
        TacticalElementControl.TacticalState.Neutral;
        //Up to here
        tacticalElementControl.GetComponent<TacticalElementControl>().HideTacticalElementPanel();
        SetCurrentTarget(null);
        cm.DisableActionCam();
        ResetSubtargeting();
    }


    /// <summary>
    /// Lets other components subscribe a unit they create to the same movement events.
    /// </summary>
    public void InitOnUnitEvent(NaviUnit unit)
    {
        unit.Init(OnUnitEvent);
    }

    /// <summary>
    /// Movement end re-clicks the unit, bringing back its selection marker, reachable tiles and
    /// range, then re-enables input. Movement start re-enables input and, without turns, reselects
    /// at once. With random movement, movement end chains straight into another random move
    /// instead.
    /// </summary>
    void OnUnitEvent(NaviUnit unit, int eventCode)
    {
        if (eventCode == NaviUnit.EVENT_MOVEMENT_END)
        {
            Unit u = unit as Unit;

            if (randomMovement)
            {
                u.ChooseRandomTileAndMove();
            }
            else
            {
                if (!hideMarkersOnMove)
                {
                    if (prevNode != null)
                    {
                        prevNode.ShowNeighbours(selectedUnit.gameObject.GetComponent<UnitClass>().maximumAction, false);
                    }
                }

                //re-selecting will bring back the selecting marker and the neighborhood display
                OnNaviUnitClick(unit.gameObject);
                allowInput = true;
            }
        }

        if (eventCode == NaviUnit.EVENT_MOVEMENT_START)
        {
            allowInput = true;
            if (!useTurns)
            {
                OnNaviUnitClick(unit.gameObject);

            }
        }
    }

    //An object to manage camera movement, any over-the-shoulder
    //movement is pivoted off of this target, which is located near the selected unit
    public CameraMove GetCameraMove()
    {
        return cm;
    }

    //The magic bullet to basic enemy behavior.
    public void EnemyTurn()
    {
        // Initialisation has to run before EnemyTurn itself.
        ec.InitializeEnemyTurn();
        ec.EnemyTurn();
    }

    public void SetTacticalElementTarget(Transform target)
    {
        TacticalElementControl tec = tacticalElementControl.GetComponent<TacticalElementControl>();
        tec.SetTargets(target);
    }

    /// <summary>
    /// Uses the slot 1 talent, if any, on the current target or on nothing, then continues the fire
    /// flow in TriggerFireAction. A slot index of -1 means the slot is empty and nothing happens.
    /// Slots 2 to 4 follow the same pattern.
    /// </summary>
    public void TriggerAbilitySlot1()
    {
        //fire the classtalent in slot 1, this happens locally in the actual gamecontroller
        TalentManager tm = 
        selectedUnit.GetComponent<TalentManager>();
        
        int cti = tm.GetIndexOfTalentSlot1();

        if (cti != -1)
        {
            ClassTalent ct = tm.talentList[cti];
            TriggerClassTalentDirectedFire(ct);
        }
    }

    public void TriggerAbilitySlot2()
    {
        //fire the classtalent in slot 2, this happens locally in the actual gamecontroller
        TalentManager tm =
        selectedUnit.GetComponent<TalentManager>();

        int cti = tm.GetIndexOfTalentSlot2();

        if (cti != -1)
        {
            ClassTalent ct = tm.talentList[cti];
            TriggerClassTalentDirectedFire(ct);
        }
    }

    public void TriggerAbilitySlot3()
    {
        //fire the classtalent in slot 3, this happens locally in the actual gamecontroller
        TalentManager tm =
        selectedUnit.GetComponent<TalentManager>();

        int cti = tm.GetIndexOfTalentSlot3();

        if (cti != -1)
        {
            ClassTalent ct = tm.talentList[cti];
            TriggerClassTalentDirectedFire(ct);
        }
    }

    public void TriggerAbilitySlot4()
    {
        //fire the classtalent in slot 4, this happens locally in the actual gamecontroller
        TalentManager tm =
        selectedUnit.GetComponent<TalentManager>();

        int cti = tm.GetIndexOfTalentSlot4();

        if (cti != -1)
        {
            ClassTalent ct = tm.talentList[cti];
            TriggerClassTalentDirectedFire(ct);
        }
    }

    void TriggerClassTalentDirectedFire(ClassTalent ct)
    {
        ct.UseTalent(currentTarget != null ? currentTarget.gameObject : null);
        TriggerFireAction();
    }

    /// <summary>
    /// Two modes. While turning toward a target, it fires once facing is within 0.1 degrees,
    /// otherwise it turns one more step. Otherwise it hands the press to the tactical element and,
    /// if the marine is idle and unlocked, enters targeting: attack state, panel shown, overlays
    /// hidden under the action lock, first target picked.
    /// </summary>
    public void TriggerFireAction()
    {
        TacticalElementControl tec = tacticalElementControl.GetComponent<TacticalElementControl>();

        if (turningTowardTarget == true)
        {
            float angleToTargetMustBeUnder = 0.1f;

            if (Vector3.Angle(selectedUnit.transform.forward, currentTarget.transform.position - selectedUnit.transform.position) < angleToTargetMustBeUnder)
            {
                ResetTargetingInfo();
                // The lock release is delayed two seconds so the shot can play out before overlays
                // return.
                Invoke("ReleaseActionLock", 2f);

                SelectedUnitFireWeapon(currentTarget);

                tec.state = TacticalElementControl.TacticalState.Neutral;
                tec.HideTacticalElementPanel();
            }
            else
            {
                selectedUnit.animationState = Unit.AnimationStateType.turnInPlace;
                float animationTurnSpeed = 220f;
                float animationTurnAmount = animationTurnSpeed * Time.deltaTime;
                Vector3 directionToTarget = currentTarget.transform.position - selectedUnit.transform.position;
                Quaternion toRotation = Quaternion.LookRotation(directionToTarget);
                selectedUnit.transform.rotation = Quaternion.RotateTowards(selectedUnit.transform.rotation, toRotation, animationTurnAmount);
                tec.state = TacticalElementControl.TacticalState.Attack;
            }

            return;
        }

        tec.AttackButton();//Will trigger to attack when you were on a designated tactical action

        if (selectedUnit.animationState == Unit.AnimationStateType.idle && turningTowardTarget == false && actionLocked == false)
        {
            tec.state = TacticalElementControl.TacticalState.Attack;
            tec.ShowTacticalElementPanel(); //If nothing is engaged in the field, set the panel active
            // Because actionLocked is false here, this call leaves the stored value alone;
            // EngageActionLock records the overlay state itself on the next line.
            SetOverlayStatusAtLockTime(GetUnitOverlayStatus());
            EngageActionLock();
            CycleNextTarget();
        }
    }

    /// <summary>
    /// Ends a fire sequence: clears the targeting flags, releases the lock at once and returns the
    /// marine to idle.
    /// </summary>
    public void EndFireAction()
    {
        ResetTargetingInfo();
        ReleaseActionLock();
        selectedUnit.ReturnToIdleAnimationState();
    }


    /// <summary>
    /// Skips null entries in the marine list.
    /// </summary>
    private void TriggerPersonalityEffects()
    {
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            if (units[Constants.PLAYER][i])
            {
                units[Constants.PLAYER][i].GetComponent<UnitClass>().TriggerPersonalityEffects();
            }
        }
    }

    /// <summary>
    /// Shows the player-turn banner for five seconds.
    /// </summary>
    private void StartPlayerTurnText()
    {
        pte.isShown = true;
        Invoke("EndPlayerTurnText", 5.0f);
    }

    private void EndPlayerTurnText()
    {
        pte.isShown = false;
    }


    /// <summary>
    /// Hands control back to the player: hides the enemy banner, ends every marine's guard,
    /// triggers personality effects, shows the banner, selects the first marine after a second, and
    /// after two seconds may roll a turn event.
    /// </summary>
    public void StartPlayerTurn()
    {
        ete.isShown = false;
        isPlayerTurn = true;

        EndAllGuardModes();

        TriggerPersonalityEffects();

        StartPlayerTurnText();

        Invoke("DelaySelectCommanderMarine", 1f);

        MarineUnitUIChange();



        {
            // Wing It: each marine rolls 0..99 and gains one attack when the roll is below its
            // chance, so a chance of 25 succeeds on 25 of every 100 rolls.
            int[] modifiers;
            int wingItChance = 0;
            for (int i = 0; i < units[Constants.PLAYER].Count; i++)
            {
                modifiers = TalentManager.GetTalentModifiers(units[Constants.PLAYER][i]);
                wingItChance = modifiers[(int)TalentClass.Modifiers.WingItChance];
                if (wingItChance != 0)
                {
                    if (wingItChance > UnityEngine.Random.Range(0, 100))
                    {
                        units[Constants.PLAYER][i].ModAttack(1);
                        dm.MarineWingItDialogue(units[Constants.PLAYER][i].transform);
                    }
                }
            }
        }



        Invoke("FireRandomTurnEvent", 2f);
    }

    /// <summary>
    /// Rolls 1..100; a chance of 30 fires on rolls 1 to 30, so on 30 percent of turns.
    /// </summary>
    int turnEventChance = 30;
    public void FireRandomTurnEvent()
    {
        if (turnEventChance >= UnityEngine.Random.Range(1, 101))
        {
            SetRandomTurnEvent();
        }
    }

    /// <summary>
    /// Applies the rolled event to both teams and shows a popup, which pauses the game until
    /// closed. Gamma Ray Burst heals marines and alien enemies by 1, Gravity Well takes 2 action
    /// from every unit, Spooky Action gives every marine an attack, and Ovaline Rain takes 1 armor
    /// from robot enemies.
    /// </summary>
    public void SetRandomTurnEvent()
    {
        currentTurnEvents = (TurnEvents)UnityEngine.Random.Range(0, System.Enum.GetNames(typeof(TurnEvents)).Length);
        string turnEvent = string.Empty;
        string turnEventEffect = string.Empty;
        switch (currentTurnEvents)
        {
            case TurnEvents.Null:
                turnEvent = "All Clear";
                turnEventEffect = "Nothing happens.";
                break;
            case TurnEvents.GammaRayBurst:
                turnEvent = "Gamma Ray Burst";
                turnEventEffect = "Organics all gain <color=#009607FF>1 Health</color> and <color=red>are sterilized.</color>";
                for (int i = 0; i < units[Constants.PLAYER].Count; i++)
                {
                    units[Constants.PLAYER][i].ModHealth(1);
                }
                for (int i = 0; i < units[Constants.ENEMY].Count; i++)
                {
                    if (units[Constants.ENEMY][i].GetComponent<UnitClass>().isAlien)
                    {
                        units[Constants.ENEMY][i].ModHealth(1);
                    }
                }
                break;
            case TurnEvents.GravityWell:
                turnEvent = "Gravity Well";
                turnEventEffect = "All units lose <color=#008CA8FF>2 Action.</color>";
                for (int i = 0; i < units[Constants.PLAYER].Count; i++)
                {
                    units[Constants.PLAYER][i].ModAction(-2);
                }
                for (int i = 0; i < units[Constants.ENEMY].Count; i++)
                {
                    units[Constants.ENEMY][i].ModAction(-2);
                }
                break;
            case TurnEvents.SpookyAction:
                turnEvent = "Spooky Action";
                turnEventEffect = "All marines gain <color=#948F4CFF>1 Attack.</color>";
                for (int i = 0; i < units[Constants.PLAYER].Count; i++)
                {
                    units[Constants.PLAYER][i].ModAttack(1);
                }
                break;
            case TurnEvents.OvalineRain:
                turnEvent = "Ovaline Rain";
                turnEventEffect = "All mechanical units lose <color=#FF69DD>1 Armor.</color>";
                for (int i = 0; i < units[Constants.ENEMY].Count; i++)
                {
                    if (units[Constants.ENEMY][i].GetComponent<UnitClass>().isRobot)
                    {
                        units[Constants.ENEMY][i].GetComponent<UnitClass>().ModArmor(-1);
                    }
                }
                break;
            default:
                break;
        }

        string popupMessage = "<color=yellow>Turn Event:</color>\n\n" +
        "<color=orange>" + turnEvent + "</color>\n\n" + turnEventEffect;
        PopupMessage(popupMessage);
    }

    public void DelaySelectCommanderMarine()
    {
        SelectUnitAtIndex(0);
    }

    /// <summary>
    /// Counts a turn, shows the enemy banner and, for each marine, applies per-turn talents before
    /// resetting it. The selected marine is re-clicked after each reset to redraw its overlays.
    /// Overlays are then cleared and EnemyTurn starts two seconds later.
    /// </summary>
    public void EndPlayerTurn()
    {
        //score
        gm.ModScore(GAME_MAIN.PlayerScoreRatings.TurnsTaken, 1);

        ete.isShown = true;
        isPlayerTurn = false;

        int[] modifiers;
        int hardenedExoshell;
        int hardenedExoshellMax;
        int improviseAndAdapt;
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            //reset stacking modifiers right here...hardened exoshell updates as well
            modifiers = TalentManager.GetTalentModifiers(units[Constants.PLAYER][i]);

            //Armor per Turn, capped at the talent's maximum rating (+2 up to 4 on the sheet). Hardened Exosuit
            hardenedExoshell = modifiers[(int)TalentClass.Modifiers.HardenedExoshell];
            hardenedExoshellMax = modifiers[(int)TalentClass.Modifiers.HardenedExoshellMax];

            // Armor grows by the talent amount but not past the talent's maximum. Armor 3, bonus 2
            // and max 4 gives 4 - 3 = 1; armor already at 5 gives 0, and the dialogue still
            // reports +0.
            if (hardenedExoshell != 0)
            {
                int amountToMod = hardenedExoshell;
                if (units[Constants.PLAYER][i].GetComponent<UnitClass>().armorRating + amountToMod > hardenedExoshellMax)
                {
                    amountToMod = Mathf.Max(0, hardenedExoshellMax - units[Constants.PLAYER][i].GetComponent<UnitClass>().armorRating);
                }
                units[Constants.PLAYER][i].GetComponent<UnitClass>().ModArmor(amountToMod);
                units[Constants.PLAYER][i].TriggerMarineCustomDialogue(units[Constants.PLAYER][i].gameObject, "Hardened Shell: +" +
                    amountToMod.ToString() + " Armor!", true);
            }

            //Improvise and Adapt Per Turn. Change your character's Class Skills after each turn.
            improviseAndAdapt = modifiers[(int)TalentClass.Modifiers.ImproviseAndAdapt];
            // Any nonzero value rerolls the marine's abilities every turn.
            if (improviseAndAdapt != 0)
            {
                units[Constants.PLAYER][i].gameObject.GetComponent<UnitClass>().SetRandomAbilities();
                units[Constants.PLAYER][i].TriggerMarineCustomDialogue(units[Constants.PLAYER][i].gameObject, "Improvise and Adapt: Cycling skills!", true);
            }

            //reset marines
            units[Constants.PLAYER][i].GetComponent<Unit>().Reset();
            if (selectedUnit)
            {
                OnNaviUnitClick(selectedUnit.gameObject);
            }
        }
        if (selectedUnit)
        {
            selectedUnit.node.mapnav.ShowAllTileNodes(false);
        }
        Invoke("EnemyTurn", 2f);
    }

    void EndAllGuardModes()
    {
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            units[Constants.PLAYER][i].ExitGuardMode();
        }
    }

    /// <summary>
    /// Door proximity is a straight-line distance of at most 1.2 world units from the selected
    /// marine.
    /// </summary>
    public bool IsSelectedUnitNearDoor(GameObject door)
    {
        if (selectedUnit == null)
        {
            return false;
        }

        if (Mathf.Abs(Vector3.Distance(selectedUnit.transform.position, door.transform.position)) <= 1.2f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears overlays through the first non-null marine's map, since setting i to Count ends the
    /// loop after that one, then redraws the selected marine's reachable tiles.
    /// </summary>
    public void RefreshNearbyTileNodes()
    {
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            if (units[Constants.PLAYER][i] != null)
            {
                units[Constants.PLAYER][i].node.mapnav.ShowAllTileNodes(false);
                //All I had to do was select the FIRST UNIT.
                i = units[Constants.PLAYER].Count;
            }
        }

        if (selectedUnit != null)
        {


            selectedUnit.
            node.ShowNeighbours(selectedUnit.currMoves, selectedUnit.tileLevel, true, true);
        }
    }


    public int currentAmmoCount = 0;
    public void TweenShrinkAmmoFill()
    {
        ammoFill.GetComponent<AmmoBarTween>().TweenCurrentAmmoBar();
    }

    public void RefillSquadAmmo()
    {
        ammoFill.GetComponent<AmmoBarTween>().TweenFullAmmoBar();
    }

    public void RefillAmmoCrate()
    {
        ammoFill.GetComponent<AmmoBarTween>().TweenAmmoCrateAmmoBar();
    }

    /// <summary>
    /// Ammo is shared by the squad and tracked by the AmmoBarTween on the fill bar.
    /// </summary>
    public bool HaveAmmoToFire(int ammoCost)
    {
        return ammoFill.GetComponent<AmmoBarTween>().HaveAmmoToFire(ammoCost);
    }

    /// <summary>
    /// Fires only with an attack left and enough squad ammo for the loadout's ammoToFire; each
    /// failure plays its own dialogue and idles the marine. After a shot, the bar shrinks 0.7
    /// seconds later and the nearest other marine within 1.5 units of the target, if any, registers
    /// an Attacked relationship event. The action camera is always released.
    /// </summary>
    private bool SelectedUnitFireWeapon(Unit currentTarget)
    {
        bool fired = false;
        if (selectedUnit.GetComponent<Unit>().currAttacks > 0)
        {
            WeaponLoadout wl = selectedUnit.GetComponent<WeaponLoadout>();
            currentAmmoCount = wl.ammoToFire;

            if (HaveAmmoToFire(currentAmmoCount))
            {
                selectedUnit.gameObject.GetComponent<UnitClass>().IncreaseAmmoHog(currentAmmoCount);
                PreSelectedUnitAttack();
                selectedUnit.GetComponent<Unit>().FireWeapon(currentTarget);
                Invoke("TweenShrinkAmmoFill", 0.7f);
                fired = true;


                // Example: marines 1.2 and 0.9 units from the target both qualify, and the one at
                // 0.9 is chosen. A marine at 1.6 is outside witnessProximity.
                GameObject closestWitness = null;
                float closestDistance = 9999.9f;
                float distance;
                float witnessProximity = 1.5f;
                for (int i = 0; i < units[Constants.PLAYER].Count; i++)
                {
                    if (selectedUnit != units[Constants.PLAYER][i])
                    {
                        distance = Mathf.Abs(Vector3.Distance(currentTarget.transform.position, units[Constants.PLAYER][i].gameObject.transform.position));
                        if (distance <= witnessProximity && distance < closestDistance)
                        {
                            closestWitness = units[Constants.PLAYER][i].gameObject;
                            closestDistance = distance;
                        }
                    }
                }

                if (closestWitness != null)
                {
                    marineRelationshipEventHandler.TriggerRelationshipEvent(MarineRelationshipEventHandler.RelationshipEvent.Attacked,
                    selectedUnit.gameObject, closestWitness);
                }
            }
            else
            {
                dm.MarineNotEnoughAmmoDialogue(selectedUnit.transform);
                selectedUnit.ReturnToIdleAnimationState();
            }
        }
        else
        {
            dm.MarineCantAttackDialogue(selectedUnit.transform);
            selectedUnit.ReturnToIdleAnimationState();
        }
        GetCameraMove().DelayedDisableActionCam();
        return fired;
    }



    //Hitchance targeting stuffs
    public Canvas targetingCanvas;
    public RectTransform targetUI;
    bool targetPanelEnabled = false;

    /// <summary>
    /// Places the hit-chance panel over the target, 0.5 units up. The viewport point maps to canvas
    /// space centred on zero: on a 1920 by 1080 canvas, viewport (0.75, 0.5) gives (480, 0). It
    /// reschedules itself every 0.01 seconds until the panel is disabled or the target or
    /// references are gone.
    /// </summary>
    private void UpdateUnitTargetPanelPosition()
    {
        if (targetingCanvas == null ||
        currentTarget == null ||
        targetUI == null)
        {
            return;
        }

        if (targetPanelEnabled == false)
        {
            return;
        }

        RectTransform canvasRect = targetingCanvas.GetComponent<RectTransform>();

        Vector3 position = currentTarget.transform.position + new Vector3(0, 0.5f, 0);

        Vector2 viewportPoint = Camera.main.WorldToViewportPoint(position);
        Vector2 newPos = new Vector2(((viewportPoint.x * canvasRect.sizeDelta.x) - (canvasRect.sizeDelta.x * 0.5f))
        , (viewportPoint.y * canvasRect.sizeDelta.y) - (canvasRect.sizeDelta.y * 0.5f));

        targetUI.anchoredPosition = newPos;

        Invoke("UpdateUnitTargetPanelPosition", 0.01f);
    }

    public GameObject crosshairHolder;
    public GameObject healthPaneName;
    public GameObject healthPipsSetLeft;
    public GameObject healthPipsSetRight;
    public GameObject armorPipsSet;
    public GameObject headShotTarget;
    public Text headShotTargetText;
    public GameObject centerMassTarget;
    public Text centerMassTargetText;

    public GameObject health1;
    public GameObject health2;
    public GameObject health3;
    public GameObject health4;
    public GameObject health5;
    public GameObject health6;
    public GameObject health7;
    public GameObject health8;
    public GameObject health9;
    public GameObject health10;
   
    public GameObject armor1;
    public GameObject armor2;
    public GameObject armor3;
    public GameObject armor4;
    public GameObject armor5;
    public GameObject armor6;
    public GameObject armor7;
    public GameObject armor8;

    /// <summary>
    /// Pip arrays read by UpdateTargetingHealthArmor, which indexes up to 10 health and 8 armor
    /// entries.
    /// </summary>
    public GameObject[] healthPips;
    public GameObject[] armorPips;

    /// <summary>
    /// Opens the panel: subtarget texts first, then the name, then the pips. targetPanelEnabled has
    /// to be set before UpdateUnitTargetPanelPosition, or that method returns without starting its
    /// loop.
    /// </summary>
    private void PopupUnitTargetPanel()
    {
        crosshairHolder.SetActive(true);

        InitializeSubtargeting();
        healthPaneName.GetComponent<Text>().text = currentTarget.GetComponent<EnemyController>().GetEnemyUnitName();
        targetPanelEnabled = true;
        
        //update health and armor
        UpdateTargetingHealthArmor(currentTarget);

        UpdateUnitTargetPanelPosition();
    }

    /// <summary>
    /// Clearing targetPanelEnabled stops the position loop at its next call.
    /// </summary>
    private void DisablePopupUnitTargetPanel()
    {
        crosshairHolder.SetActive(false);
        targetPanelEnabled = false;
    }

    /// <summary>
    /// Builds a text summary of the target plus the marine's class effect, and sets subtargetMode
    /// as a side effect.
    /// </summary>
    private string GetUnitTargetPanelText(SubtargetMode mode)
    {
        subtargetMode = mode;

        string enemyTitle = currentTarget.gameObject.GetComponent<EnemyController>().
            GetEnemyUnitName();

        return enemyTitle + " Health: " + currentTarget.health +
        Environment.NewLine + enemyTitle + " Armor: " + currentTarget.gameObject.GetComponent<UnitClass>().armorRating +
        Environment.NewLine + enemyTitle + " Action: " + currentTarget.currMoves +
        Environment.NewLine + GetMarineClassAttackEffectDescription(selectedUnit.gameObject.GetComponent<UnitClass>().className);
    }

    /// <summary>
    /// Unknown class names give an empty string.
    /// </summary>
    public string GetMarineClassAttackEffectDescription(string className)
    {
        string text = string.Empty;
        string classNameWithColorCodes = TextCodes.GetClassWithColorCodes(className);
        switch (className)
        {
            case "Leader":
                text = classNameWithColorCodes + ": Can knock target to an adjacent tile.";
                break;
            case "Scout":
                text = classNameWithColorCodes + ": Missing grants 2 Action.";
                break;
            case "Grenadier":
                text = classNameWithColorCodes + ": Deals splash damage that cannot kill units.";
                break;
            case "Support":
                text = classNameWithColorCodes + ": Strips 2 Action from target.";
                break;
            case "Engineer":
                text = classNameWithColorCodes + ": Strips additional 1 Armor from target.";
                break;
        }
        return text;
    }

    public void EnableSelectedUnitPanel()
    {
    }

    public void DisableSelectedUnitPanel()
    {
        selectedUnitPanel.SetActive(false);
    }

    public void TriggerTargetKilledDialogue(Unit u)
    {
        dm.MarineTargetKillDialogue(u.transform);
    }

    /// <summary>
    /// Hides the hit-chance panel right before the shot.
    /// </summary>
    void PreSelectedUnitAttack()
    {
        DisablePopupUnitTargetPanel();
    }

    [System.Serializable]
    public enum SubtargetMode
    {
        CenterMass,
        HeadShot
    }

    public SubtargetMode subtargetMode;

    /// <summary>
    /// Same purple at 35 percent and 5 percent alpha for the chosen and unchosen subtarget panels.
    /// </summary>
    Color targetPanelColor = new Color(0.61f, 0.16f, 0.81f, 0.35f);
    Color untargetPanelColor = new Color(0.61f, 0.16f, 0.81f, 0.05f);
    float fadedTransparency = 0.2f;

    void ResetSubtargeting()
    {
        subtargetMode = SubtargetMode.CenterMass;
    }

    /// <summary>
    /// Fills both hit-chance labels, setting subtargetMode before each one is built, and leaves the
    /// panel on CenterMass with the head-shot option dimmed to fadedTransparency.
    /// </summary>
    private void InitializeSubtargeting()
    {
        subtargetMode = SubtargetMode.HeadShot;
        headShotTargetText.text =
        "<size=32>" + selectedUnit.GetTargetProjectedHitChance().ToString() +
            "%</size>" +
            Environment.NewLine +
            "Head Shot";

        centerMassTarget.GetComponent<Image>().color = untargetPanelColor;
        centerMassTarget.GetComponent<Image>().color = targetPanelColor;
        centerMassTargetText.color =
            new Color(centerMassTargetText.color.r,
                          centerMassTargetText.color.g,
                          centerMassTargetText.color.b, 1f);

        subtargetMode = SubtargetMode.CenterMass;
        centerMassTargetText.text =
        "<size=32>" + selectedUnit.GetTargetProjectedHitChance().ToString() +
        "%</size>" +
        Environment.NewLine +
        "Center Mass";

        headShotTarget.GetComponent<Image>().color = untargetPanelColor;

        headShotTargetText.color =
            new Color(headShotTargetText.color.r,
                      headShotTargetText.color.g,
                      headShotTargetText.color.b, fadedTransparency);
    }

    void PreUnitMoving()
    {
        dm.MarineMovingDialogue(selectedUnit.transform);
    }

    public void PreUnitGuarding()
    {
        dm.MarineGuardingDialogue(selectedUnit.transform);
    }

    /// <summary>
    /// Raises a counter on the selected marine's UnitClass by 1; nothing happens without a
    /// selection.
    /// </summary>
    public void TriggerDoorOpen()
    {
        if (selectedUnit)
        {
            selectedUnit.GetComponent<UnitClass>().IncreaseLizEngland(1);
        }
    }
    /// <summary>
    /// Levels per mission. Clearing this many finishes the set and changes how
    /// CloseMissionDebriefingScreen continues.
    /// </summary>
    public static int levelsPerSet = 3;

    /// <summary>
    /// Runs once when the player wins: unlock calls, a veteran point for each marine, mission
    /// success, level count up, score, and a one-time clear bonus when the new level number reaches
    /// levelsPerSet. It then builds the debrief, saves, clears level stats and shows Continue after
    /// two seconds.
    /// </summary>
    public void ExecutePlayerMissionWin()
    {
        if (gm == null)
        {
            gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        }

        GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockWinOneLevel();

        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            units[Constants.PLAYER][i].gameObject.GetComponent<UnitClass>().IncreaseVeteran(1);
        }


        gm.FlagCurrentMissionSuccess();

        gm.levelNumber += 1;

        gm.ModScore(GAME_MAIN.PlayerScoreRatings.LevelCleared, 1);

        MissionManager mm = GameObject.Find("_MissionManager").GetComponent<MissionManager>();

        string missionNiceStatus = string.Empty;
        // Mission indices 1 to 7 map to display names; any other index leaves the name empty.
        switch (mm.missionIndex)
        {
            case 1:
                missionNiceStatus = "Mandrake Moon";
                break;
            case 2:
                missionNiceStatus = "Scred Minor";
                break;
            case 3:
                missionNiceStatus = "Memik Vox";
                break;
            case 4:
                missionNiceStatus = "Kado Hel";
                break;
            case 5:
                missionNiceStatus = "Alien Ship";
                break;
            case 6:
                missionNiceStatus = "Robot Ship";
                break;
            case 7:
                missionNiceStatus = "Space Station";
                break;
        }
        
        // Example: levelNumber 2 became 3 above, and 3 >= 3, so the clear bonus and unlocks for
        // this mission index apply. Indices 1 to 4 score as planets, 5 and 6 as ships and 7 as the
        // station.
        if (gm.levelNumber >= levelsPerSet)
        {
            switch (mm.missionIndex)
            {
                case 1:
                    gm.ModScore(GAME_MAIN.PlayerScoreRatings.PlanetCleared, 1);
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockMandrakeMoon();
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockClearOnePlanet();
                    break;
                case 2:
                    gm.ModScore(GAME_MAIN.PlayerScoreRatings.PlanetCleared, 1);
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockScredMinor();
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockClearOnePlanet();
                    break;
                case 3:
                    gm.ModScore(GAME_MAIN.PlayerScoreRatings.PlanetCleared, 1);
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockMemikVox();
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockClearOnePlanet();
                    break;
                case 4:
                    gm.ModScore(GAME_MAIN.PlayerScoreRatings.PlanetCleared, 1);
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockKadoHel();
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockClearOnePlanet();
                    break;
                case 5:
                    gm.ModScore(GAME_MAIN.PlayerScoreRatings.ShipCleared, 1);
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockClearOneShip();
                    break;
                case 6:
                    gm.ModScore(GAME_MAIN.PlayerScoreRatings.ShipCleared, 1);
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockClearOneShip();
                    break;
                case 7:
                    gm.ModScore(GAME_MAIN.PlayerScoreRatings.StationCleared, 1);
                    GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockSpaceStation();
                    break;
                default:
                    break;
            }
        }

        SaveManager sm = GetSaveManager();

        int playerRunScore = gm.playerRunScore;

        playerWinTopText.text = string.Empty;
        playerWinLeftText.text = "<color=orange>Event\n--------\n";
        playerWinMiddleText.text = "<color=cyan>Count\n--------\n";
        playerWinRightText.text = "<color=purple>Value\n--------\n";

        playerWinTopText.text = playerWinTopText.text + "\n" +
        missionNiceStatus + "\n" +
        "Level " + gm.levelNumber.ToString() + " of " +
        levelsPerSet.ToString() + " cleared!\n\n" +
        "Run Score: " + playerRunScore.ToString() + "\n";

        // Each row holds event, count and value, which are appended to the left, middle and right
        // columns under their coloured headers.
        string[,] splitScoreStats = sm.GetSplitLevelScoreStats();

        for (int i = 0; i < splitScoreStats.GetLength(0); i++)
        {
            playerWinLeftText.text = playerWinLeftText.text + splitScoreStats[i, 0] + "\n";
            playerWinMiddleText.text = playerWinMiddleText.text + splitScoreStats[i, 1] + "\n";
            playerWinRightText.text = playerWinRightText.text + splitScoreStats[i, 2] + "\n";
        }

        playerWinLeftText.text += "</color>";//close the color bracket.
        playerWinMiddleText.text += "</color>";//close the color bracket.
        playerWinRightText.text += "</color>";//close the color bracket.

        playerWinUIObject.SetActive(true);

        // The mission index is set on the save manager before the tactical save is written.
        GetSaveManager().SetSaveFileMissionIndex(mm.missionIndex);

        SaveGameFromTacticalField();

        // Level stats are cleared only after the debrief text and the save have used them.
        sm.ClearLevelScoreStats();

        Invoke("ShowContinueButton", 2f);
    }

    public GameObject playerWinContinueButton;
    
    private void ShowContinueButton()
    {
        playerWinContinueButton.SetActive(true);
    }

    /// <summary>
    /// Every scene transition below goes through Invoke with this 0.1 second delay.
    /// </summary>
    float loadSceneDelay = 0.1f;//honestly all it needed was this 0.1f delay

    /// <summary>
    /// Below levelsPerSet the next level loads. At the end of a set, mission 7 shows the final
    /// victory, and any other mission resets the level to 0, stores it and returns to the ship once
    /// the save manager is idle.
    /// </summary>
    public void CloseMissionDebriefingScreen()
    {
        if (gm == null)
        {
            gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        }

        MissionManager mm = GameObject.Find("_MissionManager").GetComponent<MissionManager>();

        if (gm.levelNumber < levelsPerSet)
        {
            Invoke("SlowLoadTacticalFieldScene", loadSceneDelay);
        }
        else
        {
            if (mm.missionIndex == 7)
            {
                Invoke("SlowLoadPlayerGameVictory", loadSceneDelay);
            }
            else
            {
                gm.levelNumber = 0;
                SaveManager sm = GetSaveManager();
                sm.SetKeyValue("LevelNumber", gm.levelNumber);
                QueueSlowLoadShipInteriorScene();
            }
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds while the save manager is still writing a key, then loads the ship
    /// interior one delay later.
    /// </summary>
    void QueueSlowLoadShipInteriorScene()
    {
        SaveManager sm = GetSaveManager();
        
        if (sm.isSettingKeyValue == true)
        {
            Invoke("QueueSlowLoadShipInteriorScene", loadSceneDelay);
        }
        else
        {
            Invoke("SlowLoadShipInteriorScene", loadSceneDelay);
        }
    }

    /// <summary>
    /// Final screen: hides the debrief background, saves the run score, shows it and then deletes
    /// the save file, so the run cannot be continued.
    /// </summary>
    private void SlowLoadPlayerGameVictory()
    {
        GameObject.Find("PlayerWinBackground").SetActive(false);

        playerGameVictoryPanel.SetActive(true);

        missionEndSet = true;
        SaveManager sm = GetSaveManager();
        sm.SaveRunScore();

        playerGameVictoryText.text = "Congratulations on completing\n" +
        "<color=#00b4ff>Steam Marines 2</color>!\n\nYour <color=yellow>Score</color> this run was:\n" +
        sm.GetPlayerRunScore().ToString() + "\n\n" +
        "Thank you for playing!";
        sm.DeleteSaveFile();
    }

    /// <summary>
    /// Loss path: unlock call, end latch, run score saved, score read from the GAME_MAIN component
    /// on this object, save deleted, and the loss screen shown.
    /// </summary>
    public void EnemyWinCommanderKilled()
    {
        GameObject.Find("_DeveloperConsole").GetComponent<SteamScript>().UnlockLoseOneLevel();
        missionEndSet = true;
        SaveManager sm = GetSaveManager();
        sm.SaveRunScore();

        int playerRunScore = GetComponent<GAME_MAIN>().playerRunScore;

        sm.DeleteSaveFile();//this is really safe in here, because it deletes itself if it can

        ContentFillEnemyWinUIObject(playerRunScore);
        enemyWinUIObject.SetActive(true);
    }

    /// <summary>
    /// The text names the marine at index 0 of the player list, so that list must still hold at
    /// least one entry.
    /// </summary>
    void ContentFillEnemyWinUIObject(int runScore)
    {
        enemyWinUIText.text = units[Constants.PLAYER][0].gameObject.GetComponent<UnitClass>().GetFullNameAndRank() +
        " has died.\nThe space station remains in enemy hands.\n\n" +
        "Run Score: " +
        runScore.ToString();

        //move to the back so it renders on top of the up-stream logic for player en masse
        GameObject.Find("TacticalEventLogBackpanel").transform.SetAsLastSibling();
    }

    /// <summary>
    /// Unlocks developer console input before loading the main menu scene.
    /// </summary>
    public void SlowLoadMainMenuScene()
    {
        developerConsole.LockInput(false);
        SceneManager.LoadScene("mainMenu");
    }

    TacticalButtoncControls tbc;

    /// <summary>
    /// Both button-control methods run in order: reset or abort first, then return.
    /// </summary>
    void SlowLoadTacticalFieldScene()
    {
        tbc = asidButtonControl.GetComponent<TacticalButtoncControls>();
        tbc.ResetMissionLevel();
        tbc.ReturnToLevel();
    }

    void SlowLoadShipInteriorScene()
    {
        tbc = asidButtonControl.GetComponent<TacticalButtoncControls>();
        tbc.AbortMission();
        tbc.ReturnToShip();
    }


    private void SaveGameFromTacticalField()
    {
        GetSaveManager().SaveGameFromTacticalField();
    }

    /// <summary>
    /// Looks the save manager up by object name on every call.
    /// </summary>
    public SaveManager GetSaveManager()
    {
        return GameObject.Find("_SaveManager").GetComponent<SaveManager>();
    }

    /// <summary>
    /// Switches CenterMass to HeadShot: highlights the head-shot panel, rebuilds its label with the
    /// new mode set, dims centre mass and refreshes the pips. Does nothing without a target or when
    /// already on HeadShot; SubtargetPrevCycle is the mirror image.
    /// </summary>
    void SubtargetCycle()
    {
        if (currentTarget && subtargetMode == SubtargetMode.CenterMass)
        {
            headShotTarget.GetComponent<Image>().color = targetPanelColor;

            headShotTargetText.color =
                new Color(headShotTargetText.color.r,
                              headShotTargetText.color.g,
                              headShotTargetText.color.b, 1f);

            subtargetMode = SubtargetMode.HeadShot;

            headShotTargetText.text =

            "<size=32>" + selectedUnit.GetTargetProjectedHitChance().ToString() +
            "%</size>" +
            Environment.NewLine +
            "Head Shot";

            centerMassTarget.GetComponent<Image>().color = untargetPanelColor;

            centerMassTargetText.color =
            new Color(centerMassTargetText.color.r,
                          centerMassTargetText.color.g,
                          centerMassTargetText.color.b, fadedTransparency);

            UpdateTargetingHealthArmor(currentTarget);
        }
    }

    void SubtargetPrevCycle()
    {
        if (currentTarget && subtargetMode == SubtargetMode.HeadShot)
        {
            centerMassTarget.GetComponent<Image>().color = targetPanelColor;

            centerMassTargetText.color =
            new Color(centerMassTargetText.color.r,
                          centerMassTargetText.color.g,
                          centerMassTargetText.color.b, 1f);

            subtargetMode = SubtargetMode.CenterMass;

            centerMassTargetText.text =
            "<size=32>" + selectedUnit.GetTargetProjectedHitChance().ToString() +
            "%</size>" +
            Environment.NewLine +
            "Center Mass";

            headShotTarget.GetComponent<Image>().color = untargetPanelColor;
            headShotTargetText.color =
                new Color(headShotTargetText.color.r,
                              headShotTargetText.color.g,
                              headShotTargetText.color.b, fadedTransparency);

            UpdateTargetingHealthArmor(currentTarget);
        }
    }

    public void SetCurrentTarget(Unit newTarget)
    {
        currentTarget = newTarget;
    }

    /// <summary>
    /// Swaps the target's body material only on null transitions: none to some caches and replaces
    /// it, some to none restores it. Changing straight from one target to another does neither.
    /// </summary>
    private void PreChangeTarget(Unit newTarget)
    {
        //get material from target, cache it

        if (currentTarget == null && newTarget != null)
        {
            ChangeToTargetedMaterial(newTarget);
        }
        else if (currentTarget != null && newTarget == null)
        {
            ChangeToOriginalMaterial(currentTarget);
        }
    }

    [NonSerialized]
    public Unit currentTarget = null;
    Material originalTargetMaterial;
    public Material targetChangedMaterial;
    public GameObject rotatingCrosshair;

    /// <summary>
    /// Caches the material of the SkinnedMeshRenderer under the enemy's bodyMaterialParentObject.
    /// Only one original is held, so it has to be restored before another target is tinted.
    /// </summary>
    void ChangeToTargetedMaterial(Unit target)
    {
        EnemyController ec = target.gameObject.GetComponent<EnemyController>();

        GameObject bodyMaterialParent = ec.bodyMaterialParentObject;

        SkinnedMeshRenderer smr = bodyMaterialParent.GetComponent<SkinnedMeshRenderer>();

        originalTargetMaterial = smr.material;

        smr.material = targetChangedMaterial;
    }

    void ChangeToOriginalMaterial(Unit target)
    {
        EnemyController ec = target.gameObject.GetComponent<EnemyController>();

        GameObject bodyMaterialParent = ec.bodyMaterialParentObject;

        SkinnedMeshRenderer smr = bodyMaterialParent.GetComponent<SkinnedMeshRenderer>();

        smr.material = originalTargetMaterial;

        originalTargetMaterial = null;
    }

    /// <summary>
    /// A valid target resets all targeting state, becomes the current target, gets the targeting UI
    /// and an attack with fromUI true. If the marine is not yet facing it, KeyedAttack turns one
    /// step and HandlePlayerInput continues the turn on later frames.
    /// </summary>
    public override void TargetEnemyFromClick(GameObject target)
    {
        if (IsTargetValid(target.GetComponent<NaviUnit>()) == true)
        {
            turningTowardTarget = false;

            SetCurrentTarget(null);
            tacticalElementControl.GetComponent<TacticalElementControl>().
                HideTacticalElementPanel();

            ResetTacticalAndTargeting();



            SetCurrentTarget(target.GetComponent<Unit>());
            SetupTargetingUI(currentTarget);

            KeyedAttack(true);
        }
        else
        {
            dm.UpdateDialogue(selectedUnit.gameObject.transform, "Can't attack that target!", true, true);
        }
    }


    /// <summary>
    /// Returns true when a shot was fired or the marine is still turning, which tells
    /// HandlePlayerInput to stop for this frame. A missing marine or target resets targeting.
    /// Facing within 0.1 degrees, the UI or attack key fires, and a Target Painting talent makes
    /// the rest of the squad fire too. Without a target, the attack key enters targeting if attacks
    /// remain.
    /// </summary>
    public bool KeyedAttack(bool fromUI)
    {
        //These triggers will throw away any TacticalAction presets
        FlagAsAttackState();
        if (currentTarget)
        {
            cm.EnableActionCam(currentTarget.gameObject.transform);
        }
        //Up to here


        if (selectedUnit == null || currentTarget == null)
        {
            turningTowardTarget = false;

            SetCurrentTarget(null);
            tacticalElementControl.GetComponent<TacticalElementControl>().
                HideTacticalElementPanel();

            ResetTacticalAndTargeting();
        }
        else if (selectedUnit && currentTarget)
        {
            float angleToTargetMustBeUnder = 0.1f;

            if (Vector3.Angle(selectedUnit.transform.forward, currentTarget.transform.position - selectedUnit.transform.position) < angleToTargetMustBeUnder)
            {
                // fromUI skips the key check, so a UI click fires at once when the marine already
                // faces the target.
                if (fromUI == true ||
                developerConsole.GetKeyUp(KeybindingManager.attackKeybind) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    ResetTargetingInfo();
                    Invoke("ReleaseActionLock", 2f);

                    bool fired = SelectedUnitFireWeapon(currentTarget);

                    FlagAsNeutralState();
                    tacticalElementControl.GetComponent<TacticalElementControl>().HideTacticalElementPanel();

                    int[] modifiers = TalentManager.GetTalentModifiers(selectedUnit);
                    int painter = modifiers[(int)TalentClass.Modifiers.TargetPainting];

                    if (painter != 0 && fired)
                    {
                        ExecuteTargetPainting();
                    }
                    return true;
                }
                else if (developerConsole.GetKeyUp(KeybindingManager.pauseMenuKeybind))
                {
                    ResetTacticalAndTargeting();
                }
            }
            else
            {
                TurnTowardCurrentTarget();
                return true;
            }
        }
        if (selectedUnit && !currentTarget)
        {
            if (fromUI == true ||
            developerConsole.GetKeyUp(KeybindingManager.attackKeybind) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {//When not in a targeting standby, pressing the fire button will turn on standby mode.
                if (selectedUnit.currAttacks > 0)
                {
                TriggerFireAction();
                }
                else
                {
                    dm.MarineCantAttackDialogue(selectedUnit.transform);
                }

                return false;
            }
        }

        return false;

    }

    //UI Control Ripped Out Keyboard Controls!
    public void UIGuardButton()
    {
        if (isPlayerTurn)
            ActivateGuardMode();
    }

    public void UIMeleeButton()
    {
        if (isPlayerTurn)
            ActivateMelee();
    }

    /// <summary>
    /// UI buttons mirror keyboard actions and do nothing outside the player's turn; the camera
    /// buttons work at any time.
    /// </summary>
    public void UIAttackButton()
    {
        if (isPlayerTurn)
            KeyedAttack(true);
    }

    public void UICycleTargetButton()
    {
        if (isPlayerTurn)
            CycleNextTarget();
    }

    /// <summary>
    /// Toggles between the two subtarget modes based on the current one.
    /// </summary>
    public void UISubcycleButton()
    {
        if (isPlayerTurn)
        {
            if (subtargetMode == SubtargetMode.CenterMass)
            {
                SubtargetCycle();
            }
            else
            {
                SubtargetPrevCycle();
            }
        }
    }

    public void UICycleMarineButton()
    {
        if (isPlayerTurn)
            CycleNextMarineUnit();
    }

    public void UICamRotateButton()
    {
        co.RotateCameraQuadrant();
    }

    public void UICamAngleButton()
    {
        co.ToggleCameraAngle();

    }

    public void UIEndTurnButton()
    {
        if (isPlayerTurn)
            EndPlayerTurn();
    }
    //THE ABOVE FUNCTIONS CAN BE MIRRORED IN HANDLEPLAYERINPUT(BOOL)



    public int GetPlayerUnitCount()
    {
        // Counts living, non-null marines; the local variable hides the playerUnitCount field.
        int playerUnitCount = 0;
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            if (units[Constants.PLAYER][i])
            {
                if (units[Constants.PLAYER][i].GetComponent<Unit>().playerUnitIsDead == false)
                {
                    playerUnitCount++;
                }
            }
        }
        return playerUnitCount;
    }

    /// <summary>
    /// Selects the first marine and spends all of its action and attacks for the strafe.
    /// </summary>
    public void TriggerShipStrafe()
    {
        if (isPlayerTurn)
        {
            selectedUnit = units[Constants.PLAYER][0];
            selectedUnit.TriggerPaintShipTargetDialogue(selectedUnit.gameObject);
            selectedUnit.SetAttack(0);
            selectedUnit.SetAction(0);
        }
    }

    public void TriggerUnitAbilitySlot1()
    {
        if (isPlayerTurn)
            selectedUnit.gameObject.GetComponent<UnitAbilities>().TriggerUnitAbilitySlot1();
    }

    public void TriggerUnitAbilitySlot2()
    {
        if (isPlayerTurn)
            selectedUnit.gameObject.GetComponent<UnitAbilities>().TriggerUnitAbilitySlot2();
    }

    public void TriggerUnitAbilitySlot3()
    {
        if (isPlayerTurn)
            selectedUnit.gameObject.GetComponent<UnitAbilities>().TriggerUnitAbilitySlot3();
    }

    public void UnitTextUpdate(Unit u)
    {
        if (currentTarget != null)
        {
            if (currentTarget == u)
            {
                UpdateTargetingHealthArmor(u);
            }
        }
    }

    /// <summary>
    /// Previews the hit on the pips. healthAfterHit floors at 0; armor penetration is 1, or 2 for
    /// Engineers, capped at current armor. Example: health 5 and projected damage 2 give 3, so pips
    /// 0 to 4 show and 3 to 4 are marked. Armor 3 against an Engineer leaves 1, marking pips 1 and
    /// 2. Values above 10 health or 8 armor are not drawn.
    /// </summary>
    void UpdateTargetingHealthArmor(Unit u)
    {
        int damage = selectedUnit.GetTargetProjectedDamage(selectedUnit, u, false);
        int currentArmor = u.gameObject.GetComponent<UnitClass>().armorRating;
        int armorPenetration = 1;//the modifier modifies ONLY this number

        //Engineer modifier affecting preview now that I thought of it. and let it be known the damage modifiers already worked fine.
        if ("Engineer" == selectedUnit.gameObject.GetComponent<UnitClass>().GetClassName())
        {
            armorPenetration++;
        }

        if (currentArmor < armorPenetration)
        {
            armorPenetration = currentArmor;
        }

        int healthAfterHit = u.health - damage;
        if (healthAfterHit < 0)
        {
            healthAfterHit = 0;
        }

        for (int i = 0; i < 10; i++)
        {
            SetHealthPip(healthPips[i], false);

            if (u.health > i)
            {
                SetHealthPip(healthPips[i], true);

                if (i >= healthAfterHit)
                {
                    MarkHealthPip(healthPips[i], true);
                }
                else
                {
                    MarkHealthPip(healthPips[i], false);
                }
            }
        }

        int armorAfterHit = currentArmor - armorPenetration;
        if (armorAfterHit < 0)
        {
            armorAfterHit = 0;
        }

        for (int i = 0; i < 8; i++)
        {
            SetArmorPip(armorPips[i], false);

            if (currentArmor > i)
            {
                SetArmorPip(armorPips[i], true);

                if (i >= armorAfterHit)
                {
                    MarkArmorPip(armorPips[i], true);
                }
                else
                {
                    MarkArmorPip(armorPips[i], false);
                }
            }
        }
    }

    void SetHealthPip(GameObject healthPip, bool enabled)
    {
        if (enabled)
        {
            healthPip.SetActive(true);
        }
        else
        {
            healthPip.SetActive(false);
        }
    }

    void MarkHealthPip(GameObject healthPip, bool mark)
    {
        HealthPip hp = healthPip.GetComponent<HealthPip>();
        hp.Mark(mark);
    }

    void SetArmorPip(GameObject armorPip, bool enabled)
    {
        if (enabled)
        {
            armorPip.SetActive(true);
        }
        else
        {
            armorPip.SetActive(false);
        }
    }

    void MarkArmorPip(GameObject armorPip, bool mark)
    {
        ArmorPip ap = armorPip.GetComponent<ArmorPip>();
        ap.Mark(mark);
    }

    /// <summary>
    /// Raises the selected marine's panel, recolours every marine's panel and refreshes action bar
    /// tooltips, finding GAME_MAIN the first time.
    /// </summary>
    public void MarineUnitUIChange()
    {
        //Show Selected marine's UI one top
        if (selectedUnit != null)
        {
            selectedUnit.ShowUnitInfoPanelUIOnTop();
        }

        //Update all unit UI info panel colors.
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            units[Constants.PLAYER][i].UpdateUnitInfoPanelColor();
        }

        if(gm == null)
        {
            gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        }

        gm.RefreshActionBarTooltips();
    }

    GAME_MAIN gm;
    GameObject tmo;
    TooltipManager tm;

    /// <summary>
    /// Caches the tooltip manager object and component on first success. If the object is missing,
    /// the call does nothing and tries again next time.
    /// </summary>
    public void ToggleTooltips()
    {
        if (tmo == null)
        {
            tmo = GameObject.Find("_TooltipManager");
        }

        if (tmo != null && tm == null)
        {
            tm = tmo.GetComponent<TooltipManager>();
        }
        
        if (tm != null)
        {
            tm.ToggleTooltips();
        }
    }

    /// <summary>
    /// Each unit flips its own overlay, so units already out of step stay out of step. The new
    /// state is then recorded if an action lock is active.
    /// </summary>
    public void ToggleUnitOverlays()
    {
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            units[Constants.PLAYER][i].ToggleUnitOverlay();
        }

        for (int i = 0; i < units[Constants.ENEMY].Count; i++)
        {
            units[Constants.ENEMY][i].ToggleUnitOverlay();
        }

        SetOverlayStatusAtLockTime(GetUnitOverlayStatus());
    }

    public void RegisterOverlayToggle(bool showUnitInfoOverlay)
    {
        SetOverlayStatusAtLockTime(showUnitInfoOverlay);
    }

    /// <summary>
    /// True if any marine shows its overlay; enemy overlays are not consulted.
    /// </summary>
    public bool GetUnitOverlayStatus()
    {
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            if (units[Constants.PLAYER][i].overlayShown)
            {
                return true;
            }
        }
        return false;
    }

    public GameObject popupMessageBox;
    public Text popupText;
    /// <summary>
    /// Pauses the game with timeScale 0 until ClosePopupMessage. Invoke timers wait as well, since
    /// they run on scaled time.
    /// </summary>
    public void PopupMessage(string message)
    {
        popupMessageBox.SetActive(true);
        popupText.text = message;
        Time.timeScale = 0f;
    }

    public void ClosePopupMessage()
    {
        popupMessageBox.SetActive(false);
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Attacker and target handed from the painting and counter-fire loops to FaceTarget and
    /// AttackTarget; both are overwritten on each iteration.
    /// </summary>
    private Unit queuedAttacker = null;
    private Unit targetPaintedTarget = null;

    /// <summary>
    /// Every marine other than the selected one turns toward the painted target and fires at it.
    /// </summary>
    private void ExecuteTargetPainting()//this is here so that it can account for marines in the team that didn't fire, maybe change this after I dial in the process
    {
        targetPaintedTarget = currentTarget;
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            if (selectedUnit != units[Constants.PLAYER][i])
            {

                queuedAttacker = units[Constants.PLAYER][i];
                FaceTarget();
                AttackTarget();
            }
        }
    }

    void FaceTarget()
    {
        queuedAttacker.TurnTowardTarget(targetPaintedTarget.gameObject.transform);
    }

    void AttackTarget()
    {

        queuedAttacker.FireWeaponAtTarget(targetPaintedTarget);
    }

    //space station fire logic handler
    public void HandleEnemyAttackStep(EnemyController ec)
    {
        // Each marine with a nonzero CounterFire modifier turns toward the attacking enemy and
        // fires at it.
        for (int i = 0; i < units[Constants.PLAYER].Count; i++)
        {
            int[] modifiers = TalentManager.GetTalentModifiers(units[Constants.PLAYER][i]);
            int spaceShipStrike = modifiers[(int)TalentClass.Modifiers.CounterFire];

            if (spaceShipStrike != 0)
            {
                queuedAttacker = units[Constants.PLAYER][i];
                targetPaintedTarget = ec.gameObject.GetComponent<Unit>();
                FaceTarget();
                AttackTarget();
            }
        }
    }

    /// <summary>
    /// The sound-off dialogue plays only during the player's turn.
    /// </summary>
    void MarineSelected()
    {
        if (isPlayerTurn)
        {
            dm.MarineSelectionSoundOffDialogue(selectedUnit.gameObject,
            (Unit.MarineClass)selectedUnit.marineClass, selectedUnit.gameObject.GetComponent<UnitClass>().isCommander);
        }
    }

    /// <summary>
    /// Indices outside the player list are ignored. The numbered wrappers below call it with the
    /// fixed indices 0 to 5.
    /// </summary>
    public void HoverOverMarine(int marineIndex)
    {
        if (marineIndex >= 0 && marineIndex < units[Constants.PLAYER].Count)
        {
            camMover.SetCameraTarget(units[Constants.PLAYER][marineIndex].transform);
        }
    }

    public void HoverOverMarine0()
    {
        HoverOverMarine(0);
    }

    public void HoverOverMarine1()
    {
        HoverOverMarine(1);
    }

    public void HoverOverMarine2()
    {
        HoverOverMarine(2);
    }

    public void HoverOverMarine3()
    {
        HoverOverMarine(3);
    }

    public void HoverOverMarine4()
    {
        HoverOverMarine(4);
    }

    public void HoverOverMarine5()
    {
        HoverOverMarine(5);
    }
}
