/*
 * Turns saved or freshly generated unit data into scene objects and hands each one to the
 * GameController on "GAME_MAIN" through InitOnUnitEvent. For a marine, SpawnUnitAtPosition packs
 * its long parameter list into a SaveManager.MarineUnit, and CreateMarine copies that into the
 * Unit, UnitClass, TalentManager, WeaponLoadout and ArmourManager components. Placement runs in
 * three steps: GetSpawnNode picks a tile, NodePosition turns it into a world position, and
 * PlaceOnNode links the unit and the tile both ways. The units lists are shared by every spawn
 * path, and unnamedMarines holds hub recruits until the delayed NameNewMarines gives them
 * surnames. Enemy random spawns should run after the squad is on the map, because their distance
 * check only sees marines that already stand on a node.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates the marines and enemies and keeps them in units ([0] marines, [1] enemies). In the tactical field a unit
/// stands on the node of its mapIndex (x = idx % 64, z = idx / 64); one without a usable tile is placed on a free one,
/// marines next to the squad and enemies away from it. In the hub the marines line up under "_PlayerUnits".
/// </summary>
public class UnitSpawner : MonoBehaviour
{
    /// <summary>
    /// SpawnRandomUnits replaces this array with new lists, so any reference kept to the old lists
    /// stops seeing units added afterwards.
    /// </summary>
    public List<Unit>[] units = new List<Unit>[] { new List<Unit>(), new List<Unit>() };

    // Marine prefab: Unit, UnitClass, TalentManager, WeaponLoadout, UnitAbilities, ArmourManager, a FOWRevealer child.
    public GameObject marinePrefab;
    // Enemy prefabs indexed by (int)EnemyController.EnemyType; random spawns use the ones set.
    public GameObject[] enemyPrefabs;
    /// <summary>
    /// The starting count before the level and difficulty are added: 5 on level 2, one step above
    /// Normal, gives 8 enemies.
    /// </summary>
    public int baseEnemyCount = 5;
    /// <summary>
    /// Seconds that DelayedEnemyUnitRandomSpawns waits before EnemyUnitRandomSpawns runs.
    /// </summary>
    public float enemySpawnDelay = 0.3f;
    /// <summary>
    /// Straight-line world distance. It is only preferred: when no free tile is this far from every
    /// marine, any free tile is used.
    /// </summary>
    public float minEnemyDistanceFromSquad = 10f;
    /// <summary>
    /// X offset per marine already under the roster object: the marine spawned when two are already
    /// there sits 3.0 to the right of the roster origin.
    /// </summary>
    public float rosterSpacing = 1.5f;

    /// <summary>
    /// Row width used to decode a mapIndex into grid coordinates when no tile object exists for it.
    /// </summary>
    const int mapStride = LevelGenerator.mazeDimension;
    /// <summary>
    /// Hub recruits still without a surname. SpawnMarineUnitInShipInterior fills it and
    /// NameNewMarines empties it.
    /// </summary>
    List<UnitClass> unnamedMarines = new List<UnitClass>();

    /// <summary>
    /// Returns null when no object of that name exists. The "_SaveManager" and "GAME_MAIN" lookups
    /// elsewhere in this class call GetComponent directly, so those objects must be present.
    /// </summary>
    static T FindOnObject<T>(string objectName) where T : Component
    {
        GameObject go = GameObject.Find(objectName);
        return go != null ? go.GetComponent<T>() : null;
    }

    public int GetRandomMarineClass()
    {
        // The int overload of Random.Range excludes its maximum, so the +1 lets Engineer, the last
        // class, be drawn.
        return Random.Range(0, (int)Unit.MarineClass.Engineer + 1);
    }

    /***************** MARINES *****************/

    public Unit SpawnUnitAtPosition(int marineClass, string portrait, string givenName, string surName, string callsign, string militaryRank,
        int serialNumber, int level, int experience, int currentHealth, int maximumHealth, int currentAction, int maximumAction,
        int currentAttacks, int maximumAttacks, int armorRating, int weaponIndex, int weaponDamageMod, int weaponCritDamageMod,
        int weaponCritRangeMod, int weaponAccuracyMod, int weaponAmmoToFireMod, int mapIndex,
        bool talent11, bool talent12, bool talent21, bool talent22, bool talent31, bool talent32, bool talent41, bool talent42,
        int promoted, int speedy, int assaulted, int missed, int lizEngland, int meatshield, int spotted, int veteran, int boarded,
        int ammoHog, int locked, int hacked, int lootMonger, int hulked,
        int promotedRank, int speedyRank, int assaultedRank, int lizEnglandRank, int meatshieldRank, int veteranRank, int ammoHogRank,
        int humanDamageDealt, int alienDamageDealt, int robotDamageDealt, int humanDamageTaken, int alienDamageTaken, int robotDamageTaken,
        bool isCommander, int armor, int aggression, int initiative, int empathy, int confidence, int will,
        int unitAbility1, int unitAbility2, int unitAbility3,
        int headArmorIndex, int torsoArmorIndex, int armsArmorIndex, int legsArmorIndex, int packArmorIndex)
    {
        // Packing the arguments into the save record lets tactical and hub marines share the same
        // CreateMarine path.
        SaveManager.MarineUnit mr = new SaveManager.MarineUnit
        {
            marineClass = marineClass, portrait = portrait, givenName = givenName, surName = surName, callsign = callsign,
            militaryRank = militaryRank, serialNumber = serialNumber, level = level, experience = experience,
            currentHealth = currentHealth, maximumHealth = maximumHealth, currentAction = currentAction, maximumAction = maximumAction,
            currentAttacks = currentAttacks, maximumAttacks = maximumAttacks, armorRating = armorRating, weaponIndex = weaponIndex,
            weaponDamageMod = weaponDamageMod, weaponCritDamageMod = weaponCritDamageMod, weaponCritRangeMod = weaponCritRangeMod,
            weaponAccuracyMod = weaponAccuracyMod, weaponAmmoToFireMod = weaponAmmoToFireMod, mapIndex = mapIndex,
            talent11 = talent11, talent12 = talent12, talent21 = talent21, talent22 = talent22,
            talent31 = talent31, talent32 = talent32, talent41 = talent41, talent42 = talent42,
            promoted = promoted, speedy = speedy, assaulted = assaulted, missed = missed, lizEngland = lizEngland,
            meatshield = meatshield, spotted = spotted, veteran = veteran, boarded = boarded, ammoHog = ammoHog, locked = locked,
            hacked = hacked, lootMonger = lootMonger, hulked = hulked,
            promotedRank = promotedRank, speedyRank = speedyRank, assaultedRank = assaultedRank, lizEnglandRank = lizEnglandRank,
            meatshieldRank = meatshieldRank, veteranRank = veteranRank, ammoHogRank = ammoHogRank,
            humanDamageDealt = humanDamageDealt, alienDamageDealt = alienDamageDealt, robotDamageDealt = robotDamageDealt,
            humanDamageTaken = humanDamageTaken, alienDamageTaken = alienDamageTaken, robotDamageTaken = robotDamageTaken,
            isCommander = isCommander, armor = armor, aggression = aggression, initiative = initiative, empathy = empathy,
            confidence = confidence, will = will, unitAbility1 = unitAbility1, unitAbility2 = unitAbility2, unitAbility3 = unitAbility3,
            headArmorIndex = headArmorIndex, torsoArmorIndex = torsoArmorIndex, armsArmorIndex = armsArmorIndex,
            legsArmorIndex = legsArmorIndex, packArmorIndex = packArmorIndex
        };

        // The tile is chosen first so the prefab is instantiated on it. When it is null, the
        // marine stands at the mapIndex grid position or the origin, and PlaceOnNode leaves it
        // without a node.
        TileNode node = GetSpawnNode(mapIndex, true);
        // Passing false for newMarine keeps saved armour indices that fit their slot. With no
        // parent, the marine sits at the scene root.
        Unit unit = CreateMarine(mr, null, NodePosition(node, mapIndex), false);
        PlaceOnNode(unit, node);
        RegisterUnit(unit);
        units[Constants.PLAYER].Add(unit);
        return unit;
    }

    /// <summary>
    /// A roster marine in the hub. loadedFromSave is false for a marine made just now (new campaign, recruit): it
    /// gets three random abilities when it has none and a random surname when it has none.
    /// </summary>
    public Unit SpawnMarineUnitInShipInterior(SaveManager.MarineUnit mr, bool loadedFromSave)
    {
        GameObject rosterObject = GameObject.Find("_PlayerUnits");
        if (rosterObject == null)
        {
            rosterObject = new GameObject("_PlayerUnits");
        }
        Transform roster = rosterObject.transform;
        // childCount is read before the new marine is parented, so the first one lands on the
        // roster origin. !loadedFromSave makes a new marine wear its class's tier 1 set.
        Unit unit = CreateMarine(mr, roster, roster.position + Vector3.right * (rosterSpacing * roster.childCount), !loadedFromSave);
        UnitClass uc = unit.GetComponent<UnitClass>();
        if (!loadedFromSave)
        {
            // Abilities are rolled only when all three slots are Null; one filled slot keeps the
            // other two as they are.
            if (uc.GetUnitAbilitySlotType(0) == UnitClass.UnitAbilities.Null && uc.GetUnitAbilitySlotType(1) == UnitClass.UnitAbilities.Null &&
                uc.GetUnitAbilitySlotType(2) == UnitClass.UnitAbilities.Null)
            {
                uc.SetRandomAbilities();
            }
            if (string.IsNullOrEmpty(uc.surName))
            {
                // The surname list is read at the end of SaveManager.Start, after a new campaign's crew is made.
                unnamedMarines.Add(uc);
                // Each new marine schedules a call. The first call names every queued marine and
                // clears the list, so the later calls find it empty.
                Invoke("NameNewMarines", 0.05f);
            }
        }
        units[Constants.PLAYER].Add(unit);
        return unit;
    }

    void NameNewMarines()
    {
        SaveManager sm = GameObject.Find("_SaveManager").GetComponent<SaveManager>();
        // While no surnames are loaded, the queue is kept, so its marines are named by the next
        // NameNewMarines call.
        if (sm.surnamesList == null || sm.surnamesList.Length == 0)
        {
            return;
        }
        foreach (UnitClass uc in unnamedMarines)
        {
            // Draws at most 10 times, until a name that is non-empty after Trim comes up. A marine
            // destroyed in the meantime compares equal to null and is skipped.
            for (int tries = 0; uc != null && string.IsNullOrEmpty(uc.surName) && tries < 10; tries++)
            {
                uc.surName = sm.GetRandomSurName().Trim();
            }
        }
        unnamedMarines.Clear();
    }

    /// <summary>
    /// Instantiates the marine and gives every component its values. A marine with no current health (one just
    /// generated) starts at its maximum. A new marine wears its class's tier 1 set; otherwise an armour index that
    /// does not fit its slot becomes that piece.
    /// </summary>
    Unit CreateMarine(SaveManager.MarineUnit mr, Transform parent, Vector3 position, bool newMarine)
    {
        // The object is placed before it is parented; SetParent with worldPositionStays true keeps
        // that world position.
        GameObject go = Instantiate(marinePrefab, position, Quaternion.identity);
        go.name = "Marine_" + mr.serialNumber;
        go.tag = "Player";
        if (parent != null)
        {
            go.transform.SetParent(parent, true);
        }

        // The clamped class drives the class name, the talents and the armour, while the Unit
        // keeps the saved value as it is: a saved 7 reads as Engineer on the sheet.
        int marineClass = Mathf.Clamp(mr.marineClass, 0, (int)Unit.MarineClass.Engineer);
        Unit u = go.GetComponent<Unit>();
        u.marineClass = mr.marineClass;
        // Any current health of 0 or below starts the marine at maximum health, a saved one as
        // well as a generated one.
        u.health = mr.currentHealth > 0 ? mr.currentHealth : mr.maximumHealth;
        u.currMoves = mr.currentAction;
        u.maxMoves = mr.maximumAction;
        u.currAttacks = mr.currentAttacks;
        u.armor = mr.armor;
        u.mapIndex = mr.mapIndex;
        u.playerSide = (int)Unit.TeamSide.Player;

        UnitClass uc = go.GetComponent<UnitClass>();
        uc.className = ((Unit.MarineClass)marineClass).ToString();
        // An empty string rather than null, because ShowPortrait calls StartsWith on the name.
        uc.portrait = mr.portrait != null ? mr.portrait : string.Empty;
        uc.givenName = mr.givenName;
        uc.surName = mr.surName;
        uc.callsign = mr.callsign;
        uc.militaryRank = mr.militaryRank;
        uc.serialNumber = mr.serialNumber;
        uc.level = mr.level;
        uc.experience = mr.experience;
        uc.maximumHealth = mr.maximumHealth;
        uc.maximumAction = mr.maximumAction;
        uc.maximumAttacks = mr.maximumAttacks;
        uc.armorRating = mr.armorRating;
        uc.weaponDamageMod = mr.weaponDamageMod;
        uc.weaponCritDamageMod = mr.weaponCritDamageMod;
        uc.weaponCritRangeMod = mr.weaponCritRangeMod;
        uc.weaponAccuracyMod = mr.weaponAccuracyMod;
        uc.weaponAmmoToFireMod = mr.weaponAmmoToFireMod;
        uc.aggression = mr.aggression;
        uc.initiative = mr.initiative;
        uc.empathy = mr.empathy;
        uc.confidence = mr.confidence;
        uc.will = mr.will;
        uc.promoted = mr.promoted;
        uc.speedy = mr.speedy;
        uc.assaulted = mr.assaulted;
        uc.missed = mr.missed;
        uc.lizEngland = mr.lizEngland;
        uc.meatshield = mr.meatshield;
        uc.spotted = mr.spotted;
        uc.veteran = mr.veteran;
        uc.boarded = mr.boarded;
        uc.ammoHog = mr.ammoHog;
        uc.locked = mr.locked;
        uc.hacked = mr.hacked;
        uc.lootMonger = mr.lootMonger;
        uc.hulked = mr.hulked;
        uc.promotedRank = mr.promotedRank;
        uc.speedyRank = mr.speedyRank;
        uc.assaultedRank = mr.assaultedRank;
        uc.lizEnglandRank = mr.lizEnglandRank;
        uc.meatshieldRank = mr.meatshieldRank;
        uc.veteranRank = mr.veteranRank;
        uc.ammoHogRank = mr.ammoHogRank;
        uc.humanDamageDealt = mr.humanDamageDealt;
        uc.alienDamageDealt = mr.alienDamageDealt;
        uc.robotDamageDealt = mr.robotDamageDealt;
        uc.humanDamageTaken = mr.humanDamageTaken;
        uc.alienDamageTaken = mr.alienDamageTaken;
        uc.robotDamageTaken = mr.robotDamageTaken;
        uc.isCommander = mr.isCommander;
        // A new three-slot array is built every time, whatever size the prefab's array had.
        uc.unitAbilities = new UnitClass.UnitAbilities[]
        {
            (UnitClass.UnitAbilities)mr.unitAbility1, (UnitClass.UnitAbilities)mr.unitAbility2, (UnitClass.UnitAbilities)mr.unitAbility3
        };

        TalentManager tm = go.GetComponent<TalentManager>();
        // Two talents per tier, tiers 1 to 4, in slot order. Slot i takes the talent
        // GetTalentForSlot gives for i and the class, and the loop stops at the shorter of the 8
        // flags and talentList.
        bool[] talents = { mr.talent11, mr.talent12, mr.talent21, mr.talent22, mr.talent31, mr.talent32, mr.talent41, mr.talent42 };
        for (int i = 0; tm != null && i < talents.Length && i < tm.talentList.Count; i++)
        {
            tm.talentList[i].SetTalent(go, TalentManager.GetTalentForSlot(i, marineClass), talents[i]);
        }

        WeaponLoadout wl = go.GetComponent<WeaponLoadout>();
        if (wl != null)
        {
            wl.index = mr.weaponIndex;
        }

        ArmourManager am = go.GetComponent<ArmourManager>();
        if (am != null)
        {
            int[] saved = { mr.headArmorIndex, mr.torsoArmorIndex, mr.armsArmorIndex, mr.legsArmorIndex, mr.packArmorIndex };
            for (int i = 0; i < saved.Length; i++)
            {
                // For class 1, a new marine gets 5, 6, 7, 8, 9. A loaded torso index of 32 has 32
                // % 5 == 2, which is not slot 1, so it becomes 6.
                saved[i] = newMarine ? marineClass * 5 + i : ArmorIndex(saved[i], i, marineClass);
            }
            am.QueueLoadCustomArmorSet(saved[0], saved[1], saved[2], saved[3], saved[4]);
        }
        return u;
    }

    // EquipmentIndexes run class * 5 + slot per tier (25 per tier), so a piece of the right slot has index % 5 == slot.
    static int ArmorIndex(int index, int slot, int marineClass)
    {
        // Keeps 0..49, which is two tiers of 25: index 27 in slot 2 is kept, while index 50 or -1
        // falls back to the tier 1 piece.
        return index >= 0 && index < 50 && index % 5 == slot ? index : marineClass * 5 + slot;
    }

    /***************** ENEMIES *****************/

    /// <summary>
    /// An enemy under SaveManager.enemyUnitsTransform. One saved with no health left is restored dead and hidden,
    /// so the lists keep their entries.
    /// </summary>
    public Unit SpawnEnemyUnitAtPosition(int type, int mapIndex, int health, int action, int armor, bool loadedFromSave, bool isBoss,
        int bossTier, bool canSummon, bool isOnPlayerSide, int turnsRemainingOnPlayerSide, bool isChanneling, int resurrections,
        bool isLootPinata, bool hasDeathExplosion)
    {
        // An unknown or unset type falls back to the first prefab that is set, but ec.enemyType is
        // still given the requested type.
        GameObject prefab = enemyPrefabs != null && type >= 0 && type < enemyPrefabs.Length ? enemyPrefabs[type] : null;
        for (int i = 0; prefab == null && enemyPrefabs != null && i < enemyPrefabs.Length; i++)
        {
            prefab = enemyPrefabs[i];
        }
        if (prefab == null)
        {
            Debug.LogError("UnitSpawner: no enemy prefab for type " + type);
            // EnemyUnitRandomSpawns ignores this return value, so a failed spawn there only logs.
            return null;
        }

        // Only a loaded enemy counts as dead; a fresh one spawned with 0 health is placed alive.
        bool dead = loadedFromSave && health <= 0;
        // Dead enemies take no tile, and NodePosition puts them at their mapIndex grid position.
        TileNode node = dead ? null : GetSpawnNode(mapIndex, false);
        SaveManager sm = GameObject.Find("_SaveManager").GetComponent<SaveManager>();
        GameObject go = Instantiate(prefab, NodePosition(node, mapIndex), Quaternion.identity);
        go.tag = "Enemy";
        go.transform.SetParent(sm.enemyUnitsTransform, true);

        Unit u = go.GetComponent<Unit>();
        UnitClass uc = go.GetComponent<UnitClass>();
        EnemyController ec = go.GetComponent<EnemyController>();
        if (ec != null)
        {
            ec.enemyType = (EnemyController.EnemyType)type;
        }
        u.playerSide = (int)Unit.TeamSide.Ai;
        u.health = dead ? 0 : health;
        u.currMoves = dead ? 0 : action;
        // The action maximum comes from the prefab's UnitClass, not from the saved action.
        u.maxMoves = uc.maximumAction;
        u.mapIndex = mapIndex;
        u.enemyIsDead = dead;
        uc.armorRating = armor;
        uc.isBoss = isBoss;
        uc.bossTier = bossTier;
        uc.canSummon = canSummon;
        uc.isOnPlayerSide = isOnPlayerSide;
        uc.turnsRemainingOnPlayerSide = turnsRemainingOnPlayerSide;
        uc.isChanneling = isChanneling;
        uc.resurrections = resurrections;
        uc.isLootPinata = isLootPinata;
        uc.hasDeathExplosion = hasDeathExplosion;

        if (dead)
        {
            // Inactive, it no longer blocks a tile in IsFree, yet it keeps its place in the lists.
            go.SetActive(false);
        }
        else
        {
            // When no free tile was found, node is null and the enemy keeps its instantiated
            // position without a node.
            PlaceOnNode(u, node);
        }
        // Dead enemies are registered with the GameController as well.
        RegisterUnit(u);
        units[Constants.ENEMY].Add(u);
        return u;
    }

    public void DelayedEnemyUnitRandomSpawns()
    {
        Invoke("EnemyUnitRandomSpawns", enemySpawnDelay);
    }

    /// <summary>
    /// Fills a new map (run after the squad is placed): baseEnemyCount plus the level number plus one per
    /// difficulty step above Normal, random types among the prefabs set, on free tiles away from the squad, the last
    /// one the level's boss (the mission is won when no boss is left). Then lets SaveManager see that the enemies
    /// are loaded.
    /// </summary>
    void EnemyUnitRandomSpawns()
    {
        GAME_MAIN gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        SaveManager sm = GameObject.Find("_SaveManager").GetComponent<SaveManager>();
        List<int> types = new List<int>();
        for (int i = 0; enemyPrefabs != null && i < enemyPrefabs.Length; i++)
        {
            if (enemyPrefabs[i] != null)
            {
                types.Add(i);
            }
        }

        // Subtracting the enums gives the steps above Normal, and modes below it add nothing.
        // Level 3, two steps up: 5 + 3 + 2 = 10. With no prefabs set, none spawn, but the count is
        // still reported.
        int count = types.Count == 0 ? 0 : baseEnemyCount + gm.levelNumber + Mathf.Max(0, gm.gameMode - GAME_MAIN.GameMode.Normal);
        for (int i = 0; i < count; i++)
        {
            // Types are drawn with replacement, so the same type can appear several times.
            int type = types[Random.Range(0, types.Count)];
            UnitClass template = enemyPrefabs[type].GetComponent<UnitClass>();
            bool boss = i == count - 1;
            // Health, action and armour come from the prefab's UnitClass, or 4, 4 and 0 without
            // one. mapIndex -1 makes GetSpawnNode pick a free tile away from the squad. The boss
            // is the last enemy, with tier levelNumber + 1; with a count of 1 the only enemy is
            // the boss.
            SpawnEnemyUnitAtPosition(type, -1, template != null ? template.maximumHealth : 4, template != null ? template.maximumAction : 4,
                template != null ? template.armorRating : 0, false, boss, boss ? gm.levelNumber + 1 : 0, false, false, 0, false, 0, false, false);
        }

        // Counts the whole enemy list, including enemies already in it before this fill.
        sm.enemyUnitCount = units[Constants.ENEMY].Count;
        sm.CheckEnemyUnitsLoaded();
    }

    /***************** DEMO PATH *****************/

    /// <summary>
    /// The navigation demo's start: playerCount units of prefabs[0] and enemyCount of prefabs[1] (or [0]) on random
    /// free tiles of map. GameController hooks their events itself.
    /// </summary>
    public List<Unit>[] SpawnRandomUnits(MapNav map, GameObject[] prefabs, int playerCount, int enemyCount)
    {
        units = new List<Unit>[] { new List<Unit>(), new List<Unit>() };
        List<TileNode> free = new List<TileNode>();
        // Tiles come from map.nodesCache, and from LevelGenerator's map only when that yields no
        // free tile.
        foreach (GameObject go in map != null && map.nodesCache != null ? map.nodesCache : new GameObject[0])
        {
            TileNode node = go != null ? go.GetComponent<TileNode>() : null;
            if (node != null && IsFree(node))
            {
                free.Add(node);
            }
        }
        if (free.Count == 0)
        {
            free = GetFreeNodes();
        }

        // Stops early when free tiles run out; null or empty prefabs spawn nothing.
        for (int i = 0; i < playerCount + enemyCount && free.Count > 0 && prefabs != null && prefabs.Length > 0; i++)
        {
            bool enemy = i >= playerCount;
            int pick = Random.Range(0, free.Count);
            // Enemies use prefabs[1] only when there are at least two prefabs.
            GameObject go = Instantiate(prefabs[enemy && prefabs.Length > 1 ? 1 : 0], free[pick].transform.position, Quaternion.identity);
            Unit u = go.GetComponent<Unit>();
            u.playerSide = (int)(enemy ? Unit.TeamSide.Ai : Unit.TeamSide.Player);
            PlaceOnNode(u, free[pick]);
            // The free list is computed once, so the used tile is removed to keep two units off
            // one tile.
            free.RemoveAt(pick);
            units[enemy ? 1 : 0].Add(u);
        }
        return units;
    }

    /***************** TILES *****************/

    void RegisterUnit(Unit unit)
    {
        GameController gc = FindOnObject<GameController>("GAME_MAIN");
        if (gc != null)
        {
            // Without a GameController, the unit gets no event hooks but is still added to the
            // lists.
            gc.InitOnUnitEvent(unit);
        }
    }

    static Vector3 NodePosition(TileNode node, int mapIndex)
    {
        if (node != null)
        {
            return node.transform.position;
        }
        // With a stride of 64, index 130 gives (2, 0, 2). A negative index gives the origin.
        return mapIndex >= 0 ? new Vector3(mapIndex % mapStride, 0f, mapIndex / mapStride) : Vector3.zero;
    }

    static void PlaceOnNode(Unit unit, TileNode node)
    {
        if (node == null)
        {
            return;
        }
        unit.transform.position = node.transform.position;
        unit.node = node;
        unit.mapnav = node.mapnav;
        // The unit's mapIndex is overwritten with the tile's idx, so it matches where the unit
        // actually stands, not the requested index.
        unit.mapIndex = node.idx;
        // The check stops a repeated placement from listing the unit on the tile twice.
        if (!node.units.Contains(unit))
        {
            node.units.Add(unit);
        }
    }

    static bool IsFree(TileNode node)
    {
        // Only Normal tiles can ever be free.
        if (node.tileTypeMask != TileNode.TileType.Normal)
        {
            return false;
        }
        foreach (NaviUnit u in node.units)
        {
            // Destroyed or inactive units (hidden dead enemies) do not block a tile.
            if (u != null && u.gameObject.activeInHierarchy)
            {
                return false;
            }
        }
        return true;
    }

    List<TileNode> GetFreeNodes()
    {
        List<TileNode> free = new List<TileNode>();
        // Without "MasterObject" the list is empty.
        LevelGenerator lg = FindOnObject<LevelGenerator>("MasterObject");
        foreach (TileNode node in lg != null ? lg.map : new TileNode[0])
        {
            if (node != null && IsFree(node))
            {
                free.Add(node);
            }
        }
        return free;
    }

    List<Unit> LivingMarinesOnMap()
    {
        List<Unit> marines = new List<Unit>();
        foreach (Unit u in units[Constants.PLAYER])
        {
            // A marine without a node has not been placed on this map, so it is left out along
            // with dead ones.
            if (u != null && u.node != null && !u.playerUnitIsDead)
            {
                marines.Add(u);
            }
        }
        return marines;
    }

    /// <summary>
    /// The node at mapIndex when it is a free floor tile; otherwise a free tile chosen for the side: a marine goes
    /// to the free tile nearest the squad by walking distance (anywhere when the squad has nobody on the map yet), an
    /// enemy to a random free tile at least minEnemyDistanceFromSquad from every marine.
    /// </summary>
    TileNode GetSpawnNode(int mapIndex, bool marine)
    {
        LevelGenerator lg = FindOnObject<LevelGenerator>("MasterObject");
        // The bounds check lets mapIndex -1, or an index past the map, go straight to the fallback
        // search.
        TileNode node = lg != null && mapIndex >= 0 && mapIndex < lg.map.Length ? lg.map[mapIndex] : null;
        if (node != null && IsFree(node))
        {
            return node;
        }

        List<Unit> squad = LivingMarinesOnMap();
        if (marine && squad.Count > 0)
        {
            // Breadth-first over the floor from the first marine, so the newcomer does not land behind a wall.
            Queue<TileNode> open = new Queue<TileNode>();
            // The start tile is marked seen so the search never returns to it; seen.Add is false
            // for a tile already visited.
            HashSet<TileNode> seen = new HashSet<TileNode> { squad[0].node };
            open.Enqueue(squad[0].node);
            while (open.Count > 0)
            {
                foreach (TileNode next in open.Dequeue().Neighbours)
                {
                    // Only Normal tiles are expanded, so walls stop the search, while occupied
                    // floor tiles are passed through to reach free ones beyond squadmates.
                    if (next == null || next.tileTypeMask != TileNode.TileType.Normal || !seen.Add(next))
                    {
                        continue;
                    }
                    if (IsFree(next))
                    {
                        return next;
                    }
                    open.Enqueue(next);
                }
            }
        }

        // A marine with no squad on the map, or no reachable free tile, goes to a random free tile
        // anywhere.
        List<TileNode> free = GetFreeNodes();
        if (!marine)
        {
            // With no marines on the map, TrueForAll is true for every tile, so all free tiles
            // count as far.
            List<TileNode> far = free.FindAll(n => squad.TrueForAll(m => Vector3.Distance(m.transform.position, n.transform.position) >= minEnemyDistanceFromSquad));
            if (far.Count > 0)
            {
                free = far;
            }
        }
        // Null when the map has no free tile; the caller then uses NodePosition's fallback
        // position.
        return free.Count > 0 ? free[Random.Range(0, free.Count)] : null;
    }
}
