/*
 * Drives one grid unit, marine or enemy, on top of the NaviUnit movement base: turn resets, tile
 * movement, weapon shots, stat changes, death, and the unit's overlay and dialogue lines. Shots go
 * from FireWeapon or FireWeaponAtTarget into ResolveShot, which rolls hit and crit from
 * GetHitChance and GetDamage, then applies armour, health, class effects and death. The
 * GameController is found lazily and shared for unit lists, selection, camera and dialogue. Enemy
 * moves run on Invoke timers: BeginEnemyMove starts a path, and PollEnemyMove waits for it and
 * then hands the enemy turn on. Death is guarded by deathHandled so its flow runs once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : NaviUnit
{
    /// <summary>
    /// marineClass stores these as ints; ResolveShot and ApplyClassHitEffect compare against them,
    /// and GetWeaponIndex falls back to marineClass as a weapon index when there is no
    /// WeaponLoadout.
    /// </summary>
    [System.Serializable]
    public enum MarineClass
    {
        Leader = 0,
        Scout = 1,
        Grenadier = 2,
        Support = 3,
        Engineer = 4,
    }

    [System.Serializable]
    public enum AnimationStateType
    {
        idle,
        walk,
        hit,
        death,
        idleToCombat,
        firePrimaryWeapon,
        combatToIdle,
        turnInPlace,
        melee,
    }

    //playerSide holds these values: marines are Player (= GameController.currPlayerTurn + 1), enemies Ai
    [System.Serializable]
    public enum TeamSide
    {
        None,
        Player,
        Ai,
    }

    /// <summary>
    /// ModHealth and SetHealth keep this at 0 or above; reaching 0 leads to TriggerDeath, either
    /// directly from the caller or through ResolveZeroHealth.
    /// </summary>
    public int health;
    public int currAttacks;
    public int armor;
    public int marineClass;
    public int mapIndex;
    /// <summary>
    /// A straight-line world distance checked by CanAttack, not a count of tile steps.
    /// </summary>
    public float attackRange = 5f;
    /// <summary>
    /// TriggerDeath sets one of these two flags, chosen by IsPlayerUnit; other code filters the
    /// unit lists on them.
    /// </summary>
    public bool enemyIsDead;
    public bool playerUnitIsDead;
    public bool isActing;
    public bool isGuarding;
    public bool didAttack;
    /// <summary>
    /// A user toggle: the overlay shows only while this is true and the unit is alive.
    /// </summary>
    public bool overlayShown = true;
    public AnimationStateType animationState = AnimationStateType.idle;

    //Base weapon stats, indexed by WeaponLoadout.index (= marine class); UnitClass weapon mods add to these
    static int[] baseWeaponDamage = { 3, 4, 3, 2, 3 };
    /// <summary>
    /// Accuracy is a percent hit chance before mods and range falloff; crit range is a percent crit
    /// chance, rolled only after a hit; crit damage is added on top of normal damage.
    /// </summary>
    static int[] baseWeaponAccuracy = { 75, 80, 65, 70, 70 };
    static int[] baseWeaponCritRange = { 10, 20, 10, 10, 15 };
    static int[] baseWeaponCritDamage = { 2, 3, 2, 2, 2 };
    /// <summary>
    /// With these two values a shot at 5 units loses round((5 - 2) * 4) = 12 points; anything
    /// within 2 units loses nothing.
    /// </summary>
    const float aimFalloffStart = 2f;       //world units before distance starts costing accuracy
    const int aimPenaltyPerUnit = 4;        //hit chance lost per world unit beyond that
    const int marineWeaponDamageType = 1;   //kinetic
    /// <summary>
    /// Delay before FinishFireSequence, or before the return to idle after a bonus shot.
    /// </summary>
    const float fireSequenceTime = 1f;
    /// <summary>
    /// A dead unit stays on the field this long before HideDeadUnit deactivates it.
    /// </summary>
    const float deadUnitHideDelay = 2.5f;
    const float enemyMovePollTime = 0.1f;
    /// <summary>
    /// With the 0.1 s poll, an enemy move is waited on for at most about 150 * 0.1 = 15 seconds
    /// before the turn is handed on anyway.
    /// </summary>
    const int enemyMovePollLimit = 150;
    /// <summary>
    /// Step count handed to GetReachableTiles by SendUnitToRandomTile.
    /// </summary>
    const int teleportRadius = 6;
    const string overlayChildName = "UnitInfoOverlay";

    /// <summary>
    /// Filled lazily by GetGC.
    /// </summary>
    GameController gc;
    /// <summary>
    /// Cached on the first overlay update of a player unit.
    /// </summary>
    SidePanelController spc;
    /// <summary>
    /// Set by every FireWeapon and by SetCurrentTarget; read for the projected hit chance.
    /// </summary>
    Unit currentTarget;
    /// <summary>
    /// Set once by TriggerDeath; it blocks a second death, SetHealth and the delayed
    /// ResolveZeroHealth.
    /// </summary>
    bool deathHandled;
    /// <summary>
    /// Counts the polls since the last BeginEnemyMove.
    /// </summary>
    int enemyMovePolls;

    /// <summary>
    /// Looks up the GAME_MAIN object by name on first use and caches its controller; while that
    /// object is missing this returns null and retries on the next call, so every caller checks for
    /// null.
    /// </summary>
    GameController GetGC()
    {
        if (gc == null)
        {
            GameObject gameMain = GameObject.Find("GAME_MAIN");
            if (gameMain != null)
            {
                gc = gameMain.GetComponent<GameController>();
            }
        }
        return gc;
    }

    /// <summary>
    /// Any one of the three flags counts, so a unit flagged dead from elsewhere is treated as dead
    /// even if TriggerDeath never ran.
    /// </summary>
    bool IsDead()
    {
        return deathHandled || enemyIsDead || playerUnitIsDead;
    }

    /// <summary>
    /// The Player side always counts as a marine. Otherwise a unit counts as one only when it is
    /// not on the Ai side and has no EnemyController, so a side of None with no EnemyController
    /// still reads as a marine.
    /// </summary>
    public bool IsPlayerUnit()
    {
        if (playerSide == (int)TeamSide.Player)
        {
            return true;
        }
        return playerSide != (int)TeamSide.Ai && GetComponent<EnemyController>() == null;
    }

    /***************** MOVEMENT AND TURNS *****************/

    public override bool MoveTo(TileNode target, ref int moves)
    {
        // Dead units never move, and a null target is refused before the base pathing sees it.
        if (IsDead() || target == null)
        {
            return false;
        }

        bool moved = base.MoveTo(target, ref moves);
        // mapIndex follows the tile only when the base move accepted it, so a refused move leaves
        // it unchanged.
        if (moved)
        {
            mapIndex = target.idx;
        }
        return moved;
    }

    public override void Reset()
    {
        // The class's action maximum replaces maxMoves before base.Reset, so that call already
        // sees it; a maximum of 0 or less leaves maxMoves as it was.
        UnitClass uc = GetComponent<UnitClass>();
        if (uc != null && uc.maximumAction > 0)
        {
            maxMoves = uc.maximumAction;
        }
        base.Reset();
        if (uc != null)
        {
            currAttacks = uc.maximumAttacks;
            //the "next attack this turn" bonuses expire with the turn
            uc.nextHitChance = 0;
            uc.nextCritChance = 0;
        }
        // didAttack covers only the current turn.
        didAttack = false;

        //dead units never get moves back, or the enemy phase would wait on them
        if (IsDead())
        {
            currMoves = 0;
            currAttacks = 0;
        }
        UpdateUnitInfoOverlay();
    }

    public void ChooseRandomTileAndMove()
    {
        if (node == null || IsDead())
        {
            return;
        }
        // With no moves left the unit resets first, so it has a range to wander in.
        if (currMoves <= 0)
        {
            Reset();
        }
        // Picks uniformly among the free walkable tiles within the current moves and spends moves
        // through MoveTo; with none reachable the unit stays put.
        List<TileNode> tiles = new List<TileNode>(GetReachableTiles(currMoves).Keys);
        if (tiles.Count > 0)
        {
            MoveTo(tiles[Random.Range(0, tiles.Count)], ref currMoves);
        }
    }

    public void SendUnitToRandomTile()
    {
        if (node == null || IsDead())
        {
            return;
        }
        // Places the unit at once on any free walkable tile within six steps; unlike
        // ChooseRandomTileAndMove it spends no moves and takes no path.
        List<TileNode> tiles = new List<TileNode>(GetReachableTiles(teleportRadius).Keys);
        if (tiles.Count > 0)
        {
            PlaceOnTile(tiles[Random.Range(0, tiles.Count)]);
        }
    }

    public void SelectEnemyMoveTile()
    {
        BeginEnemyMove(false);
    }

    public void SelectEnemyMeleeTile()
    {
        BeginEnemyMove(true);
    }

    //Moves toward the nearest living marine (melee: onto a free tile next to it when one is in reach).
    //The enemy turn runner does not continue after a move, so PollEnemyMove hands the turn on.
    void BeginEnemyMove(bool melee)
    {
        TileNode destination = null;
        Unit marine = GetNearestLivingMarine();

        if (marine != null && node != null && currMoves > 0 && !IsDead())
        {
            Dictionary<TileNode, int> reachable = GetReachableTiles(currMoves);
            // Starting from the current distance means only a tile strictly closer to the marine
            // can be chosen; if none is, destination stays null and the unit does not move.
            float bestDistance = Vector3.Distance(transform.position, marine.transform.position);
            int bestSteps = int.MaxValue;
            bool adjacentFound = false;

            foreach (KeyValuePair<TileNode, int> tile in reachable)
            {
                // Adjacency only counts for melee moves.
                bool adjacent = melee && marine.node != null && IsNeighbour(tile.Key, marine.node);
                float distance = Vector3.Distance(tile.Key.transform.position, marine.transform.position);

                if (adjacent)
                {
                    // An adjacent tile beats any non-adjacent choice: the first one found always
                    // takes over, and later ones only with fewer steps. Example: a closer
                    // non-adjacent tile, then an adjacent tile at 3 steps, then one at 2 steps
                    // ends on the 2-step tile.
                    if (!adjacentFound || tile.Value < bestSteps)
                    {
                        adjacentFound = true;
                        destination = tile.Key;
                        bestSteps = tile.Value;
                    }
                }
                else if (!adjacentFound && distance < bestDistance)
                {
                    // Non-adjacent tiles compete on straight-line distance to the marine, not on
                    // steps, and are ignored once an adjacent tile has been found.
                    destination = tile.Key;
                    bestDistance = distance;
                    bestSteps = tile.Value;
                }
            }
        }

        // Short-circuit evaluation means MoveTo runs only when a destination exists.
        bool moving = destination != null && MoveTo(destination, ref currMoves);

        // The poll starts even when nothing moved, so the turn is still handed on after one 0.1 s
        // tick; CancelInvoke drops any earlier poll so only one chain runs.
        enemyMovePolls = 0;
        CancelInvoke("PollEnemyMove");
        Invoke("PollEnemyMove", enemyMovePollTime);

        EnemyController ec = GetComponent<EnemyController>();
        // The walk animation starts only when a move began and the unit has its own
        // EnemyController.
        if (moving && ec != null)
        {
            ec.animationState = AnimationStateType.walk;
            ec.HandleAnimationState();
        }
    }

    void PollEnemyMove()
    {
        EnemyController ec = GetComponent<EnemyController>();
        // Re-arms itself every 0.1 s while the base reports isMoving, playing a move sound on each
        // tick, until the move ends or the poll limit is reached.
        if (isMoving && enemyMovePolls < enemyMovePollLimit)
        {
            enemyMovePolls++;
            Invoke("PollEnemyMove", enemyMovePollTime);
            if (ec != null)
            {
                ec.PlayMoveSFX();
            }
            return;
        }

        //the move spends the whole turn
        currMoves = 0;
        UpdateUnitInfoOverlay();

        GameController g = GetGC();
        // The next step of the enemy turn is asked of the GameController object's EnemyController
        // only during the enemy phase.
        if (g != null && !g.isPlayerTurn)
        {
            EnemyController turnRunner = g.GetComponent<EnemyController>();
            if (turnRunner != null)
            {
                turnRunner.EnemyTurn();
            }
        }

        // A dead unit keeps its death animation.
        if (ec != null && !IsDead())
        {
            ec.ReturnToIdleAnimationState();
        }
    }

    Unit GetNearestLivingMarine()
    {
        GameController g = GetGC();
        Unit nearest = null;
        if (g == null)
        {
            return null;
        }
        float nearestDistance = float.MaxValue;
        // Nearest by straight-line distance among marines that are alive and active in the
        // hierarchy; the result is null when there is no controller or no such marine, and then
        // BeginEnemyMove stays put.
        foreach (Unit u in g.units[Constants.PLAYER])
        {
            if (u != null && !u.playerUnitIsDead && u.gameObject.activeInHierarchy)
            {
                float distance = Vector3.Distance(transform.position, u.transform.position);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = u;
                }
            }
        }
        return nearest;
    }

    //Free tiles this unit can walk to within range steps, with the step count of each (breadth-first over Neighbours)
    Dictionary<TileNode, int> GetReachableTiles(int range)
    {
        Dictionary<TileNode, int> steps = new Dictionary<TileNode, int>();
        if (node == null)
        {
            return steps;
        }
        Queue<TileNode> open = new Queue<TileNode>();
        // The start tile is seeded at 0 so it is never entered again, and it is removed before
        // returning, so the result never holds the tile the unit stands on.
        steps[node] = 0;
        open.Enqueue(node);
        while (open.Count > 0)
        {
            TileNode current = open.Dequeue();
            int s = steps[current];
            // Tiles at the range limit are kept but not expanded; with a range of 0 or less only
            // the start is visited, so the result is empty.
            if (s >= range || current.Neighbours == null)
            {
                continue;
            }
            foreach (TileNode n in current.Neighbours)
            {
                // Occupied tiles, and tiles whose type bits share none with this unit's tileMask,
                // are neither returned nor walked through. Breadth-first order makes each stored
                // count the fewest steps: with range 2, free neighbours get 1 and their free
                // neighbours get 2.
                if (n == null || steps.ContainsKey(n) || (n.tileTypeMask & tileMask) == 0 || n.units.Count > 0)
                {
                    continue;
                }
                steps[n] = s + 1;
                open.Enqueue(n);
            }
        }
        steps.Remove(node);
        return steps;
    }

    static bool IsNeighbour(TileNode a, TileNode b)
    {
        // True when a is in b's neighbour list; false when b has no list.
        if (b.Neighbours == null)
        {
            return false;
        }
        foreach (TileNode n in b.Neighbours)
        {
            if (n == a)
            {
                return true;
            }
        }
        return false;
    }

    //Instant relocation (teleports, knockback): keeps the tile occupancy lists and mapIndex right
    void PlaceOnTile(TileNode tile)
    {
        // Leaving the old tile's list first keeps the unit listed on exactly one tile; tile must
        // be non-null.
        if (node != null)
        {
            node.units.Remove(this);
        }
        node = tile;
        tile.units.Add(this);
        mapIndex = tile.idx;
        // Only x and z come from the tile, and the unit keeps its own height.
        Vector3 p = tile.transform.position;
        transform.position = new Vector3(p.x, transform.position.y, p.z);
    }

    /***************** COMBAT *****************/

    public void SetCurrentTarget(Unit target)
    {
        currentTarget = target;
    }

    public void TurnTowardTarget(Transform target)
    {
        if (target == null)
        {
            return;
        }
        Vector3 direction = target.position - transform.position;
        // The offset includes height; a near-zero offset is skipped because it gives no direction
        // to face.
        if (direction.magnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }

    public bool CanAttack(Unit target)
    {
        // Needs a live target that is not this unit and is on another side, a live attacker with
        // an attack left, and a straight-line distance within attackRange: with range 5, a
        // distance of 5.0 passes and 5.1 fails.
        return target != null && target != this && !IsDead() && !target.IsDead() &&
            target.playerSide != playerSide && currAttacks > 0 &&
            Vector3.Distance(transform.position, target.transform.position) <= attackRange;
    }

    public bool Attack(Unit target)
    {
        if (!CanAttack(target))
        {
            return false;
        }
        AmmoBarTween abt = GetAmmoBar();
        WeaponLoadout wl = GetComponent<WeaponLoadout>();
        // Beyond CanAttack, the shared ammo bar must hold this weapon's ammoToFire when both the
        // bar and a WeaponLoadout exist; without either, the shot goes ahead.
        if (abt != null && wl != null && !abt.HaveAmmoToFire(wl.ammoToFire))
        {
            return false;
        }
        FireWeapon(target);
        return true;
    }

    //The selected marine's shot. GameController has already checked attacks and squad ammo,
    //paid the ammo-hog counter and will tween the ammo bar to totalAmmoCount.
    public void FireWeapon(Unit target)
    {
        // Only liveness and attacks left are checked here; range and side are left to the caller.
        if (target == null || IsDead() || target.IsDead() || currAttacks <= 0)
        {
            return;
        }

        SetCurrentTarget(target);
        // The attack is spent before the shot resolves, so the count is already down if the shot
        // kills.
        ModAttack(-1);
        didAttack = true;

        WeaponLoadout wl = GetComponent<WeaponLoadout>();
        AmmoBarTween abt = GetAmmoBar();
        if (wl != null && abt != null)
        {
            // The bar's total is clamped at 0: 2 left and a cost of 3 gives 0.
            abt.totalAmmoCount = Mathf.Max(0, abt.totalAmmoCount - wl.ammoToFire);
        }

        TurnTowardTarget(target.transform);
        animationState = AnimationStateType.firePrimaryWeapon;
        DelayPlayWeaponFX(0.1f);
        DelayPlayPrimaryWeaponSFX(0.1f);

        GameController g = GetGC();
        // A head shot follows the controller's current subtarget mode; with no controller the shot
        // aims centre mass.
        bool headShot = g != null && g.subtargetMode == GameController.SubtargetMode.HeadShot;
        ResolveShot(target, headShot, true);

        // Re-arming cancels any earlier pending finish, so one EndFireAction follows the last
        // shot.
        CancelInvoke("FinishFireSequence");
        Invoke("FinishFireSequence", fireSequenceTime);
    }

    //A bonus shot (target painting, counter-fire talents): costs no attack or ammo, aims centre mass
    public void FireWeaponAtTarget(Unit target)
    {
        if (target == null || IsDead() || target.IsDead())
        {
            return;
        }
        TurnTowardTarget(target.transform);
        animationState = AnimationStateType.firePrimaryWeapon;
        DelayPlayWeaponFX(0.1f);
        ResolveShot(target, false, false);
        // FinishFireSequence is not scheduled, so this shot does not end the controller's fire
        // action.
        Invoke("ReturnToIdleAnimationState", fireSequenceTime);
    }

    void FinishFireSequence()
    {
        ReturnToIdleAnimationState();
        GameController g = GetGC();
        // The fire action ends only if this unit is still selected when the timer fires.
        if (g != null && g.selectedUnit == this)
        {
            g.EndFireAction();
        }
    }

    void ResolveShot(Unit target, bool headShot, bool classEffects)
    {
        UnitClass uc = GetComponent<UnitClass>();
        int weapon = GetWeaponIndex(this);

        // Integer Random.Range excludes its upper bound, so the roll is 0 to 99 and hits when
        // below the chance: 63 hits on 63 of 100 rolls, 0 never hits and 100 always does.
        if (Random.Range(0, 100) < GetHitChance(target, headShot))
        {
            // The Scout weapon's 20 plus a class mod of 0 and a next-crit bonus of 5 gives a 25%
            // crit chance.
            int critChance = baseWeaponCritRange[weapon] + (uc != null ? uc.weaponCritRangeMod + uc.nextCritChance : 0);
            bool crit = Random.Range(0, 100) < critChance;
            // Damage is worked out before armour is stripped below, so the penetration only lowers
            // later hits.
            int damage = GetDamage(this, target, headShot, crit);

            if (crit)
            {
                Say(transform, "<color=yellow>Critical hit!</color>");
            }
            target.TriggerMarineDamageDialogue(damage, marineWeaponDamageType);

            //every hit strips armour: 1 point, 2 for Engineers (matches the targeting preview)
            UnitClass tuc = target.GetComponent<UnitClass>();
            if (tuc != null)
            {
                int penetration = (marineClass == (int)MarineClass.Engineer && IsPlayerUnit()) ? 2 : 1;
                // Capped at the current armour so the rating never goes below 0; with no armour
                // left, nothing is stripped.
                penetration = Mathf.Min(penetration, tuc.armorRating);
                if (penetration > 0)
                {
                    tuc.ModArmor(-penetration);
                }
            }

            target.ModHealth(-damage);
            // The splash fires whether or not this hit kills the main target.
            if (classEffects && marineClass == (int)MarineClass.Grenadier)
            {
                SplashAroundTarget(target);
            }

            if (target.health <= 0)
            {
                // ModHealth has already clamped health and scheduled ResolveZeroHealth;
                // TriggerDeath sets deathHandled first, so that delayed call does nothing and the
                // killer keeps the credit.
                target.SetHealth(0);
                target.TriggerDeath(this);
            }
            else
            {
                // Class hit effects and the hit animation apply only to survivors.
                if (classEffects)
                {
                    ApplyClassHitEffect(target);
                }
                EnemyController tec = target.GetComponent<EnemyController>();
                if (tec != null)
                {
                    tec.TriggerHitAnimation();
                }
            }
        }
        else
        {
            target.TriggerMarineMissDialogue(target.gameObject, marineWeaponDamageType);
            if (uc != null)
            {
                uc.missed++;
            }
            // The Scout's 2 action come back only on a missed main shot.
            if (classEffects && marineClass == (int)MarineClass.Scout)
            {
                ModAction(2);
                Say(transform, "<color=cyan>Scout</color>: Missed, repositioning! +2 Action");
            }
        }

        // Any resolved shot spends both one-shot bonuses, hit or miss, bonus shots included.
        if (uc != null)
        {
            uc.nextHitChance = 0;
            uc.nextCritChance = 0;
        }
    }

    //Class effects as GameController.GetMarineClassAttackEffectDescription states them
    void ApplyClassHitEffect(Unit target)
    {
        if (marineClass == (int)MarineClass.Support)
        {
            // Takes up to 2 action and never pushes the target below 0.
            target.ModAction(-Mathf.Min(2, target.currMoves));
            Say(target.transform, "<color=#008CA8FF>-2 Action!</color>");
        }
        else if (marineClass == (int)MarineClass.Leader && target.node != null && target.node.Neighbours != null && Random.Range(0, 2) == 0)
        {
            // Knockback happens on half the Leader's hits (the roll is 0 or 1). It picks the free
            // walkable neighbour of the target that is farthest from the shooter, and that tile
            // must be strictly farther than the target's current distance, so a target with no
            // such tile stays put.
            TileNode knockTile = null;
            float bestDistance = Vector3.Distance(transform.position, target.transform.position);
            foreach (TileNode n in target.node.Neighbours)
            {
                if (n != null && n.units.Count == 0 && (n.tileTypeMask & target.tileMask) != 0)
                {
                    float distance = Vector3.Distance(transform.position, n.transform.position);
                    if (distance > bestDistance)
                    {
                        bestDistance = distance;
                        knockTile = n;
                    }
                }
            }
            if (knockTile != null)
            {
                // PlaceOnTile keeps tile occupancy and mapIndex in step with the jump.
                target.PlaceOnTile(knockTile);
                Say(target.transform, "Knocked back!");
            }
        }
    }

    //Grenadier splash: 1 damage to the target's neighbours, never lethal
    void SplashAroundTarget(Unit target)
    {
        GameController g = GetGC();
        if (g == null)
        {
            return;
        }
        // Touches only units in the enemy list within 1.5 world units of the target, skipping the
        // target and the dead. Each gets ModHealth with what GetCappedAoeDamage returns for a base
        // of 1 and its current health, and the popup shows that value negated with no damage type.
        foreach (Unit u in g.units[Constants.ENEMY])
        {
            if (u != null && u != target && !u.IsDead() && Vector3.Distance(u.transform.position, target.transform.position) <= 1.5f)
            {
                int damage = g.GetCappedAoeDamage(1, u.health);
                u.ModHealth(damage);
                u.TriggerMarineDamageDialogue(-damage, 0);
            }
        }
    }

    public int GetTargetProjectedHitChance()
    {
        // A preview for targeting that uses the same formula as a real shot in the current
        // subtarget mode; it is 0 with no target set.
        if (currentTarget == null)
        {
            return 0;
        }
        GameController g = GetGC();
        return GetHitChance(currentTarget, g != null && g.subtargetMode == GameController.SubtargetMode.HeadShot);
    }

    public int GetTargetProjectedDamage(Unit attacker, Unit target, bool includeCrit)
    {
        // A fixed preview with no roll: includeCrit adds the crit bonus outright, and the result
        // is 0 when either unit is missing.
        if (attacker == null || target == null)
        {
            return 0;
        }
        GameController g = GetGC();
        return GetDamage(attacker, target, g != null && g.subtargetMode == GameController.SubtargetMode.HeadShot, includeCrit);
    }

    int GetHitChance(Unit target, bool headShot)
    {
        UnitClass uc = GetComponent<UnitClass>();
        // Leader weapon 75 with mods of 0 at 5 units gives 75 - 12 = 63. A head shot adds the
        // controller's headShotAimPenalty, or -15 with no controller, and the clamp keeps the
        // result within 0 to 100.
        int chance = baseWeaponAccuracy[GetWeaponIndex(this)];
        if (uc != null)
        {
            chance += uc.weaponAccuracyMod + uc.nextHitChance;
        }
        if (headShot)
        {
            GameController g = GetGC();
            chance += g != null ? g.headShotAimPenalty : -15;
        }
        float distance = Vector3.Distance(transform.position, target.transform.position);
        chance -= Mathf.RoundToInt(Mathf.Max(0f, distance - aimFalloffStart) * aimPenaltyPerUnit);
        return Mathf.Clamp(chance, 0, 100);
    }

    int GetDamage(Unit attacker, Unit target, bool headShot, bool crit)
    {
        int weapon = GetWeaponIndex(attacker);
        UnitClass auc = attacker.GetComponent<UnitClass>();
        UnitClass tuc = target.GetComponent<UnitClass>();
        // A Scout weapon of 4 with crit +3 against armour 2 gives 4 + 3 - 2 = 5. The alien and
        // robot bonuses exclude each other, alien first; armour comes off last and the result
        // never drops below 0.
        int damage = baseWeaponDamage[weapon];

        if (auc != null)
        {
            damage += auc.weaponDamageMod;
            if (tuc != null && tuc.isAlien)
            {
                damage += auc.alienDamageDealt;
            }
            else if (tuc != null && tuc.isRobot)
            {
                damage += auc.robotDamageDealt;
            }
        }
        if (headShot)
        {
            GameController g = GetGC();
            // The head shot bonus is 2 when there is no controller.
            damage += g != null ? g.headShotDamageBonus : 2;
        }
        if (crit)
        {
            damage += baseWeaponCritDamage[weapon] + (auc != null ? auc.weaponCritDamageMod : 0);
        }
        if (tuc != null)
        {
            damage -= tuc.armorRating;
        }
        return Mathf.Max(0, damage);
    }

    static int GetWeaponIndex(Unit u)
    {
        WeaponLoadout wl = u.GetComponent<WeaponLoadout>();
        // Prefers the WeaponLoadout index, falls back to marineClass, and clamps either into 0 to
        // 4 so the stat arrays are never indexed out of range.
        return Mathf.Clamp(wl != null ? wl.index : u.marineClass, 0, baseWeaponDamage.Length - 1);
    }

    AmmoBarTween GetAmmoBar()
    {
        // The squad-wide bar hangs off the controller's ammoFill; a null result makes callers skip
        // both the ammo check and the debit.
        GameController g = GetGC();
        if (g == null || g.ammoFill == null)
        {
            return null;
        }
        return g.ammoFill.GetComponent<AmmoBarTween>();
    }

    public bool CanPaintShipTarget()
    {
        //painting the target takes the commander's attack for the turn
        return !IsDead() && currAttacks > 0;
    }

    public void EnterGuardMode()
    {
        isGuarding = true;
        GameController g = GetGC();
        // The controller is told only when this unit is the selection.
        if (g != null && g.selectedUnit == this)
        {
            g.PreUnitGuarding();
        }
        UpdateUnitInfoOverlay();
    }

    public void ExitGuardMode()
    {
        isGuarding = false;
        UpdateUnitInfoOverlay();
    }

    public void ReturnToIdleAnimationState()
    {
        // Dead units stay on the death animation, so a late timer cannot set them back to idle.
        animationState = IsDead() ? AnimationStateType.death : AnimationStateType.idle;
    }

    /***************** STATS *****************/

    public void ModHealth(int amount)
    {
        //the dead neither heal nor bleed
        if (IsDead())
        {
            return;
        }
        int newHealth = health + amount;
        UnitClass uc = GetComponent<UnitClass>();
        // Healing caps at maximumHealth but never lowers health already above it: with a max of
        // 10, 8 healed by 5 gives 10, while 12 healed by 3 stays 12. Damage is not capped here.
        if (amount > 0 && uc != null && uc.maximumHealth > 0 && newHealth > uc.maximumHealth)
        {
            newHealth = Mathf.Max(uc.maximumHealth, health);
        }
        health = Mathf.Max(0, newHealth);
        OnStatsChanged();
        if (health <= 0)
        {
            //callers that kill call TriggerDeath right away; any that only drain health get it here
            CancelInvoke("ResolveZeroHealth");
            // CancelInvoke keeps only one pending zero-health check.
            Invoke("ResolveZeroHealth", 0.05f);
        }
    }

    public void SetHealth(int value)
    {
        // Sets health without scheduling a death check, so a caller that sets 0 must call
        // TriggerDeath itself, as ResolveShot does; ignored once death is handled.
        if (deathHandled)
        {
            return;
        }
        health = Mathf.Max(0, value);
        OnStatsChanged();
    }

    void ResolveZeroHealth()
    {
        // Kills with no killer credited if health is still 0 and death was not handled in the
        // meantime.
        if (!deathHandled && health <= 0)
        {
            TriggerDeath(null);
        }
    }

    public void ModAction(int amount)
    {
        SetAction(currMoves + amount);
    }

    public void SetAction(int value)
    {
        // Dead units are pinned at 0, and negative values clamp to 0.
        currMoves = IsDead() ? 0 : Mathf.Max(0, value);
        UpdateUnitInfoOverlay();
    }

    public void ModAttack(int amount)
    {
        SetAttack(currAttacks + amount);
    }

    public void SetAttack(int value)
    {
        // Dead units are pinned at 0, and negative values clamp to 0.
        currAttacks = IsDead() ? 0 : Mathf.Max(0, value);
        UpdateUnitInfoOverlay();
    }

    void OnStatsChanged()
    {
        UpdateUnitInfoOverlay();
        GameController g = GetGC();
        // The controller's unit text is refreshed only while some unit is selected.
        if (g != null && g.selectedUnit != null)
        {
            g.UnitTextUpdate(this);
        }
    }

    /***************** DEATH *****************/

    public void TriggerDeath(Unit killer)
    {
        // Runs once: deathHandled blocks repeat calls from a direct kill and from the delayed
        // ResolveZeroHealth.
        if (deathHandled)
        {
            return;
        }
        deathHandled = true;
        // The side is read before any death flag changes.
        bool isMarine = IsPlayerUnit();

        if (isMarine)
        {
            playerUnitIsDead = true;
        }
        else
        {
            enemyIsDead = true;
        }
        health = 0;
        currMoves = 0;
        currAttacks = 0;
        isGuarding = false;
        isActing = false;
        animationState = AnimationStateType.death;
        if (node != null)
        {
            // Leaving the tile's unit list frees the tile for pathing and knockback at once, while
            // the body stays visible until HideDeadUnit.
            node.units.Remove(this);
        }
        // Stops any pending move poll of this unit.
        CancelInvoke("PollEnemyMove");
        Invoke("HideDeadUnit", deadUnitHideDelay);
        ApplyOverlayVisibility();

        GameController g = GetGC();
        if (isMarine)
        {
            HandleMarineDeath(g);
        }
        else
        {
            HandleEnemyDeath(g, killer);
        }
    }

    void HandleMarineDeath(GameController g)
    {
        Say(transform, "<color=red>Marine down!</color>");
        if (g == null)
        {
            return;
        }

        if (g.camMover != null)
        {
            // The camera follows the fallen marine and stays locked for 2 s until
            // ReleaseDeathCameraLock.
            g.camMover.Follow(transform);
            g.camMover.playerDeathLock = true;
            Invoke("ReleaseDeathCameraLock", 2f);
        }

        UnitClass uc = GetComponent<UnitClass>();
        bool anyMarineAlive = false;
        foreach (Unit u in g.units[Constants.PLAYER])
        {
            // Counted as alive here is any other marine without the playerUnitIsDead flag, whether
            // or not its object is active.
            if (u != null && u != this && !u.playerUnitIsDead)
            {
                anyMarineAlive = true;
            }
        }

        //the loss screen reads units[0][0], so it is raised before this marine leaves the list
        if (((uc != null && uc.isCommander) || !anyMarineAlive) && !g.missionEndSet)
        {
            g.EnemyWinCommanderKilled();
        }

        // Deselection happens after the loss check.
        g.PreUnitDestructionDeselect(this);

        //the side panels follow the shortened roster
        foreach (Unit u in g.units[Constants.PLAYER])
        {
            if (u != null)
            {
                u.UpdateUnitInfoOverlay();
            }
        }
    }

    void HandleEnemyDeath(GameController g, Unit killer)
    {
        EnemyController ec = GetComponent<EnemyController>();
        // Experience and the kill line need a killer that counts as a marine; a null killer, as
        // from ResolveZeroHealth, gets neither.
        if (killer != null && killer.IsPlayerUnit())
        {
            UnitClass kuc = killer.GetComponent<UnitClass>();
            if (kuc != null && ec != null)
            {
                kuc.experience += ec.experienceGivenUponKilled;
            }
            if (g != null)
            {
                g.TriggerTargetKilledDialogue(killer);
            }
        }

        //the enemy's own controller scores the kill and switches to its death clip
        if (ec == null && g != null)
        {
            ec = g.GetComponent<EnemyController>();
        }
        if (ec != null)
        {
            ec.TriggerDeath(killer);
            // Only the enemy's own controller plays the death animation, not the fallback from the
            // GameController.
            if (ec.gameObject == gameObject)
            {
                ec.HandleAnimationState();
            }
        }
    }

    void ReleaseDeathCameraLock()
    {
        GameController g = GetGC();
        if (g != null && g.camMover != null)
        {
            g.camMover.playerDeathLock = false;
        }
    }

    //Dead units stay in the unit lists (callers filter on the dead flags) but leave the field
    void HideDeadUnit()
    {
        GameController g = GetGC();
        // If this unit is still targeted, the controller's target and icon are cleared before
        // deactivation.
        if (g != null && g.currentTarget == this)
        {
            g.SetCurrentTarget(null);
            g.DestroyTargetingIcon();
        }
        gameObject.SetActive(false);
    }

    /***************** DIALOGUE *****************/

    void Say(Transform speaker, string text)
    {
        GameController g = GetGC();
        // Sends a non-interrupting line through the dialogue manager; it is dropped without a
        // controller, a manager or a speaker.
        if (g != null && g.dm != null && speaker != null)
        {
            g.dm.UpdateDialogue(speaker, text, false, IsMarineSpeaker(speaker));
        }
    }

    static bool IsMarineSpeaker(Transform speaker)
    {
        Unit u = speaker.GetComponent<Unit>();
        // Speakers with no Unit component count as marines.
        return u == null || u.IsPlayerUnit();
    }

    static string GetDamageTypeName(int damageType)
    {
        // Unknown codes, including the 0 passed by the splash, add no suffix.
        switch (damageType)
        {
            case 1:
                return " <color=#C0C0C0>Kinetic</color>";
            case 2:
                return " <color=orange>Thermal</color>";
            case 3:
                return " <color=cyan>Energy</color>";
            default:
                return string.Empty;
        }
    }

    public void TriggerMarineDamageDialogue(int amount, int damageType)
    {
        // Dead units say nothing, and amounts of 0 or less show as no damage.
        if (IsDead())
        {
            return;
        }
        if (amount > 0)
        {
            Say(transform, "<color=red>-" + amount + " Health</color>" + GetDamageTypeName(damageType));
        }
        else
        {
            Say(transform, "<color=grey>No damage!</color>");
        }
    }

    public void TriggerMarineMissDialogue(GameObject target, int damageType)
    {
        // Spoken by the target object when given, otherwise by this unit.
        Say(target != null ? target.transform : transform, "<color=grey>Missed!</color>" + GetDamageTypeName(damageType) + " fire goes wide.");
    }

    public void TriggerWillDamageReductionDialogue(int damage)
    {
        Say(transform, "<color=#B57EDC>Willpower</color>: Shrugs it off! Damage reduced to " + damage + ".");
    }

    public void TriggerMarineCustomDialogue(GameObject speaker, string text, bool interrupt)
    {
        GameController g = GetGC();
        // The speaker defaults to this unit, and interrupt is passed through, unlike Say.
        Transform speakerTransform = (speaker != null ? speaker : gameObject).transform;
        if (g != null && g.dm != null)
        {
            g.dm.UpdateDialogue(speakerTransform, text, interrupt, IsMarineSpeaker(speakerTransform));
        }
    }

    public void TriggerMarineAcidBombDialogue(Transform target, string text)
    {
        Say(target, "<color=#9CFF00>Acid</color>: " + text);
    }

    public void TriggerPaintShipTargetDialogue(GameObject speaker)
    {
        // These paint-target lines speak from the given speaker's transform, which must be
        // non-null.
        Say(speaker.transform, "<color=yellow>Target painted!</color> I.S.S. Delhi, you are cleared hot. Danger close!");
    }

    public void TriggerPaintShipTargetFailNoTileDialogue(GameObject speaker)
    {
        Say(speaker.transform, "Need a tile to paint before the Delhi can strafe it!");
    }

    public void TriggerPaintShipTargetFailNoResourcesDialogue(GameObject speaker)
    {
        Say(speaker.transform, "No Attack left to paint a target this turn!");
    }

    public void TriggerPaintShipTargetFailNotCommanderDialogue(GameObject speaker)
    {
        Say(speaker.transform, "Only the commander can call in the Delhi!");
    }

    /***************** SOUND AND EFFECTS *****************/

    public void DelayPlayWeaponFX(float delay)
    {
        // Invoke finds the method by name, so renaming it leaves the timer with nothing to call.
        Invoke("PlayWeaponFX", delay);
    }

    void PlayWeaponFX()
    {
        //muzzle flash and casings are purely visual: nothing to drive here (no-op)
    }

    public void DelayPlayPrimaryWeaponSFX(float delay)
    {
        Invoke("PlayPrimaryWeaponSFX", delay);
    }

    void PlayPrimaryWeaponSFX()
    {
        // Only units with their own EnemyController have fire sounds: one of the non-null clips
        // among the three is picked at random and played at the SFX volume from GAME_MAIN.
        EnemyController ec = GetComponent<EnemyController>();
        if (ec == null)
        {
            return;
        }
        List<AudioClip> clips = new List<AudioClip>();
        foreach (AudioClip clip in new AudioClip[] { ec.weaponFireSFX1, ec.weaponFireSFX2, ec.weaponFireSFX3 })
        {
            if (clip != null)
            {
                clips.Add(clip);
            }
        }
        GAME_MAIN gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        if (clips.Count > 0)
        {
            // Ensures an AudioSource exists before GetComponent fetches it.
            PreTriggerSFX();
            GetComponent<AudioSource>().PlayOneShot(clips[Random.Range(0, clips.Count)], gm.GetSFXVolume());
        }
    }

    public void DelayDeActive(float delay)
    {
        Invoke("DeActive", delay);
    }

    void DeActive()
    {
        // Clears isActing once the delay from DelayDeActive runs out.
        isActing = false;
    }

    //Makes sure the unit has a source to play its one-shot sounds through
    public void PreTriggerSFX()
    {
        if (GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
        }
    }

    /***************** INFO OVERLAY *****************/

    Transform GetOverlay()
    {
        // Looked up by name on every call; null when the child is missing.
        return transform.Find(overlayChildName);
    }

    void ApplyOverlayVisibility()
    {
        Transform overlay = GetOverlay();
        if (overlay != null)
        {
            overlay.gameObject.SetActive(overlayShown && !IsDead());
        }
    }

    public void UpdateUnitInfoOverlay()
    {
        Transform overlay = GetOverlay();
        // Passing true also finds a TextMesh on an inactive child.
        TextMesh text = overlay != null ? overlay.GetComponentInChildren<TextMesh>(true) : null;
        if (text != null)
        {
            UnitClass uc = GetComponent<UnitClass>();
            // The text reads "HP 8/10  AR 2", then "AP 3  AT 1  GUARD" on the next line; without a
            // UnitClass the maximum is left out and armour shows 0.
            text.text = "HP " + health + (uc != null ? "/" + uc.maximumHealth : string.Empty) +
                "  AR " + (uc != null ? uc.armorRating : 0) +
                "\nAP " + currMoves + "  AT " + currAttacks + (isGuarding ? "  GUARD" : string.Empty);
        }

        if (IsPlayerUnit())
        {
            if (spc == null)
            {
                GameObject canvas = GameObject.Find("QuinaryCanvas");
                spc = canvas != null ? canvas.GetComponent<SidePanelController>() : null;
            }
            //the side panels need their wired arrays (one entry per panel)
            if (spc != null && spc.gc != null && spc.sidePanels != null && spc.sideUnitInfoPanelUI != null &&
                spc.sidePanelsUnitInfoPanelUITargetFollow != null &&
                spc.sideUnitInfoPanelUI.Length >= spc.sidePanels.Length &&
                spc.sidePanelsUnitInfoPanelUITargetFollow.Length >= spc.sidePanels.Length)
            {
                spc.UpdateSidePanel(this);
            }
        }
    }

    public void ShowUnitInfoPanelUIOnTop()
    {
        Transform overlay = GetOverlay();
        if (overlay != null)
        {
            //draw order only: the selected unit's overlay goes last among its siblings
            overlay.SetAsLastSibling();
        }
        UpdateUnitInfoOverlay();
    }

    public void UpdateUnitInfoPanelColor()
    {
        //values too: nothing else fills a marine's overlay and side panel before its first turn reset
        UpdateUnitInfoOverlay();
        Transform overlay = GetOverlay();
        TextMesh text = overlay != null ? overlay.GetComponentInChildren<TextMesh>(true) : null;
        if (text == null)
        {
            return;
        }
        GameController g = GetGC();
        // Colour precedence: dead in grey, then any non-marine in red, then the selected marine
        // and other marines in their own two colours.
        if (IsDead())
        {
            text.color = Color.grey;
        }
        else if (!IsPlayerUnit())
        {
            text.color = Color.red;
        }
        else if (g != null && g.selectedUnit == this)
        {
            text.color = new Color32(0, 255, 213, 255);
        }
        else
        {
            text.color = new Color32(44, 126, 238, 255);
        }
    }

    public void ToggleUnitOverlay()
    {
        // A dead unit stays hidden whatever the toggle says.
        overlayShown = !overlayShown;
        ApplyOverlayVisibility();
    }
}
