/*
 * Puts the application in the notification area as a quick launcher. A left click shows the main
 * window; any other click builds a fresh WPF menu from storage with starred, recent and root-item
 * snippets, plus new-snippet and exit entries. Picking a snippet returns focus to the window that
 * was in front when the pointer last moved over the icon. It then pastes the snippet's source
 * through the clipboard and records the use on a background worker. Icon visibility follows the
 * tray setting, and the main view model is reloaded when user details change.
 */
using Snippets;
using Snippets.Base;
using Snippets.Storage;
using Snippets.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WF = System.Windows.Forms;

sealed class TrayIconManager : IDisposable
{
	/// <summary>
	/// Supplies the commands for the new-snippet and exit entries; it is null if no main window
	/// existed at the last refresh.
	/// </summary>
	MainWindowVM MainVM;

	WF.NotifyIcon _notifyIcon;

	/// <summary>
	/// Handle of the window to paste into; IntPtr.Zero until a foreground window with a title has
	/// been seen.
	/// </summary>
	IntPtr _lastForegroundWindow;

	public TrayIconManager()
	{
		// The icon must exist before ApplyTrayIconVisibility sets its Visible flag.
		this.InitNotifyIcon();

		_lastForegroundWindow = IntPtr.Zero;

		this.RefreshMainViewModel();
		this.ApplyTrayIconVisibility(AppServices.GetStorage().Settings.UI_TaskbarTrayVisibility);
		AppServices.CurrentOrNull.GlobalWPFAuthentication_UserDetails_PropertyChanged += this.RefreshMainViewModel;
		AppServices.GetStorage().Settings.CustomPropertyValueChanged += new SettingChangedHandler(this.OnSettingChanged);
	}

	private void RefreshMainViewModel()
	{
		var mainWin = Application.Current.MainWindow;
		this.MainVM = mainWin == null ? null : (MainWindowVM)mainWin.DataContext;
	}

	private void OnSettingChanged(SettingKey key, object oldValue, object newValue)
	{
		if (key != SettingKey.UI_TaskbarTrayVisibility) return;

		ApplyTrayIconVisibility((TaskbarTrayVisibilityEnum)newValue);
	}

	private void ApplyTrayIconVisibility(TaskbarTrayVisibilityEnum visibility)
	{
		// Visible only for TrayOnly and TrayAndTaskbar; every other value hides the icon.
		_notifyIcon.Visible = visibility == TaskbarTrayVisibilityEnum.TrayOnly
			|| visibility == TaskbarTrayVisibilityEnum.TrayAndTaskbar;
	}

	private void InitNotifyIcon()
	{
		_notifyIcon = new System.Windows.Forms.NotifyIcon();
		_notifyIcon.MouseClick += this.MouseClick;
		// Double clicks go to the same handler as single clicks.
		_notifyIcon.MouseDoubleClick += this.MouseClick;
		_notifyIcon.MouseMove += this.MouseMove;

		var iconResource = Application.GetResourceStream(new Uri("/resources/icons/icon.ico", UriKind.Relative));
		// A missing resource leaves the icon unset rather than throwing.
		_notifyIcon.Icon = iconResource == null ? null : new System.Drawing.Icon(iconResource.Stream);
	}

