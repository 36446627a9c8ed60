// The tactical field (squareTileShipInterior) and the first-person demo (firstPersonShooter), built as the scenes hold them.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    // Units stand on a layer of their own, so the line-of-sight casts (layers 0, 2, 4) see walls and doors only;
    // the tiles have theirs, added to the pointer cast by TMNController.
    const int tacUnitLayer = 8, tacTilesLayer = 9;

    static void SquareTileShipInterior()
    {
        GameObject canvasGo = Obj("Canvas", null, true);
        Canvas canvas = canvasGo.AddComponent<Canvas>();
        // The HUD canvas is built by hand with a GraphicRaycaster, so its buttons receive pointer
        // clicks.
        canvasGo.AddComponent<GraphicRaycaster>();
        Transform ui = canvasGo.transform;
        Add<EventSystem>("EventSystem");
        ConsoleSet(ui);

        GameObject gmObj = Obj("GAME_MAIN");
        GameController gc = gmObj.AddComponent<GameController>();
        // GameController, GAME_MAIN, EnemyController, DialogueManager, UnitSpawner and
        // MarineRelationshipEventHandler all share one GameObject.
        GAME_MAIN gameMain = gmObj.AddComponent<GAME_MAIN>();
        gmObj.AddComponent<EnemyController>();
        gc.dm = gmObj.AddComponent<DialogueManager>();
        UnitSpawner us = gmObj.AddComponent<UnitSpawner>();
        gc.marineRelationshipEventHandler = gmObj.AddComponent<MarineRelationshipEventHandler>();
        // gc and its DialogueManager point at one and the same DialogueBox TextMesh object, which
        // starts hidden.
        gc.dialogueBox = gc.dm.dialogueBox = Add<TextMesh>("DialogueBox").gameObject;
        gc.dialogueBox.SetActive(false);
        us.marinePrefab = TacMarinePrefab();
        // enemyPrefabs is indexed by EnemyType, as built in TacEnemyPrefabs; types without a row
        // leave null slots.
        us.enemyPrefabs = TacEnemyPrefabs();

        gc.map = Add<MapNav>("MapNav");
        // tilesLayer is set to tacTilesLayer, 9.
        gc.map.tilesLayer = tacTilesLayer;
        gc.lg = Add<LevelGenerator>("MasterObject");
        gc.lg.mapNav = gc.map;
        // LevelGenerator shares gc's MapNav, and its GameObject also serves as gc.masterObject.
        gc.masterObject = gc.lg.gameObject;

        // The pivot glides after the selected unit; the camera looks down on it from high above, so every tile of the
        // map lies in front of it.
        gc.camPivot = Obj("CamPivot");
        gc.camPivot.transform.position = new Vector3(32f, 0f, 32f);
        gc.camMover = gc.camPivot.AddComponent<CameraMove>();
        Camera cam = MainCamera(gc.camPivot.transform);
        cam.transform.localPosition = new Vector3(0f, 24f, -4f);
        // Under an unrotated pivot at (32, 0, 32), the local offset (0, 24, -4) is world (32, 24,
        // 28). LookAt then tilts the camera about 80° below horizontal (atan 24/4).
        cam.transform.LookAt(gc.camPivot.transform.position);
        cam.gameObject.AddComponent<CameraOrbit>();
        gc.dofScatter = cam.gameObject.AddComponent<DepthOfFieldScatter>();
        GameObject floater = Obj("StatusEffectFloater");
        floater.AddComponent<TextMesh>();
        // The status floater turns toward the scene camera through StatusFaceCamera.
        floater.AddComponent<StatusFaceCamera>().cameraToLookAt = cam;
        gc.selectionMarker = Add<SelectionIndicator>("SelectionMarker");
        gc.targetingIconPrefab = Prefab("TargetingIcon");
        gc.targetingIconPrefab.AddComponent<MeshRenderer>();

        // Action bar (shown on the player's turn only), talents, turn banners, ammo.
        GameObject bar = Obj("ActionBarPanel", ui, true);
        MenuBtn("AttackButton", bar.transform, "Attack", gc.UIAttackButton);
        MenuBtn("CycleTargetButton", bar.transform, "Next Target", gc.UICycleTargetButton);
        MenuBtn("SubtargetButton", bar.transform, "Head/Body", gc.UISubcycleButton);
        MenuBtn("GuardButton", bar.transform, "Guard", gc.UIGuardButton);
        MenuBtn("MeleeButton", bar.transform, "Melee", gc.UIMeleeButton);
        MenuBtn("CycleMarineButton", bar.transform, "Next Marine", gc.UICycleMarineButton);
        UnityAction[] abilitySlots = { gc.TriggerUnitAbilitySlot1, gc.TriggerUnitAbilitySlot2, gc.TriggerUnitAbilitySlot3 };
        // The tooltip array is sized from abilitySlots, so adding a handler there also grows the
        // tooltip array. Each tooltip Label is a child of its button, beside the caption MenuBtn
        // adds.
        gameMain.abilityTooltipTexts = new Text[abilitySlots.Length];
        for (int i = 0; i < abilitySlots.Length; i++)
        {
            Button slot = MenuBtn("AbilitySlot" + (i + 1) + "Button", bar.transform, "Skill " + (i + 1), abilitySlots[i]);
            gameMain.abilityTooltipTexts[i] = Label("AbilitySlot" + (i + 1) + "Tooltip", slot.transform);
        }
        MenuBtn("EndTurnButton", bar.transform, "End Turn", gc.UIEndTurnButton);
        MenuBtn("CamRotateButton", ui, "Rotate", gc.UICamRotateButton);
        MenuBtn("CamAngleButton", ui, "Angle", gc.UICamAngleButton);
        MenuBtn("OverlaysButton", ui, "Overlays", gc.ToggleUnitOverlays);
        MenuBtn("TooltipsButton", ui, "Tooltips", gc.ToggleTooltips);
        gc.activeTalentsPanel = Obj("ActiveTalentsPanel", bar.transform, true);
        ActiveTalentTooltips att = gc.activeTalentsPanel.AddComponent<ActiveTalentTooltips>();
        att.talentTooltipTexts = new Text[4];
        UnityAction[] talentSlots = { gc.TriggerAbilitySlot1, gc.TriggerAbilitySlot2, gc.TriggerAbilitySlot3, gc.TriggerAbilitySlot4 };
        for (int i = 0; i < 4; i++)
        {
            // The tooltip text for each talent slot is the button's own caption Text, found
            // through GetComponentInChildren. The buttons start with empty captions.
            att.talentTooltipTexts[i] = MenuBtn("TalentSlot" + (i + 1) + "Button", gc.activeTalentsPanel.transform, "", talentSlots[i]).GetComponentInChildren<Text>();
        }
        gc.playerTurnEffectObject = Label("PlayerTurnText", ui).gameObject;
        gc.pte = gc.playerTurnEffectObject.AddComponent<PlayerTurnEffect>();
        gc.enemyTurnEffectObject = Label("EnemyTurnText", ui).gameObject;
        // EnemyTurnEffect is handed the action bar panel.
        gc.enemyTurnEffectObject.AddComponent<EnemyTurnEffect>().actionBarPanel = bar;
        gc.ammoBar = Obj("AmmoBar", ui, true);
        gc.ammoBar.AddComponent<Image>();
        gc.ammoFill = Obj("AmmoFill", gc.ammoBar.transform, true);
        gc.ammoFill.AddComponent<Image>();
        AmmoBarTween abt = gc.ammoFill.AddComponent<AmmoBarTween>();
        abt.ammoBar = gc.ammoBar;
        // Total and maximum ammo are both set to 200.
        abt.totalAmmoCount = abt.maxAmmoCount = 200;

        // The five action buttons that ride on the selected marine.
        GameObject tecGo = Obj("TacticalElementControl", ui, true);
        TacticalElementControl tec = tecGo.AddComponent<TacticalElementControl>();
        tec.gameMain = gmObj;
        tec.tacticalElementPanel = Obj("TacticalElementPanel", tecGo.transform, true);
        // Each tactical element button gets a TacticalTargetTracker holding the scene camera and
        // an integer (x, y) offset. The calls below set attack (0, 1), fire (1, 1), items (-1, 0),
        // defend (1, 0) and skills (0, -1).
        GameObject TecBtn(string name, string text, int x, int y, UnityAction onClick)
        {
            Button b = MenuBtn(name, tec.tacticalElementPanel.transform, text, onClick);
            TacticalTargetTracker t = b.gameObject.AddComponent<TacticalTargetTracker>();
            t.mainCamera = cam;
            t.xOffset = x;
            t.yOffset = y;
            return b.gameObject;
        }
        tec.attackButton = TecBtn("TecAttackButton", "Attack", 0, 1, tec.AttackButton);
        tec.attackDefaultButton = TecBtn("TecAttackDefaultButton", "Fire", 1, 1, tec.AttackDefaultButton);
        tec.itemsButton = TecBtn("TecItemsButton", "Items", -1, 0, tec.ItemsButton);
        tec.defendButton = TecBtn("TecDefendButton", "Defend", 1, 0, tec.DefendButton);
        tec.skillsButton = TecBtn("TecSkillsButton", "Skills", 0, -1, tec.SkillsButton);
        // gc keeps the outer TacticalElementControl object, while tbc below keeps its four
        // buttons.
        gc.tacticalElementControl = tecGo;

        // Target panel: name, hit chances of the two aims, health and armour pips.
        gc.targetingCanvas = Add<Canvas>("TargetingCanvas");
        gc.crosshairHolder = Obj("CrosshairHolder", gc.targetingCanvas.transform, true);
        gc.targetUI = (RectTransform)gc.crosshairHolder.transform;
        Transform cross = gc.crosshairHolder.transform;
        gc.healthPaneName = Label("TargetNameText", cross).gameObject;
        gc.headShotTarget = Add<Image>("HeadShotTarget", cross).gameObject;
        gc.headShotTargetText = Label("HeadShotTargetText", gc.headShotTarget.transform);
        gc.centerMassTarget = Add<Image>("CenterMassTarget", cross).gameObject;
        gc.centerMassTargetText = Label("CenterMassTargetText", gc.centerMassTarget.transform);
        gc.healthPips = new GameObject[10];
        gc.armorPips = new GameObject[8];
        // The loop builds ten health pips and eight armour pips, each an Image with its marker
        // component, numbered from 1.
        for (int i = 0; i < gc.healthPips.Length; i++)
        {
            gc.healthPips[i] = Add<Image>("HealthPip" + (i + 1), cross).gameObject;
            gc.healthPips[i].AddComponent<HealthPip>();
        }
        for (int i = 0; i < gc.armorPips.Length; i++)
        {
            gc.armorPips[i] = Add<Image>("ArmorPip" + (i + 1), cross).gameObject;
            gc.armorPips[i].AddComponent<ArmorPip>();
        }
        // The crosshair holder is hidden only after the whole target panel is built under it.
        gc.crosshairHolder.SetActive(false);

        // The Delhi: strike confirmation, strike counter, the ship that flies the run.
        gc.shipStrafeMenu = TacPanel("ShipStrafeMenu", ui, false);
        // The strike menu starts hidden. Proceed calls ExecuteShipStrafe and Abort calls
        // AbortShipStrafe.
        gc.shipStrafeDescription = Label("ShipStrafeDescription", gc.shipStrafeMenu.transform);
        MenuBtn("ExecuteShipStrafeButton", gc.shipStrafeMenu.transform, "Proceed", gc.ExecuteShipStrafe);
        MenuBtn("AbortShipStrafeButton", gc.shipStrafeMenu.transform, "Abort", gc.AbortShipStrafe);
        ShipTargeting st = Add<ShipTargeting>("_ShipTargetingObject");
        gc.shipTargetingObject = st.gameObject;
        gc.shipTargeting = st;
        GameObject strafePanel = Obj("ShipStrafePanel", ui, true);
        st.shipStrafeTextObject = Label("StrafeFuelText", strafePanel.transform).gameObject;
        // Three strike counter images sit under the strafe panel, beside the fuel text.
        st.strafeCounter1 = Add<Image>("StrafeCounter1", strafePanel.transform).gameObject;
        st.strafeCounter2 = Add<Image>("StrafeCounter2", strafePanel.transform).gameObject;
        st.strafeCounter3 = Add<Image>("StrafeCounter3", strafePanel.transform).gameObject;
        st.delhi = Prefab("Delhi");
        // The Delhi starts at (-16, 3, -16).
        st.delhi.transform.position = new Vector3(-16f, 3f, -16f);
        st.delhi.AddComponent<AudioSource>();
        GameObject thrusters = Obj("Thrusters", st.delhi.transform);
        thrusters.AddComponent<Light>();
        thrusters.AddComponent<ThrusterLightPulseTimer>();
        // The thrusters get their light and pulse timer and then start inactive. ShipStrafingRun
        // holds the reference.
        thrusters.SetActive(false);
        st.delhi.AddComponent<ShipStrafingRun>().thrusters = thrusters;
        st.missileExplosion = TacEffect("MissileExplosion");
        // Each sound is a clip that only has its name set, from TacClip.
        st.explosionSFX1 = TacClip("Explosion1");
        st.explosionSFX2 = TacClip("Explosion2");
        st.missileLaunchSFX1 = TacClip("MissileLaunch1");
        st.missileLaunchSFX2 = TacClip("MissileLaunch2");
        st.missileLaunchSFX3 = TacClip("MissileLaunch3");

        // Mission end screens and the turn-event popup.
        gc.selectedUnitPanel = TacPanel("SelectedUnitPanel", ui, false);
        gc.playerWinUIObject = TacPanel("PlayerWinBackground", ui, false);
        Transform win = gc.playerWinUIObject.transform;
        gc.playerWinTopText = Label("PlayerWinTopText", win);
        gc.playerWinLeftText = Label("PlayerWinLeftText", win);
        gc.playerWinMiddleText = Label("PlayerWinMiddleText", win);
        gc.playerWinRightText = Label("PlayerWinRightText", win);
        gc.playerWinContinueButton = MenuBtn("PlayerWinContinueButton", win, "Continue", gc.CloseMissionDebriefingScreen).gameObject;
        // Continue is hidden on its own as well, so showing the win panel alone does not show the
        // button.
        gc.playerWinContinueButton.SetActive(false);
        gc.playerGameVictoryPanel = TacPanel("PlayerGameVictoryPanel", ui, false);
        gc.playerGameVictoryText = Label("PlayerGameVictoryText", gc.playerGameVictoryPanel.transform);
        // The victory and defeat screens each have a Main Menu button, and both call
        // SlowLoadMainMenuScene.
        MenuBtn("VictoryMainMenuButton", gc.playerGameVictoryPanel.transform, "Main Menu", gc.SlowLoadMainMenuScene);
        gc.enemyWinUIObject = TacPanel("EnemyWinPanel", ui, false);
        gc.enemyWinUIText = Label("EnemyWinText", gc.enemyWinUIObject.transform);
        MenuBtn("EnemyWinMainMenuButton", gc.enemyWinUIObject.transform, "Main Menu", gc.SlowLoadMainMenuScene);
        // The tactical event log panel is the one screen here that starts active.
        gc.tel = TacPanel("TacticalEventLogBackpanel", ui, true).AddComponent<TacticalEventLog>();
        gc.popupMessageBox = TacPanel("PopupMessageBox", ui, false);
        gc.popupText = Label("PopupText", gc.popupMessageBox.transform);
        MenuBtn("ClosePopupButton", gc.popupMessageBox.transform, "OK", gc.ClosePopupMessage);

        // Managers found by name.
        SaveManager sm = Add<SaveManager>("_SaveManager");
        sm.ammoFillObject = gc.ammoFill;
        sm.enemyUnitsTransform = Obj("_EnemyUnits").transform;
        // Each environment lighting is a directional light tinted per environment; for example,
        // FirePlanetLighting is (1, 0.5, 0.3).
        sm.humanShipLightingPrefab = TacLighting("HumanShipLighting", new Color(0.9f, 0.9f, 1f));
        sm.alienShipLightingPrefab = TacLighting("AlienShipLighting", new Color(0.6f, 1f, 0.6f));
        sm.robotShipLightingPrefab = TacLighting("RobotShipLighting", new Color(0.7f, 0.8f, 1f));
        sm.alienTempleLightingPrefab = TacLighting("AlienTempleLighting", new Color(1f, 0.9f, 0.6f));
        sm.firePlanetLightingPrefab = TacLighting("FirePlanetLighting", new Color(1f, 0.5f, 0.3f));
        sm.icePlanetLightingPrefab = TacLighting("IcePlanetLighting", new Color(0.7f, 0.9f, 1f));
        sm.savingMessage = Label("SavingMessage", ui, "Saving...").gameObject;
        sm.savingMessage.SetActive(false);
        GameObject mm = Add<MissionManager>("_MissionManager").gameObject;
        ExplosionTrigger ex = Add<ExplosionTrigger>("_ExplosionHandler");
        // The explosion handler gets five effect templates, each a particle system with a point
        // light.
        ex.blueExplosionPrefab = TacEffect("BlueExplosion");
        ex.fragBombPrefab = TacEffect("FragBombExplosion");
        ex.flashBombPrefab = TacEffect("FlashBombFlash");
        ex.smokeGrenadePrefab = TacEffect("SmokeGrenadeCloud");
        ex.acidBombPrefab = TacEffect("AcidBombSplash");
        // The save stores pickup names, and its key reader takes a key's first match anywhere: no name holds a key ("Credits").
        Add<PickupSpawner>("_PickupSpawner").pickupPrefabs = new GameObject[] { TacPickup("AmmoCratePickup"), TacPickup("MedkitPickup"), TacPickup("CreditPickup") };
        Add<ResourceLoader>("_ResourceLoader");
        Add<PortraitLoader>("_PortraitLoader");
        Add<FOWSystem>("FoW");
        Add<DoorController>("_DoorHandler");
        // The keybinds are read once, when this string is built, so the tooltip shows the keys
        // bound at scene build time.
        Add<TooltipManager>("_TooltipManager").tooltips = new GameObject[]
        {
            Label("ActionBarTooltip", bar.transform, "Click a marine, then a lit tile to move. " + KeybindingManager.attackKeybind + " fires, " +
                KeybindingManager.endTurnKeybind + " ends the turn.").gameObject
        };
        // Outside the HUD canvas, which quitting to the menu hides before it looks the fade up.
        Add<Image>("_SceneTransition").gameObject.AddComponent<SceneTransitionOut>().GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        // The music object keeps the name _MusicManager(Clone) and carries both the AudioSource
        // and the MusicManager.
        Obj("_MusicManager(Clone)").AddComponent<AudioSource>().gameObject.AddComponent<MusicManager>();
        // TacticalFieldInit receives the LevelGenerator and SaveManager made above, so it is built
        // after both.
        TacticalFieldInit tfi = Obj("LevelGeneration").AddComponent<TacticalFieldInit>();
        tfi.lg = gc.lg;
        tfi.sm = sm;

        // Battle menu: the Menu button opens it (nothing in the scripts does).
        TacticalButtoncControls tbc = Obj("_ASID_Button_Control").AddComponent<TacticalButtoncControls>();
        // tbc holds both the HUD canvas object and its Canvas component, the mission manager, and
        // the four tactical element buttons made above.
        gc.asidButtonControl = tbc.gameObject;
        tbc.GAME_MAIN = gmObj;
        tbc.canvas = canvasGo;
        tbc.tacticalCanvas = canvas;
        tbc.missionManagerObject = mm;
        tbc.tacticalElementControl = tecGo;
        tbc.attackButton = tec.attackButton;
        tbc.skillsButton = tec.skillsButton;
        tbc.itemsButton = tec.itemsButton;
        tbc.defendButton = tec.defendButton;
        tbc.MenuPanel = TacPanel("MenuPanel", ui, false);
        Transform menu = tbc.MenuPanel.transform;
        MenuBtn("ResumeButton", menu, "Resume", tbc.MenuResume);
        tbc.saveGameButton = MenuBtn("SaveGameButton", menu, "Save", tbc.MenuSaveGame).gameObject;
        MenuBtn("LoadGameButton", menu, "Load", tbc.LoadSaveGame);
        MenuBtn("AbortMissionButton", menu, "Abort Mission", tbc.ConfirmAbortMission);
        MenuBtn("QuitToMainMenuButton", menu, "Quit to Menu", tbc.MenuQuitToMainMenu);
        // Opening the menu also sets the Save button active, so Save shows every time the menu
        // opens, even if it was hidden since.
        MenuBtn("MenuButton", ui, "Menu", delegate { tbc.MenuPanel.SetActive(true); tbc.saveGameButton.SetActive(true); });
        // The confirm-abort and mission overview panels start hidden; Abort, Restart Level and
        // Belay each call their own tbc method.
        tbc.confirmAbortPanel = TacPanel("ConfirmAbortPanel", ui, false);
        MenuBtn("ConfirmAbortButton", tbc.confirmAbortPanel.transform, "Abort", tbc.AbortMission);
        MenuBtn("RestartLevelButton", tbc.confirmAbortPanel.transform, "Restart Level", tbc.ResetMissionLevel);
        MenuBtn("BelayAbortButton", tbc.confirmAbortPanel.transform, "Belay", tbc.BelayAbortMission);
        tbc.missionOverviewPanel = TacPanel("MissionOverviewPanel", ui, false);
        MenuBtn("ReturnToShipButton", tbc.missionOverviewPanel.transform, "Return to Ship", tbc.ReturnToShip);
        MenuBtn("ReturnToLevelButton", tbc.missionOverviewPanel.transform, "Next Level", tbc.ReturnToLevel);

        // One side panel per roster slot; a click selects the marine whose index ends the panel's name.
        GameObject quinary = Obj("QuinaryCanvas", null, true);
        quinary.AddComponent<Canvas>();
        quinary.AddComponent<GraphicRaycaster>();
        SidePanelController spc = quinary.AddComponent<SidePanelController>();
        spc.gc = gc;
        spc.anchor = Obj("SidePanelAnchor", quinary.transform, true);
        // All three side panel arrays have GAME_MAIN.maxMarinesPerRoster slots. Index i holds
        // SidePanel<i>, counted from 0.
        int panels = GAME_MAIN.maxMarinesPerRoster;
        spc.sidePanels = new GameObject[panels];
        spc.sideUnitInfoPanelUI = new UnitInfoPanelUI[panels];
        spc.sidePanelsUnitInfoPanelUITargetFollow = new UnitInfoPanelUITargetFollow[panels];
        for (int i = 0; i < panels; i++)
        {
            GameObject panel = Add<Image>("SidePanel" + i, spc.anchor.transform).gameObject;
            panel.AddComponent<SidePanelMouseInteraction>().gc = gc;
            UnitInfoPanelUI info = panel.AddComponent<UnitInfoPanelUI>();
            info.nameText = Label("SidePanel" + i + "Name", panel.transform);
            info.healthText = Label("SidePanel" + i + "Health", panel.transform);
            info.armorText = Label("SidePanel" + i + "Armor", panel.transform);
            spc.sidePanelsUnitInfoPanelUITargetFollow[i] = panel.AddComponent<UnitInfoPanelUITargetFollow>();
            // Target following starts disabled on every side panel.
            spc.sidePanelsUnitInfoPanelUITargetFollow[i].enabled = false;
            spc.sidePanels[i] = panel;
            spc.sideUnitInfoPanelUI[i] = info;
        }
    }

    static GameObject TacPanel(string name, Transform parent, bool active)
    {
        GameObject go = Add<Image>(name, parent).gameObject;
        // The active flag applies at once, so anything later added under a hidden panel is
        // inactive in the hierarchy until the panel is shown.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The clip has no sample data set here; only its name tells the clips apart.
    /// </summary>
    static AudioClip TacClip(string name) { return new AudioClip { name = name }; }

    static GameObject TacEffect(string name)
    {
        GameObject go = Prefab(name);
        go.AddComponent<ParticleSystem>();
        // Every effect template is a particle system paired with a point light.
        go.AddComponent<Light>().type = LightType.Point;
        return go;
    }

    static GameObject TacLighting(string name, Color color)
    {
        Light light = Prefab(name).AddComponent<Light>();
        light.type = LightType.Directional;
        light.color = color;
        // The returned object is the prefab itself, which carries the directional light.
        return light.gameObject;
    }

    // A pickup lies on the floor without a collider, so it blocks neither sight nor clicks.
    static GameObject TacPickup(string name)
    {
        // The pickup gets only a MeshRenderer and PickupBehavior.
        GameObject go = Prefab(name);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<PickupBehavior>();
        return go;
    }

    // The unit's body collider (standing on its tile, two units tall), its floating info text and a body renderer.
    static GameObject TacUnitRoot(string name, string tag)
    {
        GameObject go = Prefab(name);
        go.tag = tag;
        // Marines and enemies both take layer 8.
        go.layer = tacUnitLayer;
        CapsuleCollider c = go.AddComponent<CapsuleCollider>();
        // With the capsule's default height of 2, centring it 1 unit up spans y 0 to 2. Radius 0.4
        // keeps it 0.8 wide, inside a one-unit tile.
        c.center = new Vector3(0f, 1f, 0f);
        c.radius = 0.4f;
        go.AddComponent<AudioSource>();
        return go;
    }

    static void TacOverlay(GameObject unit)
    {
        GameObject overlay = Obj("UnitInfoOverlay", unit.transform);
        // The overlay floats at 2.4 units, above the collider's top at 2.
        overlay.transform.localPosition = new Vector3(0f, 2.4f, 0f);
        overlay.AddComponent<TextMesh>();
    }

    static GameObject TacMarinePrefab()
    {
        // Unlike MarinePrefab, this marine is on layer 8, with a sized collider, a Body renderer,
        // and the overlay raised to 2.4.
        GameObject go = TacUnitRoot("Marine", "Player");
        go.AddComponent<Unit>();
        go.AddComponent<UnitClass>();
        go.AddComponent<TalentManager>();
        go.AddComponent<WeaponLoadout>();
        go.AddComponent<UnitAbilities>();
        go.AddComponent<ArmourManager>();
        Obj("Body", go.transform).AddComponent<MeshRenderer>();
        Obj("FOWRevealer", go.transform).AddComponent<FOWRevealer>();
        TacOverlay(go);
        return go;
    }

    /// <summary>
    /// One prefab per enemy kind, at its EnemyController.EnemyType index (the marine classes 0-4 have none). Ranged
    /// kinds shoot within maxTileRange tiles (one world unit each); the two melee kinds
    /// close in. The skeleton's name picks the animation handler and holds the clips that handler plays.
    /// </summary>
    static GameObject[] TacEnemyPrefabs()
    {
        string[] kinds =
        {
            // type class skeleton ranged range damage accuracy critDamage crit% damageType health action armor alien robot: clips
            "5 Brute Brute_Skeleton 1 1 3 75 2 10 0 6 4 2 0 0:Brute_Idle_01 Brute_WalkLoop Brute_HitReaction_01 Brute_Death_01 Brute_ShieldBash",
            "6 Torgon Torgon_Grunt_Skeleton 1 4 2 65 2 10 1 4 4 1 1 0:TGrunt_Idle_01 TGrunt_Walk_01_loop TGrunt_HitReaction_01 TGrunt_Death_01 TGrunt_FireWeapon_01",
            "7 TorSniper Torgon_Sniper_Skeleton 1 6 3 70 3 20 1 3 4 0 1 0:TSniper_Idle_01 TSniper_Walk_01_loop TSniper_HitReaction_01 TSniper_Death_01 TSniper_FireWeapon_01",
            "8 Hulk Hulk_Skeleton 1 1 3 80 1 5 2 8 3 3 0 1:Idle_01 Walk_01 HitReaction_01 Death_01 IdleToFlame FlameThrowerLoop FlameToIdle",
            "9 Bruton Bruton_Skeleton 1 1 4 70 2 10 0 7 4 3 0 0:Brute_Idle_01 Brute_WalkLoop Brute_HitReaction_01 Brute_Death_01 Brute_ShieldBash",
            "10 Amputator Amputator_Skeleton 0 2 3 80 2 15 0 5 5 1 0 1:Amputator_Idle_01 Amputator_WalkLoop Amputator_HitReaction_01 Amputator_Death_01 Amputator_Attack_01 Amputator_Attack_02 Amputator_Attack_03",
            "11 Ripsaw Ripsaw_Skeleton 0 2 2 85 2 20 0 4 6 1 0 1:Ripsaw_Idle_01 Ripsaw_WalkLoop Ripsaw_HitReaction_01 Ripsaw_Death_01 Ripsaw_Attack_01",
            "12 Sapper Torgon_Sapper_Skeleton 1 3 2 60 2 10 2 3 4 0 1 0:TSapper_Idle_01 TSapper_Walk_01_loop TSapper_HitReaction_01 TSapper_Death_01 TSapper_FireWeapon_01",
            "13 Patriarch Patriarch_Skeleton 1 4 3 70 3 15 3 8 4 2 1 0:Patriarch_Idle_01 Patriarch_WalkLoop Patriarch_HitReaction_01 Patriarch_Death_01 Patriarch_Attack_01",
            "14 Brainien Brainien_Skeleton 1 4 2 70 2 10 3 5 4 1 1 0:Brainien_Idle_01 Brainien_WalkLoop Brainien_HitReactionLarge Brainien_Death_01 Brainien_Attack_01"
        };
        // The array has one slot per EnemyType value; slots with no row below stay null.
        GameObject[] prefabs = new GameObject[System.Enum.GetValues(typeof(EnemyController.EnemyType)).Length];
        foreach (string kind in kinds)
        {
            string[] parts = kind.Split(':');
            string[] fields = parts[0].Split(' ');
            // Each row splits at ':' into stat fields and clip names. Every field goes through
            // TryParse, so the class and skeleton names become 0 in values and are read from
            // fields instead. For the Brute row, values[0] = 5, values[4] = 1 and values[10] = 6.
            int[] values = System.Array.ConvertAll(fields, s => int.TryParse(s, out int v) ? v : 0);
            GameObject go = TacUnitRoot(fields[1], "Enemy");
            Unit u = go.AddComponent<Unit>();
            UnitClass uc = go.AddComponent<UnitClass>();
            EnemyController ec = go.AddComponent<EnemyController>();
            ec.enemyType = (EnemyController.EnemyType)values[0];
            ec.canRanged = values[3] == 1;
            // The ranged flag picks which range the range column feeds. Amputator (ranged 0, range
            // 2) gets maxMeleeTileRange 2 and maxTileRange 0; Torgon (ranged 1, range 4) gets the
            // reverse.
            ec.canMelee = !ec.canRanged;
            ec.maxTileRange = ec.canRanged ? values[4] : 0;
            ec.maxMeleeTileRange = ec.canMelee ? values[4] : 0;
            ec.weaponDamage = values[5];
            ec.weaponAccuracy = values[6];
            ec.weaponCritDamage = values[7];
            ec.weaponCritRange = values[8];
            ec.weaponDamageType = values[9];
            ec.experienceGivenUponKilled = 1;
            uc.className = fields[1];
            // The health column sets both maximum and current health. The action column sets
            // maximumAction, maxMoves and currMoves, so every copy starts full.
            uc.maximumHealth = u.health = values[10];
            uc.maximumAction = u.maxMoves = u.currMoves = values[11];
            // The armour column feeds both armorRating and, below, the ArmorLoadout integrity.
            uc.armorRating = values[12];
            uc.isAlien = values[13] == 1;
            uc.isRobot = values[14] == 1;
            ec.weaponFireSFX1 = TacClip(fields[1] + "_Fire");
            // The four move slots share one clip, and so do the four hit slots.
            ec.moveSFX1 = ec.moveSFX2 = ec.moveSFX3 = ec.moveSFX4 = TacClip(fields[1] + "_Step");
            ec.hitDamageSFX1 = ec.hitDamageSFX2 = ec.hitDamageSFX3 = ec.hitDamageSFX4 = TacClip(fields[1] + "_Hit");

            // The first child carries the body renderer that targeting reads as "seen": a MeshRenderer, or for the
            // Ripsaw the skeleton's SkinnedMeshRenderer.
            if (fields[1] != "Ripsaw")
            {
                Obj("Body", go.transform).AddComponent<MeshRenderer>();
            }
            GameObject skeleton = Obj(fields[2], go.transform);
            Animation anim = skeleton.AddComponent<Animation>();
            foreach (string clip in parts[1].Split(' '))
            {
                // Each clip is registered under its own name, so it can be played by that name.
                // The clips carry no curves.
                anim.AddClip(new AnimationClip { name = clip }, clip);
            }
            skeleton.AddComponent<SkinnedMeshRenderer>();
            // unitObject and both material parent fields all point at the skeleton child.
            ec.unitObject = ec.headMaterialParentObject = ec.bodyMaterialParentObject = skeleton;
            ArmorLoadout armor = Obj("Armor", go.transform).AddComponent<ArmorLoadout>();
            armor.callsign = fields[1] + "_Armor";
            armor.integrity = values[12];
            TacOverlay(go);
            // Each prefab lands at its type number. A repeated number overwrites the earlier row,
            // and a number at or past the EnemyType count throws IndexOutOfRangeException.
            prefabs[values[0]] = go;
        }
        return prefabs;
    }

    static void FirstPersonShooter()
    {
        GameObject canvasGo = Obj("Canvas", null, true);
        canvasGo.AddComponent<Canvas>();
        Transform ui = canvasGo.transform;
        Add<EventSystem>("EventSystem");
        ConsoleSet(ui);
        Light sun = Add<Light>("Directional Light");
        sun.type = LightType.Directional;
        // The primitive plane lies at the origin and spans 10 by 10 units.
        GameObject.CreatePrimitive(PrimitiveType.Plane).name = "Floor";

        // The player: a controller root with the body and the eye camera; the weapon sits in front of the camera,
        // outside any collider, and reaches 0.5 units ahead.
        GameObject fps = Obj("FPSController");
        fps.transform.position = new Vector3(0f, 1f, 0f);
        GameObject player = Obj("Player", fps.transform);
        player.AddComponent<MeshRenderer>();
        Camera cam = MainCamera(fps.transform);
        // The controller stands at (0, 1, 0), so the camera's local y of 0.6 puts the eye at
        // height 1.6.
        cam.transform.localPosition = new Vector3(0f, 0.6f, 0f);
        GameObject weapon = Obj("Weapon", cam.transform);
        // The weapon sits 0.2 to the right, 0.2 below and 0.4 ahead of the eye.
        weapon.transform.localPosition = new Vector3(0.2f, -0.2f, 0.4f);
        weapon.AddComponent<MeshRenderer>();
        InteractionBehavior ib = fps.AddComponent<InteractionBehavior>();
        ib.player = player;
        ib.fpsController = fps;
        ib.cameraObject = cam.gameObject;
        ib.weapon = weapon;
        // InteractionBehavior holds the player, controller, camera and weapon, plus the dialogue
        // box and two prompts, all of which start hidden.
        ib.npcDialogueBox = TacPanel("NPCDialogueBox", ui, false);
        Label("NPCDialogueText", ib.npcDialogueBox.transform, "Crewman: The guards have been quiet all shift. Too quiet.");
        ib.npcDialogueStatus = Label("NPCDialogueStatus", ui, "[E] Talk").gameObject;
        ib.npcDialogueStatus.SetActive(false);
        ib.doorStatusObject = Label("DoorStatus", ui, "[E] Open door").gameObject;
        ib.doorStatusObject.SetActive(false);

        // A crew member straight ahead and a door in the wall to the left, both in reach (the host only turns the
        // player); the guards further off.
        GameObject crew = GameObject.CreatePrimitive(PrimitiveType.Capsule);
        crew.name = "CrewMember";
        crew.tag = "NPC";
        // Centred at (0.2, 1, 1.2), the crew member stands 1.2 units ahead of the eye and slightly
        // to the right.
        crew.transform.position = new Vector3(0.2f, 1f, 1.2f);
        GameObject door = GameObject.CreatePrimitive(PrimitiveType.Cube);
        door.name = "Door";
        door.tag = "Door";
        door.transform.position = new Vector3(-0.8f, 1f, 0f);
        // The door is 0.2 thick, 2 tall and 1 wide at x -0.8, so its near face lies 0.7 units to
        // the player's left.
        door.transform.localScale = new Vector3(0.2f, 2f, 1f);
        door.AddComponent<DoorHandler>();
        for (int i = 0; i < 2; i++)
        {
            GameObject guard = Obj("Guard" + (i + 1));
            // The guards stand at x 2 and x 4, both at z 4.5.
            guard.transform.position = new Vector3(i == 0 ? 2f : 4f, 0f, 4.5f);
            guard.AddComponent<GuardAnimationHandler>();
            GameObject model = Obj("SM2_Marine_Skeleton", guard.transform);
            model.AddComponent<SkinnedMeshRenderer>();
            Animation anim = model.AddComponent<Animation>();
            foreach (string clip in new string[] { "Guard_Idle_01", "Guard_Idle_02", "Guard_LookAround" })
            {
                anim.AddClip(new AnimationClip { name = clip }, clip);
            }
            // Play with no argument starts the Animation's default clip.
            anim.Play();
        }

        // A spectator camera over the player's shoulder (not the main camera).
        ShoulderCamera shoulder = Add<ShoulderCamera>("ShoulderCamera");
        Camera shoulderCam = Add<Camera>("ShoulderCam", shoulder.transform);
        // The shoulder camera is disabled, so it does not render. ShoulderCamera moves its
        // transform relative to the FPS controller.
        shoulderCam.enabled = false;
        shoulder.cameraTransform = shoulderCam.transform;
        shoulder.target = fps.transform;
    }
}
