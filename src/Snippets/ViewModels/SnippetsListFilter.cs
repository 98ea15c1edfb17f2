/*
 * Keeps a lazily built, filtered collection of snippet view models in step with storage. The first
 * read of Snippets subscribes to storage events and fills the list from the source. Each event
 * tests that snippet again and adds or removes its view model, calling the changed callback only
 * when the list changes.
 */
namespace Snippets.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;

  using global::Snippets.Storage;

  /// <summary>
  /// A live list of the snippets a sidebar entry accepts, kept up to date from the storage events.
  /// It is loaded when it is first asked for.
  /// </summary>
  internal sealed class SnippetsListFilter : IDisposable
  {
    private readonly Func<IEnumerable<Snippet>> _source;
    private readonly Func<Snippet, bool> _accepts;
    private readonly Action _changed;
    /// <summary>
    /// Null until the first read; Dispose takes null to mean nothing was subscribed.
    /// </summary>
    private ObservableCollection<SnippetVM> _snippets;

    public SnippetsListFilter(Func<IEnumerable<Snippet>> source, Func<Snippet, bool> accepts, Action changed)
    {
      _source = source;
      _accepts = accepts;
      _changed = changed;
    }

    public ObservableCollection<SnippetVM> Snippets
    {
      get
      {
        if (_snippets == null)
        {
          Load();
        }
        return _snippets;
      }
    }

    /// <summary>
    /// Subscribes before the first fill, as the other snippet lists do.
    /// </summary>
    private void Load()
    {
      _snippets = new ObservableCollection<SnippetVM>();
      AppServices.GetStorage().Subscribe(new EntityAddedHandler(Storage_EntityChanged));
      // Added and changed snippets share one handler, since both come down to testing the snippet
      // against the filter again.
      AppServices.GetStorage().Subscribe(new EntityChangedHandler(Storage_EntityChanged));
      AppServices.GetStorage().Subscribe(new EntityRemovingHandler(Storage_EntityRemoving));
      foreach (Snippet snippet in _source().Where(_accepts))
      {
        // CreateFor gives the shared view model for the key, so this list and the others hold the
        // same object.
        _snippets.Add(SnippetVM.CreateFor(snippet));
      }
    }

    private void Storage_EntityChanged(Type entitytype, string entitykey, object entity)
    {
      Snippet snippet = entity as Snippet;
      if (snippet != null)
      {
        Update(snippet, _accepts(snippet));
      }
    }

    private void Storage_EntityRemoving(Type entitytype, string entitykey, object entity)
    {
      Snippet snippet = entity as Snippet;
      if (snippet != null)
      {
        // A snippet being removed leaves the list whatever the filter says.
        Update(snippet, false);
      }
    }

    private void Update(Snippet snippet, bool accepted)
    {
      // The snippet is found by key. A listed snippet edited so it no longer matches is removed,
      // and an unlisted one that now matches is added; a listed match or an unlisted non-match
      // returns before _changed.
      SnippetVM listed = _snippets.FirstOrDefault(x => x.Key == snippet.Key);
      if (accepted && listed == null)
      {
        _snippets.Add(SnippetVM.CreateFor(snippet));
      }
      else if (!accepted && listed != null)
      {
        _snippets.Remove(listed);
      }
      else
      {
        return;
      }
      _changed();
    }

    public void Dispose()
    {
      // A list never loaded never subscribed, so there is nothing to undo.
      if (_snippets == null)
      {
        return;
      }
      AppServices.GetStorage().Unsubscribe(new EntityAddedHandler(Storage_EntityChanged));
      AppServices.GetStorage().Unsubscribe(new EntityChangedHandler(Storage_EntityChanged));
      AppServices.GetStorage().Unsubscribe(new EntityRemovingHandler(Storage_EntityRemoving));
    }
  }
}
