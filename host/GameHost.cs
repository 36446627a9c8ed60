// The host's commands: key, hold, release, click, hover, look, type, wait, scene, show, quit. One frame is Engine.FrameStep seconds.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameHost
{
    public static bool Quit { get; private set; }

    public static void Start(string scene)
    {
        Engine.Reset();
        // The engine's runtime answers the user's config folder even before it exists; .NET answers "" then.
        System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify));
        Quit = false;
        Application.Quitting -= OnQuit;
        Application.Quitting += OnQuit;
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadSceneNow(scene);
        Frames(2);
    }

    static void OnQuit() { Quit = true; }

    public static void Frames(int n) { for (int i = 0; i < n && !Quit; i++) Engine.Frame(); }

    public static void Wait(float seconds) { Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameStep))); }

    /// <summary>Runs one command line; false once the game quits.</summary>
    public static bool Execute(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "": break;
            case "key": KeyCode k = Key(arg); Input.Press(k); Frames(1); Input.Release(k); Frames(1); break;
            case "hold": Input.Press(Key(arg)); Frames(1); break;
            case "release": Input.Release(Key(arg)); Frames(1); break;
            case "click": Click(arg); break;
            case "hover": Hover(arg); break;
            case "look": Look(arg); break;
            case "type": Type(arg); break;
            case "wait": Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "scene": UnityEngine.SceneManagement.SceneManager.LoadScene(arg); Frames(2); break;
            case "show": Console.Write(Show()); break;
            case "quit": Quit = true; break;
            default: Console.WriteLine("host: unknown command " + parts[0]); break;
        }
        return !Quit;
    }

    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

    /// <summary>A UI button's onClick, a pointer click on a UI object, or a mouse click on the world object of that name.</summary>
    public static void Click(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null) { Console.WriteLine("host: no active object named " + name); return; }
        Button b = go.GetComponent<Button>();
        Toggle t = go.GetComponent<Toggle>();
        IPointerClickHandler[] handlers = go.GetComponents<IPointerClickHandler>();
        if (b != null) b.Press();
        else if (t != null) t.isOn = !t.isOn;
        else if (handlers.Length > 0) foreach (IPointerClickHandler h in handlers) h.OnPointerClick(new PointerEventData { pointerPress = go });
        else if (Camera.main != null)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(go.transform.position);
            Input.Press(KeyCode.Mouse0); Frames(1); Input.Release(KeyCode.Mouse0);
        }
        Frames(1);
    }

    static GameObject hovered;

    /// <summary>The pointer moving onto NAME: pointer exit on the object last hovered, pointer enter on NAME.</summary>
    public static void Hover(string name)
    {
        if (hovered != null) foreach (EventTrigger t in hovered.GetComponents<EventTrigger>()) t.OnPointerExit(new PointerEventData());
        hovered = GameObject.Find(name);
        if (hovered == null) { Console.WriteLine("host: no active object named " + name); return; }
        foreach (EventTrigger t in hovered.GetComponents<EventTrigger>()) t.OnPointerEnter(new PointerEventData());
        Frames(1);
    }

    /// <summary>Mouse-look's stand-in: turns the main camera's holder (the player) about the vertical to face NAME.</summary>
    public static void Look(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null || Camera.main == null) { Console.WriteLine("host: no camera or no active object named " + name); return; }
        Transform body = Camera.main.transform.parent != null ? Camera.main.transform.parent : Camera.main.transform;
        Vector3 d = go.transform.position - body.position;
        body.rotation = Quaternion.Euler(0f, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0f);
        Frames(1);
    }

    /// <summary>Text into the input field that has focus (or the only active one).</summary>
    public static void Type(string text)
    {
        InputField field = null;
        foreach (GameObject go in Engine.Objects())
        {
            InputField f = go.activeInHierarchy ? go.GetComponent<InputField>() : null;
            if (f != null && (field == null || f.isFocused)) field = f;
        }
        if (field == null) { Console.WriteLine("host: no input field"); return; }
        field.text = text;
        Frames(1);
    }

    /// <summary>The text of the active UI Text and TextMesh objects, one per line, as the screen would show it.</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder("---- screen (" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ")\n");
        foreach (GameObject go in Engine.Objects())
        {
            if (!go.activeInHierarchy) continue;
            Text t = go.GetComponent<Text>();
            TextMesh m = go.GetComponent<TextMesh>();
            string s = t != null && t.enabled ? t.text : m != null ? m.text : null;
            if (!string.IsNullOrEmpty(s)) sb.Append(go.name).Append(": ").Append(s.Replace("\n", "\n    ")).Append('\n');
        }
        return sb.Append("----\n").ToString();
    }
}
