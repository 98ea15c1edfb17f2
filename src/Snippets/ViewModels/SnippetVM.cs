namespace Snippets.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;

  using global::Snippets.Storage;

  /// <summary>
  /// One snippet as the lists and the details panel show it. There is one view model per snippet
  /// key, so every list holds the same object and a selection made in one list is found in another.
  /// Each edit is saved and queued for sync at once.
  /// </summary>
  public class SnippetVM : INotifyPropertyChanged
  {
    private static readonly Dictionary<string, SnippetVM> s_ByKey = new Dictionary<string, SnippetVM>();

    private readonly Snippet _model;

    public event PropertyChangedEventHandler PropertyChanged;

    private SnippetVM(Snippet model)
    {
      _model = model;
    }

    /// <summary>
    /// A model loaded again (a new object under the same key) gets a new view model.
    /// </summary>
    public static SnippetVM CreateFor(Snippet model)
    {
      SnippetVM vm;
      if (!s_ByKey.TryGetValue(model.Key, out vm) || vm.Model != model)
      {
        vm = new SnippetVM(model);
        s_ByKey[model.Key] = vm;
      }
      return vm;
    }

    public Snippet Model
    {
      get { return _model; }
    }

    public string Key
    {
      get { return _model.Key; }
    }

    public bool IsLocked
    {
      get { return _model.IsLocked; }
    }

    public string ExportFileName
    {
      get { return _model.ExportFileName; }
    }

    /// <summary>
    /// True when the title or the code contains the keyword, in any case.
    /// </summary>
    public bool Matches(string keyword)
    {
      return Contains(_model.Name, keyword) || Contains(_model.SourceCode, keyword);
    }

    private static bool Contains(string text, string keyword)
    {
      return text != null && text.IndexOf(keyword ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0;
    }

    public bool Snippet_IsLocked
    {
      get { return _model.IsLocked; }
      set
      {
        _model.IsLocked = value;
        Save("Snippet_IsLocked", "IsLocked", value);
      }
    }

    public bool Snippet_IsStarred
    {
      get { return _model.IsStarred; }
      set
      {
        _model.IsStarred = value;
        Save("Snippet_IsStarred", "IsStarred", value);
      }
    }

    /// <summary>
    /// An empty or blank title is refused with a message the title box shows.
    /// </summary>
    public string Snippet_Title
    {
      get { return _model.Name; }
      set
      {
        if (string.IsNullOrWhiteSpace(value))
          throw new ArgumentException(Properties.Resources.Error_SnippetTitle_Empty);
        _model.Name = value;
        Save("Snippet_Title", "Name", value);
      }
    }

    public DateTime Snippet_DateAdded
    {
      get { return _model.DateAdded; }
    }

    public string Comment
    {
      get { return _model.Comment; }
      set
      {
        _model.Comment = value;
        Save("Comment", "Comment", value);
      }
    }

    public string RelatedUrl
    {
      get { return _model.RelatedUrl; }
      set
      {
        _model.RelatedUrl = value;
        Save("RelatedUrl", "RelatedUrl", value);
      }
    }

    public Highlight Highlight
    {
      get { return _model.Highlight; }
      set
      {
        _model.Highlight = value;
        Save("HighlightName", "Highlight", value == null ? null : value.Key);
      }
    }

    public string HighlightName
    {
      get { return _model.Highlight == null ? null : _model.Highlight.Name; }
    }

    public IEnumerable<Label> Labels
    {
      get { return _model.Labels; }
    }

    public string Code
    {
      get { return _model.SourceCode; }
      set
      {
        _model.SourceCode = value;
        Save("Code", "SourceCode", value);
        OnPropertyChanged("CodeLength");
      }
    }

    public int CodeLength
    {
      get { return _model.SourceCode == null ? 0 : _model.SourceCode.Length; }
    }

    public override string ToString()
    {
      return _model.Name;
    }

    /// <summary>
    /// The save stamps DateModified, which the queued edit carries.
    /// </summary>
    private void Save(string propertyName, string field, object value)
    {
      AppServices.GetStorage().Update(_model);
      ActivityLogger.LogChange(AppServices.GetStorage(), _model.Key, field, value, _model.DateModified);
      OnPropertyChanged(propertyName);
    }

    private void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
