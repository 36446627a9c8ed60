/// <summary>
/// Saves four gameplay toggles (action camera, constant pixel size, enemy camera tracking,
/// joystick) to a key-value text file in the folder returned by the inherited GetConfigPath, and
/// restores them from it. Start resolves the folder and schedules LoadGameplayFromFile after a
/// short delay. Loading creates the folder if needed and writes the file from the current toggle
/// states when it is missing or its stored version differs. It then reads each key back into the
/// toggles and the useJoystick field. The public Get methods read the file rather than the toggles,
/// each with its own fallback when the file is missing, while SetUseJoystickInConfig rewrites only
/// the UseJoystick line.
/// </summary>
public class GameplayOptionsManager : FileManager
{
	public UnityEngine.GameObject gameplayOptionsPanel;

	public UnityEngine.UI.Toggle actionCamToggle;
	public UnityEngine.UI.Toggle canvasConstantPixelSizeToggle;
	public UnityEngine.UI.Toggle enemyCameraToggle;
	public UnityEngine.UI.Toggle useJoystickToggle;

	/// <summary>
	/// Folder path only; file paths are made by appending gameplayConfigFileName with no separator
	/// added here, and several methods refresh it from GetConfigPath before use.
	/// </summary>
	private string gameplayConfigPath;

	/// <summary>
	/// Starts true and is overwritten by every load, save and SetUseJoystickInConfig call, so it
	/// tracks the last joystick value read or written.
	/// </summary>
	public bool useJoystick = true;

	private float loadGameplayFromFileDelay = 0.1f;
	/// <summary>
	/// Stored under ConfigGameplayVersion; on load, a file whose stored value differs from this is
	/// overwritten with the current toggle states.
	/// </summary>
	private string gameplayConfigVersion = "v0.3.5";
	private string gameplayConfigFileName = "ConfigGameplay.bum";

	private void Start()
	{
		gameplayConfigPath = GetConfigPath();
		// Invoke looks the method up by this string, so renaming LoadGameplayFromFile needs the
		// string changed too.
		Invoke("LoadGameplayFromFile", loadGameplayFromFileDelay);
	}

	/// <summary>
	/// Each of these setters skips an unassigned toggle (Unity's implicit bool check), so loading
	/// still works without the options UI.
	/// </summary>
	private void SetActionCamToggle(bool value)
	{
		if (actionCamToggle)
		{
			actionCamToggle.isOn = value;
		}
	}

	private void SetConstantPixelSizeToggle(bool value)
	{
		if (canvasConstantPixelSizeToggle)
		{
			canvasConstantPixelSizeToggle.isOn = value;
		}
	}

	private void SetEnemyCameraToggle(bool value)
	{
		if (enemyCameraToggle)
		{
			enemyCameraToggle.isOn = value;
		}
	}

	private void SetUseJoystickToggle(bool value)
	{
		if (useJoystickToggle)
		{
			useJoystickToggle.isOn = value;
		}
	}

	/// <summary>
	/// Just saves the current toggle states, so the defaults are whatever the toggles show at that
	/// moment, such as their inspector values on a first launch.
	/// </summary>
	private void WriteDefaultGameplayConfig(string gameplayConfigFilePath)
	{
		SaveGameplayToFile(gameplayConfigFilePath);
	}

	public void SaveGameplayCongig()
	{
		SaveGameplayToFile(gameplayConfigPath + gameplayConfigFileName);
	}

