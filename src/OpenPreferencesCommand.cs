using Snippets.View;
using Snippets.ViewModels;

/// <summary>
/// Opens the preferences window with the current settings.
/// </summary>
internal sealed class OpenPreferencesCommand : CommandBase
{
    public override bool CanExecute(object parameter)
    {
        return true;
    }

    public override void Execute(object parameter)
    {
        var window = new PreferencesWindow();
        window.DataContext = new PreferencesWindowVM();
        window.ShowDialog();
    }
}
