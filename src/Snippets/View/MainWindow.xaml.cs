/*
 * Code-behind for the main WPF window. The constructor builds the view model with this window as
 * its IViewFeedback, restores window size, layout, view modes and table sorting from the settings
 * store, and follows later changes to the taskbar setting. Event handlers turn menu clicks,
 * sidebar selection, key presses, label edits, column-header right-clicks and file drops into
 * view-model commands or direct control changes. The IViewFeedback methods let the view model read
 * and set the selection in whichever of the table or list is active. Two fields are shared across
 * calls: rememberedSorting, which RememberSortings fills and ApplySortings reads back, and
 * lastActiveIndex, which the selection handlers update and MoveSelectionToNextSnippet reads. The
 * drag-and-drop and inactive-selection behaviors are created on Loaded, and on Closed the settings
 * are stored before the view model and behaviors are disposed.
 */
using Snippets.Properties;
using Snippets.Storage;
using Snippets.View.UI_Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using ListViewItem = System.Windows.Controls.ListViewItem;

namespace Snippets.View
{
	/// <summary> Interaction logic for MainWindow.xaml. </summary>
	public sealed partial class MainWindow : Window, ViewModels.IViewFeedback
	{
		//Fields -------------------------------------------------------------------------------------------------------
		private readonly ViewModels.MainWindowVM	viewModel;
		/// <summary>
		/// Null until OnWindow_Loaded creates it, and disposed in OnWindow_Closed.
		/// </summary>
		private ViewModels.DragAndDropBehavior	dragAndDrop;
		/// <summary>
		/// Attached to snippetsTable only; created on Loaded and disposed on Closed, like
		/// dragAndDrop.
		/// </summary>
		private ViewModels.InactiveSelectionBehavior inactiveSelection;
		/// <summary>
		/// Set by Escape in OnAddLabel_KeyDown so the LostFocus that follows adds no label; that
		/// LostFocus handler resets it.
		/// </summary>
		private bool							labelTextBox_suppressLostFocus;
		/// <summary>
		/// Written only by the two selection handlers, which skip -1, and read by
		/// MoveSelectionToNextSnippet.
		/// </summary>
		private int								lastActiveIndex; // index of the last active snippet in the snippets list/table view before the list was refreshed/updated
		/// <summary>
		/// Until RememberSortings first runs this is the default struct with every field null, so
		/// ApplySortings() would change no visibility and fall back to sorting by date added,
		/// descending.
		/// </summary>
		private SortAndColumnState				rememberedSorting; //Helper-field for storing the data grid sorting when a new datagrid is generated


        //Constructor --------------------------------------------------------------------------------------------------
		public MainWindow()
		{
			// Initialize the XAML design before initializing the view-model
			this.InitializeComponent();

			// Initialize the view-model
			viewModel = new ViewModels.MainWindowVM(this);

			// Set it as this window's data context
			this.DataContext = viewModel;

			// Must come after the view model exists, because restoring writes DetailedView,
			// SnippetsView and the sidebar expansion states on it.
			this.RestoreWindowSettings();

			// OnWindow_Closed removes this handler again; the handler reacts only to the
			// taskbar/tray visibility key.
			AppServices.GetStorage().Settings.CustomPropertyValueChanged += new SettingChangedHandler(this.OnSettings_PropertyChanged);
			// The handler fires only when the setting changes, so the current value is applied
			// once here.
			this.UpdateTaskbarTrayVisibility(AppServices.GetStorage().Settings.UI_TaskbarTrayVisibility);
		}


		//OnEvent Methods for WPF-Events/Events from Resource-XAML -----------------------------------------------------
		private void OnWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// Both behaviors get the named controls; they are disposed in OnWindow_Closed.
			inactiveSelection = new ViewModels.InactiveSelectionBehavior(snippetsTable);
			dragAndDrop = new ViewModels.DragAndDropBehavior(sidebarTree, snippetsTable, snippetsList, viewModel);
			// The drop highlighter gets the same behavior instance that handles the drops.
			TreeViewDropHighlighter.SetDragDropBehavior(dragAndDrop);
		}

