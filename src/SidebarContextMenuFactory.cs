/*
 * Builds a WPF context menu for a sidebar node, choosing the layout by the node's view-model type
 * and binding each entry to a command on that view model. Library elements offer new group and new
 * folder, and user items add rename, a separator and delete. Highlights offer only removal, and
 * labels offer rename and delete. Any other node type gets no menu.
 */
using Snippets;
using Snippets.Storage;
using Snippets.ViewModels;
using System.Windows.Controls;

sealed class SidebarContextMenuFactory
{
	public static System.Windows.Controls.ContextMenu CreateContextMenu(SidebarItemVM item)
	{
		// Checks run in this order and the first matching type wins; a null item matches none of
		// them and yields null.
		if (item is LibraryElementVM)
			return NewSidebarItemContextMenu((LibraryElementVM)item);
		if (item is UserSidebarItemVM)
			return NewSidebarItemContextMenu((UserSidebarItemVM)item);
		if (item is HighlightVM)
			return NewHighlightContextMenu((HighlightVM)item);
		if (item is LabelVM)
			return NewLabelContextMenu((LabelVM)item);
		return null;
	}

	/// <summary>
	/// Every call creates a new menu with its own items and images, so no menu shares elements with
	/// another.
	/// </summary>
	private static ContextMenu NewSidebarItemContextMenu(LibraryElementVM item)
	{
		var contextMenu = new ContextMenu();
		ContextMenu row = contextMenu;

		MenuItem item1 = new MenuItem();
		item1.Header = Localization.Menus.NEW_GROUP;
		item1.Command = item.CreateGroupCommand;
		item1.Icon = NewMenuImage(@"/Resources/contextMenu/folderNewGroup.png");
		row.Items.Add(item1);

		MenuItem item2 = new MenuItem();
		item2.Header = Localization.Menus.NEW_FOLDER;
		item2.Command = item.CreateFolderCommand;
		item2.Icon = NewMenuImage(@"/Resources/contextMenu/folderNewFolder.png");
		row.Items.Add(item2);

		return contextMenu;
	}

	private static System.Windows.Controls.ContextMenu NewSidebarItemContextMenu(UserSidebarItemVM item)
	{
		var contextMenu = new System.Windows.Controls.ContextMenu();
		ContextMenu row = contextMenu;

		MenuItem item1 = new MenuItem();
		item1.Header = Localization.Menus.NEW_GROUP;
		item1.Command = item.CreateGroupCommand;
		item1.Icon = NewMenuImage(@"/Resources/contextMenu/folderNewGroup.png");
		row.Items.Add(item1);

		MenuItem item2 = new MenuItem();
		item2.Header = Localization.Menus.NEW_FOLDER;
		item2.Command = item.CreateFolderCommand;
		item2.Icon = NewMenuImage(@"/Resources/contextMenu/folderNewFolder.png");
		row.Items.Add(item2);

		// Rename carries no icon, unlike the creation and delete entries around it.
		MenuItem item3 = new MenuItem();
		item3.Header = Localization.Menus.RENAME;
		item3.Command = item.RenameCommand;
		row.Items.Add(item3);

		// Keeps the delete entry apart from the creation and rename entries above it.
		row.Items.Add(new Separator());

		MenuItem item4 = new MenuItem();
		item4.Header = Localization.Menus.DELETE;
		item4.Command = item.DeleteCommand;
		item4.Icon = NewMenuImage(@"/Resources/contextMenu/delete.png");
		row.Items.Add(item4);

		return contextMenu;
	}

	private static System.Windows.Controls.ContextMenu NewHighlightContextMenu(HighlightVM item)
	{
		var contextMenu = new System.Windows.Controls.ContextMenu();
		ContextMenu row = contextMenu;

		MenuItem item1 = new MenuItem();
		item1.Header = Localization.Menus.REMOVE_HIGHLIGHT;
		// The single entry is bound to HideCommand on the highlight view model.
		item1.Command = item.HideCommand;
		row.Items.Add(item1);

		return contextMenu;
	}

	private static System.Windows.Controls.ContextMenu NewLabelContextMenu(LabelVM item)
	{
		var contextMenu = new System.Windows.Controls.ContextMenu();
		ContextMenu row = contextMenu;

		MenuItem item1 = new MenuItem();
		item1.Header = Localization.Menus.RENAME;
		item1.Command = item.RenameCommand;
		row.Items.Add(item1);

		MenuItem item4 = new MenuItem();
		item4.Header = Localization.Menus.DELETE;
		item4.Command = item.DeleteCommand;
		item4.Icon = NewMenuImage(@"/Resources/contextMenu/delete.png");
		row.Items.Add(item4);

		return contextMenu;
	}

	/// <summary>
	/// Creates a 16 by 16 icon from an application-relative resource path.
	/// </summary>
	static System.Windows.Controls.Image NewMenuImage(string path)
	{
		var image = new System.Windows.Controls.Image();
		image.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(path, System.UriKind.Relative));
		image.Width = 16;
		image.Height = 16;
		return image;
	}
}
