/*
 * Opens the about window modally, blocking until it closes; the command parameter is ignored.
 */
using Snippets.View;
using Snippets.ViewModels;

internal sealed class ShowAboutCommand : MainWindowCommandBase
{
  public ShowAboutCommand(MainWindowVM vm) : base(vm) { }

  public override bool CanExecute(object param)
  {
    return true; // always enabled
  }

  public override void Execute(object param)
  {
    // create and show the window
    AboutWindow dialog = new AboutWindow();
    dialog.ShowDialog();
  }
}
