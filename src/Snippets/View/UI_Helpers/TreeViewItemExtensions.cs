using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Snippets.View.UI_Helpers
{
	/// <summary>
	/// Extends TreeViewItem class.
	/// </summary>
	internal static class TreeViewItemExtensions
	{
		/// <summary>
		/// Get depth level of TreeViewItem in collection of TreeViewItems.
		/// </summary>
		public static int GetDepth(this TreeViewItem item)
		{
			// The search starts at the visual parent, so the item itself is never counted.
			DependencyObject parent = VisualTreeHelper.GetParent(item); // TreeView panel
		    int res = 0;
            // Only TreeViewItem ancestors below the owning TreeView are counted, so a top-level
            // item gives 0 and its child gives 1. If no TreeView is found, the walk ends when it
            // runs out of parents.
            while ((parent != null) && (!(parent is TreeView)))
			{
				if (parent is TreeViewItem)
				{
					res += 1;
				}
				parent = VisualTreeHelper.GetParent(parent);
			}
		    return res;
		}
	}
}
