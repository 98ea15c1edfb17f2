/*
 * Keeps a live list of snippet view models, drawn from the whole storage, for one sidebar group.
 * The constructor subscribes to the storage add, change and removing events and then builds the
 * list with one full pass. Each handler tests a single snippet and adds or drops it, keeping a key
 * set and the view-model collection in step. Setting Filter reruns the full pass, and Dispose
 * unsubscribes the same three handlers before the base class disposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Storage;
using System.Collections.ObjectModel;

namespace Snippets.ViewModels
{
    /// <summary>
    /// ViewModel for smart group. Smart group shows snippets matching
    /// specified filter in the whole library.
    /// </summary>
    public sealed class SmartGroupVM : UserSidebarItemVM
    {
        private string _filter;
        /// <summary>
        /// Mirrors the keys of the snippets in the view-model collection, giving quick membership
        /// tests so that handlers add only absent snippets and remove only present ones.
        /// </summary>
        private readonly HashSet<string> _lastFilteredKeys;
        private readonly ObservableCollection<SnippetVM> _lastFilteredViewModels;
        /// <summary>
        /// Creates view model and loads data.
        /// </summary>
        public SmartGroupVM(SidebarItem model, SidebarItemVM parent, LibraryElementVM root, string filter)
            : base(model, parent, root)
        {
            _filter = filter;
            _lastFilteredKeys = new HashSet<string>();
            _lastFilteredViewModels = new ObservableCollection<SnippetVM>();

            // Dispose later builds delegates from the same methods on the same instance to pass to
            // Unsubscribe.
            AppServices.GetStorage().Subscribe(new EntityAddedHandler(Storage_EntityAdded));
            AppServices.GetStorage().Subscribe(new EntityChangedHandler(Storage_EntityChanged));
            AppServices.GetStorage().Subscribe(new EntityRemovingHandler(Storage_EntityRemoving));

            // Fills the list once with the snippets that already exist; after this, the three
            // handlers keep it current.
            RefilterAll();
        }

        private void Storage_EntityAdded(Type entitytype, string entitykey, object entity)
        {
            if (entitytype != typeof(Snippet))
                return;
            var snippet = entity as Snippet;
            if (snippet == null)
                return;
            
            // The match test alone decides whether the snippet is added here; the key set is not
            // consulted.
            if (IsSnippetMatches(snippet))
            {
                AddSnippetToInternalSet(snippet.Key, snippet);
                OnPropertyChanged("SnippetsCount");
            }
        }

        private void Storage_EntityChanged(Type entitytype, string entitykey, object entity)
        {
            if (entitytype == typeof(Snippet))
            {
                var snippet = entity as Snippet;
                if (snippet == null)
                    return;
                
                if (IsSnippetMatches(snippet))
                {
                    // For example, a snippet restored from the trash now matches but is absent
                    // from the set, so a view model is created for it and SnippetsCount is raised.
                    if (!_lastFilteredKeys.Contains(snippet.Key))
                    {
                        AddSnippetToInternalSet(snippet.Key, snippet);
                        OnPropertyChanged("SnippetsCount");
                    }
                }
                else
                {
                    if (_lastFilteredKeys.Contains(snippet.Key))
                    {
                        RemoveSnippetFromInternalSet(snippet.Key);
                        OnPropertyChanged("SnippetsCount");
                    }
                }
            }
        }

        private void Storage_EntityRemoving(Type entitytype, string entitykey, object entity)
        {
            if (entitytype != typeof(Snippet))
                return;
            var snippet = entity as Snippet;
            if (snippet == null)
                return;

            // Removal depends only on membership in the set, not on the match test, because a
            // snippet that is leaving should go whether or not it still matches.
            if (_lastFilteredKeys.Contains(snippet.Key))
            {
                RemoveSnippetFromInternalSet(snippet.Key);
                OnPropertyChanged("SnippetsCount");
            }
        }

        /// <summary>
        /// Gets or sets filtering string.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                // The field is stored before RefilterAll runs, so the pass works against the new
                // value.
                _filter = value;
                OnPropertyChanged("Filter");
                RefilterAll();
            }
        }

        /// <summary>
        /// Gets collection of snippets in this sidebar item.
        /// </summary>
        public override ObservableCollection<SnippetVM> Snippets
        {
            // Returns the same collection instance every time, so bound views see additions and
            // removals in place.
            get { return _lastFilteredViewModels; }
        }

        /// <summary>
        /// Gets count of snippets in this sidebar item.
        /// </summary>
        public override int SnippetsCount
        {
            get { return _lastFilteredViewModels.Count; }
        }

        /// <summary>
        /// This method requeries all storage items and builds complete set of
        /// snippets with current filter.
        /// </summary>
        private void RefilterAll()
        {
            // Only differences are applied: matching snippets that are already present keep their
            // existing view models.
            foreach (var snippet in AppServices.GetStorage().GetAllSnippets())
            {
                if (IsSnippetMatches(snippet))
                {
                    if (!_lastFilteredKeys.Contains(snippet.Key))
                    {
                        AddSnippetToInternalSet(snippet.Key, snippet);
                    }
                }
                else
                {
                    if (_lastFilteredKeys.Contains(snippet.Key))
                    {
                        RemoveSnippetFromInternalSet(snippet.Key);
                    }
                }
            }
            // Raised once after the whole pass rather than once per snippet.
            OnPropertyChanged("SnippetsCount");
        }

        /// <summary>
        /// Is snippet matching current filter?
        /// </summary>
        private static bool IsSnippetMatches(Snippet snippet)
        {
            // A snippet matches when it is not in the trash; one with IsInTrash true is excluded.
            return !snippet.IsInTrash;
        }

        private void AddSnippetToInternalSet(string snippetKey, Snippet model)
        {
            _lastFilteredKeys.Add(snippetKey);
            _lastFilteredViewModels.Add(SnippetVM.CreateFor(model));
        }

        private void RemoveSnippetFromInternalSet(string snippetKey)
        {
            _lastFilteredKeys.Remove(snippetKey);
            // Looks up the view model by Key, relying on every key in the set having exactly one
            // view model in the collection.
            var vm = _lastFilteredViewModels.First(x => x.Key == snippetKey);
            if (vm != null)
            {
                _lastFilteredViewModels.Remove(vm);
            }
        }

        public override void Dispose()
        {
            // Each call builds a new delegate over the same method and instance as the one passed
            // to Subscribe in the constructor.
            AppServices.GetStorage().Unsubscribe(new EntityAddedHandler(Storage_EntityAdded));
            AppServices.GetStorage().Unsubscribe(new EntityChangedHandler(Storage_EntityChanged));
            AppServices.GetStorage().Unsubscribe(new EntityRemovingHandler(Storage_EntityRemoving));
            base.Dispose();
        }
    }
}
