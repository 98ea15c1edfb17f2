namespace Snippets.Properties
{
    /// <summary>
    /// Texts of the main window. Public, so the window's XAML can read them with x:Static.
    /// </summary>
    public static class Resources
    {
        public const string Error_MainWindow_UnexpectedError = "Unexpected error while closing the main window: {0}";
        public const string Error_SnippetTitle_Empty = "A snippet needs a title.";
        public const string SnippetsTable_Header_IsLocked = "Locked";
        public const string SnippetsTable_Header_IsStarred = "Starred";
        public const string SnippetsTable_Header_Name = "Name";
        public const string SnippetsTable_Header_Highlight = "Language";
        public const string SnippetsTable_Header_Added = "Added";
        public const string SnippetsTable_Header_Length = "Length";
    }
}
