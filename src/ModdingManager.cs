using UnityEngine;
using System.IO;

public class ModdingManager : FileManager
{
    private string modsFolderName = "Mods";

    /// <summary>
    /// Console command "gama". Lists the mod sources in the Mods folder beside the config file;
    /// no script compiler ships with the game, so no assembly is built.
    /// </summary>
    public void GenerateAssembly()
    {
        DeveloperConsole dc = GameObject.Find("_DeveloperConsole").GetComponent<DeveloperConsole>();
        string modsPath = Path.Combine(GetConfigPath(), modsFolderName);

        if (!Directory.Exists(modsPath))
        {
            dc.PrintText("No mods folder at " + modsPath, (int)DeveloperConsole.ConsoleMessageTypes.Warning);
            return;
        }

        string[] modFiles = Directory.GetFiles(modsPath, "*.cs");
        dc.PrintText(modFiles.Length + " mod source file(s) in " + modsPath);

        for (int i = 0; i < modFiles.Length; i++)
        {
            dc.PrintText(Path.GetFileName(modFiles[i]));
        }

        dc.PrintText("No script compiler available: no mod assembly generated.", (int)DeveloperConsole.ConsoleMessageTypes.Warning);
    }
}
