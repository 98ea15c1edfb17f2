using System;

/// <summary>
/// Brings text from data files to the line breaks of this system.
/// </summary>
internal static class TextTransform
{
    public static string Apply(string text)
    {
        return text == null ? null : text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
    }
}
