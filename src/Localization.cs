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
        public const string STARRED_SNIPPETS = "Starred snippets";
        public const string RECENT_SNIPPETS = "Recent snippets";
        public const string NEW_SNIPPET = "New snippet";
        public const string EXIT_APP = "Exit";
    }

    // Keys sent to other programs (SendKeys notation).
    public const string HOTKEY_ALT_TAB = "%{TAB}";
    public const string HOTKEY_CTRL_V = "^v";

    public static class Synchronization
    {
        /// <summary>
        /// The field a queued edit names when a snippet was pasted from the tray.
        /// </summary>
        public const string ACTION_SNIPPET_SET_LAST_USED = "DateLastUsed";
    }

    public static class Login
    {
        public const string TITLE = "Sign in";
        public const string SIGN_IN = "Sign in to the online service?";
        public const string RETRY = "Try again?";
        public const string VERIFIER = "Sign in in the browser, then enter the code it shows:";
    }

    public static class ExceptionMessages
    {
        public const string EXPORTING_FAILED = "Exporting the snippet failed: {0}";
    }

    public static class Dialogs
    {
        public const string GENERIC_WARNING = "Warning";
        public const string GENERIC_ERROR = "Error";
        public const string EXPORTING_FAILED = "The snippet could not be exported.";
        /// <summary>
        /// {0} is StringConsts.THOSE_SNIPPETS for several snippets, empty for one.
        /// </summary>
        public const string ARE_YOU_SURE_DELETE_SNIPPETS = "Are you sure you want to delete {0}for good?";
    }

    public static class CustomDialogs
    {
        public const string DELETE = "Delete";
        public const string NOT_DELETE = "Keep";
    }
}
