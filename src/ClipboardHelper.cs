using System.Runtime.InteropServices;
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

    public static string GetText()
    {
        return Clipboard.GetText();
    }

    /// <summary>
    /// The safe forms give up quietly when another program holds the clipboard.
    /// </summary>
    public static string GetTextSafe()
    {
        try { return GetText(); }
        catch (ExternalException) { return string.Empty; }
    }

    public static void SetTextSafe(string text)
    {
        try { SetText(text); }
        catch (ExternalException) { }
    }
}
