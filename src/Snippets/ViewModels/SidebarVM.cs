/*
 * Builds the sidebar's roots and holds the entry the main window lists. The all-snippets and
 * favorites entries are made here and passed to the library root, and Dispose disposes them itself
 * along with each root.
 */
namespace Snippets.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;

  /// <summary>
  /// The sidebar tree: its four roots and the entry whose snippets the main window lists.
  /// </summary>
  public class SidebarVM : INotifyPropertyChanged, IDisposable
  {
    private readonly AllSnippetsElementVM _allSnippetsElement;
    private readonly FavoritesElementVM _favoritesElement;
    private readonly SidebarItemVM[] _roots;
    private SidebarItemVM _selectedNode;

    public event PropertyChangedEventHandler PropertyChanged;

    public SidebarVM()
    {
      _allSnippetsElement = new AllSnippetsElementVM();
      _favoritesElement = new FavoritesElementVM();
      LibraryElement = new LibraryElementVM(_allSnippetsElement, _favoritesElement);
      HighlightsElement = new HighlightsElementVM();
      LabelsElement = new LabelsElementVM();
      // Roots yields the entries in this order: library, highlights, labels, trash; the trash
      // entry has no property of its own.
      _roots = new SidebarItemVM[] { LibraryElement, HighlightsElement, LabelsElement, new TrashElementVM() };
    }

    public LibraryElementVM LibraryElement { get; private set; }

    public HighlightsElementVM HighlightsElement { get; private set; }

    public LabelsElementVM LabelsElement { get; private set; }

    public IEnumerable<SidebarItemVM> Roots
    {
      get { return _roots; }
    }

    /// <summary>
    /// Null while a root that lists no snippets is selected.
    /// </summary>
    public SidebarItemVM SelectedNode
    {
      get { return _selectedNode; }
      set
      {
        // Raises the change on every set, even when the same node is set again.
        _selectedNode = value;
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
          handler(this, new PropertyChangedEventArgs("SelectedNode"));
        }
      }
    }

    public void Dispose()
    {
      // These two are not in _roots, so they are disposed here on their own.
      _allSnippetsElement.Dispose();
      _favoritesElement.Dispose();
      foreach (SidebarItemVM root in _roots)
      {
        root.Dispose();
      }
    }
  }
}
