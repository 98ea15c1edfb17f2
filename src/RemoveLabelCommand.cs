/*
 * Removes a label, passed as the command parameter, from the selected snippet, saves the snippet
 * and logs the label keys it has left. It can run only while a snippet is selected.
 */
using System.Linq;
using Snippets.Storage;
using Snippets.ViewModels;

internal sealed class RemoveLabelCommand : MainWindowCommandBase
{
    public RemoveLabelCommand(MainWindowVM viewModel)
        : base(viewModel)
    {
    }

    public override bool CanExecute(object parameter)
    {
        return MainViewModel.SelectedSnippet != null && parameter is Label;
    }

    public override void Execute(object parameter)
    {
        Snippet snippet = MainViewModel.SelectedSnippet.Model;
        Label label = parameter as Label;

        // A label the snippet does not carry changes nothing, and nothing is saved or logged.
        if (label != null && snippet.Labels.Contains(label)) {
            snippet.Labels.Remove(label);

            AppServices.GetStorage().Update(snippet);
            ActivityLogger.LogChange(AppServices.GetStorage(), snippet.Key, StringResources.GetString(-1183880259), snippet.Labels.Select(item => item.Key).ToArray(), snippet.DateModified);
        }
    }
}
