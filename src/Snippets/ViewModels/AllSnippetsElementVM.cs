using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Snippets.Storage;

namespace Snippets.ViewModels
{
	/// <summary>
	/// Root ViewModel for all snippets in library.
	/// </summary>
	public class AllSnippetsElementVM : SystemSidebarItemVM
	{
		#region Private Fields

		/// <summary>
		/// Already filtered snippets keys.
		/// </summary>
		private readonly HashSet<string> _lastFilteredKeys;

		// ! NOTE !
		// ObservableCollection uses IndexOf method 
		// which is slower than use of HashSet.Contains
		// to find if item exists in collection.
		// So, please, keep two collections in sync!

		/// <summary>
		/// Already filtered snippet view models.
		/// </summary>
		private readonly ObservableCollection<SnippetVM> _lastFilteredViewModels;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public AllSnippetsElementVM()
			: base("All Snippets")
		{
			_lastFilteredKeys = new HashSet<string>();
			_lastFilteredViewModels = new ObservableCollection<SnippetVM>();

			// These subscriptions keep the storage holding a reference to this object until
			// Dispose removes them.
			AppServices.GetStorage().Subscribe(new EntityAddedHandler(Storage_EntityAdded));
			AppServices.GetStorage().Subscribe(new EntityChangedHandler(Storage_EntityChanged));
			AppServices.GetStorage().Subscribe(new EntityRemovingHandler(Storage_EntityRemoving));

			// Snippets already stored are loaded after subscribing, so changes that arrive during
			// the load go through the handlers.
			foreach (Snippet snippet in AppServices.GetStorage().GetAllSnippets().Where(IsSnippetAccepted))
			{
				AddSnippetToInternalSet(snippet.Key, snippet);
			}
		}

		private void Storage_EntityAdded(Type entitytype, string entitykey, object entity)
		{
			if (entitytype != typeof(Snippet))
			{
				return;
			}

			var snippet = entity as Snippet;

			if (snippet == null)
			{
				return;  // Should never happen
			}

			if (IsSnippetAccepted(snippet))
			{
				AddSnippetToInternalSet(snippet.Key, snippet);
				// Title text is raised only when the set actually changes.
				OnPropertyChanged("TitleText");
			}
		}

		private void Storage_EntityChanged(Type entitytype, string entitykey, object entity)
		{
			if (entitytype == typeof(Snippet))
			{
				var snippet = entity as Snippet;

				if (snippet == null)
				{
					return;  // Should never happen
				}

				if (IsSnippetAccepted(snippet))
				{
					// The key check stops a changed snippet that is already listed from being
					// added a second time.
					if (!_lastFilteredKeys.Contains(snippet.Key))
					{
						AddSnippetToInternalSet(snippet.Key, snippet);
						OnPropertyChanged("TitleText");
					}
				}
				else
				{
					// No longer matching or snippet deleted
					if (_lastFilteredKeys.Contains(snippet.Key))
					{
						RemoveSnippetFromInternalSet(snippet.Key);
						OnPropertyChanged("TitleText");
					}
				}
			}
		}

		/// <summary>
		/// Removal happens on the Removing event, while the entity is still available.
		/// </summary>
		private void Storage_EntityRemoving(Type entitytype, string entitykey, object entity)
		{
			if (entitytype != typeof(Snippet))
			{
				return;
			}

			var snippet = entity as Snippet;

			if (snippet == null)
			{
				return;  // Should never happen
			}

			if (_lastFilteredKeys.Contains(snippet.Key))
			{
				RemoveSnippetFromInternalSet(snippet.Key);
				OnPropertyChanged("TitleText");
			}
		}

		private bool IsSnippetAccepted(Snippet snippet)
		{
			return !snippet.IsInTrash;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// View models of all snippets which are not in trash.
		/// </summary>
		public override ObservableCollection<SnippetVM> Snippets
		{
			get { return _lastFilteredViewModels; }
		}

		/// <summary>
		/// Snippet count.
		/// </summary>
		public override int SnippetsCount
		{
			get { return _lastFilteredViewModels.Count; }
		}

		/// <summary>
		/// Get's arbitrary element index 
		/// for the sake of element sorting or grouping.
		/// </summary>
		public long Index
		{
			// A fixed -2 orders this entry ahead of any element with a larger index when sorting.
			get { return -2; }
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Add snippet to quick set.
		/// </summary>
		private void AddSnippetToInternalSet(string snippetKey, Snippet model)
		{
			// The key set and the view model list must always change together; Contains checks use
			// only the keys.
			_lastFilteredKeys.Add(snippetKey);
			_lastFilteredViewModels.Add(SnippetVM.CreateFor(model));
		}

		/// <summary>
		/// Remove snippet from quick set.
		/// </summary>
		private void RemoveSnippetFromInternalSet(string snippetKey)
		{
			// Remove old item
			_lastFilteredKeys.Remove(snippetKey);
			// First throws if no view model has the key, so the key set and the list must stay in
			// sync.
			SnippetVM removed = _lastFilteredViewModels.First(vm => vm.Key == snippetKey);
			if (removed != null)
			{
				_lastFilteredViewModels.Remove(removed);
			}
		}

		#endregion

		#region Disposing

		/// <summary>
		/// Disconnect from storage events.
		/// </summary>
		public override void Dispose()
		{
			// Each new delegate is equal to the one added in the constructor because it wraps the
			// same target and method, so unsubscribing works.
			AppServices.GetStorage().Unsubscribe(new EntityAddedHandler(Storage_EntityAdded));
			AppServices.GetStorage().Unsubscribe(new EntityChangedHandler(Storage_EntityChanged));
			AppServices.GetStorage().Unsubscribe(new EntityRemovingHandler(Storage_EntityRemoving));
		}

		#endregion
	}
}
