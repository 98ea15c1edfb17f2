namespace Snippets.ViewModels
{
  using System.Windows.Input;

  using global::Snippets.Storage;

  /// <summary>
  /// A label under the Labels entry: lists the snippets that carry it.
  /// </summary>
  public class LabelVM : SidebarItemVM
  {
    private readonly Label _model;
    private readonly ICommand _renameCommand;
    private readonly ICommand _deleteCommand;

    public LabelVM(Label model)
    {
      _model = model;
      ListSnippets(() => AppServices.GetStorage().GetAllSnippets(), s => s.Labels.Contains(_model) && !s.IsInTrash);
      _renameCommand = new RenameLabelCommand(this);
      _deleteCommand = new DeleteLabelCommand(this);
    }

    public Label Model
    {
      get { return _model; }
    }

    public override string Key
    {
      get { return _model.Key; }
    }

    /// <summary>
    /// As with folders and groups, an empty or unchanged name is not saved.
    /// </summary>
    public override string Name
    {
      get { return _model.Name; }
      set
      {
        if (!string.IsNullOrEmpty(value) && value != _model.Name)
        {
          _model.Name = value;
          AppServices.GetStorage().Update(_model);
          ActivityLogger.LogChange(AppServices.GetStorage(), _model, "Name", value);
        }
        OnPropertyChanged("Name");
      }
    }

    public ICommand RenameCommand
    {
      get { return _renameCommand; }
    }

    public ICommand DeleteCommand
    {
      get { return _deleteCommand; }
    }
  }
}
