/*
 * Exports the selected snippet to a file the user picks in a save dialog, which suggests the
 * snippet's export file name.
 */
using Snippets;
using Snippets.Storage;
using Snippets.ViewModels;
using System.Windows.Controls;

sealed class ExportSnippetCommand : MainWindowCommandBase
{
	public ExportSnippetCommand(MainWindowVM vm)
		: base(vm)
	{
	}

	public override bool CanExecute(object parameter)
	{
		return MainViewModel.SelectedSnippet != null;
	}

	public override void Execute(object parameter)
	{
		try
		{
			var file = FileDialogService.Instance.AskSaveFileName(MainViewModel.SelectedSnippet.ExportFileName);
			if (string.IsNullOrEmpty(file)) return; // user clicked cancel

			SnippetExporter.ExportSnippet(MainViewModel.SelectedSnippet.Model, file);
		}
		catch(System.Exception ex)
		{
			// Any failure, including one from the save dialog, is logged and shown in an error
			// dialog instead of propagating.
			Logger.Log(Localization.ExceptionMessages.EXPORTING_FAILED, ex);
			var dlg = new Snippets.View.CustomDialogWindow();
			dlg.Title = Localization.Dialogs.GENERIC_ERROR;
			dlg.Message = Localization.Dialogs.EXPORTING_FAILED;
			dlg.ShowDialog();
		}
	}
}
