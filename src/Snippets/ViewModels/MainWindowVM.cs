namespace Snippets.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Input;

  /// <summary>
  /// The main window's view model: the sidebar, the selection the window reports through
  /// IViewFeedback, the layout and the commands the window offers.
  /// </summary>
  public class MainWindowVM : INotifyPropertyChanged, IDisposable
  {
    private SnippetsViewEnum _snippetsView;
    private DetailedViewEnum _detailedView;

    public event PropertyChangedEventHandler PropertyChanged;

    public MainWindowVM(IViewFeedback viewFeedback)
    {
      ViewFeedback = viewFeedback;
      Sidebar = new SidebarVM();
      NewSnippetCommand = new NewSnippetCommand(this);
      AddLabelCommand = new AddLabelCommand(this);
      RemoveLabelCommand = new RemoveLabelCommand(this);
      RemoveFromGroupCommand = new RemoveSnippetFromGroupCommand(this);
      MoveToTrashCommand = new MoveSnippetsToTrashCommand(this);
      RestoreCommand = new RestoreSnippetsCommand(this);
      DeleteForGoodCommand = new DeleteSnippetsForGoodCommand(this);
      ApplicationExitCommand = new ApplicationExitCommand();
      ExportCommand = new ExportSnippetCommand(this);
      ShareCommand = new ShareSnippetCommand(this);
      AboutCommand = new ShowAboutCommand(this);
      UpdatesCheckCommand = new OpenManualUpdatesCheckCommand(this);
      RefreshCommand = new RefreshLibraryCommand(this);
      PreferencesCommand = new OpenPreferencesCommand();
    }

    public IViewFeedback ViewFeedback { get; private set; }

    public SidebarVM Sidebar { get; private set; }

    /// <summary>
    /// Empty when the window reports no selection.
    /// </summary>
    public IEnumerable<SnippetVM> SelectedSnippets
    {
      get { return ViewFeedback.SelectedSnippets() ?? Enumerable.Empty<SnippetVM>(); }
    }

    /// <summary>
    /// The first selected snippet; the details panel shows it.
    /// </summary>
    public SnippetVM SelectedSnippet
    {
      get { return SelectedSnippets.FirstOrDefault(); }
    }

    /// <summary>
    /// The window prepares its layout for the new view while the old one is still set.
    /// </summary>
    public SnippetsViewEnum SnippetsView
    {
      get { return _snippetsView; }
      set
      {
        if (value == SnippetsViewEnum.List)
          ViewFeedback.PrepareSnippetsListShow();
        else
          ViewFeedback.PrepareSnippetsTableShow();
        _snippetsView = value;
        OnPropertyChanged("SnippetsView");
      }
    }

    public DetailedViewEnum DetailedView
    {
      get { return _detailedView; }
      set
      {
        _detailedView = value;
        OnPropertyChanged("DetailedView");
      }
    }

    public ICommand NewSnippetCommand { get; private set; }

    public ICommand AddLabelCommand { get; private set; }

    public ICommand RemoveLabelCommand { get; private set; }

    public ICommand RemoveFromGroupCommand { get; private set; }

    /// <summary>
    /// Moves the selected snippets to the trash.
    /// </summary>
    public ICommand MoveToTrashCommand { get; private set; }

    public ICommand RestoreCommand { get; private set; }

    /// <summary>
    /// Deletes the selected snippets in the trash for good.
    /// </summary>
    public ICommand DeleteForGoodCommand { get; private set; }

    public ICommand ApplicationExitCommand { get; private set; }

    public ICommand ExportCommand { get; private set; }

    public ICommand ShareCommand { get; private set; }

    public ICommand AboutCommand { get; private set; }

    public ICommand UpdatesCheckCommand { get; private set; }

    public ICommand RefreshCommand { get; private set; }

    public ICommand PreferencesCommand { get; private set; }

    /// <summary>
    /// Called by the window when its table or list selection changes.
    /// </summary>
    public void RaiseSelectionChanged()
    {
      OnPropertyChanged("SelectedSnippets");
      OnPropertyChanged("SelectedSnippet");
      CommandManager.InvalidateRequerySuggested();
    }

    private void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    public void Dispose()
    {
      Sidebar.Dispose();
    }
  }
}
