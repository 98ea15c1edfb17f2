/*
 * Keeps the Highlights sidebar entry in step with storage. It builds one HighlightVM per highlight
 * that is not hidden, then listens for entity changes and adds or removes children as a
 * highlight's IsHidden flag flips. Dispose unsubscribes and disposes every child.
 */
namespace Snippets.ViewModels
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;

  using global::Snippets.Storage;

  /// <summary>
  /// The Highlights entry: one child per highlight that is not hidden. A highlight hidden or shown
  /// again leaves or rejoins the list.
  /// </summary>
  public class HighlightsElementVM : SystemSidebarItemVM
  {
    private readonly ObservableCollection<SidebarItemVM> _children = new ObservableCollection<SidebarItemVM>();

    public HighlightsElementVM()
      : base("Highlights")
    {
      // The subscription comes first, so a change raised while the list is being built is not
      // missed.
      AppServices.GetStorage().Subscribe(new EntityChangedHandler(Storage_EntityChanged));
      foreach (Highlight highlight in AppServices.GetStorage().GetAllHighlights().Where(h => !h.IsHidden).ToList())
      {
        _children.Add(new HighlightVM(highlight));
      }
    }

    private void Storage_EntityChanged(Type entitytype, string entitykey, object entity)
    {
      Highlight highlight = entity as Highlight;
      if (highlight == null)
        return;

      // Children are matched by key, so the changed entity need not be the same instance this VM
      // holds.
      SidebarItemVM listed = _children.FirstOrDefault(x => x.Key == entitykey);
      if (highlight.IsHidden && listed != null)
      {
        _children.Remove(listed);
        // A removed child is disposed as soon as it leaves the list.
        listed.Dispose();
      }
      else if (!highlight.IsHidden && listed == null)
      {
        _children.Add(new HighlightVM(highlight));
      }
    }

    public ObservableCollection<SidebarItemVM> Children
    {
      get { return _children; }
    }

    public override void Dispose()
    {
      // A new delegate removes the subscription, because delegates that wrap the same target and
      // method compare equal.
      AppServices.GetStorage().Unsubscribe(new EntityChangedHandler(Storage_EntityChanged));
      foreach (SidebarItemVM child in _children)
      {
        child.Dispose();
      }
    }
  }
}
