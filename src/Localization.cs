/// <summary>
/// The program's menu and dialog texts. It is global: inside namespace Snippets the name would clash
/// with System.Windows.Localization.
/// </summary>
internal static class Localization
{
    public static class Menus
    {
        public const string NEW_GROUP = "New group";
        public const string NEW_FOLDER = "New folder";
        public const string RENAME = "Rename";
        public const string DELETE = "Delete";
        public const string REMOVE_HIGHLIGHT = "Remove highlight";
    }

    public static class Dialogs
    {
        public const string GENERIC_WARNING = "Warning";
        /// <summary>
        /// {0} is StringConsts.THOSE_FILES for several snippets, empty for one.
        /// </summary>
        public const string ARE_YOU_SURE_DELETE_FILES = "Are you sure you want to delete {0}for good?";
    }

    public static class CustomDialogs
    {
        public const string DELETE = "Delete";
        public const string NOT_DELETE = "Keep";
    }
}
