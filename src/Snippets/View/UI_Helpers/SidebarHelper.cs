using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Snippets.View.UI_Helpers
{    
    /// <summary>
    /// Helps to work with items of library sidebar TreeView.
    /// </summary>
    internal static class SidebarHelper
    {
        /// <summary>
        /// Gets the nearest TreeViewItem container in tree of the visual elements.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>Nearest TreeViewItem container if exists; otherwise null.</returns>
        public static TreeViewItem GetNearestContainer(object element)
        {
            // Walks up visual parents until a TreeViewItem is reached.
            while (!(element is TreeViewItem))
            {
                // Null, non-visual objects and reaching the TreeView itself all end the search
                // with null, so it never climbs above the tree.
                if (!(element is DependencyObject) || (element is TreeView))
                {
                    return null;
                }
                element = VisualTreeHelper.GetParent((DependencyObject) element);
            }
            return (TreeViewItem) element;
        }
    }
}
