public static class TextCodes
{
    // Rich-text colours of the five marine classes, written after "<color=".
    public static string leaderClassColorHex = "#E8C547";
    public static string scoutClassColorHex = "#5FD35F";
    public static string grenadierClassColorHex = "#E8743B";
    public static string supportClassColorHex = "#4FA3E8";
    public static string engineerClassColorHex = "#B070E8";

    /// <summary>
    /// The class name wrapped in its class colour; any other name (enemies) comes back unchanged.
    /// </summary>
    public static string GetClassWithColorCodes(string className)
    {
        string hex;
        switch (className)
        {
            case "Leader":
                hex = leaderClassColorHex;
                break;
            case "Scout":
                hex = scoutClassColorHex;
                break;
            case "Grenadier":
                hex = grenadierClassColorHex;
                break;
            case "Support":
                hex = supportClassColorHex;
                break;
            case "Engineer":
                hex = engineerClassColorHex;
                break;
            default:
                return className;
        }
        return "<color=" + hex + ">" + className + "</color>";
    }
}
