/*
 * Builds and keeps in step the sidebar's Library section, a tree of folder, group and smart-group
 * view models mirrored from the storage's sidebar items. The constructor loads every stored item,
 * links each to its parent model, sorts parents ahead of children and creates one view model per
 * item. Each node is registered in a key map and attached to this root's Children or to its parent
 * folder's Children. Storage add, change and removing events update the tree afterwards, and
 * Refresh discards and rebuilds all user nodes.
 */
using Snippets.Storage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace Snippets.ViewModels
{
  public class LibraryElementVM : SystemSidebarItemVM
  {
    readonly ICommand _createFolderCommand;
    readonly ICommand _createGroupCommand;
    readonly ObservableCollection<SidebarItemVM> _children;
    /// <summary>
    /// Holds every user node, nested ones included, keyed by view model Key; the two system entries
    /// are not in it.
    /// </summary>
    readonly Dictionary<string, UserSidebarItemVM> _nodesMap;

    public LibraryElementVM(AllSnippetsElementVM allSnippetsElementVm, FavoritesElementVM favoritesElementVm) : base("Library")
    {
      _createFolderCommand = new CreateFolderCommand(this);
      _createGroupCommand = new CreateGroupCommand(this);

      // The fixed system entries come first, and user nodes are appended after them.
      _children = new ObservableCollection<SidebarItemVM> { allSnippetsElementVm, favoritesElementVm };
      _nodesMap = new Dictionary<string, UserSidebarItemVM>();

      var models = AppServices.GetStorage().GetAllSidebarItems().ToList();
      // ToDictionary throws if two stored items share a key.
      var mapKeyToModel = models.ToDictionary(item => item.Key, item => item);

      // Preload parents
      foreach (var model in models)
      {
        if (!string.IsNullOrEmpty(model.ParentToSetKey))
        {
          // Throws KeyNotFoundException if the parent key names no stored item.
          model.Parent = mapKeyToModel[model.ParentToSetKey];
        }
      }
      
      // Sort folders to have parents before their children
      SidebarSortHelper.SortByParents(models);
      
      // Preload all the models
      foreach (var model in models)
      {
        // Parents must be created first, because CreateViewModelFor finds a parent's view model in
        // _nodesMap and falls back to the root when it is not there yet.
        CreateViewModelFor(model);
      }

      AppServices.GetStorage().Subscribe(new EntityAddedHandler(Storage_EntityAdded));
      AppServices.GetStorage().Subscribe(new EntityChangedHandler(Storage_EntityChanged));
      AppServices.GetStorage().Subscribe(new EntityRemovingHandler(Storage_EntityRemoving));
    }

    void Storage_EntityAdded(Type entitytype, string entitykey, object entity)
    {
      if (entitytype != typeof(SidebarItem))
      {
        return;
      }

      var model = entity as SidebarItem;
      if (model == null)
      {
        return;
      }

      // A second add for a known key is logged and ignored, so the existing node is neither
      // replaced nor listed twice.
      if (_nodesMap.ContainsKey(entitykey))
      {

        Logger.Log("Library VM added twice: {0}", entitykey);
        return;
      }

      CreateViewModelFor(model);
    }

    void Storage_EntityChanged(Type entitytype, string entitykey, object entity)
    {
      if (entitytype != typeof(SidebarItem))
      {
        return;
      }

      var model = entity as SidebarItem;
      if (model == null)
      {
        return;
      }

      var vm = GetViewModel(model);
      if (vm == null)
      {
        return;
      }

      var oldParent = vm.Parent;
      // A model without a parent belongs to this root; a parent with no view model yields null
      // here.
      var newParent = model.Parent == null ? (SidebarItemVM) this : GetViewModel(model.Parent);
      if (newParent != oldParent)
      {
        // Only the root's own collection is edited here; a move into or out of a folder shows up
        // only when that folder's change runs the child sync below.
        if (newParent is LibraryElementVM)
        {
          _children.Add(vm);
        }

        if(oldParent is LibraryElementVM)
        {
          _children.Remove(vm);
        }
        vm.Parent = newParent;
      }

      if (vm is FolderVM)
      {
        var folder = vm as FolderVM;
        // The snapshot keeps the removal loop from enumerating a collection it modifies. Example:
        // current [A, B], needed [B, C] adds C, then removes A, leaving [B, C].
        var currentChildren = folder.Children.ToList();
        var neededChildren = model
          .Children
          .Select(GetViewModel)
          .Where(childViewModel => childViewModel != null)
          .ToList();

        foreach (var entry in neededChildren)
        {
          if (!folder.Children.Contains(entry))
          {
            folder.Children.Add(entry);
          }
        }

        foreach (var entry in currentChildren)
        {
          if (!neededChildren.Contains(entry))
          {
            folder.Children.Remove(entry);
          }
        }
      }

      if (vm.Parent == this)
      {
        // Refreshing the default view makes any sort or filter on it run again after the change.
        CollectionViewSource.GetDefaultView(Children).Refresh();
      }

      if (vm.Parent is FolderVM)
      {
        CollectionViewSource.GetDefaultView(((FolderVM)vm.Parent).Children).Refresh();
      }
    }

    private void Storage_EntityRemoving(Type entitytype, string entitykey, object entity)
    {
      if (entitytype != typeof(SidebarItem))
      {
        return;
      }

      var model = entity as SidebarItem;
      if (model == null)
      {
        return;
      }

      var vm = GetViewModel(model);
      if (vm == null)
      {
        return;
      }

      // Nodes inside a folder are left in that folder's Children; only root children are removed
      // here.
      _nodesMap.Remove(vm.Key);
      if (vm.Parent == this)
      {
        _children.Remove(vm);
      }
      vm.Dispose();
    }

    /// <summary>
    /// Builds the folders and groups again from the store.
    /// </summary>
    public void Refresh()
    {
      // Only user nodes are removed, so the two system entries stay in Children.
      foreach (var vm in _nodesMap.Values)
      {
        _children.Remove(vm);
        vm.Dispose();
      }
      _nodesMap.Clear();

      var models = AppServices.GetStorage().GetAllSidebarItems().ToList();
      SidebarSortHelper.SortByParents(models);
      foreach (var model in models)
      {
        CreateViewModelFor(model);
      }
    }

    public UserSidebarItemVM GetViewModel(SidebarItem model)
    {
      UserSidebarItemVM vm;
      // Returns null for a null model or a key with no node.
      return model != null && _nodesMap.TryGetValue(model.Key, out vm) ? vm : null;
    }

    void CreateViewModelFor(SidebarItem model)
    {
      var parentViewModel = GetViewModel(model.Parent) ?? (SidebarItemVM)this;

      UserSidebarItemVM viewModel;
      switch (model.Type)
      {
        case SidebarItemTypeEnum.Folder:
          viewModel = new FolderVM(model, parentViewModel, this);
          break;
        case SidebarItemTypeEnum.Group:
          viewModel = new GroupVM(model, parentViewModel, this);
          break;
        case SidebarItemTypeEnum.SmartGroup:
          viewModel = new SmartGroupVM(model, parentViewModel, this, model.SmartGroupFilter);
          break;
        default:
          // An unknown type aborts the constructor or Refresh partway, leaving the nodes built so
          // far in place.
          throw new ApplicationException(string.Format("Type {0} is not supported", model.Type));
      }

      _nodesMap[viewModel.Key] = viewModel;
      // A parent that is a group or smart group gets no child collection entry; the node is only
      // registered in the map.
      if (parentViewModel == this)
      {
        Children.Add(viewModel);
      }
      else if (parentViewModel is FolderVM)
      {
        ((FolderVM)parentViewModel).Children.Add(viewModel);
      }
    }

    public ObservableCollection<SidebarItemVM> Children
    {
      get { return _children; }
    }

    /// <summary>
    /// The Library header is a container only: not selectable, with no snippet list and a zero
    /// count.
    /// </summary>
    public override bool CanBeSelected
    {
      get { return false; }
    }

    public override ObservableCollection<SnippetVM> Snippets
    {
      get { return null; }
    }

    public override int SnippetsCount
    {
      get { return 0; }
    }

    public ICommand CreateFolderCommand
    {
      get { return _createFolderCommand; }
    }

    public ICommand CreateGroupCommand
    {
      get { return _createGroupCommand; }
    }

    public override void Dispose()
    {
      AppServices.GetStorage().Unsubscribe(new EntityAddedHandler(Storage_EntityAdded));
      AppServices.GetStorage().Unsubscribe(new EntityChangedHandler(Storage_EntityChanged));
      AppServices.GetStorage().Unsubscribe(new EntityRemovingHandler(Storage_EntityRemoving));
      // Disposes every user node but leaves _nodesMap and Children filled.
      foreach (var keyValuePair in _nodesMap)
      {
        keyValuePair.Value.Dispose();
      }
    }
  }
}
