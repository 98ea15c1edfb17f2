/*
 * Shuts down the running WPF application; CanExecute accepts any parameter, so the command is
 * never disabled.
 */
using System.Windows;

/// <summary>
/// Ends the program.
/// </summary>
internal sealed class ApplicationExitCommand : CommandBase
{
    public override bool CanExecute(object parameter)
    {
        return true;
    }

    public override void Execute(object parameter)
    {
        Application.Current.Shutdown();
    }
}
