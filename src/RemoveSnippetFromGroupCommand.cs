/*
 * Removes each selected snippet from the group selected in the sidebar. It saves and logs each
 * snippet that was actually in the group, then saves the group itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Storage;
using Snippets.ViewModels;

internal sealed class RemoveSnippetFromGroupCommand : MainWindowCommandBase
{
    public RemoveSnippetFromGroupCommand(MainWindowVM viewModel)
        : base(viewModel)
    {
    }

    /// <summary>
    /// Enabled only when at least one snippet is selected and the sidebar's selected node is a
    /// GroupVM, which is the cast Execute makes.
    /// </summary>
    public override bool CanExecute(object parameter)
    {
        return MainViewModel.SelectedSnippets.Count() > 0 && MainViewModel.Sidebar.SelectedNode is GroupVM;
    }

    public override void Execute(object parameter)
    {
        SidebarItem group = ((GroupVM) MainViewModel.Sidebar.SelectedNode).Model;
        // The selection is copied into a list, so the loop walks a fixed snapshot rather than the
        // live selection.
        List<SnippetVM> selectedSnippets = MainViewModel.SelectedSnippets.ToList();

        if (group == null) return;

        Snippet snippet;
        foreach (SnippetVM snippetVM in selectedSnippets) {
            snippet = snippetVM.Model;

            // Snippets that are not in the group are skipped, so they are neither updated nor
            // logged.
            if (group.Snippets.Contains(snippet)) {
                group.Snippets.Remove(snippet);

                AppServices.GetStorage().Update(snippet);
                // The log records the keys of the snippet's Groups as read at this point, after
                // the removal from group.Snippets, together with its DateModified.
                ActivityLogger.LogChange(AppServices.GetStorage(), snippet.Key, FieldEditActionType.UpdateGroupsCollection, snippet.Groups.Select(item => item.Key).ToArray(),
                    snippet.DateModified);
            }
        }

        // The group itself is saved with Update once, after every snippet has been handled.
        AppServices.GetStorage().Update(group);
    }
}
