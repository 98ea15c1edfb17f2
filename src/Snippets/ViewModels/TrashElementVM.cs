/*
 * Keeps a live list of snippet view models for the trash entry, covering every stored snippet
 * whose IsInTrash is set. The constructor subscribes to the storage add, change and removing
 * events, then seeds the list from all snippets. Each handler ignores non-Snippet entities and
 * re-tests the trash flag. A key set mirrors the collection so that membership checks never scan
 * view models. Dispose detaches the three handlers.
 */
namespace Snippets.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;

  using global::Snippets.Base;
  using global::Snippets.Storage;

  public class TrashElementVM : SystemSidebarItemVM
  {
    /// <summary>
    /// The key set and the view model collection must change together; AddSnippetToInternalSet and
    /// RemoveSnippetFromInternalSet are the only methods that write to them.
    /// </summary>
    private readonly HashSet<string> _lastFilteredKeys;
    private readonly ObservableCollection<SnippetVM> _lastFilteredViewModels;
    
    public TrashElementVM()
      : base(StringConsts.SystemSidebarItem_TrashKey)
    {
      _lastFilteredKeys = new HashSet<string>();
      _lastFilteredViewModels = new ObservableCollection<SnippetVM>();

      // подписываемся на события изменения данных
      AppServices.GetStorage().Subscribe(new EntityAddedHandler(Storage_EntityAdded));
      AppServices.GetStorage().Subscribe(new EntityChangedHandler(Storage_EntityChanged));
      AppServices.GetStorage().Subscribe(new EntityRemovingHandler(Storage_EntityRemoving));

      // заполняем начальное состояние
      foreach (var snippet in AppServices.GetStorage().GetAllSnippets().Where(IsSnippetAccepted))
      {
        // Seeding raises no SnippetsCount notification; only the event handlers below do.
        AddSnippetToInternalSet(snippet.Key, snippet);
      }
    }

    private void Storage_EntityAdded(Type entitytype, string entitykey, object entity)
    {
      if (entitytype != typeof(Snippet))
        return;

      var model = entity as Snippet;
      if (model == null)
        return;

      // если новый объект удовлетворяет условию фильтра, добавляем его во внутренний набор данных
      if (IsSnippetAccepted(model))
      {
        AddSnippetToInternalSet(model.Key, model);

        // уведомляем об изменившихся свойствах
        OnPropertyChanged("SnippetsCount");
      }
    }

    /// <summary>
    /// Three outcomes: a trashed snippet not yet held is added (count 0 to 1, for example); a held
    /// snippet no longer in trash is removed; anything else leaves the list unchanged.
    /// </summary>
    private void Storage_EntityChanged(Type entitytype, string entitykey, object entity)
    {
      if (entitytype == typeof(Snippet))
      {
        var model = entity as Snippet;
        if (model == null)
          return;

        if (IsSnippetAccepted(model))
        {
          if (!_lastFilteredKeys.Contains(model.Key))
          {
            AddSnippetToInternalSet(model.Key, model);
            OnPropertyChanged("SnippetsCount");
          }
        }
        else if (_lastFilteredKeys.Contains(model.Key))
        {
          RemoveSnippetFromInternalSet(model.Key);
          OnPropertyChanged("SnippetsCount");
        }
      }
    }

    /// <summary>
    /// IsInTrash is not re-tested here because the snippet is leaving storage entirely; the key set
    /// alone decides whether to drop it.
    /// </summary>
    private void Storage_EntityRemoving(Type entitytype, string entitykey, object entity)
    {
      if (entitytype != typeof(Snippet))
        return;

      var model = entity as Snippet;
      if (model == null)
        return;

      if (_lastFilteredKeys.Contains(model.Key))
      {
        RemoveSnippetFromInternalSet(model.Key);
        OnPropertyChanged("SnippetsCount");
      }
    }

    /// <summary>
    /// This single rule decides membership for the seed and for all three handlers alike.
    /// </summary>
    private bool IsSnippetAccepted(Snippet snippet)
    {
      return snippet.IsInTrash;
    }

    public override ObservableCollection<SnippetVM> Snippets
    {
      get { return _lastFilteredViewModels; }
    }

    /// <summary>
    /// The count is derived from the collection, so it stays correct as long as every write goes
    /// through the two internal-set methods.
    /// </summary>
    public override int SnippetsCount
    {
      get { return _lastFilteredViewModels.Count; }
    }

    private void AddSnippetToInternalSet(string snippetKey, Snippet model)
    {
      _lastFilteredKeys.Add(snippetKey);
      // View models are appended, so the list keeps storage enumeration order for the seed and
      // event arrival order afterwards.
      _lastFilteredViewModels.Add(SnippetVM.CreateFor(model));
    }

    private void RemoveSnippetFromInternalSet(string snippetKey)
    {
      _lastFilteredKeys.Remove(snippetKey);
      // Both callers check the key set first, so a view model with this Key is expected to be
      // present.
      var item = _lastFilteredViewModels.First(x => x.Key == snippetKey);
      if (item != null)
      {
        _lastFilteredViewModels.Remove(item);
      }
    }

    /// <summary>
    /// Each Unsubscribe call builds a new delegate over the same method, which equals the one
    /// subscribed in the constructor.
    /// </summary>
    public override void Dispose()
    {
      AppServices.GetStorage().Unsubscribe(new EntityAddedHandler(Storage_EntityAdded));
      AppServices.GetStorage().Unsubscribe(new EntityChangedHandler(Storage_EntityChanged));
      AppServices.GetStorage().Unsubscribe(new EntityRemovingHandler(Storage_EntityRemoving));
    }
  }
}
