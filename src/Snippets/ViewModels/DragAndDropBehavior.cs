/*
 * Wires drag and drop between a snippet table or list and the sidebar tree. The three controls
 * share one drag start point, recorded on preview mouse-down, and a move past the system drag
 * distance starts DoDragDrop. Snippets travel under one data format and can only be dropped on a
 * group, which adds them to it. A user folder or group travels under the other format and can be
 * moved into a folder or the library, unless that would put it inside itself. Every drop is saved
 * to storage and logged. Dispose removes exactly the handlers the constructor added.
 */
namespace Snippets.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  using global::Snippets.Storage;
  using global::Snippets.View.UI_Helpers;
  using global::Snippets.ViewModels.Commands;

  /// <summary>
  /// Drags the selected snippets from the table or list onto a group, and a folder or group onto a
  /// folder or the library. The drop highlighter reads the three state properties while a drag runs.
  /// </summary>
  internal class DragAndDropBehavior : IDisposable
  {
    /// <summary>
    /// The drop handlers check these format names to tell a snippet drag from a sidebar drag.
    /// </summary>
    private const string SnippetsFormat = "Snippets.SnippetVMs";
    private const string SidebarItemFormat = "Snippets.SidebarItemVM";

    private readonly TreeView _tree;
    private readonly DataGrid _table;
    private readonly ListView _list;
    private readonly MainWindowVM _viewModel;
    /// <summary>
    /// The same start point serves the tree, table and list, because every mouse-down on any of
    /// them overwrites it.
    /// </summary>
    private Point _dragStart;

    public DragAndDropBehavior(TreeView tree, DataGrid table, ListView list, MainWindowVM viewModel)
    {
      _tree = tree;
      _table = table;
      _list = list;
      _viewModel = viewModel;

      // Only the tree takes drops; the table and the list only start drags.
      _tree.AllowDrop = true;
      _tree.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
      _table.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
      _list.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
      _tree.MouseMove += OnTree_MouseMove;
      _table.MouseMove += OnSnippets_MouseMove;
      _list.MouseMove += OnSnippets_MouseMove;
      _tree.DragOver += OnTree_DragOver;
      _tree.Drop += OnTree_Drop;
    }

    public bool SnippetsAreDragging { get; private set; }

    public bool SidebarItemIsDragging { get; private set; }

    public SidebarItemDroppingTypeEnum CurrentDroppingType { get; private set; }

    private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      _dragStart = e.GetPosition(null);
    }

    private bool IsDragStart(MouseEventArgs e)
    {
      // The move is measured from the mouse-down point. A drag starts when the left button is
      // still pressed and the move on either axis exceeds its system minimum; for example, a
      // 3-pixel move right with no vertical move is no drag when both minimums are larger than 3.
      Vector moved = _dragStart - e.GetPosition(null);
      return e.LeftButton == MouseButtonState.Pressed &&
        (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance);
    }

    private void OnSnippets_MouseMove(object sender, MouseEventArgs e)
    {
      // The selection is copied into a list before the drag, and that list is what the drop
      // handler later reads back.
      List<SnippetVM> snippets = _viewModel.SelectedSnippets.ToList();
      if (!IsDragStart(e) || snippets.Count == 0)
        return;

      // DoDragDrop returns only after the drop or the cancel, so the flag is true exactly while
      // the drag runs.
      SnippetsAreDragging = true;
      DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(SnippetsFormat, snippets), DragDropEffects.Copy);
      SnippetsAreDragging = false;
    }

    private void OnTree_MouseMove(object sender, MouseEventArgs e)
    {
      // Only user items, folders and groups, can be dragged; a system entry or empty space yields
      // null and ends the handler.
      UserSidebarItemVM item = GetItemAt(e.OriginalSource) as UserSidebarItemVM;
      if (!IsDragStart(e) || item == null)
        return;

      SidebarItemIsDragging = true;
      DragDrop.DoDragDrop(_tree, new DataObject(SidebarItemFormat, item), DragDropEffects.Move);
      SidebarItemIsDragging = false;
      // The dropping type is reset after the drag so no target is left marked.
      CurrentDroppingType = SidebarItemDroppingTypeEnum.None;
    }

    private void OnTree_DragOver(object sender, DragEventArgs e)
    {
      SidebarItemVM target = GetItemAt(e.OriginalSource);
      if (e.Data.GetDataPresent(SnippetsFormat))
      {
        // Snippets may only be dropped on a group, and the effect is Copy because they stay where
        // they already are.
        e.Effects = target is GroupVM ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
      }
      else if (e.Data.GetDataPresent(SidebarItemFormat))
      {
        bool allowed = CanPutInto((UserSidebarItemVM)e.Data.GetData(SidebarItemFormat), target);
        CurrentDroppingType = allowed ? SidebarItemDroppingTypeEnum.PutInto : SidebarItemDroppingTypeEnum.None;
        e.Effects = allowed ? DragDropEffects.Move : DragDropEffects.None;
        e.Handled = true;
      }
    }

    private void OnTree_Drop(object sender, DragEventArgs e)
    {
      SidebarItemVM target = GetItemAt(e.OriginalSource);
      // The target is checked again on drop rather than relying on the effect chosen during
      // DragOver.
      if (e.Data.GetDataPresent(SnippetsFormat) && target is GroupVM)
      {
        AddToGroup((List<SnippetVM>)e.Data.GetData(SnippetsFormat), ((GroupVM)target).Model);
        e.Handled = true;
      }
      else if (e.Data.GetDataPresent(SidebarItemFormat))
      {
        UserSidebarItemVM item = (UserSidebarItemVM)e.Data.GetData(SidebarItemFormat);
        if (CanPutInto(item, target))
        {
          // A library target gives a null parent, which moves the item to the top level.
          MoveInto(item.Model, target is FolderVM ? ((FolderVM)target).Model : null);
        }
        // A refused move is still marked handled, so the drop does nothing further.
        e.Handled = true;
      }
    }

    private static SidebarItemVM GetItemAt(object source)
    {
      TreeViewItem container = SidebarHelper.GetNearestContainer(source);
      return container == null ? null : container.Header as SidebarItemVM;
    }

    /// <summary>
    /// A folder or the library takes an item that is not already directly in it, unless the target
    /// is the item itself or lies inside it.
    /// </summary>
    private static bool CanPutInto(UserSidebarItemVM item, SidebarItemVM target)
    {
      // The walk goes up from the target through user items until it reaches a non-user node such
      // as the library. For example, when folder A is dragged onto its child B, the walk B to A
      // meets the item and the move is refused.
      if (!(target is FolderVM || target is LibraryElementVM) || item.Parent == target)
        return false;
      for (SidebarItemVM node = target; node is UserSidebarItemVM; node = ((UserSidebarItemVM)node).Parent)
      {
        if (node == item)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Logged as RemoveSnippetFromGroupCommand logs the reverse: the snippet's group keys afterwards.
    /// </summary>
    private static void AddToGroup(IEnumerable<SnippetVM> snippets, SidebarItem group)
    {
      foreach (SnippetVM snippetVM in snippets)
      {
        Snippet snippet = snippetVM.Model;
        // A snippet already in the group is skipped, so it is neither saved nor logged twice.
        if (snippet.Groups.Contains(group))
          continue;
        snippet.Groups.Add(group);
        AppServices.GetStorage().Update(snippet);
        // The log holds every group key the snippet has after the add, not only the new one.
        ActivityLogger.LogChange(AppServices.GetStorage(), snippet.Key, FieldEditActionType.UpdateGroupsCollection,
          snippet.Groups.Select(item => item.Key).ToArray(), snippet.DateModified);
      }
    }

    /// <summary>
    /// The item goes last in its new place. Both parents are saved too, so the library updates
    /// their children, and the old level is renumbered.
    /// </summary>
    private static void MoveInto(SidebarItem item, SidebarItem newParent)
    {
      SidebarItem oldParent = item.Parent;
      // The index is taken before Parent changes. ReindexChildren runs last, after the item has
      // left, so the old parent's level is renumbered without it.
      item.Index = SidebarIndexHelper.GetNextIndex(newParent);
      item.Parent = newParent;
      AppServices.GetStorage().Update(item);
      // The logged parent key is null when the item moves to the top level.
      ActivityLogger.LogSidebarItemChange(AppServices.GetStorage(), item.Key, "Parent", newParent == null ? null : newParent.Key);
      if (oldParent != null)
        AppServices.GetStorage().Update(oldParent);
      if (newParent != null)
        AppServices.GetStorage().Update(newParent);
      SidebarIndexHelper.ReindexChildren(oldParent);
    }

    public void Dispose()
    {
      _tree.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
      _table.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
      _list.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
      _tree.MouseMove -= OnTree_MouseMove;
      _table.MouseMove -= OnSnippets_MouseMove;
      _list.MouseMove -= OnSnippets_MouseMove;
      _tree.DragOver -= OnTree_DragOver;
      _tree.Drop -= OnTree_Drop;
    }
  }
}
