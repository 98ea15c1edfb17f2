/*
 * Always enabled; opens the manual update-check window as a modal dialog owned by the
 * application's main window.
 */
using Snippets.ViewModels;

sealed class OpenManualUpdatesCheckCommand : MainWindowCommandBase
{
    public OpenManualUpdatesCheckCommand(MainWindowVM vm)
        : base(vm)
    {
    }

    public override bool CanExecute(object parameter)
    {
        return true;
    }

    public override void Execute(object parameter)
    {
        var dialog = new Snippets.View.ManualUpdatesCheckWindow();
        dialog.Owner = System.Windows.Application.Current.MainWindow;
        dialog.ShowDialog();
    }
}
