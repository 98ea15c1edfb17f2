namespace Snippets.ViewModels
{
  using global::Snippets.Storage;

  /// <summary>
  /// A user group: lists the snippets put into it that are not in the trash.
  /// </summary>
  public class GroupVM : UserSidebarItemVM
  {
    public GroupVM(SidebarItem model, SidebarItemVM parent, LibraryElementVM root)
      : base(model, parent, root)
    {
      ListSnippets(() => model.Snippets, s => s.Groups.Contains(Model) && !s.IsInTrash);
    }
  }
}
