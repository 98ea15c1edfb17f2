using System.Windows;
using System.Windows.Controls;
using Snippets.ViewModels;

namespace Snippets.View
{
    /// <summary>
    /// Selects data templates for Snippets app library sidebar tree.
    /// </summary>
    internal class SidebarItemsTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SidebarItemsTemplateSelector"/> class.
        /// </summary>
        public SidebarItemsTemplateSelector() { }

        /// <summary>
        /// Gets or sets the bold root item template. 
        /// </summary>
        /// <value>The root template.</value>
        public DataTemplate RootTemplate
        {
            // Returned as is, so it is null when not set in XAML.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the non-expandable item template. 
        /// </summary>
        /// <value>The plain item template.</value>
        public DataTemplate PlainItemTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the expandable item template. 
        /// </summary>
        /// <value>The hierarchical item template.</value>
        public DataTemplate HierarchicalItemTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate"/> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param><param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not sidebar view models get null, which leaves template choice to
            // WPF.
            var viewModel = item as SidebarItemVM;
            if (viewModel == null)
            {
                return null;
            }
            // The three top-level sections share the bold root template. This check runs before
            // the folder check, so a type matching both would get the root template.
            if (viewModel is LibraryElementVM ||
                viewModel is HighlightsElementVM ||
                viewModel is LabelsElementVM)
            {
                return RootTemplate;
            }
            // Only folders get the expandable template.
            if (viewModel is FolderVM)
            {
                return HierarchicalItemTemplate;
            }
            // Any other sidebar item is shown as a plain, non-expandable row.
            return PlainItemTemplate;
        }
    }
}