	/// <summary>
	/// WriteAllText creates or truncates the file with the title and version header, and the block
	/// is appended after it; unlike the setters, this reads all four toggles with no null check, so
	/// each must be assigned.
	/// </summary>
	private void SaveGameplayToFile(string gameplayConfigFilePath)
	{
		System.IO.File.WriteAllText(gameplayConfigFilePath, gameTitle + " " + gameVersion + System.Environment.NewLine);
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append("ConfigGameplayVersion " + gameplayConfigVersion + System.Environment.NewLine);
		stringBuilder.Append("START ConfigGameplay\n");
		stringBuilder.Append("EnableActionCam " + ((actionCamToggle.isOn) ? 1 : 0).ToString() + System.Environment.NewLine);
		stringBuilder.Append("EnableConstantPixelSize " + ((canvasConstantPixelSizeToggle.isOn) ? 1 : 0).ToString() + System.Environment.NewLine);
        stringBuilder.Append("EnemyCameraTracking " + ((enemyCameraToggle.isOn) ? 1 : 0).ToString() + System.Environment.NewLine);
        stringBuilder.Append("UseJoystick " + ((useJoystickToggle.isOn) ? 1 : 0).ToString() + System.Environment.NewLine);
		// Keeps the field in step with what was just written.
		useJoystick = useJoystickToggle.isOn;

        stringBuilder.Append("END ConfigGameplay\n");
		System.IO.File.AppendAllText(gameplayConfigFilePath, stringBuilder.ToString());
	}

	private void LoadGameplayFromFile()
	{
		if (!System.IO.Directory.Exists(gameplayConfigPath))
		{
			System.IO.Directory.CreateDirectory(gameplayConfigPath);
		}

		LoadGameplayData(gameplayConfigPath);
	}

	private void LoadGameplayData(string gameConfigPath)
	{
		string gameplayConfigFilePath = gameConfigPath + gameplayConfigFileName;

		// A file written here already carries the current version, so the version check below does
		// not write it a second time.
		if (!System.IO.File.Exists(gameplayConfigFilePath))
		{
            WriteDefaultGameplayConfig(gameplayConfigFilePath);
		}

		// GetConfigVersion returns an empty string when the file is missing; a mismatch replaces
		// the whole file with the current toggle states, dropping any values the old file held.
		if (gameplayConfigVersion != GetConfigVersion())
		{
			WriteDefaultGameplayConfig(gameplayConfigFilePath);
		}

		// TryParse sets the out value to 0 whenever parsing fails, so this initial 1 does not
		// survive: a missing or unreadable value turns the toggle off, and only exactly 1 turns it
		// on (for example "2" also gives off).
		int enableActionCam = 1;
		int.TryParse(GetValueFromKey(gameplayConfigFilePath, "EnableActionCam", false),
            System.Globalization.NumberStyles.Any, 
            System.Globalization.CultureInfo.InvariantCulture, 
            out enableActionCam);

		SetActionCamToggle(enableActionCam == 1);

		int enableConstantPixelSize = 0;
		int.TryParse(GetValueFromKey(gameplayConfigFilePath, "EnableConstantPixelSize", false),
            System.Globalization.NumberStyles.Any,
            System.Globalization.CultureInfo.InvariantCulture,
            out enableConstantPixelSize);

		SetConstantPixelSizeToggle(enableConstantPixelSize == 1);

		int enemyCameraTracking = 1;
		int.TryParse(GetValueFromKey(gameplayConfigFilePath, "EnemyCameraTracking", false),
            System.Globalization.NumberStyles.Any,
            System.Globalization.CultureInfo.InvariantCulture,
            out enemyCameraTracking);

		SetEnemyCameraToggle(enemyCameraTracking == 1);

		// This local shadows the field, hence this.useJoystick below.
		int useJoystick = 1;
		int.TryParse(GetValueFromKey(gameplayConfigFilePath, "UseJoystick", false),
			System.Globalization.NumberStyles.Any,
			System.Globalization.CultureInfo.InvariantCulture,
			out useJoystick);
        SetUseJoystickToggle(useJoystick == 1);

		this.useJoystick = useJoystick == 1;
    }
	
	/// <summary>
	/// Reads the file, not the toggle; with no file it returns true, but with a file lacking a
	/// readable value it returns false, because TryParse leaves 0.
	/// </summary>
	public bool GetActionCamToggle()
	{
		string gameplayConfigFilePath = gameplayConfigPath + gameplayConfigFileName;

		if (!System.IO.File.Exists(gameplayConfigFilePath))
		{
            return true;
		}

		int enableActionCam = 1;
		int.TryParse(GetValueFromKey(gameplayConfigFilePath, "EnableActionCam", false),
			System.Globalization.NumberStyles.Any,
			System.Globalization.CultureInfo.InvariantCulture,
			out enableActionCam);

		return enableActionCam == 1;
	}

