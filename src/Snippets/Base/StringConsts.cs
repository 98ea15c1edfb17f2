using Snippets.Storage;

namespace Snippets.Base
{
    /// <summary>
    /// Names of the fixed sidebar entries and other short texts.
    /// </summary>
    public static class StringConsts
    {
        public const string SystemSidebarItem_TrashKey = "Trash";
        public const string THOSE_SNIPPETS = "those snippets ";
        public const string NAMELESS_SNIPPET = "(no name)";
        public const string SYNC_FAILED = "Sync failed";

        /// <summary>
        /// The keys of the fixed entries are their English names, so the key is the shown name.
        /// </summary>
        public static string GetSystemSidebarItemName(string key)
        {
            return key;
        }

        public static string GetTypeName(SidebarItemTypeEnum type)
        {
            return type.ToString();
        }
    }
}
