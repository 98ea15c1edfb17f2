using System;
using System.Windows.Forms;
using System.Windows.Input;

/// <summary>
/// A global hot key setting: whether it is on, its key and its modifiers. It is stored as the
/// text "enabled|modifiers|key".
/// </summary>
public sealed class HotKey
{
    public HotKey(bool isEnabled, Keys key, ModifierKeys modifiers)
    {
        IsEnabled = isEnabled;
        Key = key;
        Modifiers = modifiers;
    }

    public bool IsEnabled { get; private set; }

    public Keys Key { get; private set; }

    public ModifierKeys Modifiers { get; private set; }

    public static string Format(HotKey hotKey)
    {
        return hotKey.IsEnabled + "|" + hotKey.Modifiers + "|" + hotKey.Key;
    }

    public static HotKey Parse(string text)
    {
        string[] parts = text.Split('|');
        return new HotKey(bool.Parse(parts[0]), (Keys)Enum.Parse(typeof(Keys), parts[2]), (ModifierKeys)Enum.Parse(typeof(ModifierKeys), parts[1]));
    }
}
