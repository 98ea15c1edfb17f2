using Snippets.ViewModels;

/// <summary>
/// A command on the main window's view model: its selection and sidebar.
/// </summary>
internal abstract class MainWindowCommandBase : CommandBase
{
    protected MainWindowCommandBase(MainWindowVM mainViewModel)
    {
        MainViewModel = mainViewModel;
    }

    protected MainWindowVM MainViewModel { get; private set; }
}
