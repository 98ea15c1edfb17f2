using System.Windows;

/// <summary>
/// The program's clipboard access.
/// </summary>
internal static class ClipboardHelper
{
    public static void SetText(string text)
    {
        Clipboard.SetText(text);
    }
}
