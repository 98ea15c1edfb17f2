namespace Snippets.ViewModels
{
  using System.Windows.Input;

  using global::Snippets.Storage;

  /// <summary>
  /// A highlight (language) under the Highlights entry: lists the snippets written in it.
  /// </summary>
  public class HighlightVM : SidebarItemVM
  {
    private readonly Highlight _model;
    private readonly ICommand _hideCommand;

    public HighlightVM(Highlight model)
    {
      _model = model;
      ListSnippets(() => AppServices.GetStorage().GetAllSnippets(), s => s.Highlight == _model && !s.IsInTrash);
      _hideCommand = new HideHighlightCommand(this);
    }

    public Highlight Model
    {
      get { return _model; }
    }

    public override string Key
    {
      get { return _model.Key; }
    }

    public override string Name
    {
      get { return _model.Name; }
    }

    /// <summary>
    /// Hiding is saved and queued for sync; the Highlights entry then drops this item.
    /// </summary>
    public bool IsHidden
    {
      get { return _model.IsHidden; }
      set
      {
        _model.IsHidden = value;
        AppServices.GetStorage().Update(_model);
        ActivityLogger.LogHighlightChange(AppServices.GetStorage(), _model.Key, "IsHidden", value);
        OnPropertyChanged("IsHidden");
      }
    }

    public ICommand HideCommand
    {
      get { return _hideCommand; }
    }
  }
}