		private void OnHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// The link's URI is handed to Process.Start as a string; the event is left unhandled.
			Process.Start(e.Uri.ToString());
		}


		#region Menu Click-Event handling
		private void OnMenuProblemReport_Click(object sender, RoutedEventArgs e)
		{
			// The target address comes from the application settings, as does the one in the
			// feature-request handler.
			Process.Start(Settings.Default.ProblemReportUrl);
		}

		private void OnMenuFeatureRequest_Click(object sender, RoutedEventArgs e)
		{
			Process.Start(Settings.Default.FeatureRequestUrl);
		}

		private void OnMenuSnippetsView_Click(object sender, RoutedEventArgs e)
		{
			// Each view menu item must carry a SnippetsViewEnum value in its Tag; the unboxing
			// cast throws for anything else.
			viewModel.SnippetsView = (ViewModels.SnippetsViewEnum)((MenuItem)sender).Tag;
		}

		private void OnMenuCopySnippetCode_Click(object sender, RoutedEventArgs e)
		{
			// With nothing selected the clipboard is left unchanged.
			if(viewModel.SelectedSnippets.Count() > 0)
			{
				const string	seperator = "\n----------\n\n";
				// Snippets whose code is null or empty are skipped, so they add no empty sections:
				// codes "a", "" and "b" give "a\n----------\n\nb".
				var				text = viewModel.SelectedSnippets.Where(snippet => !string.IsNullOrEmpty(snippet.Code)).Select(snippet => snippet.Code);
				// If every selected snippet has empty code, this joins nothing and an empty string
				// is still put on the clipboard.
				var				allText = string.Join(seperator, text);

				ClipboardHelper.SetText(allText);
			}
		}
		#endregion


		private void OnTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			//Set the SelectedNode in viewModel accordingly (this is set null if one of the root nodes was selected)
			var selectedItem = sidebarTree.SelectedItem as ViewModels.SidebarItemVM;

			// The three root nodes count as "no node selected" and are passed to the view-model as
			// null. The table's sorting is kept across the new list.
			RememberSortings();
			if(selectedItem is ViewModels.LibraryElementVM || selectedItem is ViewModels.HighlightsElementVM || selectedItem is ViewModels.LabelsElementVM)
				viewModel.Sidebar.SelectedNode = null;
			else
				viewModel.Sidebar.SelectedNode = selectedItem;
			// Runs after SelectedNode is assigned, writing the sort and column state captured
			// before the change back onto the table.
			ApplySortings();
		}


		private void OnTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
            // The pointer may be over a part of the item template, so the nearest TreeViewItem
            // container is found from the original source.
            TreeViewItem container = SidebarHelper.GetNearestContainer(e.OriginalSource);

            // A right-click outside any item leaves every menu as it was.
            if (container == null) { return; }
            
            ViewModels.SidebarItemVM item = container.Header as ViewModels.SidebarItemVM;

            // Containers whose header is not a SidebarItemVM keep whatever menu they had.
            if (item == null) { return; }

			// A fresh menu is built on each press, before the button-up event. A null result means
			// the item has no menu, which the button-up handler checks.
			container.ContextMenu = SidebarContextMenuFactory.CreateContextMenu(item);
		}


		private void OnTreeView_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			//Don't show the context menu when the current item has none
            TreeViewItem container = SidebarHelper.GetNearestContainer(e.OriginalSource);

            if (container == null) { return; }

			ViewModels.SidebarItemVM item = container.Header as ViewModels.SidebarItemVM;

			if (item == null) { return; }

			// Handled is true only when no menu was assigned; for an item with a menu the event
			// goes on so that the menu can open.
			e.Handled = container.ContextMenu == null;
		}


		private void OnWindow_Closed(object sender, EventArgs e)
		{
            // All cleanup steps share one try block: an exception in any step skips the later ones
            // and is only logged.
            try
            {
                // A new delegate instance still removes the earlier subscription, because delegate
                // equality compares target and method.
                AppServices.GetStorage().Settings.CustomPropertyValueChanged -= new SettingChangedHandler(this.OnSettings_PropertyChanged);

                // Must run before the view model is disposed, since storing reads DetailedView,
                // SnippetsView and the sidebar states from it.
                this.StoreWindowSettings();

                viewModel.Dispose();
                inactiveSelection.Dispose();
                dragAndDrop.Dispose();
            }        
            catch(Exception ex)
            {
                Logger.Log(Properties.Resources.Error_MainWindow_UnexpectedError, ex);
            }
        }


        #region Navigation handling
        private void OnSnippetsTable_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Delete the selected snippets or move the selection inside the snippets table
            if(e.Key == Key.Delete)
            {
                // Remove from group is tried before Move to trash; only one of the two runs for a single key
                // press.
                if(viewModel.RemoveFromGroupCommand.CanExecute(null))
                {
                    // Delete is marked handled only when one of the two commands could run;
                    // otherwise the table gets the key as usual.
                    viewModel.RemoveFromGroupCommand.Execute(null);
                    e.Handled = true;
                }
                else if(viewModel.MoveToTrashCommand.CanExecute(null))
                {
                    viewModel.MoveToTrashCommand.Execute(null);
                    e.Handled = true;
                }
            }
            else if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table && e.Key == Key.Up)
            {
                // At the top row, or with no selection (index -1), Up changes nothing but is still
                // handled, so the grid does no navigation of its own.
                if(snippetsTable.SelectedIndex > 0)
                {
                    // Setting SelectedIndex replaces any multi-row selection with the single row
                    // above.
                    snippetsTable.SelectedIndex -= 1;
                    this.ScrollToSelectedSnippet();
                }
                e.Handled = true;
            }
            else if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table && e.Key == Key.Down)
            {
                // With 10 rows and row 9 selected, 10 > 10 fails and the selection stays; with no
                // selection, -1 + 1 = 0 selects the first row.
                if(snippetsTable.Items.Count > snippetsTable.SelectedIndex + 1)
                {
                    snippetsTable.SelectedIndex += 1;
                    this.ScrollToSelectedSnippet();
                }
                // Handled even when the bottom row is already selected, so the grid does no
                // navigation of its own.
                e.Handled = true;
            }
        }
        #endregion


        #region Snippet Validation
        private void OnSnippetTitle_Validation(object sender, ValidationErrorEventArgs e)
        {
            // The message of the validation error's exception is shown in validationErrorText.
            if(e.Action == ValidationErrorEventAction.Added)
            {
                validationErrorText.Visibility   = Visibility.Visible;
                validationErrorText.Text         = e.Error.Exception.Message;
            }
            else if(e.Action == ValidationErrorEventAction.Removed)
            {
                // On removal the text is hidden and cleared.
                validationErrorText.Visibility   = Visibility.Collapsed;
                validationErrorText.Text         = string.Empty;
            }
        }
        #endregion


        #region DataGridViews
        private void OnSnippets_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a right press whose source lies inside the column header presenter opens this
            // menu; right-clicks on rows are left alone.
            if(e.RightButton == MouseButtonState.Pressed && IsParentOfType(e.OriginalSource, typeof(System.Windows.Controls.Primitives.DataGridColumnHeadersPresenter)))
            {
                // Marked handled so that no other handler acts on this right press.
                e.Handled = true;

                ContextMenu contextMenu = new ContextMenu();

                // Indices 0 to 5 are locked, starred, name, highlight, date added and code length;
                // GetCurrentSortings and ApplySortings use the same fixed indices.
                contextMenu.Items.Add(this.CreateContextMenuItem(0, Properties.Resources.SnippetsTable_Header_IsLocked));
                contextMenu.Items.Add(this.CreateContextMenuItem(1, Properties.Resources.SnippetsTable_Header_IsStarred));
                contextMenu.Items.Add(this.CreateContextMenuItem(2, Properties.Resources.SnippetsTable_Header_Name));
                contextMenu.Items.Add(this.CreateContextMenuItem(3, Properties.Resources.SnippetsTable_Header_Highlight));
                contextMenu.Items.Add(this.CreateContextMenuItem(4, Properties.Resources.SnippetsTable_Header_Added));
                contextMenu.Items.Add(this.CreateContextMenuItem(5, Properties.Resources.SnippetsTable_Header_Length));

                // The menu is not attached to any element; setting IsOpen opens it directly.
                contextMenu.IsOpen = true;
            }
        }

        private MenuItem CreateContextMenuItem(int colIndex, string content)
        {
            MenuItem menuItem = new MenuItem();

            // The handler gets the column back from Tag to toggle it.
            menuItem.Tag = snippetsTable.Columns[colIndex];
            menuItem.Header = content;
            menuItem.IsCheckable = true;
            // The check mark starts from the column's current visibility.
            menuItem.IsChecked = snippetsTable.Columns[colIndex].Visibility == Visibility.Visible;
            // Checked and Unchecked share one handler, which reads IsChecked to decide which way
            // to go.
            menuItem.Checked += this.OnContextMenuItemCheck;
            menuItem.Unchecked += this.OnContextMenuItemCheck;

            // The Name column's item is found by comparing its header text and is disabled, so
            // this menu cannot hide that column.
            if((string)menuItem.Header == Properties.Resources.SnippetsTable_Header_Name)
            {
                menuItem.IsEnabled = false;
            }

            return menuItem;
        }

        private void OnContextMenuItemCheck(object sender, RoutedEventArgs e)
        {
            if(sender is MenuItem)
            {
                MenuItem menuItem               = (MenuItem)sender;
                DataGridColumn correspondigCol  = (DataGridColumn)menuItem.Tag;

                if(menuItem.IsChecked)
                {
                    correspondigCol.Visibility = Visibility.Visible;
                }
                else
                {
                    // A column is collapsed only while more than one column is visible: with two
                    // visible, unchecking one hides it; with one visible, it stays visible.
                    if(snippetsTable.Columns.Count(col => col.Visibility == Visibility.Visible) > 1)
                    {
                        correspondigCol.Visibility = Visibility.Collapsed;
                    }
                }
            }            
        }

        /// <summary>
        /// Walks up the visual parents starting above element, so element itself is not tested, and
        /// compares exact types, so subclasses do not match. Returns false as soon as a Window is
        /// reached. element must be a DependencyObject for the cast.
        /// </summary>
        private static bool IsParentOfType(object element, Type type)
        {
            do
            {
                element = VisualTreeHelper.GetParent((DependencyObject)element);

                if(element is Window)
                    return false;
            }
            while(element.GetType() != type);

            return true;
        }
        #endregion


        #region Details view label handling
        /// <summary>
        /// Losing focus adds the typed text as a label unless Escape set the suppress flag just
        /// before.
        /// </summary>
        private void OnAddLabel_LostFocus(object sender, RoutedEventArgs e)
        {
            //Add the label
            if(!labelTextBox_suppressLostFocus)
            {
                viewModel.AddLabelCommand.Execute(this.SnippetTagCloudAdd.Text);
            }
            else
            {
                // The flag only covers one LostFocus; resetting it lets the next one add labels
                // again.
                labelTextBox_suppressLostFocus = false;
            }
        }

        private void OnAddLabel_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                labelTextBox_suppressLostFocus = true; //Before esacping the control, suppress the default behaviour of the loosing the focus. It should end without adding any text

                // Moving focus raises the LostFocus that reads the flag, so the flag has to be set
                // first.
                ClearKeyboardFocus();

                e.Handled = true;
            }
            else if(e.Key == Key.Return)
            {
                // Return adds the label and empties the box while focus stays in it, so the next
                // label can be typed right away.
                viewModel.AddLabelCommand.Execute(this.SnippetTagCloudAdd.Text);          
                this.SnippetTagCloudAdd.Clear();

                e.Handled = true;
            }
        }

        private void OnLabelName_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                // Writes the text through the Text binding at once instead of waiting for the
                // binding's own update trigger.
                BindingExpression binding   = labelNameTextBox.GetBindingExpression(TextBox.TextProperty);
                if(binding != null)
                    binding.UpdateSource();

                // Left unhandled so that handlers further along the route still see the Return
                // key.
                e.Handled = false;
            }
            else if(e.Key == Key.Escape)
            {
                // The box is emptied before focus leaves it.
                labelNameTextBox.Text = null;
                ClearKeyboardFocus();
                e.Handled = true;
            }
        }
        #endregion


        #region Details view Return key handling
        private void OnDetails_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                // Multi-line text boxes keep Return so that it inserts a line break.
                if(e.OriginalSource is TextBox && ((TextBox)e.OriginalSource).AcceptsReturn)
                    return;

                // In any other details control, Return ends the edit by moving focus on.
                ClearKeyboardFocus();

                e.Handled = true;
            }
        }
        #endregion


        #region Details view tag cloud selection list handling
        private TextBox SnippetTagCloudAdd
        {
            get
            {
                // The text box lives in labelsListBox's control template, so it is looked up by
                // name from that template on each access instead of being held in a field.
                return (TextBox)labelsListBox.Template.FindName("txtNewTag", labelsListBox);
            }
        }

        // Used to show the textbox in the ListBox template instead of the
        // container itself.
        private void OnTagCloud_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus landing on an item, a button or the ListBox itself is swallowed; focus coming
            // from anything else moves on to the add-label text box.
            if(e.OriginalSource is ListBoxItem || e.OriginalSource is Button || e.OriginalSource is ListBox)
            {
                // If the ListBox receives the focus from the mouse, I don't
                // want it, because I want the first item to have the focus
                e.Handled = true;
            }
            else
            {
                this.SnippetTagCloudAdd.Focus();
            }
        }


        /// <summary>
        /// Moves focus to the next element in tab order rather than clearing it. Nothing happens
        /// when the focused element is not a UIElement, including when nothing has focus.
        /// </summary>
        private static void ClearKeyboardFocus()
        {
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);

            if(Keyboard.FocusedElement is UIElement)
            {
                ((UIElement)Keyboard.FocusedElement).MoveFocus(request);
            }
        }
        #endregion
        

        //Privates -----------------------------------------------------------------------------------------------------
		#region Settings (GUI) Store and Restore
		private static double SavedOrDefault(double value, double defaultValue)
		{
			// Zero counts as "not stored": SavedOrDefault(0, 120) gives 120 and
			// SavedOrDefault(300, 120) gives 300. A stored value that really is 0, such as a Left
			// of 0, also falls back to the default.
			return value != 0 ? value : defaultValue;
		}

		private void RestoreWindowSettings()
		{
			ISettingsAccessor currentSettings = AppServices.GetStorage().Settings;

			// The default for each window bound is the value the window already has from XAML.
			this.Left					= SavedOrDefault(currentSettings.UI_MainWindow_Left,		this.Left);
			this.Top					= SavedOrDefault(currentSettings.UI_MainWindow_Top,		this.Top);
			this.Width					= SavedOrDefault(currentSettings.UI_MainWindow_Width,			this.Width);
			this.Height					= SavedOrDefault(currentSettings.UI_MainWindow_Height,			this.Height);
			// The stored integer is cast straight to WindowState; StoreWindowSettings does not
			// store Minimized.
			this.WindowState			= (WindowState)currentSettings.UI_MainWindow_WindowState;
			// new GridLength(double) makes a pixel width, whatever unit the XAML gave the sidebar
			// column.
			mainGrid.ColumnDefinitions[0].Width = new GridLength(SavedOrDefault(currentSettings.UI_Sidebar_Width, mainGrid.ColumnDefinitions[0].Width.Value));

			viewModel.DetailedView		= (ViewModels.DetailedViewEnum)currentSettings.UI_InspectorViewMode;
			// Preparing the list view stores the table's height, so the stored height goes in first.
			snippetsTableGrid.RowDefinitions[0].Height		= new GridLength(SavedOrDefault(currentSettings.UI_SnippetsTable_Height, 120), GridUnitType.Pixel);
			// The stored integer is cast straight to SnippetsViewEnum and assigned to the view
			// model.
			viewModel.SnippetsView		= (ViewModels.SnippetsViewEnum)currentSettings.UI_SnippetsViewMode;

			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table)
			{
				// Set again once the view mode is known, with the same 120-pixel default and
				// 90-pixel minimum that PrepareSnippetsTableShow uses.
				snippetsTableGrid.RowDefinitions[0].Height		= new GridLength(SavedOrDefault(currentSettings.UI_SnippetsTable_Height, 120), GridUnitType.Pixel);
				snippetsTableGrid.RowDefinitions[0].MinHeight	= 90;
			}


			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List)
			{
				// The same 240-pixel default and 150-pixel minimum that PrepareSnippetsListShow
				// uses.
				mainGrid.ColumnDefinitions[2].Width		= new GridLength(SavedOrDefault(currentSettings.UI_SnippetsList_Width, 240), GridUnitType.Pixel);
				mainGrid.ColumnDefinitions[2].MinWidth	= 150;
			}
			
			viewModel.Sidebar.LibraryElement.IsExpanded		= currentSettings.UI_Sidebar_Library_Expanded;
			viewModel.Sidebar.HighlightsElement.IsExpanded	= currentSettings.UI_Sidebar_Highlights_Expanded;
			viewModel.Sidebar.LabelsElement.IsExpanded		= currentSettings.UI_Sidebar_Labels_Expanded;

            //Sortings and visibilities of the snippets data table
            SortAndColumnState    newSorting  = new SortAndColumnState();

            // Only keys present in the store are copied. Missing keys leave the field null, so
            // ApplySortings leaves that column untouched, and with no sort keys at all it falls
            // back to date added, descending.
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Sort_IsLocked))
                newSorting.LockedSort = currentSettings.UI_SnippetsTable_Sort_IsLocked;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Sort_IsStarred))
                newSorting.StarredSort = currentSettings.UI_SnippetsTable_Sort_IsStarred;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Sort_Name))
                newSorting.NameSort = currentSettings.UI_SnippetsTable_Sort_Name;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Sort_Highlight_Name))
                newSorting.HighlightSort = currentSettings.UI_SnippetsTable_Sort_Highlight_Name;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Sort_DateAdded))
                newSorting.DateSort = currentSettings.UI_SnippetsTable_Sort_DateAdded;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Sort_CodeLength))
                newSorting.CodeLengthSort = currentSettings.UI_SnippetsTable_Sort_CodeLength;

            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Visible_IsLocked))
                newSorting.LockedColumnVisible = currentSettings.UI_SnippetsTable_Visible_IsLocked;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Visible_IsStarred))
                newSorting.StarredColumnVisible = currentSettings.UI_SnippetsTable_Visible_IsStarred;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Visible_Name))
                newSorting.NameColumnVisible = currentSettings.UI_SnippetsTable_Visible_Name;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Visible_Highlight_Name))
                newSorting.HighlightColumnVisible = currentSettings.UI_SnippetsTable_Visible_Highlight_Name;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Visible_DateAdded))
                newSorting.DateColumnVisible = currentSettings.UI_SnippetsTable_Visible_DateAdded;
            if(currentSettings.ContainsKey(SettingKey.UI_SnippetsTable_Visible_CodeLength))
                newSorting.CodeLengthColumnVisible = currentSettings.UI_SnippetsTable_Visible_CodeLength;

            // Applied directly from the new state; rememberedSorting is not changed here.
            this.ApplySortings(newSorting);
		}

		private SortAndColumnState GetCurrentSortings()
		{
			SortAndColumnState found = new SortAndColumnState();

            //Store direction and property names of the current sorting
            foreach(DataGridColumn col in snippetsTable.Columns)
            {
                // Unsorted columns have a null SortDirection and leave their field null.
                if(col.SortDirection != null)
                {
                    // The value stored is the ListSortDirection as an int, where Ascending is 0
                    // and Descending is 1.
                    int dir = (int)col.SortDirection.Value;

                    // Template columns are matched by SortMemberPath and text columns by their
                    // binding path; each text column's Binding must be a Binding for these casts
                    // to succeed.
                    if(col is DataGridTemplateColumn && col.SortMemberPath == SettingKey.Snippet_IsLocked.ToString())
                    {
                        found.LockedSort = dir;
                    }
                    else if(col is DataGridTemplateColumn && col.SortMemberPath == SettingKey.Snippet_IsStarred.ToString())
                    {
                        found.StarredSort = dir;
                    }
                    else if(col is DataGridTextColumn && ((Binding)((DataGridTextColumn)col).Binding).Path.Path == SettingKey.Snippet_Title.ToString())
                    {
                        found.NameSort = dir;
                    }
                    else if(col is DataGridTextColumn && ((Binding)((DataGridTextColumn)col).Binding).Path.Path == "HighlightName")
                    {
                        found.HighlightSort = dir;
                    }

                    // These two checks are separate ifs instead of part of the else chain; since
                    // each path differs, a column still matches at most one field.
                    if(col is DataGridTextColumn && ((Binding)((DataGridTextColumn)col).Binding).Path.Path == SettingKey.Snippet_DateAdded.ToString())
                    {
                        found.DateSort = dir;
                    }
                    if(col is DataGridTextColumn && ((Binding)((DataGridTextColumn)col).Binding).Path.Path == "CodeLength")
                    {
                        found.CodeLengthSort = dir;
                    }
                }
            }

            //Store the information about column visibilities for every DataGrid column
            found.LockedColumnVisible     = snippetsTable.Columns[0].Visibility == Visibility.Visible;
            // Visibility is read by fixed index, so all six visibility fields are set on every
            // call.
            found.StarredColumnVisible    = snippetsTable.Columns[1].Visibility == Visibility.Visible;
            found.NameColumnVisible       = snippetsTable.Columns[2].Visibility == Visibility.Visible;
            found.HighlightColumnVisible  = snippetsTable.Columns[3].Visibility == Visibility.Visible;
            found.DateColumnVisible       = snippetsTable.Columns[4].Visibility == Visibility.Visible;
            found.CodeLengthColumnVisible = snippetsTable.Columns[5].Visibility == Visibility.Visible;

			return found;
		}

        /// <summary>
        /// Removes all sorting, then adds the non-null sorts in the fixed order locked, starred,
        /// name, highlight, date, length, which is also their priority. Example: NameSort 0 and
        /// DateSort 1 sort by title ascending, then by date added descending.
        /// </summary>
        private void ApplySortings(SortAndColumnState sortings)
		{
            ItemCollection dataView = snippetsTable.Items;

            // Cleared first so the new descriptions replace the old ones and do not pile up on top
            // of them.
            dataView.SortDescriptions.Clear();

            //Restore former sortings for datagrid
            foreach(DataGridColumn col in snippetsTable.Columns)
            {
                // Resets every header arrow so that only the columns sorted below show one.
                col.SortDirection = null;
            }

            bool found = false;
            if(sortings.LockedSort != null)
            {
                // The stored int converts back to the direction: 0 is Ascending, 1 is Descending.
                ListSortDirection   dir = (ListSortDirection)sortings.LockedSort.Value;

                snippetsTable.Columns[0].SortDirection = dir;
                dataView.SortDescriptions.Add(new SortDescription(SettingKey.Snippet_IsLocked.ToString(), dir));
                found = true;
            }
            if(sortings.StarredSort != null)
            {
                ListSortDirection   dir = (ListSortDirection)sortings.StarredSort.Value;

                snippetsTable.Columns[1].SortDirection = dir;
                dataView.SortDescriptions.Add(new SortDescription(SettingKey.Snippet_IsStarred.ToString(), dir));
                found = true;
            }
            if(sortings.NameSort != null)
            {
                ListSortDirection   dir = (ListSortDirection)sortings.NameSort.Value;

                snippetsTable.Columns[2].SortDirection = dir;
                dataView.SortDescriptions.Add(new SortDescription(SettingKey.Snippet_Title.ToString(), dir));
                found = true;
            }
            if(sortings.HighlightSort != null)
            {
                ListSortDirection   dir = (ListSortDirection)sortings.HighlightSort.Value;

                snippetsTable.Columns[3].SortDirection = dir;
                dataView.SortDescriptions.Add(new SortDescription("HighlightName", dir));
                found = true;
            }
            if(sortings.DateSort != null)
            {
                ListSortDirection   dir = (ListSortDirection)sortings.DateSort.Value;

                snippetsTable.Columns[4].SortDirection = dir;
                dataView.SortDescriptions.Add(new SortDescription(SettingKey.Snippet_DateAdded.ToString(), dir));
                found = true;
            }
            if(sortings.CodeLengthSort != null)
            {
                ListSortDirection   dir = (ListSortDirection)sortings.CodeLengthSort.Value;

                snippetsTable.Columns[5].SortDirection = dir;
                dataView.SortDescriptions.Add(new SortDescription("CodeLength", dir));
                found = true;
            }

            //If there are no former sortings, insert default ones
            if(!found)
            {
                snippetsTable.Columns[4].SortDirection = ListSortDirection.Descending;
                dataView.SortDescriptions.Add(new SortDescription(SettingKey.Snippet_DateAdded.ToString(), ListSortDirection.Descending));
            }


            // A null visibility leaves the column as it is; a non-null value is used as given.
            if(sortings.LockedColumnVisible != null)
                snippetsTable.Columns[0].Visibility = sortings.LockedColumnVisible.GetValueOrDefault() == true ? Visibility.Visible : Visibility.Collapsed;

            if(sortings.StarredColumnVisible != null)
                snippetsTable.Columns[1].Visibility = sortings.StarredColumnVisible.GetValueOrDefault() == true ? Visibility.Visible : Visibility.Collapsed;

            if(sortings.NameColumnVisible != null)
                snippetsTable.Columns[2].Visibility = sortings.NameColumnVisible.GetValueOrDefault() == true ? Visibility.Visible : Visibility.Collapsed;

            if(sortings.HighlightColumnVisible != null)
                snippetsTable.Columns[3].Visibility = sortings.HighlightColumnVisible.GetValueOrDefault() == true ? Visibility.Visible : Visibility.Collapsed;

            if(sortings.DateColumnVisible != null)
                snippetsTable.Columns[4].Visibility = sortings.DateColumnVisible.GetValueOrDefault() == true ? Visibility.Visible : Visibility.Collapsed;

            if(sortings.CodeLengthColumnVisible != null)
                snippetsTable.Columns[5].Visibility = sortings.CodeLengthColumnVisible.GetValueOrDefault() == true ? Visibility.Visible : Visibility.Collapsed;
		}

        private void StoreWindowSettings()
		{
            ISettingsAccessor    settingsToStore = AppServices.GetStorage().Settings;

			settingsToStore.UI_MainWindow_Left = this.Left;
			settingsToStore.UI_MainWindow_Top = this.Top;
			settingsToStore.UI_MainWindow_Width = this.Width;
			settingsToStore.UI_MainWindow_Height = this.Height;
            // A minimized window leaves the previously stored state in place, so a restart does
            // not open minimized.
            if(this.WindowState != WindowState.Minimized)
			    settingsToStore.UI_MainWindow_WindowState = (int)this.WindowState;
			// Stores Width.Value, which RestoreWindowSettings reads back as a pixel width.
			settingsToStore.UI_Sidebar_Width = mainGrid.ColumnDefinitions[0].Width.Value;
			settingsToStore.UI_InspectorViewMode = (int)viewModel.DetailedView;
			settingsToStore.UI_SnippetsViewMode = (int)viewModel.SnippetsView;


			// Only the size of the active view is stored here; the other one was stored by
			// PrepareSnippetsListShow or PrepareSnippetsTableShow when the view was switched.
			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table)
			{
				settingsToStore.UI_SnippetsTable_Height = snippetsTableGrid.RowDefinitions[0].Height.Value;
			}

			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List)
			{
				settingsToStore.UI_SnippetsList_Width = mainGrid.ColumnDefinitions[2].Width.Value;
			}
			
			settingsToStore.UI_Sidebar_Library_Expanded = viewModel.Sidebar.LibraryElement.IsExpanded;
			settingsToStore.UI_Sidebar_Highlights_Expanded = viewModel.Sidebar.HighlightsElement.IsExpanded;
			settingsToStore.UI_Sidebar_Labels_Expanded = viewModel.Sidebar.LabelsElement.IsExpanded;

			// The sort keys are deleted first, so a column that is no longer sorted does not keep
			// an old direction; RestoreWindowSettings treats a missing key as "not sorted".
			settingsToStore.DeleteKey(SettingKey.UI_SnippetsTable_Sort_IsLocked);
			settingsToStore.DeleteKey(SettingKey.UI_SnippetsTable_Sort_IsStarred);
			settingsToStore.DeleteKey(SettingKey.UI_SnippetsTable_Sort_Name);
			settingsToStore.DeleteKey(SettingKey.UI_SnippetsTable_Sort_Highlight_Name);
			settingsToStore.DeleteKey(SettingKey.UI_SnippetsTable_Sort_DateAdded);
			settingsToStore.DeleteKey(SettingKey.UI_SnippetsTable_Sort_CodeLength);

			//Store sorting and visibility settings for the current snippets table view
			SortAndColumnState	currentSortings = this.GetCurrentSortings();

			// Only columns that currently have a sort direction get a key written.
			if(currentSortings.LockedSort.HasValue)
				settingsToStore.UI_SnippetsTable_Sort_IsLocked = currentSortings.LockedSort.Value;
			if(currentSortings.StarredSort.HasValue)
				settingsToStore.UI_SnippetsTable_Sort_IsStarred = currentSortings.StarredSort.Value;
			if(currentSortings.NameSort.HasValue)
				settingsToStore.UI_SnippetsTable_Sort_Name = currentSortings.NameSort.Value;
			if(currentSortings.HighlightSort.HasValue)
                settingsToStore.UI_SnippetsTable_Sort_Highlight_Name = currentSortings.HighlightSort.Value;
			if(currentSortings.DateSort.HasValue)
				settingsToStore.UI_SnippetsTable_Sort_DateAdded = currentSortings.DateSort.Value;
			if(currentSortings.CodeLengthSort.HasValue)
				settingsToStore.UI_SnippetsTable_Sort_CodeLength = currentSortings.CodeLengthSort.Value;

			// GetCurrentSortings sets all six visibility fields, so each of these visibility keys
			// is written on every store.
			if(currentSortings.LockedColumnVisible.HasValue)
				settingsToStore.UI_SnippetsTable_Visible_IsLocked = currentSortings.LockedColumnVisible.Value;
			if(currentSortings.StarredColumnVisible.HasValue)
				settingsToStore.UI_SnippetsTable_Visible_IsStarred = currentSortings.StarredColumnVisible.Value;
			if(currentSortings.NameColumnVisible.HasValue)
				settingsToStore.UI_SnippetsTable_Visible_Name = currentSortings.NameColumnVisible.Value;
			if(currentSortings.HighlightColumnVisible.HasValue)
                settingsToStore.UI_SnippetsTable_Visible_Highlight_Name = currentSortings.HighlightColumnVisible.Value;
			if(currentSortings.DateColumnVisible.HasValue)
				settingsToStore.UI_SnippetsTable_Visible_DateAdded = currentSortings.DateColumnVisible.Value;
			if(currentSortings.CodeLengthColumnVisible.HasValue)
				settingsToStore.UI_SnippetsTable_Visible_CodeLength = currentSortings.CodeLengthColumnVisible.Value;
		}
		#endregion
		

		#region Handling of selection events from subcontrols within this window (needed for MVVM correct data binding)
		private void OnSnippetsTable_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs changedEvent)
		{
			// An index of -1 (no selection) is ignored, so lastActiveIndex keeps the last real
			// position for MoveSelectionToNextSnippet after rows are removed.
			if(snippetsTable.SelectedIndex != -1)
				lastActiveIndex = snippetsTable.SelectedIndex;

			// The view model is told about every change, including the change to no selection.
			viewModel.RaiseSelectionChanged();
		}

		private void OnSnippetsList_SelectionChanged(object sender, SelectionChangedEventArgs changedEvent)
		{
			// Same rule as for the table: -1 leaves the last real index in place.
			if(snippetsList.SelectedIndex != -1)
				lastActiveIndex = snippetsList.SelectedIndex;

			viewModel.RaiseSelectionChanged();
		}
		#endregion


		#region Others...
		//Methods for implementation of ViewModel.IViewFeedback Interface
		public IEnumerable<ViewModels.SnippetVM> SelectedSnippets()
		{
			// Cast is deferred, so the result reads the control's live SelectedItems when it is
			// enumerated. Any view mode other than Table or List returns null.
			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table)			
				return snippetsTable.SelectedItems.Cast<ViewModels.SnippetVM>();

			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List)
				return snippetsList.SelectedItems.Cast<ViewModels.SnippetVM>();

			return null;
		}

		public void UnSelectSnippet(ViewModels.SnippetVM snippet)
		{
			// Removes the snippet only while more than one is selected, so this method never
			// leaves the active view with nothing selected.
			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table && snippetsTable.SelectedItems.Count > 1)
				snippetsTable.SelectedItems.Remove(snippet);
			
			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List && snippetsList.SelectedItems.Count > 1)
				snippetsList.SelectedItems.Remove(snippet);
		}

		public void SelectSnippet(ViewModels.SnippetVM snippet)
		{
			// If exactly this snippet is already the only selection, nothing is changed and the
			// control sees no selection change.
			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table &&
				(snippetsTable.SelectedItems.Count != 1 || snippetsTable.SelectedItem != snippet))
			{
				snippetsTable.SelectedItems.Clear();
				snippetsTable.SelectedItem = snippet;
			}

			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List &&
				(snippetsList.SelectedItems.Count != 1 || snippetsList.SelectedItem != snippet))
			{
				snippetsList.SelectedItems.Clear();
				snippetsList.SelectedItem = snippet;
			}
		}

        public void SelectSnippets(IEnumerable<ViewModels.SnippetVM> snippets)
        {
            if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table)
            {
                // The previous selection is replaced, not extended; an empty sequence leaves
                // nothing selected.
                snippetsTable.SelectedItems.Clear();
                foreach(ViewModels.SnippetVM snippet in snippets)
                    snippetsTable.SelectedItems.Add(snippet);
            }

            if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List)
            {
                snippetsList.SelectedItems.Clear();
                foreach(ViewModels.SnippetVM snippet in snippets)
                    snippetsList.SelectedItems.Add(snippet);
            }
        }


        public void RememberSortings()
        {
            // Captures the table's sort and column state so that ApplySortings() can put it back
            // after the shown list changes.
            rememberedSorting = this.GetCurrentSortings();
        }

		public void ApplySortings()
		{
            // Writes back the state captured by the last RememberSortings call.
            this.ApplySortings(rememberedSorting);
		}

		public void SelectFirstSnippet()
		{
			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table)
			{
				if(snippetsTable.Items.Count > 0)
				{
                    // Clearing first collapses any multi-row selection to the first row; an empty
                    // list is left as it is.
                    snippetsTable.SelectedItems.Clear();
					snippetsTable.SelectedIndex = 0;
				}
			}
			else if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List)
			{
				if(snippetsList.Items.Count > 0)
				{
                    snippetsList.SelectedItems.Clear();
					snippetsList.SelectedIndex = 0;
				}
			}
		}

		public void ScrollToSelectedSnippet()
		{
			// Scrolls only when something is selected in the active view.
			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table && snippetsTable.SelectedItem != null)
				snippetsTable.ScrollIntoView(snippetsTable.SelectedItem);
			else if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List && snippetsList.SelectedItem != null)
				snippetsList.ScrollIntoView(snippetsList.SelectedItem);
		}

		public void MoveSelectionToNextSnippet()
		{
			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table && snippetsTable.Items.Count > 0)
			{
				// Keeps the selection at the position of the snippet that was active before the
				// list changed. If that index is now past the end, the last row is taken
				// instead: with 5 rows and index 4 active, removing that row leaves 4 rows, 4 is
				// not below 4, so row 3 is selected.
				snippetsTable.SelectedIndex = lastActiveIndex < snippetsTable.Items.Count ? lastActiveIndex : snippetsTable.Items.Count - 1;
				// Makes the first column of the newly selected row the current cell, so keyboard
				// navigation continues from that row.
				snippetsTable.CurrentCell = new DataGridCellInfo(snippetsTable.SelectedItem, snippetsTable.Columns[0]);
			}
			else if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List && snippetsList.Items.Count > 0)
			{
				// Same index rule as the table: an index past the end selects the last item.
				snippetsList.SelectedIndex = lastActiveIndex < snippetsList.Items.Count ? lastActiveIndex : snippetsList.Items.Count - 1;
				// ContainerFromIndex returns null when no container has been generated for that
				// index, for example under virtualization; the item then gets no focus.
				ListViewItem item = snippetsList.ItemContainerGenerator.ContainerFromIndex(snippetsList.SelectedIndex) as ListViewItem;
				if(item != null)
					item.Focus();
			}
		}

		public void FocusCodeEditor()
		{
			// Moves keyboard focus into the code editor.
			codeEditor.Focus();
		}

		public void PrepareSnippetsListShow()
		{
            // Must run while SnippetsView still holds the old mode: the work happens only when
            // leaving the table, and in any other case the method does nothing.
            ISettingsAccessor settingsToStore = AppServices.GetStorage().Settings;

			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.Table)
			{
				// Saves the table's height before the row is switched to Auto, so
				// PrepareSnippetsTableShow can restore it later.
				settingsToStore.UI_SnippetsTable_Height = snippetsTableGrid.RowDefinitions[0].Height.Value;
				snippetsTableGrid.RowDefinitions[0].Height									= new GridLength(1, GridUnitType.Auto);
				snippetsTableGrid.RowDefinitions[0].MinHeight								= 0;
				// The list column gets its stored width, or 240 pixels if none is stored, with a
				// 150-pixel minimum.
				mainGrid.ColumnDefinitions[2].Width											= new GridLength(SavedOrDefault(settingsToStore.UI_SnippetsList_Width, 240), GridUnitType.Pixel);
				mainGrid.ColumnDefinitions[2].MinWidth										= 150;
			}
		}

		public void PrepareSnippetsTableShow()
		{
            ISettingsAccessor settingsToStore = AppServices.GetStorage().Settings;

			// The counterpart of PrepareSnippetsListShow: it acts only while the list view is
			// still active and saves the list width before setting the column to Auto.
			if(viewModel.SnippetsView == ViewModels.SnippetsViewEnum.List)
			{
				settingsToStore.UI_SnippetsList_Width = mainGrid.ColumnDefinitions[2].Width.Value;
				mainGrid.ColumnDefinitions[2].Width											= new GridLength(1, GridUnitType.Auto);
				mainGrid.ColumnDefinitions[2].MinWidth										= 0;
				// Restores the stored table height, or 120 pixels, with a minimum height of 90.
				snippetsTableGrid.RowDefinitions[0].Height									= new GridLength(SavedOrDefault(settingsToStore.UI_SnippetsTable_Height, 120), GridUnitType.Pixel);
				snippetsTableGrid.RowDefinitions[0].MinHeight								= 90;
			}
		}
		#endregion


        #region Drag and drop handling
        private void OnWindow_DragEnter(object sender, DragEventArgs e)
        {
            // Only data carrying files is accepted; any other drag gets no effect set here.
            if(ClipboardReader.ContainsFileData(e.Data))
            {
                e.Effects    = DragDropEffects.Move;
                e.Handled    = true;
            }
        }

        private void OnWindow_Drop(object sender, DragEventArgs e)
        {
            if(ClipboardReader.ContainsFileData(e.Data))
            {
                IEnumerable<string> texts = ClipboardReader.GetTexts(e.Data);

                // The text of each dropped file is passed to NewSnippetCommand one by one, so several
                // files give several snippets.
                foreach(string text in texts)
                {
                    viewModel.NewSnippetCommand.Execute(text);
                }

                // The drop reports Copy, while DragEnter reported Move.
                e.Effects   = DragDropEffects.Copy;
                e.Handled   = true;
            }
        }
        #endregion


        private void OnWindow_StateChanged(object sender, EventArgs e)
        {
            // With the TrayOnly setting, minimizing hides the window instead of leaving it on the
            // taskbar.
            if(this.WindowState == WindowState.Minimized && AppServices.GetStorage().Settings.UI_TaskbarTrayVisibility == TaskbarTrayVisibilityEnum.TrayOnly)
                this.Hide();
        }

        private void UpdateTaskbarTrayVisibility(TaskbarTrayVisibilityEnum visibility)
        {
            // The taskbar entry shows for TaskbarOnly and TrayAndTaskbar; TrayOnly and any other
            // value hide it.
            this.ShowInTaskbar = visibility == TaskbarTrayVisibilityEnum.TaskbarOnly || visibility == TaskbarTrayVisibilityEnum.TrayAndTaskbar;
        }

        private void OnSettings_PropertyChanged(SettingKey prop, object oldValue, object newValue)
        {
            // Changes to any other setting are ignored here.
            if(prop != SettingKey.UI_TaskbarTrayVisibility)
                return;

            // For this key the new value must be a boxed TaskbarTrayVisibilityEnum, or the cast
            // throws.
            TaskbarTrayVisibilityEnum   newVisibility = (TaskbarTrayVisibilityEnum)newValue;

            this.UpdateTaskbarTrayVisibility(newVisibility);
        }


        //Helper type for storing the sorting and the column visibilities of the snippets table
        private struct SortAndColumnState
        {
            /// <summary>
            /// The sort fields hold a ListSortDirection as an int; null means the column is not
            /// sorted.
            /// </summary>
            public int?     LockedSort;
            public int?     StarredSort;
            public int?     NameSort;
            public int?     HighlightSort;
            public int?     DateSort;
            public int?     CodeLengthSort;
            /// <summary>
            /// The visibility fields use null to mean "unknown", which ApplySortings treats as
            /// "leave the column as it is".
            /// </summary>
            public bool?    LockedColumnVisible;
            public bool?    StarredColumnVisible;
            public bool?    NameColumnVisible;
            public bool?    HighlightColumnVisible;
            public bool?    DateColumnVisible;
            public bool?    CodeLengthColumnVisible;
        }
	}
}
