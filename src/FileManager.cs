/*
 * Unity component that works out per-OS folders for saves, config and screenshots, and reads
 * simple line-based key/value text from save files. ReadAllText, WriteAllText and AppendAllText
 * keep an in-memory copy of the main save file, so repeated key lookups on that path skip the
 * disk. Parsing helpers find a key, take the rest of its line and convert it to an int. When a
 * lookup or parse fails, ThrowParseSaveFileException logs to the developer console, restores the
 * save from its backup, flags corruption and loads the main menu scene.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;

public class FileManager : MonoBehaviour {
	/// <summary>
	/// Returned by GetGameTitle and GetGameVersion.
	/// </summary>
	protected const string gameTitle = "Steam Marines 2";
	protected const string gameVersion = "v0.8.3.3.1a";
	protected const string winMacEngineVersion = "2017.4.1f1";
	protected const string linEngineVersion = "2017.4.0f1";
	
	/// <summary>
	/// Every save-file path is the save folder plus one of these two names.
	/// </summary>
	protected const string saveFileName = "Save.bum";
	protected const string saveFileNameBackup = "Save.bumbackup";
	static protected string saveFileNameBackupExtensionAddon = "backup";
	
	protected const string runScoresFileName = "RunScores.bum";
	protected const string levelScoresFileName = "LevelScores.bum";
	/// <summary>
	/// Put in front of both save file names when RestoreLoadFromBackup finds them identical.
	/// </summary>
	private string invalidFilePrepend = "FLAGGED_AS_INVALID_"; // Save/Save.bumbackup are no longer valid.
	
	protected bool isThreadedFileSaving;
	protected string saveFilePath;
	/// <summary>
	/// Cached folder paths; an empty string means not yet computed for this OS.
	/// </summary>
	protected string initSavePath = string.Empty;
	protected string initConfigPath = string.Empty;
	protected string gameSavePath = string.Empty;
	
	/// <summary>
	/// Cached text of the main save file; empty means the next read of that file goes to the disk.
	/// </summary>
	protected string currentContents = string.Empty;
	
	/// <summary>
	/// Fills gameSavePath once, because AreSaveFileAndBackupDuplicates builds its paths from that
	/// field before SaveFileExists would set it.
	/// </summary>
	void Awake () {
		gameSavePath = GetSavePath();
		saveFilePath = gameSavePath + saveFileName;
	}
	
	// Strips trailing carriage return and newline characters.
	protected string GetSanitizedString(string value) { return value.TrimEnd('\r', '\n'); }

	/// <summary>
	/// Goes through ReadAllText and WriteAllText, so copying onto the main save path refreshes the
	/// cache.
	/// </summary>
	protected void CopyFile(string saveBackupFilePath, string saveFilePath) {
		string srcText = ReadAllText(saveBackupFilePath);
		WriteAllText(saveFilePath, srcText);
	}

	/// <summary>
	/// Finds the first ordinal match of the key anywhere in the text, skips the key plus one
	/// separator, and returns the rest of that line. Example: "Gold 250\r\nLevel 3" with key "Gold"
	/// gives index 0, then 5, then substring "250\r\nLevel 3", newline at 4, and "250\r" trimmed to
	/// "250".
	/// </summary>
	protected string GetValueFromKey(string filePath, string key) {
		string readText = ReadAllText(filePath);
		int firstIndex = readText.IndexOf(key, System.StringComparison.Ordinal);
		
		// The error handler does not throw; it restores and changes scene, and the caller still
		// gets an empty string.
		if (firstIndex == -1) {
			ThrowParseSaveFileException(null, "string GetValueFromKey(" 
					+ filePath + ", " + key + ")");
			return string.Empty;
		}
		
		firstIndex += key.Length + 1;
		// The key sits at the very end of the text with no value after it.
		if (firstIndex < 0 || firstIndex >= readText.Length) {
			ThrowParseSaveFileException(null, "string GetValueFromKey(" 
					+ filePath + ", " + key + ")");
			return string.Empty;
		}
		
		string keyValuePair = readText.Substring(firstIndex);
		
		int lastIndex = keyValuePair.IndexOf('\n');
		if (lastIndex == -1) {
			lastIndex = keyValuePair.Length;
		}
		
		return GetSanitizedString(keyValuePair.Substring(0, lastIndex));
	}

	/// <summary>
	/// Same lookup, but a missing key or value only runs the error handler when the flag is true;
	/// otherwise it quietly returns an empty string.
	/// </summary>
	protected string GetValueFromKey(string filePath, string key, 
			bool throwExceptionOnKeyNotFound) {
		string readText = ReadAllText(filePath);
		int firstIndex = readText.IndexOf(key, System.StringComparison.Ordinal);
		
		if (firstIndex == -1) {
			if (throwExceptionOnKeyNotFound) {
				ThrowParseSaveFileException(null, "Key [" + key + "] not found!\n" 
						+ readText + "\n" + "string GetValueFromKey(" 
						+ filePath + ", " + key + ", " 
						+ throwExceptionOnKeyNotFound + ")");
			}
			return string.Empty;
		}
		
		firstIndex += key.Length + 1;
		if (firstIndex < 0 || firstIndex >= readText.Length) {
			if (throwExceptionOnKeyNotFound) {
				ThrowParseSaveFileException(null, "firstIndex out of range!\n" 
					+ "string GetValueFromKey(" 
					+ filePath + ", " + key + ", " 
					+ throwExceptionOnKeyNotFound + ")");
			}
			return string.Empty;
		}
		
		string keyValuePair = readText.Substring(firstIndex);
		
		int lastIndex = keyValuePair.IndexOf('\n');
		if (lastIndex == -1) {
			lastIndex = keyValuePair.Length;
		}
		
		return GetSanitizedString(keyValuePair.Substring(0, lastIndex));
	}

	/// <summary>
	/// Returns everything after the first space; with no space, IndexOf gives -1, plus one is 0, so
	/// the whole string comes back. Example: "Level 3" gives "3".
	/// </summary>
	protected string GetValueFromString(string keyValuePair) {
		keyValuePair = GetSanitizedString(keyValuePair);
		int firstIndex = keyValuePair.IndexOf(' ') + 1;
		return GetSanitizedString(keyValuePair.Substring(firstIndex));
	}

	protected int GetIntValueFromString(string keyValuePair) {
		keyValuePair = GetSanitizedString(keyValuePair);
		int value = 0;
		
		try {
			value = SafeParseInt( GetValueFromString(keyValuePair) );
		}
		catch (System.Exception e) {
			ThrowParseSaveFileException(e, "int GetIntValueFromString(" 
					+ keyValuePair + ")");
		}
		return value;
	}
	
	/// <summary>
	/// int.TryParse does not throw on bad input; invalid or out-of-range text leaves value at 0, so
	/// "abc" gives 0.
	/// </summary>
	protected int SafeParseInt(string valueString) {
		valueString = GetSanitizedString(valueString);
		int value = 0;
		try {
			int.TryParse(valueString, out value);
		}
		catch (System.Exception e) {
			ThrowParseSaveFileException(e, "int SafeParseInt(" 
					+ valueString + ")");
		}
		return value;
	}

	/// <summary>
	/// Needs a scene object named "_DeveloperConsole" carrying a DeveloperConsole. The backup is
	/// restored before the corruption flag is set and the menu scene loads.
	/// </summary>
	protected void ThrowParseSaveFileException(System.Exception e, string errorString) {
		DeveloperConsole dC = GameObject.Find("_DeveloperConsole")
				.GetComponent<DeveloperConsole>();
		
		dC.PrintText("<color=red>FileManager.ThrowParseSaveFileException()=>"
				+ "System.Exception " + e + ", "
				+ "errorString = " + errorString + "</color>"
				, 1);
		
		RestoreLoadFromBackup();
		
		dC.FlagSaveFileCorrupted(true);
		
		SceneManager.LoadScene("mainMenu");
	}
	
	public string GetGameTitle() { return gameTitle; }
	public string GetGameVersion() { return gameVersion; }
	
	/// <summary>
	/// Computed lazily; on an OS family outside the three handled, the path stays empty, the lookup
	/// repeats on every call and an empty string is returned.
	/// </summary>
	protected string GetSavePath() {
		if (initSavePath.Length == 0) {
			InitSavePath();
		}
		return initSavePath;
	}
	
	/// <summary>
	/// Each path ends with a separator so file names can be appended directly.
	/// </summary>
	void InitSavePath() {
		if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows) {
			initSavePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) 
				+ "\\Placeholder Games\\Steam Marines 2\\Saves\\";
		}
		else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX) {
			initSavePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) 
					+ "/Library/Application Support/Placeholder Games/Steam Marines 2/Saves/";
		}
		else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Linux) {
			initSavePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) 
					+ "/Placeholder Games/Steam Marines 2/Saves/";
		}
	}
	
	protected string GetConfigPath() {
		if (initConfigPath.Length == 0) {
			InitConfigPath();
		}
		return initConfigPath;
	}
	
	/// <summary>
	/// The config folder is the parent of the Saves folder.
	/// </summary>
	void InitConfigPath() {
		if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows) {
			initConfigPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) 
					+ "\\Placeholder Games\\Steam Marines 2\\";
		}
		else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX) {
			initConfigPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) 
					+ "/Library/Application Support/Placeholder Games/Steam Marines 2/";
		}
		else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Linux) {
			initConfigPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) 
					+ "/Placeholder Games/Steam Marines 2/";
		}
	}

	protected string GetRunScoresPath() {
		// HACK
		// For some reason on MacOSX it does not read Config.sturd
		// if ConfigPath is returned instead of SavePath???
		return GetSavePath();
	}

	/// <summary>
	/// Level scores share the save folder.
	/// </summary>
	protected string GetLevelScoresPath() {
		return GetSavePath();
	}
	
	/// <summary>
	/// Rebuilt on every call; empty on an unhandled OS.
	/// </summary>
	public string GetScreenshotsPath() {
		string screenshotPath = string.Empty;
		if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows) {
			screenshotPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) 
					+ "\\Placeholder Games\\Steam Marines 2\\Screenshots\\";
		}
		else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX) {
			screenshotPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) 
					+ "/Library/Application Support/Placeholder Games/Steam Marines 2/Screenshots/";
		}
		else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Linux) {
			screenshotPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) 
					+ "/Placeholder Games/Steam Marines 2/Screenshots//";
		}
		
		return screenshotPath;
	}
	
	/// <summary>
	/// Inserts a space before each uppercase char not already after a space. Example: "RunScores"
	/// gives "Run Scores", and "HP" gives "H P". Doubling the capacity covers the worst case.
	/// </summary>
	public string AddSpaceBeforeUpperChars(string valueString) {
		if (string.IsNullOrEmpty(valueString)) {
			return valueString;
		}
		
		StringBuilder output = new StringBuilder(valueString.Length * 2);
		
		output.Append(valueString[0]); // Append the first char.
		for (int i = 1; i < valueString.Length; i++) { // Start at index 1, skipping the first char.
			if (char.IsUpper(valueString[i]) && valueString[i - 1] != ' ') {
				output.Append(' ');
			}
			output.Append(valueString[i]);
		}
		
		return output.ToString();
	}

	protected string GetSaveFileCompletePath() {
		return GetSavePath() + saveFileName;
	}

	/// <summary>
	/// The cache is matched by exact path string, so the same file reached through a differently
	/// written path skips it.
	/// </summary>
	protected void WriteAllText(string filePath, string contents) {
		if (filePath == GetSaveFileCompletePath()) {
			currentContents = contents;
			File.WriteAllText(filePath, contents);
		}
		else {
			File.WriteAllText(filePath, contents);
		}
	}
	
	protected void AppendAllText(string filePath, string contents) {
		if (filePath == GetSaveFileCompletePath()) {
			// Appending to the cache keeps it equal to the file only if the cache already held the
			// full file; an empty cache stays empty, so the next read goes to the disk.
			if (currentContents.Length != 0) {
				currentContents += contents;
			}
			File.AppendAllText(filePath, contents);
		}
		else {
			File.AppendAllText(filePath, contents);
		}
	}
	
	/// <summary>
	/// Cached text is served only for the main save path and only when non-empty.
	/// </summary>
	protected string ReadAllText(string filePath) {
		if (currentContents.Length != 0 
				&& filePath == GetSaveFileCompletePath()) {
		    return currentContents;
		}
		// else
		return File.ReadAllText(filePath);
	}
	
	/// <summary>
	/// Splits on the platform newline and drops empty lines, so array indices need not match file
	/// line numbers.
	/// </summary>
	protected string[] SplitStringNewlines(string sourceString) {
		return sourceString.Split(
				new string[] {System.Environment.NewLine},
				System.StringSplitOptions.RemoveEmptyEntries
				);
	}
	
	/// <summary>
	/// Identical files are renamed with the invalid prefix, and any earlier flagged copies are
	/// deleted first so File.Move has a free destination. The cache is cleared and false returned.
	/// Otherwise the backup is copied over the save and true returned.
	/// </summary>
	protected bool RestoreLoadFromBackup() {
		bool backupRestored = false;
		if (AreSaveFileAndBackupDuplicates())
		{
			// Save.bum and Save.bumbackup are identical and no longer valid.
			// Flag the files as invalid, but rename to a different filename/extension.
			File.Delete(GetSavePath() + (invalidFilePrepend + saveFileName));
			File.Delete(GetSavePath() + (invalidFilePrepend + saveFileNameBackup));
			File.Move((GetSavePath() + saveFileName), (GetSavePath() + (invalidFilePrepend + saveFileName)));
			File.Move((GetSavePath() + saveFileNameBackup), (GetSavePath() + (invalidFilePrepend + saveFileNameBackup)));
			currentContents = string.Empty;
		}
		else
		{
			CopyFile((GetSavePath() + saveFileNameBackup), GetSavePath() + saveFileName);
			backupRestored = true;
		}
		return backupRestored;
	}
	
	/// <summary>
	/// Returns false when there is no save file. The save text may come from the cache rather than
	/// the disk.
	/// </summary>
	protected bool AreSaveFileAndBackupDuplicates() {
		bool result = false;
		string savePath = gameSavePath + saveFileName;
		string backupPath = gameSavePath + saveFileNameBackup;
		
		if (!SaveFileExists()) {
			return result;
		}
		
		string saveText = ReadAllText(savePath);
		string backupText = ReadAllText(backupPath);
		
		if (string.CompareOrdinal(saveText, backupText) == 0) {
			result = true;
		}
		
		return result;
	}
	
	protected bool FileExists(string filePath) {
		if (File.Exists(filePath)) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A missing save folder is created here and counts as no save file.
	/// </summary>
	public bool SaveFileExists() {
		// HACK For some reason this kept playing up on MacOSX releases.
		saveFilePath = GetSavePath() + saveFileName;
		
		if (gameSavePath.Length == 0) {
			gameSavePath = GetSavePath();
		}
		
		if (!Directory.Exists(gameSavePath)) {
			Directory.CreateDirectory(gameSavePath);
			return false;
		}
		
		if (File.Exists(saveFilePath)) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the index of the first line containing the key, ending the loop by pushing i to the
	/// end, or -1 when no line matches.
	/// </summary>
	protected int GetLineOfKeyFromLines(string[] fileLines, string key) {
		// To handle version record
		// 0 File Created Using version 0.7.1.1
		// 1 Version 0.7.1.1
		int keyLine = -1;
		for (int  i = 0; i < fileLines.Length; i++) {
			if (fileLines[i].IndexOf(key, System.StringComparison.Ordinal) != -1) {
				keyLine = i;
				i = fileLines.Length;
			}
		}
		
		return keyLine;
	}
}
