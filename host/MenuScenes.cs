// The menu scenes as the host builds them: mainMenu (new campaign, load, options, high scores), the hub shipInteriorView
// (roster, character sheet, portraits, hangar, save, launch, star map) and the star map universeView (warp buttons, ship).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>A button with its caption in a child Text named NAME + "Text".</summary>
    static Button MenuBtn(string name, Transform parent, string caption, UnityAction onClick)
    {
        // Btn wires the click, then the caption Text is added as the button's child, so
        // GetComponentInChildren<Text> on the returned button finds it. MainMenu's class and
        // difficulty buttons use that lookup to keep only their caption.
        Button b = Btn(name, parent, onClick);
        Label(name + "Text", b.transform, caption);
        return b;
    }

    /// <summary>An EventTrigger entry that calls one method, as a scene's entry does.</summary>
    static EventTrigger.Entry Entry(EventTriggerType type, UnityAction call)
    {
        EventTrigger.Entry e = new EventTrigger.Entry { eventID = type };
        // The listener drops the BaseEventData argument, so the wrapped method cannot tell which
        // event fired. A hover therefore needs one Entry per trigger type, one for PointerEnter
        // and one for PointerExit.
        e.callback.AddListener(d => call());
        return e;
    }

    static InputField Field(string name, Transform parent, UnityAction<string> onValueChanged)
    {
        InputField f = Add<InputField>(name, parent);
        // The child Label becomes the field's textComponent, which is the Text the InputField
        // draws typed characters into.
        f.textComponent = Label(name + "Text", f.transform);
        // onValueChanged passes the whole current string on every edit, so each listener
        // overwrites its stored value rather than appending to it.
        f.onValueChanged.AddListener(onValueChanged);
        return f;
    }

    /// <summary>The marine both spawners instantiate: the unit's components, a collider tagged Player, the fog
    /// revealer and the info overlay children (untagged, so the hub save counts only the marine itself).</summary>
    static GameObject MarinePrefab()
    {
        // This single template object is handed to both UnitSpawner instances in ShipInteriorView,
        // so a component added here reaches every copy either spawner makes.
        GameObject m = Prefab("Marine");
        m.tag = "Player";
        m.AddComponent<Unit>();
        m.AddComponent<UnitClass>();
        m.AddComponent<TalentManager>();
        m.AddComponent<WeaponLoadout>();
        m.AddComponent<UnitAbilities>();
        m.AddComponent<ArmourManager>();
        m.AddComponent<AudioSource>();
        m.AddComponent<CapsuleCollider>();
        Add<FOWRevealer>("FOWRevealer", m.transform);
        Add<TextMesh>("UnitInfoOverlay", m.transform);
        return m;
    }

    static void MainMenu()
    {
        MainCamera();
        // Every scene builder adds its own EventSystem; without one, the buttons and input fields
        // below get no pointer or keyboard input.
        Add<EventSystem>("EventSystem");
        Transform canvas = Add<Canvas>("Canvas").transform;
        // sm is created before the title because the title reads GetGameTitle and GetGameVersion
        // from it. The high-scores panel later receives the same instance.
        SaveManager sm = Add<SaveManager>("_SaveManager");
        // bls collects the commander's names, class and difficulty from the controls below. New
        // Game later calls StartNewCampaign on this same object.
        ButtonLoadScene bls = Add<ButtonLoadScene>("_Main_Menu_Buttons");
        Label("TitleText", canvas, sm.GetGameTitle() + " " + sm.GetGameVersion()).gameObject.AddComponent<PulsingTextAlpha>();

        // The commander of a new campaign. The first field has focus (the menu's first selected object).
        Transform commander = Obj("NewCampaignPanel", canvas, true).transform;
        Field("CommanderGivenNameInput", commander, v => bls.commanderGivenName = v).Select();
        Field("CommanderSurnameInput", commander, v => bls.commanderSurname = v);
        Field("CommanderCallsignInput", commander, v => bls.commanderCallsign = v);
        // The button starts with an empty caption. bls keeps only its child Text, reached through
        // GetComponentInChildren because MenuBtn placed it under the button; the difficulty button
        // is wired the same way.
        bls.commanderClassText = MenuBtn("CommanderClassButton", commander, "", bls.CycleCommanderClass).GetComponentInChildren<Text>();
        bls.newGameModeText = MenuBtn("DifficultyButton", commander, "", bls.CycleNewGameMode).GetComponentInChildren<Text>();
        // New Game and Load Game hang off the canvas, not the commander panel, so they stay
        // visible whatever that panel's state.
        MenuBtn("NewGameButton", canvas, "New Game", bls.StartNewCampaign);
        MenuBtn("LoadGameButton", canvas, "Load Game", bls.LoadGame);

        ConsoleSet(canvas);
        // GameObject.Find looks up _GameplayOptionsManager by name and returns null for a missing
        // or inactive object. MainMenu creates no such object directly, so it must already exist
        // when this line runs.
        GameObject options = GameObject.Find("_GameplayOptionsManager").GetComponent<GameplayOptionsManager>().gameplayOptionsPanel;
        // Back is placed inside the options panel and Options on the canvas. Both lambdas only
        // toggle the same panel's active state.
        MenuBtn("CloseOptionsButton", options.transform, "Back", () => options.SetActive(false));
        MenuBtn("OptionsButton", canvas, "Options", () => options.SetActive(true));

        GameObject scoresPanel = Obj("HighScoresPanel", canvas, true);
        // hsb gets the same SaveManager that supplied the title, plus the two labels built under
        // its panel.
        HighScoresBehavior hsb = scoresPanel.AddComponent<HighScoresBehavior>();
        hsb.saveManager = sm;
        hsb.scoresText = Label("ScoresText", scoresPanel.transform);
        hsb.versionsText = Label("VersionsText", scoresPanel.transform);
        MenuBtn("CloseHighScoresButton", scoresPanel.transform, "Back", () => scoresPanel.SetActive(false));
        // The panel is hidden only after its labels and Back button exist under it.
        scoresPanel.SetActive(false);
        // The button calls UpdateScores before showing the panel, so the text is refreshed on
        // every opening, not just the first.
        MenuBtn("HighScoresButton", canvas, "High Scores", () => { hsb.UpdateScores(); scoresPanel.SetActive(true); });
        // Application.Quit has no effect while running inside the Unity Editor.
        MenuBtn("QuitButton", canvas, "Quit", Application.Quit);
    }

    static Sprite[] TalentSprites(string className)
    {
        // Eight sprites match the eight talent buttons on the character sheet, tiers 11 through
        // 42.
        Sprite[] sprites = new Sprite[8];
        for (int i = 0; i < sprites.Length; i++)
        {
            // Each sprite is a fresh 64×64 texture with its pivot at the bottom-left
            // (Vector2.zero) and 1 pixel per unit. Only the name differs between them.
            sprites[i] = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.zero, 1f);
            // The index is shifted by one for the name, so TalentSprites("Scout") yields
            // ScoutTalent1 through ScoutTalent8.
            sprites[i].name = className + "Talent" + (i + 1);
        }
        return sprites;
    }

    static void ShipInteriorView()
    {
        Camera cam = MainCamera();
        // The camera starts at (-5, 1.8, -3); SquadSelectionCameraTrack on the same object then
        // moves it.
        cam.transform.position = new Vector3(-5f, 1.8f, -3f);
        SquadSelectionCameraTrack track = cam.gameObject.AddComponent<SquadSelectionCameraTrack>();
        Add<EventSystem>("EventSystem");
        Transform canvas = Add<Canvas>("Canvas").transform;
        GameObject marine = MarinePrefab();
        Transform squad = Obj("_PlayerUnits").transform;
        squad.position = new Vector3(-7f, 0f, 1f);
        // The camera track receives the _PlayerUnits root at (-7, 0, 1) as its target, not any
        // single marine.
        track.target = squad;

        SaveManager sm = Add<SaveManager>("_SaveManager");
        // The SaveManager's object gets its own UnitSpawner over the shared marine template.
        // GAME_MAIN gets a second spawner below, over the same template.
        sm.gameObject.AddComponent<UnitSpawner>().marinePrefab = marine;
        sm.enemyUnitsTransform = Obj("_EnemyUnits").transform;
        // The six lighting prefabs are built in lightNames order and then assigned by index.
        // lights[0] is HumanShipLighting and lights[5] is IcePlanetLighting, so reordering the
        // names alone would swap environments.
        GameObject[] lights = new GameObject[6];
        string[] lightNames = { "HumanShip", "AlienShip", "RobotShip", "AlienTemple", "FirePlanet", "IcePlanet" };
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i] = Prefab(lightNames[i] + "Lighting");
            lights[i].AddComponent<Light>();
        }
        sm.humanShipLightingPrefab = lights[0]; sm.alienShipLightingPrefab = lights[1]; sm.robotShipLightingPrefab = lights[2];
        sm.alienTempleLightingPrefab = lights[3]; sm.firePlanetLightingPrefab = lights[4]; sm.icePlanetLightingPrefab = lights[5];
        sm.savingMessage = Label("SavingMessage", canvas, "Saving...").gameObject;
        // The saving message starts hidden; sm holds the object.
        sm.savingMessage.SetActive(false);

        GameObject gameMain = Obj("GAME_MAIN");
        gameMain.AddComponent<GAME_MAIN>();
        gameMain.AddComponent<UnitSpawner>().marinePrefab = marine;
        ShipDeckSelection sds = Add<ShipDeckSelection>("_Ship_Menu_Buttons");
        GameObject missionManager = Add<MissionManager>("_MissionManager").gameObject;
        Add<ResourceLoader>("_ResourceLoader");
        Add<HangarShipBehavior>("HangarShip");
        Add<Text>("RecruitmentCostLabel", canvas).gameObject.AddComponent<RecruitmentCostLabel>();

        // Portraits: PortraitLoader fills the panel's content with P_<n> buttons; picking one gives it to the marine.
        GameObject portraitPanel = Obj("PortraitSelectionPanel", canvas, true);
        PortraitLoader pl = Add<PortraitLoader>("_PortraitLoader");
        pl.scrollContentTransform = Obj("Content", portraitPanel.transform, true).transform;
        // The portrait template is parented under Prefabs() rather than under Content, so the
        // template itself is not among the scroll content's entries. Image, Button and
        // PortraitSelector go on it so that each copy carries them.
        pl.portraitPrefab = Obj("Portrait", Prefabs(), true);
        pl.portraitPrefab.AddComponent<Image>();
        pl.portraitPrefab.AddComponent<Button>();
        pl.portraitPrefab.AddComponent<PortraitSelector>();
        // The panel is hidden after its Content child exists. ChangePortraitButton is the only
        // control built here that shows it.
        portraitPanel.SetActive(false);
        sds.portraitSelectionPanel = portraitPanel;
        sds.currentPortraitImage = Add<Image>("CurrentPortraitImage", canvas);
        MenuBtn("ChangePortraitButton", canvas, "Portrait", () => portraitPanel.SetActive(true));

        // Roster: the marine the sheet and portrait act on, and the camera that follows it.
        sds.selectedMarineLabel = Label("SelectedMarineLabel", canvas, "Squad");
        MenuBtn("PreviousMarineButton", canvas, "<", sds.SelectPreviousMarine);
        MenuBtn("NextMarineButton", canvas, ">", sds.SelectNextMarine);
        MenuBtn("RecruitButton", canvas, "Recruit", sds.RecruitMarine);
        // Squad and Hangar both drive the camera track, not the roster: ReturnHome and
        // ToggleTrackShipHangar.
        MenuBtn("SquadViewButton", canvas, "Squad", track.ReturnHome);
        MenuBtn("HangarButton", canvas, "Hangar", track.ToggleTrackShipHangar);
        MenuBtn("SaveGameButton", canvas, "Save", sm.SaveFromShipInterior);

        CharacterSheetHandler csh = Add<CharacterSheetHandler>("_CharacterSheetHandler");
        GameObject sheet = Obj("CharacterSheetPanel", canvas, true);
        Transform s = sheet.transform;
        csh.characterSheet = sheet;
        csh.classTalentLabel = Label("ClassTalentLabel", s).gameObject;
        csh.selectedTalentDescription = Label("SelectedTalentDescription", s).gameObject;
        // tiers, clicks, overs and exits are parallel arrays and must stay in the same order. For
        // example, i = 5 builds Talent32Button wired to TalentButton32MouseClick,
        // TalentButton32MouseOver and TalentButton32MouseExit.
        string[] tiers = { "11", "12", "21", "22", "31", "32", "41", "42" };
        UnityAction[] clicks = { csh.TalentButton11MouseClick, csh.TalentButton12MouseClick, csh.TalentButton21MouseClick,
            csh.TalentButton22MouseClick, csh.TalentButton31MouseClick, csh.TalentButton32MouseClick, csh.TalentButton41MouseClick,
            csh.TalentButton42MouseClick };
        UnityAction[] overs = { csh.TalentButton11MouseOver, csh.TalentButton12MouseOver, csh.TalentButton21MouseOver,
            csh.TalentButton22MouseOver, csh.TalentButton31MouseOver, csh.TalentButton32MouseOver, csh.TalentButton41MouseOver,
            csh.TalentButton42MouseOver };
        UnityAction[] exits = { csh.TalentButton11MouseExit, csh.TalentButton12MouseExit, csh.TalentButton21MouseExit,
            csh.TalentButton22MouseExit, csh.TalentButton31MouseExit, csh.TalentButton32MouseExit, csh.TalentButton41MouseExit,
            csh.TalentButton42MouseExit };
        // ranks has one slot per tier, four in all. The loop fills it only while i < 4, giving
        // TalentRank1Highlighter through TalentRank4Highlighter.
        GameObject[] talents = new GameObject[8], marks = new GameObject[8], ranks = new GameObject[4];
        for (int i = 0; i < 8; i++)
        {
            talents[i] = Btn("Talent" + tiers[i] + "Button", s, clicks[i]).gameObject;
            // Button.onClick covers the click. Hover needs an EventTrigger holding separate
            // PointerEnter and PointerExit entries.
            EventTrigger hover = talents[i].AddComponent<EventTrigger>();
            hover.triggers.Add(Entry(EventTriggerType.PointerEnter, overs[i]));
            hover.triggers.Add(Entry(EventTriggerType.PointerExit, exits[i]));
            marks[i] = Add<Image>("TalentHighlighter" + tiers[i], s).gameObject;
            // Talent highlighters start hidden; the rank highlighters are left active.
            marks[i].SetActive(false);
            if (i < 4) ranks[i] = Add<Image>("TalentRank" + (i + 1) + "Highlighter", s).gameObject;
        }
        // Array slots map onto the named fields in tiers order: talents[0] is talent11 and
        // talents[7] is talent42. The same holds for marks.
        csh.talent11 = talents[0]; csh.talent12 = talents[1]; csh.talent21 = talents[2]; csh.talent22 = talents[3];
        csh.talent31 = talents[4]; csh.talent32 = talents[5]; csh.talent41 = talents[6]; csh.talent42 = talents[7];
        csh.talentHighlighter11 = marks[0]; csh.talentHighlighter12 = marks[1]; csh.talentHighlighter21 = marks[2];
        csh.talentHighlighter22 = marks[3]; csh.talentHighlighter31 = marks[4]; csh.talentHighlighter32 = marks[5];
        csh.talentHighlighter41 = marks[6]; csh.talentHighlighter42 = marks[7];
        csh.talentRank1Highlighter = ranks[0]; csh.talentRank2Highlighter = ranks[1];
        csh.talentRank3Highlighter = ranks[2]; csh.talentRank4Highlighter = ranks[3];
        // There is one blank eight-sprite set for each of the five classes.
        csh.leaderClassTalentSprites = TalentSprites("Leader");
        csh.scoutClassTalentSprites = TalentSprites("Scout");
        csh.grenadierClassTalentSprites = TalentSprites("Grenadier");
        csh.supportClassTalentSprites = TalentSprites("Support");
        csh.engineerClassTalentSprites = TalentSprites("Engineer");
        csh.messageWindow = Obj("TalentMessageWindow", s, true);
        // The message window sits inside the sheet and has its own OK button, which calls
        // CloseMessageWindow.
        csh.messageWindowText = Label("TalentMessageText", csh.messageWindow.transform);
        MenuBtn("TalentMessageOkButton", csh.messageWindow.transform, "OK", csh.CloseMessageWindow);
        csh.messageWindow.SetActive(false);
        MenuBtn("CloseCharacterSheetButton", s, "Close", csh.CloseCharacterSheet);
        // The sheet is hidden once all its children are attached. Only CharacterSheetButton,
        // through OpenCharacterSheet, is wired here to open it.
        sheet.SetActive(false);
        MenuBtn("CharacterSheetButton", canvas, "Talents", csh.OpenCharacterSheet);

        TacticalButtoncControls tbc = Add<TacticalButtoncControls>("_ASID_Button_Control");
        // tbc gets the GAME_MAIN object, the canvas and the mission manager made above; Launch
        // Mission calls its ReturnToLevel.
        tbc.GAME_MAIN = gameMain;
        tbc.canvas = canvas.gameObject;
        tbc.missionManagerObject = missionManager;
        MenuBtn("LaunchMissionButton", canvas, "Launch Mission", tbc.ReturnToLevel);
        ButtonLoadScene bls = Add<ButtonLoadScene>("_Scene_Buttons");
        // A separate ButtonLoadScene switches scenes by name. The star map passes "universeView",
        // and UniverseView's Ship button passes "shipInteriorView" back.
        MenuBtn("StarMapButton", canvas, "Star Map", () => bls.LoadScene("universeView"));
        ConsoleSet(canvas);
    }

    static void UniverseView()
    {
        // The camera sits 6000 units straight above the origin. All systems lie on y = 0, with x
        // running from -5600 to 4200.
        MainCamera().transform.position = new Vector3(0f, 6000f, 0f);
        Add<EventSystem>("EventSystem");
        Transform canvas = Add<Canvas>("Canvas").transform;
        Add<SaveManager>("_SaveManager");
        Add<GAME_MAIN>("GAME_MAIN");

        // The systems in GAME_MAIN.WarpSystem order; the ship starts at Tioren, the default system.
        UniverseController uc = Add<UniverseController>("_UniverseController");
        string[] systems = { "GarkoddSystem", "TiorenSystem", "DenisonSystem" };
        // positions runs parallel to systems. Index 1, Tioren at (0, 0, 25), is reused below for
        // the player ship and the hunter.
        Vector3[] positions = { new Vector3(-5600f, 0f, 2800f), new Vector3(0f, 0f, 25f), new Vector3(4200f, 0f, -2800f) };
        uc.systemTransforms = new Transform[systems.Length];
        for (int i = 0; i < systems.Length; i++)
        {
            uc.systemTransforms[i] = Obj(systems[i]).transform;
            uc.systemTransforms[i].position = positions[i];
        }
        uc.playerShip = Obj("PlayerShip");
        uc.playerShip.transform.position = positions[1];
        // ThrusterLightPulseTimer goes on the same ThrusterLight child as the Light, under the
        // player ship.
        Obj("ThrusterLight", uc.playerShip.transform).AddComponent<Light>().gameObject.AddComponent<ThrusterLightPulseTimer>();
        // Camera.main returns the first enabled camera tagged MainCamera; the pixelation effect
        // goes on that camera's object.
        Camera.main.gameObject.AddComponent<PixelatedShaderEffect>();

        // The ships and the station around the player's system.
        GameObject hunter = Obj("HunterShip");
        // The hunter sits 40 units off Tioren on both x and z, at (40, 0, 65).
        hunter.transform.position = positions[1] + new Vector3(40f, 0f, 40f);
        hunter.AddComponent<HunterShipBehavior>();
        hunter.AddComponent<SpaceDrift>();
        hunter.AddComponent<ShipResources>().shieldPipsObject = Obj("HunterShieldPips", hunter.transform);
        // The shield pips object is a HunterShieldPips child given a TextMesh, and the count
        // starts at 3.
        hunter.GetComponent<ShipResources>().shieldPipsObject.AddComponent<TextMesh>();
        hunter.GetComponent<ShipResources>().shieldPips = 3;
        // The space station stands at positions[2], Denison's position.
        Obj("SpaceStation").AddComponent<SpaceStationRotation>().transform.position = positions[2];

        SystemListController slc = Obj("SystemListPanel", canvas, true).AddComponent<SystemListController>();
        slc.universeControllerObject = uc.gameObject;
        // slc and uc reference each other: slc holds uc's GameObject and uc holds slc.
        uc.systemListController = slc;
        // Warp buttons exist for Garkodd and Tioren only; Denison is in systemTransforms but gets
        // no button here.
        MenuBtn("WarpGarkoddButton", slc.transform, "Garkodd", slc.WarpToGarkoddSystem);
        MenuBtn("WarpTiorenButton", slc.transform, "Tioren", slc.WarpToTiorenSystem);
        ButtonLoadScene bls = Add<ButtonLoadScene>("_Scene_Buttons");
        MenuBtn("ShipButton", canvas, "Ship", () => bls.LoadScene("shipInteriorView"));
        ConsoleSet(canvas);
    }
}
