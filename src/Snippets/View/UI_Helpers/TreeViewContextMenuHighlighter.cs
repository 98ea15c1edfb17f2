using System.Runtime.CompilerServices;
using System.Windows;

namespace Snippets.View.UI_Helpers
{
    /// <summary>
    /// Highlights parent TreeViewItem of the item with opened context menu.
    /// </summary>
    internal class TreeViewContextMenuHighlighter : DependencyObject
    {
        /// <summary>
        /// The property for storing whether context menu of an item is opened.
        /// </summary>
        public static readonly DependencyProperty ContextMenuOpenedProperty =
            DependencyProperty.RegisterAttached("ContextMenuOpened", typeof(bool), typeof(TreeViewContextMenuHighlighter));

        /// <summary>
        /// Gets whether context menu of the specified object is opened.
        /// </summary>
        public static bool GetContextMenuOpened(DependencyObject obj)
        {
            // Returns false, the bool default, for objects on which it was never set.
            return (bool)obj.GetValue(ContextMenuOpenedProperty);
        }

        /// <summary>
        /// Sets whether context menu of the specified object is opened.
        /// </summary>
        public static void SetContextMenuOpened(DependencyObject obj, bool value)
        {
            // This Get/Set pair lets XAML use the attached property as
            // TreeViewContextMenuHighlighter.ContextMenuOpened.
            obj.SetValue(ContextMenuOpenedProperty, value);
        }
    }
}