	/// <summary>
	/// Returns false both when the file is missing and when its value is not exactly 1.
	/// </summary>
	public bool GetConstantPixelSizeToggle()
	{
		string gameplayConfigFilePath = gameplayConfigPath + gameplayConfigFileName;

		if (!System.IO.File.Exists(gameplayConfigFilePath))
		{
			return false;
		}

		int enableConstantPixelSize = 0;
		int.TryParse(GetValueFromKey(gameplayConfigFilePath, "EnableConstantPixelSize", false),
			System.Globalization.NumberStyles.Any,
			System.Globalization.CultureInfo.InvariantCulture,
			out enableConstantPixelSize);

		return enableConstantPixelSize == 1;
	}

	public bool GetEnemyCameraToggle()
	{
		string gameplayConfigFilePath = gameplayConfigPath + gameplayConfigFileName;

		if (!System.IO.File.Exists(gameplayConfigFilePath))
		{
			return false;
		}

		int enemyCameraTracking = 0;
		int.TryParse(GetValueFromKey(gameplayConfigFilePath, "EnemyCameraTracking", false),
			System.Globalization.NumberStyles.Any,
			System.Globalization.CultureInfo.InvariantCulture,
			out enemyCameraTracking);

		return enemyCameraTracking == 1;
	}

	/// <summary>
	/// Also refreshes gameplayConfigPath as a side effect.
	/// </summary>
	private string GetConfigVersion()
	{
		gameplayConfigPath = GetConfigPath();
		string gameplayConfigFilePath = gameplayConfigPath + gameplayConfigFileName;

		if (!System.IO.File.Exists(gameplayConfigFilePath))
		{
			return string.Empty;
		}

		return GetValueFromKey(gameplayConfigFilePath, "ConfigGameplayVersion", false);
	}

	public bool GetUseJoystickToggle()
	{
		gameplayConfigPath = GetConfigPath();
		string gameplayConfigFilePath = gameplayConfigPath + gameplayConfigFileName;

		if (!System.IO.File.Exists(gameplayConfigFilePath))
		{
			return false;
		}

		int useJoystick = 0;
		int.TryParse(GetValueFromKey(gameplayConfigFilePath, "UseJoystick", false),
				System.Globalization.NumberStyles.Any,
				System.Globalization.CultureInfo.InvariantCulture,
				out useJoystick);

		return useJoystick == 1;
	}

	/// <summary>
	/// Creates the file if missing, then swaps the UseJoystick line in place, so other lines keep
	/// their values and order.
	/// </summary>
	public void SetUseJoystickInConfig(bool useJoystick)
	{
		gameplayConfigPath = GetConfigPath();
		string gameplayConfigFilePath = gameplayConfigPath + gameplayConfigFileName;

		if (!System.IO.File.Exists(gameplayConfigFilePath))
		{
			WriteDefaultGameplayConfig(gameplayConfigFilePath);
		}

		// Every line is rewritten with Environment.NewLine after it, whatever line ending it had
		// in the file.
		string allText = ReadAllText(gameplayConfigFilePath);
		string[] lineSplit = SplitStringNewlines(allText);
		string usejoystickKey = "UseJoystick";
		int keyLine = GetLineOfKeyFromLines(lineSplit, usejoystickKey);
		lineSplit[keyLine] = usejoystickKey + " " + (useJoystick ? 1 : 0).ToString();

		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		for (int i = 0; i < lineSplit.Length; i++)
		{
			stringBuilder.Append(lineSplit[i] + System.Environment.NewLine);
		}
		WriteAllText(gameplayConfigFilePath, stringBuilder.ToString());
		// Updates the toggle and the field after the write so the UI, this object and the file
		// agree.
		SetUseJoystickToggle(useJoystick);
		this.useJoystick = useJoystick;

		// Looks the console up by name on every call; a scene object with exactly this name
		// carrying a DeveloperConsole must exist or the call throws.
		UnityEngine.GameObject.Find("_DeveloperConsole").GetComponent<DeveloperConsole>().SetUseJoystick(useJoystick);
	}
}
