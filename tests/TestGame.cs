using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Starts the host on a save folder of the test's own and keeps the log it prints.</summary>
public sealed class TestGame : IDisposable
{
    public readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    public readonly List<string> Log = new List<string>();

    public TestGame(string scene = null)
    {
        Directory.CreateDirectory(ConfigHome);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        Debug.LogWritten += Log.Add;
        if (scene != null) GameHost.Start(scene);
    }

    /// <summary>Runs host command lines, one after another.</summary>
    public void Run(params string[] commands) { foreach (string c in commands) GameHost.Execute(c); }

    public IEnumerable<string> Faults { get { return Log.FindAll(l => l.StartsWith("Exception") || l.StartsWith("Error")); } }

    public string SaveFolder { get { return Directory.GetDirectories(ConfigHome, "Saves", SearchOption.AllDirectories)[0]; } }

    public void Dispose() { Debug.LogWritten -= Log.Add; }
}
