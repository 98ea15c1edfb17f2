/*
 * Keeps one label entry per stored label. The constructor subscribes to storage additions and
 * removals, then builds a LabelVM for each existing label. Dispose unsubscribes and disposes every
 * child.
 */
namespace Snippets.ViewModels
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;

  using global::Snippets.Storage;

  /// <summary>
  /// The Labels entry: one child per stored label, following labels added and deleted.
  /// </summary>
  public class LabelsElementVM : SystemSidebarItemVM
  {
    private readonly ObservableCollection<SidebarItemVM> _children = new ObservableCollection<SidebarItemVM>();

    public LabelsElementVM()
      : base("Labels")
    {
      AppServices.GetStorage().Subscribe(new EntityAddedHandler(Storage_EntityAdded));
      AppServices.GetStorage().Subscribe(new EntityRemovingHandler(Storage_EntityRemoving));
      // ToList copies the labels first, so the loop walks a fixed list.
      foreach (Label label in AppServices.GetStorage().GetAllLabels().ToList())
      {
        _children.Add(new LabelVM(label));
      }
    }

    private void Storage_EntityAdded(Type entitytype, string entitykey, object entity)
    {
      Label label = entity as Label;
      if (label != null)
      {
        _children.Add(new LabelVM(label));
      }
    }

    private void Storage_EntityRemoving(Type entitytype, string entitykey, object entity)
    {
      // The type check skips removals of other entities. The child is then found by the event's
      // key, and a key with no listed child does nothing.
      SidebarItemVM listed = entity is Label ? _children.FirstOrDefault(x => x.Key == entitykey) : null;
      if (listed != null)
      {
        _children.Remove(listed);
        // Disposing the removed child lets its snippet list drop any storage subscriptions it
        // made.
        listed.Dispose();
      }
    }

    public ObservableCollection<SidebarItemVM> Children
    {
      get { return _children; }
    }

    public override void Dispose()
    {
      // These are new delegate objects, but they equal the subscribed ones because they name the
      // same method on the same instance.
      AppServices.GetStorage().Unsubscribe(new EntityAddedHandler(Storage_EntityAdded));
      AppServices.GetStorage().Unsubscribe(new EntityRemovingHandler(Storage_EntityRemoving));
      foreach (SidebarItemVM child in _children)
      {
        child.Dispose();
      }
    }
  }
}
