/// <summary>
/// Defaults for settings that have no stored value.
/// </summary>
internal static class DefaultSettings
{
    public const string CodeEditorFontName = "Consolas";
}
