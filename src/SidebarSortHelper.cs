using System.Collections.Generic;
using System.Linq;
using Snippets.Storage;

/// <summary>
/// Orders loaded sidebar items so that every parent comes before its children.
/// </summary>
internal static class SidebarSortHelper
{
    /// <summary>
    /// Sorts in place by depth, then by index within the same depth.
    /// </summary>
    public static void SortByParents(List<SidebarItem> items)
    {
        List<SidebarItem> sorted = items.OrderBy(GetDepth).ThenBy(x => x.Index).ToList();
        items.Clear();
        items.AddRange(sorted);
    }

    private static int GetDepth(SidebarItem item)
    {
        int depth = 0;
        for (SidebarItem parent = item.Parent; parent != null; parent = parent.Parent) {
            depth++;
        }
        return depth;
    }
}
