namespace Snippets.ViewModels
{

  /// <summary>
  /// The starred snippets that are not in the trash.
  /// </summary>
  public class FavoritesElementVM : SystemSidebarItemVM
  {
    public FavoritesElementVM()
      : base("Favorites")
    {
      ListSnippets(() => AppServices.GetStorage().GetAllSnippets(), s => s.IsStarred && !s.IsInTrash);
    }
  }
}
