namespace Snippets.ViewModels
{
  using System.Collections.ObjectModel;

  using global::Snippets.Storage;

  /// <summary>
  /// A user folder: holds folders and groups, lists no snippets itself.
  /// </summary>
  public class FolderVM : UserSidebarItemVM
  {
    private readonly ObservableCollection<SidebarItemVM> _children = new ObservableCollection<SidebarItemVM>();

    public FolderVM(SidebarItem model, SidebarItemVM parent, LibraryElementVM root)
      : base(model, parent, root)
    {
    }

    public ObservableCollection<SidebarItemVM> Children
    {
      get { return _children; }
    }
  }
}
