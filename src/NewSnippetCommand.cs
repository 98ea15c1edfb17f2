using System;
using System.Linq;
using Snippets.Storage;
using Snippets.ViewModels;

/// <summary>
/// Creates a snippet whose code is the parameter text (empty from the menu, a file's text when
/// files are dropped). A selected group takes the new snippet in; when the selected entry lists it,
/// it is selected and the code editor gets the focus.
/// </summary>
internal sealed class NewSnippetCommand : MainWindowCommandBase
{
    public NewSnippetCommand(MainWindowVM vm)
        : base(vm)
    {
    }

    public override bool CanExecute(object parameter)
    {
        return true;
    }

    public override void Execute(object parameter)
    {
        Snippet snippet = new Snippet();
        snippet.SourceCode = parameter as string ?? string.Empty;
        snippet.DateAdded = DateTime.Now;
        snippet.DateModified = snippet.DateAdded;
        snippet.Highlight = AppServices.GetStorage().GetDefaultHighlight();
        GroupVM group = MainViewModel.Sidebar.SelectedNode as GroupVM;
        if (group != null) {
            snippet.Groups.Add(group.Model);
        }
        AppServices.GetStorage().Add(snippet);
        ActivityLogger.LogChange(AppServices.GetStorage(), snippet);
        if (group != null) {
            ActivityLogger.LogChange(AppServices.GetStorage(), snippet.Key, FieldEditActionType.UpdateGroupsCollection, snippet.Groups.Select(item => item.Key).ToArray(), snippet.DateModified);
        }

        SnippetVM viewModel = SnippetVM.CreateFor(snippet);
        SidebarItemVM node = MainViewModel.Sidebar.SelectedNode;
        if (node != null && node.Snippets != null && node.Snippets.Contains(viewModel)) {
            MainViewModel.ViewFeedback.SelectSnippet(viewModel);
            MainViewModel.ViewFeedback.FocusCodeEditor();
        }
    }
}
