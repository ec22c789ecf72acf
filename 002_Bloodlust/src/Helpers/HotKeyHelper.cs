/*
 * Builds MCM dropdowns whose choices are the labels Ctrl+A through Ctrl+Z, and checks at runtime
 * whether a chosen label's key chord is pressed. The labels made in CreateCtrlDropdown match the
 * keys of _keyMapping exactly, so any dropdown selection resolves to an InputKey. A check succeeds
 * only when either Control key is down and the mapped letter key is pressed.
 */
using System.Collections.Generic;
using MCM.Common;
using TaleWorlds.InputSystem;

namespace BloodLust.helpers;

public static class HotKeyHelper
{
    // 修飾子 Ctrl 固定で作る Dropdown キーリストを構築する。
    // 既定値 (defaultKey) が見つからなければ先頭を選ぶ。
    private static Dropdown<string> CreateCtrlDropdown(string defaultKey)
    {
        var keys = new List<string>();
        // Builds 26 labels from Ctrl+A at index 0 to Ctrl+Z; "Ctrl+S" sits at index 18.
        for (var c = 'A'; c <= 'Z'; c++)
        {
            keys.Add($"Ctrl+{c}");
        }

        var defaultIndex = keys.IndexOf(defaultKey);
        // An unknown default, such as "Alt+S", falls back to index 0, Ctrl+A.
        if (defaultIndex < 0) defaultIndex = 0;
        return new Dropdown<string>(keys, defaultIndex);
    }

    /// <summary>
    /// Each field gets its own Dropdown instance, so changing one selection does not affect the
    /// others.
    /// </summary>
    public static Dropdown<string> SwitchHeroKey = CreateCtrlDropdown("Ctrl+S");
    public static Dropdown<string> SwitchSoldierKey = CreateCtrlDropdown("Ctrl+X");
    public static Dropdown<string> SwitchEnemyKey = CreateCtrlDropdown("Ctrl+E");
    public static Dropdown<string> CloneKey = CreateCtrlDropdown("Ctrl+D");
    public static Dropdown<string> ChangeArrowMethod = CreateCtrlDropdown("Ctrl+F");

    // 「キー名 → InputKey」の対応表。
    private static readonly Dictionary<string, InputKey> _keyMapping = new()
    {
        { "Ctrl+A", InputKey.A }, { "Ctrl+B", InputKey.B }, { "Ctrl+C", InputKey.C }, { "Ctrl+D", InputKey.D },
        { "Ctrl+E", InputKey.E }, { "Ctrl+F", InputKey.F }, { "Ctrl+G", InputKey.G }, { "Ctrl+H", InputKey.H },
        { "Ctrl+I", InputKey.I }, { "Ctrl+J", InputKey.J }, { "Ctrl+K", InputKey.K }, { "Ctrl+L", InputKey.L },
        { "Ctrl+M", InputKey.M }, { "Ctrl+N", InputKey.N }, { "Ctrl+O", InputKey.O }, { "Ctrl+P", InputKey.P },
        { "Ctrl+Q", InputKey.Q }, { "Ctrl+R", InputKey.R }, { "Ctrl+S", InputKey.S }, { "Ctrl+T", InputKey.T },
        { "Ctrl+U", InputKey.U }, { "Ctrl+V", InputKey.V }, { "Ctrl+W", InputKey.W }, { "Ctrl+X", InputKey.X },
        { "Ctrl+Y", InputKey.Y }, { "Ctrl+Z", InputKey.Z }
    };

    // "Ctrl+X" なら LeftControl/RightControl が押されていて InputKey.X が押された時に true
    public static bool IsControlAndKeyPressed(string key)
    {
        // A null, empty or unmapped label returns false before any input is queried.
        if (string.IsNullOrEmpty(key) || !_keyMapping.ContainsKey(key)) return false;
        // Left and right Control are treated the same; the letter is tested with IsKeyPressed,
        // while the modifiers use IsKeyDown.
        return (Input.IsKeyDown(InputKey.LeftControl) || Input.IsKeyDown(InputKey.RightControl)) &&
               Input.IsKeyPressed(_keyMapping[key]);
    }
}
