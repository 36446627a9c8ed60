using UnityEngine;

public static class KeybindingManager
{
    // Kept clear of the keys GameController and DeveloperConsole read directly: Space, F, KeypadEnter,
    // KeypadMinus, KeypadPeriod, BackQuote, Return, Q and the arrows.
    public static KeyCode endTurnKeybind = KeyCode.T;
    public static KeyCode pauseMenuKeybind = KeyCode.Escape;
    public static KeyCode attackKeybind = KeyCode.X;
    public static KeyCode subselect1Keybind = KeyCode.Tab;
    public static KeyCode subselect2Keybind = KeyCode.Z;
    public static KeyCode abilitySlot1Keybind = KeyCode.Alpha1;
    public static KeyCode abilitySlot2Keybind = KeyCode.Alpha2;
    public static KeyCode abilitySlot3Keybind = KeyCode.Alpha3;
    public static KeyCode shipTargetingKeybind = KeyCode.B;
    public static KeyCode guardKeybind = KeyCode.G;
    public static KeyCode meleeKeybind = KeyCode.M;
}
