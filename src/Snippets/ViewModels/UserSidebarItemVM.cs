/*
 * Wraps a stored SidebarItem for user-created sidebar entries, exposing its key, name, expansion
 * flag, index and type, a settable parent and a fixed library root. It also provides create,
 * rename and delete commands bound to the item. Setting Name or IsExpanded writes the model back
 * through storage Update. A storage change event for the same key re-raises the name, parent,
 * index, expansion and count notifications, so views refresh after edits made elsewhere.
 */
namespace Snippets.ViewModels
{
  using System;
  using System.Windows.Input;

  using global::Snippets.Storage;

  public abstract class UserSidebarItemVM : SidebarItemVM
  {
    private readonly ICommand _createFolderCommand;
    private readonly ICommand _createGroupCommand;
    private readonly ICommand _renameCommand;
    private readonly ICommand _deleteCommand;

    private readonly SidebarItem _model;
    private SidebarItemVM _parent;
    private readonly LibraryElementVM _root;

    /// <summary>
    /// The model must be non-null; parent and root are stored unchecked and may be null.
    /// </summary>
    protected UserSidebarItemVM(SidebarItem model, SidebarItemVM parent, LibraryElementVM root)
    {
      if (model == null)
        throw new ArgumentNullException("model");

      _model = model;
      _parent = parent;
      _root = root;

      // Inside this class the bare names CreateFolderCommand and CreateGroupCommand resolve to the
      // properties below, so global:: is needed to reach the command types.
      _createFolderCommand = new global::CreateFolderCommand(this);
      _createGroupCommand = new global::CreateGroupCommand(this);
      _renameCommand = new RenameSidebarItemCommand(this);
      _deleteCommand = new DeleteSidebarItemCommand(this);

      // Released in Dispose.
      AppServices.GetStorage().Subscribe(new EntityChangedHandler(Storage_EntityChanged));
    }

    private void Storage_EntityChanged(Type entitytype, string entitykey, object entity)
    {
      if (entitytype != typeof(SidebarItem))
        return;

      var model = entity as SidebarItem;
      if (model == null)
        return;

      // Matching is by key, not by reference, so a change reported through a different SidebarItem
      // instance with the same key still refreshes this item.
      if (Model.Key != entitykey)
        return;

      OnPropertyChanged("Name");
      OnPropertyChanged("Parent");
      OnPropertyChanged("Index");
      OnPropertyChanged("IsExpanded");
      OnPropertyChanged("SnippetsCount");
    }

    public SidebarItem Model
    {
      get { return _model; }
    }

    public SidebarItemVM Parent
    {
      get { return _parent; }
      set
      {
        _parent = value;
        OnPropertyChanged("Parent");
      }
    }

    public LibraryElementVM LibraryElement
    {
      get { return _root; }
    }

    public SidebarItemTypeEnum Type
    {
      get { return this.Model.Type; }
    }
    
    public override string Key
    {
      get { return Model.Key; }
    }

    public override string Name
    {
      get { return Model.Name; }
      set
      {
        // Null, empty or unchanged names are not stored, but Name is still raised below, so a
        // binding that typed an empty name reads the old name back.
        if (!string.IsNullOrEmpty(value) && value != Model.Name)
        {
          Model.Name = value;
          AppServices.GetStorage().Update(Model);

          // The change is logged after Update, using the name as now stored.
          ActivityLogger.LogSidebarItemChange(AppServices.GetStorage(), Model.Key, "Name", Model.Name);
        }
        OnPropertyChanged("Name");
      }
    }

    public override bool IsExpanded
    {
      get { return this.Model.IsExpanded; }
      set 
      {
        // Every assignment is written to storage, even when the value is unchanged.
        this.Model.IsExpanded = value;
        AppServices.GetStorage().Update(Model);
        OnPropertyChanged("IsExpanded");
      }
    }

    public long Index
    {
      get { return Model.Index; }
    }

    public ICommand CreateFolderCommand
    {
      get { return _createFolderCommand; }
    }

    public ICommand CreateGroupCommand
    {
      get { return _createGroupCommand; }
    }

    public ICommand RenameCommand
    {
      get { return _renameCommand; }
    }
    
    public ICommand DeleteCommand
    {
      get { return _deleteCommand; }
    }

    public override void Dispose()
    {
      // The new delegate equals the one subscribed in the constructor, so the handler is detached
      // before the base cleanup runs.
      AppServices.GetStorage().Unsubscribe(new EntityChangedHandler(Storage_EntityChanged));
      base.Dispose();
    }
  }
}
