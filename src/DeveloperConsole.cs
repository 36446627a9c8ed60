/*
 * A toggleable in-game text console. Update polls the backquote key to show or hide the panel. On
 * Return it echoes the typed line, lowercases it, and matches it first against whole-line commands
 * and then, by its first word, against commands that take arguments. Commands find other scene
 * objects by name to change rendering, resolution, frame rate, camera, fog of war and tactical
 * state. The same output Text also serves as the screen for a small text roguelike and as the
 * report area for a card-matching simulation. GetKey and GetKeyUp let callers ignore keys while
 * the console is open, and a corruption flag becomes a dialog once the main menu scene is loaded.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// gameVersion, GetGameTitle and GetGameVersion are not declared here, so they are reached through
/// the FileManager base class.
/// </summary>
public class DeveloperConsole : FileManager
{
    public GameObject developerConsolePanel; // The panel that the dev console is located on.
    public InputField inputField; // A reference to the input field component.
    public Text outputText; // A reference to the output text entity.
    /// <summary>
    /// Holds the text of the current command. Update reads commands from here rather than from
    /// inputField.text, and writes recalled commands back into both.
    /// </summary>
    public Text inputText;
    private bool developerConsoleActive = false; // Flags whether the console is active; i.e. displayed.
    public GameObject fpsPrefab;

    private int maxLines = 10; // Line count at which an empty line is printed before new output.
    private float defaultFov = 60.0f; // Default field of view (fov).
    private string lastCommand = string.Empty; // Most recent command. Used to repeat with "up" key.
    /// <summary>
    /// Counts value changes to the input field for the macOS listener. Starting at -1 makes the
    /// first change count 0, which is even, so the first keystroke is trimmed.
    /// </summary>
    private int inputChangeCount = -1;
    /// <summary>
    /// Set only through LockInput. It blocks GetKeyUp but not GetKey.
    /// </summary>
    private bool isInputLocked = false;
    /// <summary>
    /// The render path that Update forces onto Camera.main every frame. SetRenderPath changes only
    /// this field, so the camera picks up the new value on the next Update.
    /// </summary>
    private RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

    private ModdingManager moddingManager;
    private SteamScript steamScript;

    public GameplayOptionsManager gom;
    /// <summary>
    /// Set just before InputChange writes the trimmed text back into the field. That write raises
    /// onValueChanged again, and the flag makes the second call return without counting or
    /// trimming.
    /// </summary>
    private bool skipNextInputChange = false;

    /// <summary>
    /// True while the unattended load, play and quit-to-menu loop is running. It is checked only in
    /// LoadMultiSceneTests, so StopSaveLoadTest takes effect when the current cycle ends.
    /// </summary>
    private bool autoSaveLoadCycleTest = false;
    private int saveLoadCyclesTested = 0;
    /// <summary>
    /// The three delays are seconds passed to Invoke: menu to load (1), load to quit (5), quit to
    /// next cycle (3), so one cycle takes at least 9 seconds plus scene load time.
    /// </summary>
    private const float loadSceneTestDelay = 1.0f;
    private const float menuSaveAndQuitDelay = 5.0f;
    private const float loadMultiSceneTestsDelay = 3.0f;

    /// <summary>
    /// Indexed by (int)MapTile, so its length of 10 matches the ten MapTile values. MapPlayerInput
    /// must fill it before any map is generated or drawn, or every lookup returns '\0'.
    /// </summary>
    private char[] mapSymbols = new char[10];
    /// <summary>
    /// Cached by DisableFoW. EnableFoW does nothing until DisableFoW has found the "FoW" object at
    /// least once.
    /// </summary>
    private FOWSystem fowSys;

    private bool playingRoguelike = false;
    private const int mapWidth = 80;
    private const int mapHeight = 25;
    /// <summary>
    /// Indexed [x, y]. DrawScreen prints the highest y first, so y = 0 is the bottom row on screen.
    /// </summary>
    private char[,] roguelikeMap = new char[mapWidth, mapHeight];
    /// <summary>
    /// The ordinal of each value is its slot in mapSymbols, from Null = 0 up to Stairs = 9.
    /// </summary>
    [System.Serializable] private enum MapTile
    {
        Null, Player, Floor, Water, Wall, DoorClosed, DoorOpened, Banker, Police, Stairs
    }
    /// <summary>
    /// A value type held in the player field. InitializePlayer replaces it whole, and other methods
    /// change its members through that field.
    /// </summary>
    private struct PlayerRogue
    {
        public int money;
        public int x;
        public int y;
        public int bankersRobbed;
        public int policeBribed;
        public int levelsCompleted;
    }

    /// <summary>
    /// A banker's money is added to the player's money when the player steps onto its tile, and the
    /// banker is then removed.
    /// </summary>
    private class Banker
    {
        public int money = 0;
        public int x = 0;
        public int y = 0;
    }
    /// <summary>
    /// When the player steps on a police tile, bribeRequired is taken from the player's money. If
    /// the player has less than that, the move is refused.
    /// </summary>
    private class Police
    {
        public int bribeRequired = 0;
        public int x = 0;
        public int y = 0;
    }
    /// <summary>
    /// Null and Wait leave the position unchanged in ProcessPlayerInput. Update only ever sends the
    /// four directions.
    /// </summary>
    [System.Serializable] private enum RoguelikeInput
    {
        Null, Wait, North, South, East, West
    }

    /// <summary>
    /// Both lists are rebuilt by every GenerateRandomLevel call and stay null until the first
    /// roguelike starts.
    /// </summary>
    private List<Banker> bankers;
    private List<Police> police;
    private PlayerRogue player;

    /// <summary>
    /// Set through FlagSaveFileCorrupted and checked on every sceneLoaded event.
    /// DetectSaveFileCorrupted clears it once the dialog is built, so later scene loads do not
    /// reopen it.
    /// </summary>
    public bool saveFileCorruptedDetected = false;
    public GameObject saveFileCorruptedDialogBoxPrefab;
    private GameObject saveFileCorruptedDialogBox;
    /// <summary>
    /// True while the corruption dialog is visible. It lets Update close the dialog on Escape or
    /// Return.
    /// </summary>
    private bool saveCorruptionDialogWaiting = false;
    /// <summary>
    /// Local copy of the joystick setting, read from gom in Start. CanUseJoystick reads
    /// gom.useJoystick instead of this field.
    /// </summary>
    private bool useJoystick = true;

    private void Start()
    {
        // The achievement test commands call this component, which must sit on the same GameObject
        // as the console.
        steamScript = gameObject.GetComponent<SteamScript>();
        // Removed again in OnDestroy, so a duplicate console that destroys itself does not keep
        // receiving scene events.
        SceneManager.sceneLoaded += OnSceneLoaded;

        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX && !Application.isEditor)
        {
            // OSX API ERROR
            //
            // MacOS: Q key error caused by tilde key.  No tilde key.  Physical control de-initialization error.
            // Stock Apple keyboards have the quote key in the same location as the tilde key in a Windows keyboard. 
            // So there is a physical limitation when using external keyboards.  
            inputField.onValueChanged.AddListener(delegate { InputChange(); });
        }

        // Captures the starting rendering path. Update reapplies renderingPath to whatever
        // Camera.main is every frame, so set it through renderingPath, not on the camera.
        renderingPath = Camera.main.renderingPath;
        // Find returns one object with this name. If it is not this instance, this copy removes
        // itself so a single console survives scene loads. Destroy takes effect at the end of the
        // frame, so the rest of Start still runs for the copy.
        GameObject consoleObject = GameObject.Find("_DeveloperConsole");

        if (consoleObject != gameObject)
        {
            Destroy(gameObject, 0.0f);
        }

        // Start requires objects named "_GameplayOptionsManager" and "_ModdingManager" in the
        // scene. If either is missing, GetComponent is called on null and throws.
        gom = GameObject.Find("_GameplayOptionsManager").GetComponent<GameplayOptionsManager>();
        useJoystick = gom.GetUseJoystickToggle();

        moddingManager = GameObject.Find("_ModdingManager").GetComponent<ModdingManager>();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Appends a new line with a cyan prompt marker, using Unity rich text. The output only shrinks
    /// when a method overwrites it, such as GameHelp or DrawScreen.
    /// </summary>
    public void PrintText(string textToPrint)
    {
        outputText.text = outputText.text + System.Environment.NewLine + "<color=cyan>></color>" + textToPrint;
    }

    /// <summary>
    /// The integer values match the urgencyLevel cases of PrintText: 0 prints an orange marker and
    /// 1 a red one.
    /// </summary>
    public enum ConsoleMessageTypes { Warning = 0, Error = 1 }

    /// <summary>
    /// Any urgencyLevel other than 0 or 1 prints nothing.
    /// </summary>
    public void PrintText(string textToPrint, int urgencyLevel)
    {
        switch (urgencyLevel)
        {
            case 0:
                outputText.text = outputText.text + System.Environment.NewLine + "<color=orange>==></color>" + textToPrint;
                break;
            case 1:
                outputText.text = outputText.text + System.Environment.NewLine + "<color=red>==></color>" + textToPrint;
                break;
        }
    }

    /// <summary>
    /// Listener added only on macOS players. Every other change to the field removes the last
    /// character, which drops one of each pair of changes.
    /// </summary>
    public void InputChange()
    {
        if (skipNextInputChange)
        {
            skipNextInputChange = false;
            return;
        }

        inputChangeCount++;

        // Keeps the counter bounded without breaking the alternation. Count 10000 is even and
        // trimmed, the reset to -1 is not trimmed because -1 % 2 is -1 in C#, and the next change
        // becomes 0 and is trimmed again.
        if (inputChangeCount == 10001)
        {
            inputChangeCount = -1;
        }

        // An empty field is left alone, so Remove never gets a negative index.
        if (inputChangeCount % 2 == 0 && inputField.text.Length > 0)
        {
            string input = inputField.text;
            input = input.Remove(input.Length - 1, 1);
            skipNextInputChange = true;
            inputField.text = input;
            inputText.text = input;
        }
    }

    private void Update()
    {
        // Override updating the rendering path.
        // This should cascade properly to the canvas and other cameras, as well as all scenes.
        if (Camera.main.renderingPath != renderingPath)
        {
            Camera.main.renderingPath = renderingPath;
        }

        // Backquote toggles the panel on key release, whatever scene is active.
        if (Input.GetKeyUp(KeyCode.BackQuote))
        {
            if (developerConsoleActive)
            {
                DeactivateDeveloperConsolePanel();
            }
            else
            {
                ActivateDeveloperConsolePanel();
            }
        }

        // Escape or Return closes the corruption dialog only while it is marked as waiting.
        if (saveCorruptionDialogWaiting)
        {
            if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Return))
            {
                DisableSaveFileCorruptedDialogBox();
            }
        }

        // Roguelike keys only work while the panel is open. UpArrow is also handled by the command
        // block below in the same frame, so moving north also refills the input with lastCommand.
        if (playingRoguelike && developerConsoleActive)
        {
            if (Input.GetKeyUp(KeyCode.UpArrow))
            {
                ProcessPlayerInput(RoguelikeInput.North);
            }
            else if (Input.GetKeyUp(KeyCode.DownArrow))
            {
                ProcessPlayerInput(RoguelikeInput.South);
            }
            else if (Input.GetKeyUp(KeyCode.RightArrow))
            {
                ProcessPlayerInput(RoguelikeInput.East);
            }
            else if (Input.GetKeyUp(KeyCode.LeftArrow))
            {
                ProcessPlayerInput(RoguelikeInput.West);
            }
            else if (Input.GetKeyUp(KeyCode.Q))
            {
                EndRoguelike();
            }
        }

        // In the "squareTileShipInterior" scene, UpArrow recall and Return dispatch also run while
        // the panel is hidden.
        if (developerConsoleActive || SceneManager.GetActiveScene().name == "squareTileShipInterior")
        {
            if (Input.GetKeyUp(KeyCode.UpArrow))
            {
                inputText.text = lastCommand;
                inputField.GetComponent<InputField>().text = lastCommand;
            }
            else if (Input.GetKeyUp(KeyCode.Return))
            {
                // GetLinesInOutput counts '\n' characters. Once there are 10 or more, a blank
                // prompt line is added before the echo.
                if (GetLinesInOutput() >= maxLines)
                {
                    PrintText(string.Empty);
                }

                // Echoes the command as typed, in its original case and without a prompt marker.
                outputText.text = outputText.text + System.Environment.NewLine + inputText.text;
                // Lowercasing makes every command case-insensitive. ToLower uses the current
                // culture.
                string inputToLower = inputText.text.ToLower();

                // Matches the whole lowercased line, so a line with arguments such as "setfov 90"
                // matches nothing here and is handled by the word switch below.
                switch (inputToLower)
                {
                    case "bums":
                        Bums();
                        break;
                    case "gama":
                        PrintText("==>Generating aggregate mod assembly!");
                        moddingManager.GenerateAssembly();
                        break;
                    case "version":
                        PrintGameVersion();
                        break;
                    case "hello":
                        GameHello();
                        break;
                    case "help":
                        GameHelp();
                        break;
                    case "?":
                        QuestionMarkHelp();
                        break;
                    case "?!?!":
                        MimicMockery();
                        break;
                    case "getres":
                        GetResolutionFromConsole();
                        break;
                    case "q":
                        FastQuit();
                        break;
                    case "time":
                        ShowTime();
                        break;
                    case "showfps":
                        ShowFPS();
                        break;
                    case "hidefps":
                        HideFPS();
                        break;
                    case "sdf":
                        SetMainCameraFov(defaultFov);
                        break;
                    case "setdefaultfov":
                        SetMainCameraFov(defaultFov);
                        break;
                    case "engineversion":
                        GetUnityVersion();
                        break;
                    case "unityversion":
                        GetUnityVersion();
                        break;
                    case "gameversion":
                        ShowGameVersion();
                        break;
                    case "playerwin":
                        PlayerWin();
                        break;
                    case "playerlose":
                        PlayerLose();
                        break;
                    case "fpsdemo":
                        FpsDemo();
                        break;
                    case "startsaveloadtest":
                        StartSaveLoadTest();
                        break;
                    case "sslt":
                        StartSaveLoadTest();
                        break;
                    case "stopsaveloadtest":
                        StopSaveLoadTest();
                        break;
                    case "dof":
                        ToggleDepthOfField();
                        break;
                    case "disablefow":
                        DisableFoW();
                        break;
                    case "enablefow":
                        EnableFoW();
                        break;
                    case "listresolutions":
                        ListResolutions();
                        break;
                    case "llrr":
                        ListResolutions();
                        break;
                    case "alphasquad":
                        AlphaSquad();
                        break;
                    case "vsyncoff":
                        VSyncOff();
                        break;
                    case "cycleua":
                        CycleUnitAbilities();
                        break;
                    case "turnevent":
                        TurnEvent();
                        break;
                    case "runshs":
                        RunShadowhandSimulations();
                        break;
                    case "rougelike":
                        StartRoguelike();
                        break;
                    case "prl":
                        StartRoguelike();
                        break;
                    case "testplayerwinachievement":
                        TestPlayerWinAchievement();
                        break;
                    case "testplayerloseachievement":
                        TestPlayerLoseAchievement();
                        break;
                    case "testincrementmarineskilled":
                        TestIncrementMarinesKilled();
                        break;
                    case "getusejoystick":
                        GetUseJoystick();
                        break;
                    case "testsave":
                        TestSaveFileCorruption();
                        break;
                }

                // Splits on single spaces, so "setfov 90" gives ["setfov", "90"]. A double space
                // gives an empty string at words[1], which the parsers then receive.
                string[] words = inputToLower.Split(' ');

                // Only lines with at least two words reach these commands, so words[1] always
                // exists. Words beyond those a command uses are ignored.
                if (words.Length > 1)
                {
                    switch (words[0])
                    {
                        // Passes the original-case words, because method names matched by Invoke
                        // are case-sensitive.
                        case "run":
                            RunMethod(inputText.text.Split(' '));
                            break;
                        case "setres":
                            SetResolutionFromConsole(words);
                            break;
                        case "setfov":
                            SetCameraFov(words);
                            break;
                        case "setfps":
                            SetFPSTarget(words);
                            break;
                        case "setrenderpath":
                            SetRenderPath(words[1]);
                            break;
                        case "setmaxtex":
                            SetMaxTex(words[1]);
                            break;
                        case "targetfps":
                            SetTargetFramerate(words[1]);
                            break;
                        case "killmarine":
                            KillMarine(words[1]);
                            break;
                        case "km":
                            KillMarine(words[1]);
                            break;
                        case "explode":
                            ExplodeTarget(words);
                            break;
                        case "setjoystickuse":
                            SetJoystickUse(words[1]);
                            break;
                    }
                }

                // Stores the lowercased form, so UpArrow recalls "run MyMethod" as "run mymethod".
                lastCommand = inputToLower;
                // Puts the focus back in the input field so the next command can be typed at once.
                FocusInputField();
            }
        }
    }

    private void ActivateDeveloperConsolePanel()
    {
        developerConsoleActive = true;
        developerConsolePanel.SetActive(true);
        FocusInputField();
        // Clearing on both open and close starts each session with an empty field.
        ClearInputField();
    }

    private void DeactivateDeveloperConsolePanel()
    {
        developerConsoleActive = false;
        developerConsolePanel.SetActive(false);
        ClearInputField();
    }

    private void ClearInputField()
    {
        inputField.GetComponent<InputField>().text = string.Empty;
    }

    private void FocusInputField()
    {
        inputField.ActivateInputField();
        inputField.Select();
    }

    /// <summary>
    /// Counts '\n' only. A Windows "\r\n" newline still counts once.
    /// </summary>
    private int GetLinesInOutput()
    {
        int numLines = 0;
        int outputTextLength = outputText.text.Length;

        for (int i = 0; i < outputTextLength; i++)
        {
            if (outputText.text[i] == '\n')
            {
                numLines++;
            }
        }

        return numLines;
    }

    public bool IsConsoleActive()
    {
        return developerConsoleActive;
    }

    /// <summary>
    /// True only when the panel is closed, input is not locked and the key was released this frame.
    /// Gameplay code that uses it ignores keys typed into the console.
    /// </summary>
    public bool GetKeyUp(KeyCode kc)
    {
        if (!IsConsoleActive() && !IsInputLocked() && Input.GetKeyUp(kc))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsInputLocked()
    {
        return isInputLocked;
    }

    public void LockInput(bool lockState)
    {
        isInputLocked = lockState;
    }

    /// <summary>
    /// Reports a held key while the panel is closed. Unlike GetKeyUp, it does not check
    /// isInputLocked.
    /// </summary>
    public bool GetKey(KeyCode kc)
    {
        if (!IsConsoleActive() && Input.GetKey(kc))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void Bums()
    {
        // Writes straight to the output without the cyan prompt marker PrintText adds.
        outputText.text = outputText.text + System.Environment.NewLine + "==>Bums mode activated!";
    }

    private void PrintGameVersion()
    {
        PrintText(gameVersion);
    }

    private void GameHello()
    {
        PrintText("Steam Marines 2 does not like you.");
    }

    private void GameHelp()
    {
        // Replaces the whole output instead of appending to it. The list covers only some of the
        // commands Update accepts.
        outputText.text =
            System.Environment.NewLine + "==>Steam Marines 2 does not help squishy hoomans. Okay fine." + System.Environment.NewLine +
            System.Environment.NewLine + "help: This help command, alternately use (?)." +
            System.Environment.NewLine + "q: Fast quit." +
            System.Environment.NewLine + "version: Gets the game version." +
            System.Environment.NewLine + "engineversion: Gets the engine version." +
            System.Environment.NewLine + "time: Show time." +
            System.Environment.NewLine + "showfps: Show framerate." +
            System.Environment.NewLine + "hidefps: Hide framerate." +
            System.Environment.NewLine + "vsyncoff: Forces vsync off." +
            System.Environment.NewLine + "getres: Gets the resolution." +
            System.Environment.NewLine + "listresolutions: Lists available resolutions." +
            System.Environment.NewLine + "sdf: Sets default main camera field of view." +
            System.Environment.NewLine + "playerwin: Player win on the tactical field (only use in tactical field)." +
            System.Environment.NewLine + "playerlose: Player loss on the tactical field (only use in tactical field)." +
            System.Environment.NewLine + "dof: Toggle depth of field (only use in tactical field)." +
            System.Environment.NewLine + "disablefow: Disables fog of war (only use in tactical field)." +
            System.Environment.NewLine + "enablefoW: Enables fog of war (only use in tactical field)." +
            System.Environment.NewLine + "alphasquad: Sets all marines' health, action, armor, and attacks to 999 (only use in tactical field)." +
            System.Environment.NewLine + "cycleua: Resets all marines' skills (only use in tactical field)." +
            System.Environment.NewLine + "turnevent: Triggers a turn event (only use in tactical field)." +
            System.Environment.NewLine + "setres <width> <height>: Sets resolution." +
            System.Environment.NewLine + "setfov <fov>: Sets camera field of view." +
            System.Environment.NewLine + "setfps <fps>: Tries to target the specified framerate." +
            System.Environment.NewLine + "setrenderpath <renderpath>: Sets the render path to deferredl, deferreds, forward, or vertexlit." +
            System.Environment.NewLine + "setmaxtex <maxtex>: Sets the texture limit (default is 0)." +
            System.Environment.NewLine + "targetfps <fps>: Sets the target framerate.";
    }

    /// <summary>
    /// "?" and "?!?!" both show the same text as "help".
    /// </summary>
    private void QuestionMarkHelp()
    {
        GameHelp();
    }

    private void MimicMockery()
    { 
        GameHelp();
    }

    private void GetResolutionFromConsole()
    {
        PrintText("Window resolution is " + Screen.width.ToString() + ", " + Screen.height.ToString() + " " + (Screen.fullScreen ? "fullscreen" : "windowed"));
    }

    /// <summary>
    /// MonoBehaviour.Invoke calls a method of this component by name with zero delay. Only words[1]
    /// is used, and any later words are dropped.
    /// </summary>
    private void RunMethod(string[] words)
    {
        Invoke(words[1], 0);
    }

    private void SetResolutionFromConsole(string[] words)
    {
        // Three words is "setres <width> <height>" and keeps the current fullscreen state. Four
        // words adds a fullscreen flag.
        if (words.Length == 3)
        {
            int width;
            // A failed TryParse leaves 0. For example, "setres 1920 abc" calls SetResolution(1920,
            // 0, ...).
            int.TryParse(words[1], NumberStyles.Any, CultureInfo.InvariantCulture, out width);

            int height;
            int.TryParse(words[2], NumberStyles.Any, CultureInfo.InvariantCulture, out height);

            Screen.SetResolution(width, height, Screen.fullScreen);

            PrintText("Window resolution set to " + width.ToString() + ", " + height.ToString());
        }
        else if (words.Length == 4)
        {
            int width;
            int.TryParse(words[1], NumberStyles.Any, CultureInfo.InvariantCulture, out width);

            int height;
            int.TryParse(words[2], NumberStyles.Any, CultureInfo.InvariantCulture, out height);

            int fullScreen;
            int.TryParse(words[3], NumberStyles.Any, CultureInfo.InvariantCulture, out fullScreen);

            // Only exactly 1 means fullscreen. "setres 1280 720 2" gives windowed.
            bool boolFullscreen = (fullScreen == 1);

            Screen.SetResolution(width, height, boolFullscreen);

            PrintText("Window resolution set to " + width.ToString() + ", " + height.ToString() + " " + (boolFullscreen ? "fullscreen" : "windowed"));
        }
        else
        {
            PrintText("Incorrect setres format: \"setres (int width, int height, int fullScreen\"");
        }
    }

    private void SetCameraFov(string[] words)
    {
        float fov;
        // "setfov 75" gives 75. Text that does not parse leaves fov at 0, which is still applied.
        float.TryParse(words[1], NumberStyles.Any, CultureInfo.InvariantCulture, out fov);
        PrintText("Parsing camera field of view...");
        SetMainCameraFov(fov);
    }

    private void SetMainCameraFov(float fov)
    {
        Camera.main.fieldOfView = fov;
        PrintText("Setting camera field of view to " + fov.ToString(CultureInfo.InvariantCulture) + " degrees horizontally.");
    }

    private void FastQuit()
    {
        if (!Application.isEditor)
        {
            PrintText("Fast quitting! Thanks for playing!");
            // Ends the process without Unity's normal quit sequence, so OnApplicationQuit handlers
            // do not run. In the editor this would close the editor, hence the guard.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        else
        {
            PrintText("Can't fast quit in editor mode!");
        }
    }

    private void ShowTime()
    {
        PrintText("Time is " + System.DateTime.Now.ToString(CultureInfo.InvariantCulture));
    }

    private void ShowFPS()
    {
        // Unity adds "(Clone)" to the names of instantiated objects, so this finds an FPS display
        // made earlier and keeps a second one from being created.
        GameObject fps = GameObject.Find("_ConsoleFPS(Clone)");

        if (fps == null)
        { 
            fps = Instantiate(fpsPrefab, Vector3.zero, Quaternion.identity);
        }

        PrintText("Showing FPS in upper left corner of the screen.");
    }

    private void HideFPS()
    {
        GameObject fps = GameObject.Find("_ConsoleFPS(Clone)");

        if (fps != null)
        {
            Destroy(fps, 0.0f);
        }

        PrintText("Hiding FPS.");
    }

    private void SetFPSTarget(string[] words)
    {
        int fps;
        // Text that does not parse sets the frame rate target to 0.
        int.TryParse(words[1], NumberStyles.Any, CultureInfo.InvariantCulture, out fps);
        Application.targetFrameRate = fps;
        PrintText("Setting framerate target to " + fps.ToString() + ".");
    }

    private void GetUnityVersion()
    {
        PrintText("Unity version " + Application.unityVersion);
    }

    private void ShowGameVersion()
    {
        PrintText(GetGameTitle() + " version " + GetGameVersion());
    }

    private void PlayerWin()
    {
        // The tactical-only commands check this scene name and do nothing, without a message, in
        // any other scene.
        if (SceneManager.GetActiveScene().name == "squareTileShipInterior")
        {
            PrintText("Setting player level win!");
            GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
            gc.ExecutePlayerMissionWin();
        }
    }

    private void PlayerLose()
    {
        if (SceneManager.GetActiveScene().name == "squareTileShipInterior")
        {
            PrintText("Setting player level lose!");
            GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
            gc.EnemyWinCommanderKilled();
        }
    }

    private void SetRenderPath(string path)
    {
        // Matches the lowercased word, so "DeferredL" also works. Unknown names leave
        // renderingPath unchanged.
        switch (path)
        {
            case "deferredl":
                Debug.Log("Setting render path to deferred lighting!");
                PrintText("Setting render path to deferred lighting!");
                renderingPath = RenderingPath.DeferredLighting;
                break;
            case "deferreds":
                Debug.Log("Setting render path to deferred shading!");
                PrintText("Setting render path to deferred shading!");
                renderingPath = RenderingPath.DeferredShading;
                break;
            case "forward":
                Debug.Log("Setting render path to forward!");
                PrintText("Setting render path to forward!");
                renderingPath = RenderingPath.Forward;
                break;
            case "vertexlit":
                Debug.Log("Setting render path to vertex lit!");
                PrintText("Setting render path to vertex lit!");
                renderingPath = RenderingPath.VertexLit;
                break;
            default:
                PrintText("Render path \"" + path + "\" not recognized.");
                break;
        }
    }

    private void SetMaxTex(string masterTextureLimit)
    {
        // int.Parse throws on text that is not a number, and the exception leaves Update before
        // lastCommand is stored. In Unity, 0 means full-size textures and each step up halves
        // them.
        QualitySettings.masterTextureLimit = int.Parse(masterTextureLimit);
    }

    private void SetTargetFramerate(string targetFramerate)
    {
        // Like SetMaxTex, this throws on non-numeric input, unlike "setfps", which falls back to
        // 0.
        Application.targetFrameRate = int.Parse(targetFramerate);
    }

    private void FpsDemo()
    {
        PrintText("Loading first person shooter demo...");
        SceneManager.LoadScene("firstPersonShooter");
    }

    private void StartSaveLoadTest()
    {
        autoSaveLoadCycleTest = true;
        // Does nothing unless the active scene is "mainMenu". The flag still stays set, so the
        // loop begins only once LoadMultiSceneTests is called again in the main menu.
        LoadMultiSceneTests();
    }

    private void StopSaveLoadTest()
    {
        autoSaveLoadCycleTest = false;
    }

    private void LoadMultiSceneTests()
    {
        // Each cycle runs LoadMultiSceneTests, then LoadCurrentGame after 1 s, then
        // MenuSaveAndQuit after 5 s, then this method again after 3 s. The loop stops only when
        // the flag is false here.
        if (autoSaveLoadCycleTest)
        {
            if (SceneManager.GetActiveScene().name == "mainMenu")
            {
                Invoke("LoadCurrentGame", loadSceneTestDelay);
            }
        }
    }

    private void LoadCurrentGame()
    {
        // Needs "_Main_Menu_Buttons" in the main menu, and the quit step needs
        // "_ASID_Button_Control" in the loaded game scene.
        ButtonLoadScene bls = GameObject.Find("_Main_Menu_Buttons").GetComponent<ButtonLoadScene>();
        bls.LoadGame();
        Invoke("MenuSaveAndQuit", menuSaveAndQuitDelay);
    }

    private void MenuSaveAndQuit()
    {
        TacticalButtoncControls tbc = GameObject.Find("_ASID_Button_Control").GetComponent<TacticalButtoncControls>();
        tbc.MenuQuitToMainMenu();
        Invoke("LoadMultiSceneTests", loadMultiSceneTestsDelay);
        // Counts finished cycles for the log. The counter is never reset, so it keeps growing
        // across separate test runs.
        saveLoadCyclesTested++;
        Debug.Log("saveLoadCyclesTested = " + saveLoadCyclesTested.ToString());
    }

    private void ToggleDepthOfField()
    {
        if (SceneManager.GetActiveScene().name == "squareTileShipInterior")
        {
            GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
            // Flips the controller's flag. Whatever reads useDepthOfField applies the change.
            gc.useDepthOfField = !gc.useDepthOfField;
        }
    }

    private void DisableFoW()
    {
        // Runs in any scene except "shipInteriorView" and needs an object named "FoW". It caches
        // the FOWSystem in fowSys for EnableFoW.
        if (SceneManager.GetActiveScene().name != "shipInteriorView")
        {
            fowSys = GameObject.Find("FoW").GetComponent<FOWSystem>();
            fowSys.showFogOfWar = false;
        }
    }

    private void EnableFoW()
    {
        if (SceneManager.GetActiveScene().name != "shipInteriorView" && fowSys != null)
        {
            fowSys.showFogOfWar = true;
        }
    }

    private void ListResolutions()
    {
        // Screen.resolutions can be empty, which is reported instead of printing nothing. Each
        // resolution is printed as "widthxheight".
        Resolution[] resolutions = Screen.resolutions;

        if (resolutions.Length == 0)
        {
            outputText.text = outputText.text + System.Environment.NewLine + "Screen.resolutions length = 0!";
        }
        else
        {
            for (int i = 0; i < resolutions.Length; i++)
            {
                outputText.text = outputText.text + System.Environment.NewLine +
                resolutions[i].width + "x" + resolutions[i].height;
            }
        }
    }

    private void AlphaSquad()
    {
        if (SceneManager.GetActiveScene().name == "squareTileShipInterior")
        {
            GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();

            // Adds 999 to health, armor, moves and attacks of each player unit, then refreshes its
            // overlay so the UI shows the new values.
            for (int i = 0; i < gc.units[Constants.PLAYER].Count; i++)
            {
                gc.units[Constants.PLAYER][i].GetComponent<Unit>().health += 999;
                gc.units[Constants.PLAYER][i].GetComponent<UnitClass>().armorRating += 999;
                gc.units[Constants.PLAYER][i].GetComponent<Unit>().currMoves += 999;
                gc.units[Constants.PLAYER][i].GetComponent<Unit>().currAttacks += 999;
                gc.units[Constants.PLAYER][i].GetComponent<Unit>().UpdateUnitInfoOverlay();
            }
        }
    }

    private void VSyncOff()
    {
        // -1 is Unity's value for the platform's default frame rate target.
        Application.targetFrameRate = -1;
    }

    public void CycleUnitAbilities()
    {
        // Unlike the other tactical commands, this has no scene check, so it needs "GAME_MAIN" to
        // exist.
        GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();

        for (int i = 0; i < gc.units[Constants.PLAYER].Count; i++)
        {
            gc.units[Constants.PLAYER][i].gameObject.GetComponent<UnitClass>().SetRandomAbilities();
        }
    }

    public void TurnEvent()
    {
        if (SceneManager.GetActiveScene().name == "squareTileShipInterior")
        {
            GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
            gc.SetRandomTurnEvent();
        }
    }

    private void RunShadowhandSimulations()
    {
        outputText.text = outputText.text + System.Environment.NewLine + "==>Running Shadowhand simulations!";

        int wins = 0;
        // All 50,000 hands run in one call inside one frame, and the result is printed as
        // successes out of iterations.
        int iter = 50000;

        for (int i = 0; i < iter; i++)
        {
            if (SimulateHand())
            {
                wins++;
            }
        }

        outputText.text = outputText.text + System.Environment.NewLine + "==>Successes: " + wins + "/" + iter + ".";
    }

    private bool SimulateHand()
    {
        // A 60-card deck of 6 suits by 10 ranks. Each cell holds its rank 0 to 9, and a drawn card
        // is set to -1.
        int[,] deck = new int[6, 10];

        for (int s = 0; s < 6; s++)
        {
            for (int r = 0; r < 10; r++)
            {
                deck[s, r] = r;
            }
        }

        // Forty cards are dealt to the hand, which leaves 20 in the deck. The ten turns draw 10
        // more, so at most 50 of 60 are ever drawn and GetRandomUnchoosenCard always finds a card.
        int[] heldCards = new int[40];

        for (int i = 0; i < 40; i++)
        {
            heldCards[i] = GetRandomUnchoosenCard(deck);
        }

        int totalTurns = 10;
        bool canQuit;
        int currentRank;

        for (int t = 0; t < totalTurns; t++)
        {
            canQuit = false;

            currentRank = GetRandomUnchoosenCard(deck);

            // Chains matches. For example, if the drawn rank is 3 and the hand holds a 4, the 4 is
            // removed and becomes the current rank, then a 3 or 5 is looked for, and so on until
            // no held card is adjacent.
            do {
                int currentMatch = MatchCards(heldCards, currentRank);

                if (currentMatch == -1)
                {
                    canQuit = true;
                }
                else
                {
                    currentRank = currentMatch;
                }
            } while (!canQuit);

            // A hand succeeds as soon as all 40 held cards are cleared within the ten turns.
            if (CardsCleared(heldCards))
            {
                return true;
            }
        }

        return false;
    }

    private int GetRandomUnchoosenCard(int[,] deck)
    {
        int r;
        int s;

        // Picks random cells until it hits one not yet drawn. With 50 of 60 drawn, each try hits
        // about one time in six.
        do
        {
            s = Random.Range(0, 6);
            r = Random.Range(0, 10);
        } while (deck[s, r] == -1);
          
        int outCard = deck[s, r];
        deck[s, r] = -1;
        return outCard;
    }
    
    private int MatchCards(int[] cards, int currentRank)
    {
        int match = -1;

        for (int c = 0; c < cards.Length; c++)
        {
            // Takes the first adjacent card in array order and marks it -1, so no card is matched
            // twice.
            if (cards[c] != -1 && AreMatching(cards[c], currentRank))
            {
                match = cards[c];
                cards[c] = -1;
                break;
            }
        }

        return match;
    }

    /// <summary>
    /// Ranks match when they differ by one, with 0 and 9 wrapping around. So (0, 9) and (4, 5)
    /// match, while (4, 4) and (2, 4) do not.
    /// </summary>
    private bool AreMatching(int rank1, int rank2)
    {
        bool match = false;

        if (Mathf.Abs(rank1 - rank2) == 1)
        {
            match = true;
        }
        else if (rank1 == 0 && rank2 == 9)
        {
            match = true;
        }
        else if (rank1 == 9 && rank2 == 0)
        {
            match = true;
        }

        return match;
    }

    private bool CardsCleared(int[] cards)
    {
        for (int c = 0; c < cards.Length; c++)
        {
            if (cards[c] != -1)
            {
                return false;
            }
        }

        return true;
    }

    private void StartRoguelike()
    {
        // The order matters. Symbols must be mapped before the level is carved, and the player
        // must be placed before GenerateRandomLevel starts carving from the player's tile.
        playingRoguelike = true;
        MapPlayerInput();
        InitializePlayer();
        GenerateRandomLevel();
        DrawScreen("Welcome to a rougelike!");
    }

    private void MapPlayerInput()
    {
        // Despite the name, this fills mapSymbols with the display character for each tile type.
        mapSymbols[(int)MapTile.Null] = ' ';
        mapSymbols[(int)MapTile.Player] = '@';
        mapSymbols[(int)MapTile.Floor] = '.';
        mapSymbols[(int)MapTile.Water] = '~';
        mapSymbols[(int)MapTile.Wall] = '#';
        mapSymbols[(int)MapTile.DoorClosed] = '+';
        mapSymbols[(int)MapTile.DoorOpened] = '-';
        mapSymbols[(int)MapTile.Banker] = 'B';
        mapSymbols[(int)MapTile.Police] = 'P';
        mapSymbols[(int)MapTile.Stairs] = '>';
    }

    private void InitializePlayer()
    {
        player = default(PlayerRogue);
        // Random.Range with ints excludes the maximum, so starting money is 500 to 1199. The start
        // tile is (40, 13).
        player.money = Random.Range(500, 1200);
        player.x = (mapWidth / 2);
        player.y = (mapHeight / 2) + 1;
        player.bankersRobbed = 0;
        player.policeBribed = 0;
        player.levelsCompleted = 0;
    }

    private void GenerateRandomLevel()
    {
        player.x = (mapWidth / 2);
        player.y = (mapHeight / 2) + 1;
        bankers = new List<Banker>();
        police = new List<Police>();

        // Fills the map with walls, then carves floor with a random walk of numIterations steps
        // from the player's tile.
        for (int x = 0; x < mapWidth; x++)
        {
            for (int y = 0; y < mapHeight; y++)
            {
                roguelikeMap[x, y] = GetMapSymbol(MapTile.Wall);
            }
        }
            
        int numIterations = 256; // Roughly how long the level will be.

        Vector2 currentPosition = new Vector2();
        currentPosition.x = player.x;
        currentPosition.y = player.y;

        for (int i = 0; i < numIterations; i++)
        {
            roguelikeMap[(int)currentPosition.x, (int)currentPosition.y] = GetMapSymbol(MapTile.Floor);
            currentPosition = TakeRandomStep(currentPosition);

            // The new position is checked before it is carved, so it only counts as walkable if
            // the walk has been there before. Bankers and police therefore appear only where the
            // walk crosses its own path, and never on an occupied tile.
            if (CanMoveToTile((int)currentPosition.x, (int) currentPosition.y))
            {
                // About 5% of such tiles get a banker holding 100 to 249. Otherwise about 5% get a
                // police officer with a fixed 500 bribe.
                if (Random.Range(0, 100) < 5)
                {
                    bankers.Add(new Banker());
                    bankers[bankers.Count - 1].money = Random.Range(100, 250);
                    bankers[bankers.Count - 1].x = (int)currentPosition.x;
                    bankers[bankers.Count - 1].y = (int)currentPosition.y;
                }
                else if (Random.Range(0, 100) < 5)
                {
                    police.Add(new Police());
                    police[police.Count - 1].bribeRequired = 500;
                    police[police.Count - 1].x = (int)currentPosition.x;
                    police[police.Count - 1].y = (int)currentPosition.y;
                }
            }
        }

        // The walk's final position becomes the stairs.
        roguelikeMap[(int)currentPosition.x, (int)currentPosition.y] = GetMapSymbol(MapTile.Stairs);
    }

    /// <summary>
    /// Retries random directions until one stays inside x 1..77 and y 1..22. Column 0, columns 78
    /// and 79, row 0 and rows 23 and 24 therefore always stay wall. From any position inside those
    /// ranges at least one direction is legal, so the loop ends.
    /// </summary>
    private Vector2 TakeRandomStep(Vector2 currentPosition)
    {
        bool canMove = false;
        Vector2 newPosition = currentPosition;

        while (!canMove)
        {
            switch (Random.Range(0, 4))
            {
                case 0:
                    if (currentPosition.y + 1 < mapHeight - 2)
                    {
                        newPosition.y = currentPosition.y + 1;
                        canMove = true;
                    }
                    break;
                case 1:
                    if (currentPosition.y - 1 > 0)
                    {
                        newPosition.y = currentPosition.y - 1;
                        canMove = true;
                    }
                    break;
                case 2:
                    if (currentPosition.x + 1 < mapWidth - 2)
                    {
                        newPosition.x = currentPosition.x + 1;
                        canMove = true;
                    }
                    break;
                case 3:
                    if (currentPosition.x - 1 > 0)
                    {
                        newPosition.x = currentPosition.x - 1;
                        canMove = true;
                    }
                    break;
            }
        }

        return newPosition;
    }

    private char GetMapSymbol(MapTile mapTile)
    {
        return mapSymbols[((int) mapTile)];
    }

    private void ProcessPlayerInput(RoguelikeInput playerInput)
    {
        int newX = player.x;
        int newY = player.y;
        string message = string.Empty;

        switch (playerInput)
        {
            case RoguelikeInput.Null:
                break;
            // North increases y because DrawScreen prints the highest y at the top.
            case RoguelikeInput.North:
                newY++;
                break;
            case RoguelikeInput.South:
                newY--;
                break;
            case RoguelikeInput.East:
                newX++;
                break;
            case RoguelikeInput.West:
                newX--;
                break;
        }

        // Keeps the index inside the array before the map is read. Carved tiles never reach x 79
        // or y 24 anyway.
        if (newX >= 0 && newX < mapWidth - 1 && newY >= 0 && newY < mapHeight - 1)
        {
            if (IsTileWalkable(newX, newY))
            {
                Banker banker = TileHasBanker(newX, newY);
                Police copper = TileHasPolice(newX, newY);
                bool bribeUnsuccessful = false;

                if (banker != null)
                {
                    player.money += banker.money;
                    // The format groups thousands, so 1234 prints as "1,234".
                    message = "Retrieved $" + string.Format("{0:#,###0.#}", banker.money) + " from the clueless banker!";
                    player.bankersRobbed++;
                    bankers.Remove(banker);
                }
                else if (copper != null)
                {
                    if (player.money >= copper.bribeRequired)
                    {
                        player.money -= copper.bribeRequired;
                        message = "Bribed the police officer with $" + string.Format("{0:#,###0.#}", copper.bribeRequired) + "!";
                        player.policeBribed++;
                        police.Remove(copper);
                    }
                    else
                    {
                        bribeUnsuccessful = true;
                    }
                }

                // A failed bribe leaves the player in place, and the officer stays on its tile.
                if (!bribeUnsuccessful)
                {
                    player.x = newX;
                    player.y = newY;
                }

                // Checked at the player's position after any move. Reaching the stairs returns
                // early, because AdvanceLevel draws its own welcome screen.
                if (IsTileStairs(player.x, player.y))
                {
                    AdvanceLevel();
                    return;
                }
            }
        }

        // Runs after every arrow press, including blocked moves, so the screen is redrawn even
        // when nothing changed.
        ProcessNPCs();
        DrawScreen(message);
    }

    private void AdvanceLevel()
    {
        // Money and counters carry over. GenerateRandomLevel puts the player back at the start
        // tile.
        player.levelsCompleted++;
        GenerateRandomLevel();
        DrawScreen("Welcome to Bank level " + (player.levelsCompleted + 1) + "!");
    }

    private bool CanMoveToTile(int x, int y)
    {
        // Used while generating a level, to place bankers and police only on free floor.
        if (IsTileWalkable(x, y) && TileHasBanker(x, y) == null && TileHasPolice(x, y) == null)
        {
            return true;
        }

        return false;
    }

    private Banker TileHasBanker(int x, int y)
    {
        for (int b = 0; b < bankers.Count; b++)
        {
            if (x == bankers[b].x && y == bankers[b].y)
            {
                return bankers[b];
            }
        }

        return null;
    }

    private Police TileHasPolice(int x, int y)
    {
        for (int p = 0; p < police.Count; p++)
        {
            if (x == police[p].x && y == police[p].y)
            {
                return police[p];
            }
        }

        return null;
    }

    private bool IsTileWalkable(int x, int y)
    {
        // Compares stored characters with mapSymbols, so it depends on MapPlayerInput having
        // filled the table.
        if (roguelikeMap[x, y] == mapSymbols[(int)MapTile.Floor] || roguelikeMap[x, y] == mapSymbols[(int)MapTile.DoorOpened] || IsTileStairs(x, y))
        {
            return true;
        }

        return false;
    }

    private bool IsTileStairs(int x, int y)
    {
        if (roguelikeMap[x, y] == mapSymbols[(int)MapTile.Stairs])
        {
            return true;
        }

        return false;
    }

    private void ProcessNPCs()
    {
    }

    private void DrawScreen(string message)
    {
        ClearScreen();
        // Overwrites the whole output with the status header and then the map, so earlier console
        // history is lost.
        outputText.text = "Type 'q' to quit!" +
            "\nMoney: \t\t\t$" + string.Format("{0:#,###0.#}", player.money) +
            "\nBankers Robbed: " + player.bankersRobbed +
            "\nPolice Bribed: \t" + player.policeBribed +
            "\nLevel: \t\t\t" + (player.levelsCompleted + 1) + System.Environment.NewLine;

        for (int y = mapHeight - 1; y >= 0; y--)
        {
            for (int x = 0; x < mapWidth; x++)
            {
                // When drawing a cell, the player takes priority, then a banker, then police, then
                // the stored tile.
                if (player.x == x && player.y == y)
                { 
                    outputText.text += GetMapSymbol(MapTile.Player);
                }
                else if (TileHasBanker(x, y) != null)
                {
                    outputText.text += GetMapSymbol(MapTile.Banker);
                }
                else if (TileHasPolice(x, y) != null)
                {
                    outputText.text += GetMapSymbol(MapTile.Police);
                }
                else
                {
                    outputText.text += roguelikeMap[x, y];
                }
            }

            outputText.text += System.Environment.NewLine;
        }
        outputText.text += message;
    }

    private void EndRoguelike()
    {
        playingRoguelike = false;
        ClearScreen();
        // Overwrites the map. Later commands append to this text.
        outputText.text = "Thank you for playing Rougelike!\n";
    }

    private void ClearScreen()
    {
        outputText.text = string.Empty;
    }

    /// <summary>
    /// Outside the main menu it polls itself every 0.1 s until that scene is active. It then builds
    /// the dialog under "Canvas" at its center, with the first Button wired to close it. It needs
    /// the "Canvas" and "CorruptSaveText" objects.
    /// </summary>
    public void DetectSaveFileCorrupted()
    {
        if (SceneManager.GetActiveScene().name == "mainMenu")
        {
            // A poll still pending from another scene would open a second dialog.
            CancelInvoke("DetectSaveFileCorrupted");
            saveFileCorruptedDialogBox = Instantiate(saveFileCorruptedDialogBoxPrefab);
            saveFileCorruptedDialogBox.transform.SetParent(GameObject.Find("Canvas").transform);
            saveFileCorruptedDialogBox.transform.localPosition = new Vector3(0f, 0f, 0f);
            saveFileCorruptedDialogBox.GetComponentsInChildren<Button>()[0].onClick.AddListener(delegate { DisableSaveFileCorruptedDialogBox(); });

            // Cleared here so that OnSceneLoaded does not open the dialog again on the next scene
            // load.
            saveFileCorruptedDetected = false;
            saveCorruptionDialogWaiting = true;

            Text corruptText = GameObject.Find("CorruptSaveText").GetComponent<Text>();
            corruptText.text = "Uh-oh. It seems like a save or config file is invalid." +
                "\n\nEither a save backup has been copied over or, if both have been flagged as invalid, renamed.";
            corruptText.text += "\n\nIf this problem persists please contact the developers!";
            corruptText.text += "\n\n\n(Click the button below or hit enter/escape to close this popup.)";
        }
        else
        {
            Invoke("DetectSaveFileCorrupted", 0.1f);
        }           
    }

    public void CloseCorruptSaveDialogBox()
    {
        // Looks up the dialog by name, separately from the saveFileCorruptedDialogBox field.
        GameObject dialog = GameObject.Find("CorruptSaveFileDialogBox");
        dialog.SetActive(false);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Only opens the dialog if FlagSaveFileCorrupted(true) was called earlier.
        if (saveFileCorruptedDetected)
        {
            DetectSaveFileCorrupted();
        }
    }

    public void DisableSaveFileCorruptedDialogBox()
    {
        // Hides the dialog instead of destroying it, and each detection creates a new one.
        saveFileCorruptedDialogBox.SetActive(false);
        saveCorruptionDialogWaiting = false;
    }

    private void TestPlayerWinAchievement()
    {
        // These three test commands call steamScript directly, with no scene check.
        steamScript.UnlockWinOneLevel();
    }

    private void TestPlayerLoseAchievement()
    {
        steamScript.UnlockLoseOneLevel();
    }

    private void TestIncrementMarinesKilled()
    {
        steamScript.IncrementMarinesKilled();
    }

    private void KillMarine(string index)
    {
        GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
        // "km 2" kills the player unit at index 2. Text that is not a number makes int.Parse
        // throw, and an index past the list throws as well.
        gc.units[Constants.PLAYER][int.Parse(index)].TriggerDeath(null);
    }

    private void ExplodeTarget(string[] words)
    {
        if (words.Length == 3)
        { 
            GameController gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
            ShipTargeting st = GameObject.Find("_ShipTargetingObject").GetComponent<ShipTargeting>();
            // "explode <side> <index>": words[1] selects a list in gc.units, the same collection
            // indexed by Constants.PLAYER, and words[2] selects a unit in that list.
            st.TargetedExplosion(gc.units[int.Parse(words[1])][int.Parse(words[2])].gameObject);
        }
    }

    private void SetJoystickUse(string joystickParam)
    {
        string param = joystickParam.ToLower();

        // Accepts "0" or "false" and "1" or "true". Any other value changes nothing and prints
        // nothing. The chosen value is also saved through gom.
        if (param == "0" || param == "false")
        {
            useJoystick = false;
            gom.SetUseJoystickInConfig(false);
        }
        else if (param == "1" || param == "true")
        {
            useJoystick = true;
            gom.SetUseJoystickInConfig(true);
        }
    }

    public void SetUseJoystick(bool useJoystick)
    {
        // Updates only the local field, not gom's config.
        this.useJoystick = useJoystick;
    }

    public bool CanUseJoystick()
    {
        // Finds the options manager lazily, so this works even if called before Start has run.
        if (gom == null)
        {
            gom = GameObject.Find("_GameplayOptionsManager").GetComponent<GameplayOptionsManager>();
        }

        return gom.useJoystick;
    }

    private void GetUseJoystick()
    {
        // Replaces the whole output with "True" or "False".
        outputText.text = useJoystick.ToString();
    }

    private void TestSaveFileCorruption()
    {
        // In the main menu this opens the dialog at once; in other scenes it polls until the main
        // menu is active.
        DetectSaveFileCorrupted();
    }

    public void FlagSaveFileCorrupted(bool detected)
    {
        // Setting true defers the dialog to the next scene load, through OnSceneLoaded.
        saveFileCorruptedDetected = detected;
    }

    public void FlagSaveFileCorrupted(string caller, bool detected)
    {
        // Besides setting the flag, this overload prints an error line to the console.
        PrintText("ERROR: FlagSaveFileCorrupted!");
        saveFileCorruptedDetected = detected;
    }
}
