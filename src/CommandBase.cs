using System;
using System.Windows.Input;

/// <summary>
/// Base of the program's commands. CanExecuteChanged follows the command manager, so menus and
/// buttons ask again whenever WPF re-queries its commands.
/// </summary>
internal abstract class CommandBase : ICommand
{
    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public abstract bool CanExecute(object parameter);

    public abstract void Execute(object parameter);
}
