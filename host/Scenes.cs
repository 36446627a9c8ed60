// The scenes are not files: the host builds each scene's objects, components and wired fields as the scene would hold them.
// Prefabs are objects built once under an inactive "_Prefabs" holder, so that the scripts can Instantiate them.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Build(string name)
    {
        switch (name)
        {
            case "mainMenu": MainMenu(); break;
            case "shipInteriorView": ShipInteriorView(); break;
            case "universeView": UniverseView(); break;
            case "squareTileShipInterior": SquareTileShipInterior(); break;
            case "firstPersonShooter": FirstPersonShooter(); break;
            default: Debug.Log("host: scene " + name + " cannot be built"); break;
        }
    }

    static Transform prefabs;

    /// <summary>An inactive holder for this scene's prefabs: clones of its children are active, the originals never run.</summary>
    static Transform Prefabs()
    {
        if (prefabs == null) { GameObject holder = new GameObject("_Prefabs"); holder.SetActive(false); prefabs = holder.transform; }
        return prefabs;
    }

    static GameObject Obj(string name, Transform parent = null, bool rect = false)
    {
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component { return Obj(name, parent, typeof(T).Namespace == "UnityEngine.UI").AddComponent<T>(); }

    static GameObject Prefab(string name) { return Obj(name, Prefabs()); }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick = null)
    {
        Button b = Add<Button>(name, parent);
        b.gameObject.AddComponent<Image>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    static Camera MainCamera(Transform parent = null)
    {
        Camera cam = Add<Camera>("Main Camera", parent);
        cam.tag = "MainCamera";
        return cam;
    }

    /// <summary>The set every scene holds: the developer console with the platform script, the options manager, the modding manager.
    /// The console keeps itself through scene loads (PersistObject) with its own panel and prefabs; later scenes' copies destroy themselves.</summary>
    static DeveloperConsole ConsoleSet(Transform canvas)
    {
        DeveloperConsole dc = Add<DeveloperConsole>("_DeveloperConsole");
        dc.gameObject.AddComponent<SteamScript>();
        dc.gameObject.AddComponent<PersistObject>();
        Transform kept = Obj("_ConsolePrefabs", dc.transform).transform;
        kept.gameObject.SetActive(false);
        dc.developerConsolePanel = Obj("DeveloperConsolePanel", dc.transform, true);
        dc.outputText = Label("ConsoleOutput", dc.developerConsolePanel.transform);
        dc.inputText = Label("ConsoleInputText", dc.developerConsolePanel.transform);
        dc.inputField = Add<InputField>("ConsoleInput", dc.developerConsolePanel.transform);
        dc.inputField.textComponent = dc.inputText;
        dc.developerConsolePanel.SetActive(false);
        dc.fpsPrefab = Obj("_ConsoleFPS", kept);
        dc.fpsPrefab.AddComponent<Text>().text = "FPS";
        GameObject dialog = Obj("CorruptSaveFileDialogBox", kept, true);
        Btn("CorruptSaveCloseButton", dialog.transform);
        Label("CorruptSaveText", dialog.transform);
        dc.saveFileCorruptedDialogBoxPrefab = dialog;

        GameplayOptionsManager gom = Add<GameplayOptionsManager>("_GameplayOptionsManager");
        gom.gameplayOptionsPanel = Obj("GameplayOptionsPanel", canvas, true);
        gom.actionCamToggle = Add<Toggle>("ActionCamToggle", gom.gameplayOptionsPanel.transform);
        gom.canvasConstantPixelSizeToggle = Add<Toggle>("ConstantPixelSizeToggle", gom.gameplayOptionsPanel.transform);
        gom.enemyCameraToggle = Add<Toggle>("EnemyCameraToggle", gom.gameplayOptionsPanel.transform);
        gom.useJoystickToggle = Add<Toggle>("UseJoystickToggle", gom.gameplayOptionsPanel.transform);
        Btn("SaveGameplayOptionsButton", gom.gameplayOptionsPanel.transform, gom.SaveGameplayCongig);
        gom.gameplayOptionsPanel.SetActive(false);

        Add<ModdingManager>("_ModdingManager");
        return dc;
    }
}
