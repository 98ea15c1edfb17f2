namespace Snippets.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;

  using global::Snippets.Storage;

  /// <summary>
  /// Base of every sidebar entry: its name, its state in the tree and the snippets it lists.
  /// </summary>
  public abstract class SidebarItemVM : INotifyPropertyChanged, IDisposable
  {
    private bool _isSelected;
    private SnippetsListFilter _filter;

    public event PropertyChangedEventHandler PropertyChanged;

    public abstract string Key { get; }

    public virtual string Name { get; set; }

    public virtual bool IsExpanded { get; set; }

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        _isSelected = value;
        OnPropertyChanged("IsSelected");
      }
    }

    public virtual bool CanBeSelected
    {
      get { return true; }
    }

    /// <summary>
    /// Null for entries that list no snippets.
    /// </summary>
    public virtual ObservableCollection<SnippetVM> Snippets
    {
      get { return _filter == null ? null : _filter.Snippets; }
    }

    public virtual int SnippetsCount
    {
      get { return _filter == null ? 0 : _filter.Snippets.Count; }
    }

    /// <summary>
    /// Makes Snippets the live list of the snippets from the source that the entry accepts; it is
    /// loaded when it is first asked for.
    /// </summary>
    internal void ListSnippets(Func<IEnumerable<Snippet>> source, Func<Snippet, bool> accepts)
    {
      _filter = new SnippetsListFilter(source, accepts, () => OnPropertyChanged("SnippetsCount"));
    }

    /// <summary>
    /// The text the tree shows: the name, with the count when there are snippets.
    /// </summary>
    public string TitleText
    {
      get { return SnippetsCount > 0 ? string.Format("{0} ({1})", Name, SnippetsCount) : Name; }
    }

    /// <summary>
    /// Every change also raises TitleText, which is made of the name and the count.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
        handler(this, new PropertyChangedEventArgs("TitleText"));
      }
    }

    public virtual void Dispose()
    {
      if (_filter != null)
      {
        _filter.Dispose();
      }
    }
  }
}
