using System.Collections.Generic;
using System.Linq;
using Snippets.Storage;

/// <summary>
/// Keeps the order of a sidebar level: the children of an item, or the root items for null.
/// </summary>
internal static class SidebarIndexHelper
{
    /// <summary>
    /// Numbers the level 0, 1, 2... in its current order; only items whose index changes are saved.
    /// </summary>
    public static void ReindexChildren(SidebarItem parent)
    {
        long index = 0;
        foreach (SidebarItem item in GetChildren(parent).OrderBy(x => x.Index).ToList()) {
            if (item.Index != index) {
                item.Index = index;
                AppServices.GetStorage().Update(item);
                ActivityLogger.LogSidebarItemChange(AppServices.GetStorage(), item.Key, "Index", index);
            }
            index++;
        }
    }

    public static long GetNextIndex(SidebarItem parent)
    {
        return GetChildren(parent).Count();
    }

    private static IEnumerable<SidebarItem> GetChildren(SidebarItem parent)
    {
        return parent == null ? AppServices.GetStorage().GetAllSidebarItems(x => x.Parent == null) : parent.Children;
    }
}
