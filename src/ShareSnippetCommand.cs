/*
 * Opens a modal share window for the selected snippet; the command is enabled only while a snippet
 * is selected and its code is non-empty.
 */
using Snippets.Storage;
using Snippets.ViewModels;
using Snippets.View;


internal sealed class ShareSnippetCommand : MainWindowCommandBase
{
  public ShareSnippetCommand(MainWindowVM vm) : base(vm) { }

  public override bool CanExecute(object param)
  {
    return MainViewModel.SelectedSnippet != null  &&  string.IsNullOrEmpty(MainViewModel.SelectedSnippet.Code) == false;
  }

  public override void Execute(object param)
  {
    SnippetShareWindow dialog = new SnippetShareWindow(MainViewModel.SelectedSnippet);
    dialog.ShowDialog();
  }
}
