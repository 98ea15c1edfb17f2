using Snippets.ViewModels;

/// <summary>
/// A command on the main window's view model: its selection and sidebar.
/// </summary>
internal abstract class CommandBase2 : CommandBase
{
    protected CommandBase2(MainWindowVM mainViewModel)
    {
        MainViewModel = mainViewModel;
    }

    protected MainWindowVM MainViewModel { get; private set; }
}