	private void MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		try
		{
			var lastWin = NativeWindowHelper.GetForegroundWindow();
			var lastWinTitle = NativeWindowHelper.GetWindowText(lastWin);
			// Windows without a title are ignored, keeping the previously recorded handle.
			if (!string.IsNullOrEmpty(lastWinTitle))
			{
				_lastForegroundWindow = lastWin;
			}
		}
		catch (Exception ex)
		{
			Logger.Log("Exception in MouseMove: " + ex);
		}
	}

	private void MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		// left click shows the main window, any other button shows the menu
		if (e.Button == System.Windows.Forms.MouseButtons.Left)
		{
			MainWindowActions.DisplayWindow_OnMainThread();
			return;
		}

		ShowMenu();
	}

	private void ShowMenu()
	{
		var contextMenu = new ContextMenu();
		contextMenu.Items.Add(NewNotifyIcon_StarredSnippetsMenu());
		contextMenu.Items.Add(NewNotifyIcon_RecentSnippetsMenu());
		contextMenu.Items.Add(new Separator());

		var rootItemMenus = GetNewNotifyIcon_RootItemMenus();
		// The root section and its separator are added only when that section yields at least one
		// entry.
		if (rootItemMenus.Count > 0)
		{
			rootItemMenus.ForEach(m => contextMenu.Items.Add(m));
			contextMenu.Items.Add(new Separator());
		}

		contextMenu.Items.Add(NewNotifyIcon_NewSnippet());
		contextMenu.Items.Add(NewNotifyIcon_ExitApp());
		// With StaysOpen false, the menu closes when the user clicks outside it.
		contextMenu.StaysOpen = false;
		contextMenu.IsOpen = true;
	}

	private MenuItem NewNotifyIcon_StarredSnippetsMenu()
	{
		MenuItem row = new MenuItem();
		row.Header = Localization.Menus.STARRED_SNIPPETS;
		row.Icon = NewMenuImage(@"/Resources/contextMenu/snippets.png");
		foreach (var s in AppServices.GetStorage().GetAllSnippets(x => x.IsStarred))
		{
			row.Items.Add(NewNotifyIcon_Snippet(s));
		}
		// An empty submenu is disabled rather than removed, so the menu keeps the same entries
		// each time.
		if (row.Items.Count == 0)
		{
			row.IsEnabled = false;
		}
		return row;
	}

	/// <summary>
	/// Lists the most recently used snippets first, at most UI_Assistant_MaxRecentItems of them. The entry
	/// is disabled when none exist.
	/// </summary>
	private MenuItem NewNotifyIcon_RecentSnippetsMenu()
	{
		MenuItem mi = new MenuItem();
		mi.Header = Localization.Menus.RECENT_SNIPPETS;
		mi.Icon = NewMenuImage(@"/Resources/contextMenu/time.png");
		var count = AppServices.GetStorage().Settings.UI_Assistant_MaxRecentItems;
		var items = AppServices.GetStorage().GetAllSnippets(x => x.DateLastUsed != null)
			.OrderByDescending(s => s.DateLastUsed)
			.Take(count);
		foreach (var s in items)
		{
			mi.Items.Add(NewNotifyIcon_Snippet(s));
		}
		if (mi.Items.Count == 0)
		{
			mi.IsEnabled = false;
		}
		return mi;
	}

	/// <summary>
	/// If the root item key names a group, its snippets are listed flat. A folder or an unknown key
	/// builds a tree from that folder or from the top level.
	/// </summary>
	private List<MenuItem> GetNewNotifyIcon_RootItemMenus()
	{
		var rootItemKey = AppServices.GetStorage().Settings.UI_Assistant_RootItemKey;
		var sidebarItem = AppServices.GetStorage().GetSidebarItemByKey(rootItemKey);
		if (sidebarItem != null && sidebarItem.Type == SidebarItemTypeEnum.Group)
		{
			return (from snippet in sidebarItem.Snippets select NewNotifyIcon_Snippet(snippet)).ToList();
		}
		return GetNewNotifyIcon_FolderMenu(sidebarItem);
	}

	private MenuItem NewNotifyIcon_Snippet(Snippet s)
	{
		MenuItem mi = new MenuItem();
		// Nameless snippets fall back to NAMELESS_SNIPPET; Tag carries the snippet to
		// Snippet_Clicked.
		mi.Header = String.IsNullOrEmpty(s.Name) ? StringConsts.NAMELESS_SNIPPET : s.Name;
		mi.Tag = s;
		mi.Click += new RoutedEventHandler(Snippet_Clicked);
		return mi;
	}

	private MenuItem NewNotifyIcon_SidebarItem(SidebarItem si)
	{
		MenuItem mi = new MenuItem();
		mi.Header = si.Name;
		mi.Icon = NewMenuImage(@"/Resources/contextMenu/folderNewGroup.png");
		foreach (var snippet in si.Snippets)
		{
			mi.Items.Add(this.NewNotifyIcon_Snippet(snippet));
		}
		return mi;
	}

	private static MenuItem NewNotifyIcon_Folder(SidebarItem si, IEnumerable<MenuItem> subitems)
	{
		MenuItem mi = new MenuItem();
		mi.Header = si.Name;
		mi.Icon = NewMenuImage(@"/Resources/contextMenu/folderNewFolder.png");
		foreach (var subitem in subitems)
		{
			mi.Items.Add(subitem);
		}
		return mi;
	}

	/// <summary>
	/// Recurses through folders in Index order, skipping any other item type. Groups become
	/// submenus of their snippets, and folders become submenus built from this method's own result.
	/// A null folder starts from sidebar items with no parent.
	/// </summary>
	private List<MenuItem> GetNewNotifyIcon_FolderMenu(SidebarItem folder)
	{
		var children = new List<MenuItem>();
		var items =
			folder != null ? folder.Children :
			AppServices.GetStorage().GetAllSidebarItems(x => x.Parent == null);
		foreach (var s in items.OrderBy(i => i.Index))
		{
			if (s.Type == SidebarItemTypeEnum.Group)
			{
				children.Add(this.NewNotifyIcon_SidebarItem(s));
			}
			else if (s.Type == SidebarItemTypeEnum.Folder)
			{
				children.Add(NewNotifyIcon_Folder(s, GetNewNotifyIcon_FolderMenu(s)));
			}
		}
		return children;
	}

	private MenuItem NewNotifyIcon_NewSnippet()
	{
		MenuItem mi = new MenuItem();
		mi.Header = Localization.Menus.NEW_SNIPPET;
		mi.Icon = NewMenuImage(@"/Resources/contextMenu/snippetNew.png");
		// The Click handler shows the main window before the bound command runs with an empty
		// string parameter.
		mi.Click += (a, b) => MainWindowActions.DisplayWindow_OnMainThread();
		mi.Command = this.MainVM.NewSnippetCommand;
		mi.CommandParameter = string.Empty;
		return mi;
	}

	private MenuItem NewNotifyIcon_ExitApp()
	{
		MenuItem row;
		MenuItem menuItem = new MenuItem();
		menuItem.Header = Localization.Menus.EXIT_APP;
		menuItem.Command = MainVM.ApplicationExitCommand;
		row = menuItem;
		return row;
	}

	private static Image NewMenuImage(string path)
	{
		var image = new Image();
		image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.Relative));
		image.Width = 16;
		image.Height = 16;
		return image;
	}

	private void Snippet_Clicked(object sender, RoutedEventArgs e)
	{
		var snippet = (Snippet)((MenuItem)sender).Tag;
		// Focus goes back to the recorded window; without one, Alt+Tab is sent to switch away.
		if (_lastForegroundWindow != IntPtr.Zero)
		{
			NativeWindowHelper.SetForegroundWindow(_lastForegroundWindow);
		}
		else
		{
			WF.SendKeys.SendWait(Localization.HOTKEY_ALT_TAB);
		}
		// The clipboard is saved, replaced with the snippet source for the paste keystroke, then
		// restored; SendWait waits for the keystroke messages to be processed before the restore.
		string backupContent = ClipboardHelper.GetText();
		ClipboardHelper.SetText(snippet.SourceCode);
		WF.SendKeys.SendWait(Localization.HOTKEY_CTRL_V);
		ClipboardHelper.SetText(backupContent);

		// Storage is updated on a BackgroundWorker thread after the paste has been sent.
		var bw = new BackgroundWorker();
		bw.DoWork += new DoWorkEventHandler(UpdateSnippetDataModel);
		bw.RunWorkerAsync(snippet);
	}

	private static void UpdateSnippetDataModel(object sender, DoWorkEventArgs e)
	{
		var snippet = (Snippet)e.Argument;
		// The flag is raised only for the duration of the write and the log entry.
		AppServices.IgnoreFilewatcher = true;
		snippet.DateLastUsed = DateTime.Now;
		AppServices.GetStorage().UpdateWithoutStamp(snippet);
		ActivityLogger.LogChange(
			AppServices.GetStorage(),
			snippet.Key,
			Localization.Synchronization.ACTION_SNIPPET_SET_LAST_USED,
			snippet.DateLastUsed,
			null);
		AppServices.IgnoreFilewatcher = false;
	}

	public void Dispose()
	{
		// Unsubscribes the same handlers the constructor added, then hides the icon before
		// releasing it.
		AppServices.GetStorage().Settings.CustomPropertyValueChanged -= new SettingChangedHandler(this.OnSettingChanged);
		AppServices.CurrentOrNull.GlobalWPFAuthentication_UserDetails_PropertyChanged -= this.RefreshMainViewModel;
		_notifyIcon.Visible = false;
		_notifyIcon.Dispose();
	}
}
