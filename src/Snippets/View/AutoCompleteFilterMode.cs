namespace Snippets.View
{
    /// <summary>
    /// How an AutoCompleteBoxEx picks the items it lists for the typed text.
    /// </summary>
    public enum AutoCompleteFilterMode
    {
        None,
        Custom,
    }
}
