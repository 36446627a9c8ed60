/*
 * Loads every PNG in a per-user portraits folder as a texture, turns the textures into sprites and
 * hands them to the scene's ResourceLoader. Start calls LoadAllPNGs, which picks the folder by
 * operating system, creates it if absent and reads each file. It then branches on the active scene
 * name: the ship interior view also spawns a clickable portrait under the scroll content, while
 * the tile ship interior only builds sprites. Files, importedPNGs and sprites share indexes, with
 * null wherever a load failed. Progress is printed to the DeveloperConsole object, which is found
 * by name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.IO;

public class PortraitLoader : MonoBehaviour {
	public Texture2D[] importedPNGs;
	public Sprite[] sprites;

	public Transform scrollContentTransform;
	public GameObject portraitPrefab;

	void Start() {
		LoadAllPNGs();
	}

	void LoadAllPNGs() {
		string portraitsPath = GetPortraitsPath();

		DirectoryInfo directory = new DirectoryInfo(portraitsPath);

		// if file directory doesn't exist, create directory
		if (!Directory.Exists(portraitsPath)) {
			Directory.CreateDirectory(portraitsPath);
		}

		// Load sprite textures
		FileInfo[] files = directory.GetFiles("*.png");

		// One slot per file found; an empty folder gives empty arrays and no portraits.
		importedPNGs = new Texture2D[files.Length];

		for(int i = 0; i < files.Length; i++) {
			// In the editor the FileInfo's string form is the path. In builds the folder path,
			// which ends in a separator, is joined to the file name.
			if (Application.isEditor) {
				importedPNGs[i] = LoadPNG(files[i].ToString());
			} else  {
				importedPNGs[i] = LoadPNG(portraitsPath + files[i].Name);
			}
		}

		// Any other scene keeps the textures but builds no sprites.
		if (SceneManager.GetActiveScene().name == "shipInteriorView") {
			LoadPNGSIntoPortraits();
		} else if (SceneManager.GetActiveScene().name == "squareTileShipInterior") {
			LoadPNGSIntoResourceLoader();
		}
	}

	Texture2D LoadPNG(string filePath) {
		if (File.Exists(filePath)) {
			byte[] fileData = File.ReadAllBytes(filePath);
			// The 1x1 size is only a starting size; LoadImage resizes the texture to the decoded
			// image.
			Texture2D texture = new Texture2D(1, 1);
			texture.LoadImage(fileData);

			GameObject developerConsoleObject = GameObject.Find("_DeveloperConsole");
			DeveloperConsole dc = developerConsoleObject.GetComponent<DeveloperConsole>();

			dc.PrintText ("LoadPNG() - Texture loaded at filepath: " + filePath);

			return texture;
		} else {
			GameObject developerConsoleObject = GameObject.Find("_DeveloperConsole");
			DeveloperConsole dc = developerConsoleObject.GetComponent<DeveloperConsole>();

			dc.PrintText("LoadPNG() - Texture failed to load at filepath: " + filePath);

			// The null stays in its slot, and the sprite builders skip it.
			return null;
		}
	}

	void LoadPNGSIntoPortraits() {
		sprites = new Sprite[importedPNGs.Length];

		Rect spriteRect;

		GameObject developerConsoleObject = GameObject.Find("_DeveloperConsole");
		DeveloperConsole dc;
		dc = developerConsoleObject.GetComponent<DeveloperConsole>();

		dc.PrintText(importedPNGs.Length.ToString() + " portraits being loaded!");

		for (int i = 0; i < importedPNGs.Length; i++) {
			if (importedPNGs[i] != null) {
				spriteRect = new Rect(0, 0, importedPNGs[i].width, importedPNGs[i].height);
				// Pivot at the bottom-left corner, one pixel per unit.
				Sprite sprite = Sprite.Create(importedPNGs[i], spriteRect, new Vector2(0, 0), 1.0f);
				sprites[i] = sprite;

				// Create GameObject and have to put it under the
				// Content object in the <You Lucky Devil! - Marine Selection>
				// ScrollView Canvas <PortraitSelectionPanel> object
				GameObject go = Instantiate(portraitPrefab, new Vector3(0,0,0), Quaternion.identity);
				
				go.GetComponent<Image>().sprite = sprite;
				go.transform.SetParent(scrollContentTransform);
				// Names are one-based, so sprites[0] becomes P_1; PortraitSelector passes this
				// name to ShipDeckSelection.
				go.name = "P_" + (i+1).ToString();
			} else {
				dc.PrintText("Portrait index " + i.ToString() + " failed to load!");
			}
		}

		if (SceneManager.GetActiveScene().name == "shipInteriorView") {
			GameObject resourceLoaderObject = GameObject.Find("_ResourceLoader");
			ResourceLoader resourceLoader = resourceLoaderObject.GetComponent<ResourceLoader>();
			// Both scene paths pass this component itself to ResourceLoader.InsertSprites.
			resourceLoader.InsertSprites(this);
		}
	}

	void LoadPNGSIntoResourceLoader() {
		sprites = new Sprite[importedPNGs.Length];

		Rect spriteRect;

		for (int i = 0; i < importedPNGs.Length; i++) {
			if (importedPNGs[i] != null) {
				spriteRect = new Rect(0, 0, importedPNGs[i].width, importedPNGs[i].height);
				Sprite sprite = Sprite.Create(importedPNGs[i], spriteRect, new Vector2(0, 0), 1.0f);
				sprites[i] = sprite;
			}
		}

		GameObject resourceLoaderObject = GameObject.Find("_ResourceLoader");
		ResourceLoader resourceLoader = resourceLoaderObject.GetComponent<ResourceLoader>();
		resourceLoader.InsertSprites(this);
	}

	/// <summary>
	/// Builds the per-user folder for Windows, macOS or Linux from the platform's application-data
	/// or personal folder.
	/// </summary>
	string GetPortraitsPath() {
		string portraitsPath = string.Empty;

		if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows) {
			portraitsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\DorriMex\\Steam Marines 2\\Portraits\\";
			// C:\Users\XXX\AppData\Roaming\
		} else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX) {
			portraitsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Library/Application Support/DorriMex/Steam Marines 2/Portraits/";
		} else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Linux) {
			portraitsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/DorriMex/Steam Marines 2/Portraits//";
			// /home/XXX/.local/share
		}

		return portraitsPath;
	}
}
