/*
 * Permanently removes the selected snippets, after a confirmation dialog, while the trash node is
 * selected. Each snippet is detached from every group it belongs to, and each group is saved. The
 * snippet is then saved, its group change is logged, and it is deleted and the deletion logged.
 * Finally the selection moves to the next snippet.
 */
using Snippets;
using Snippets.Base;
using Snippets.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Snippets.View;
using Snippets.ViewModels;
using System.Windows.Controls;

sealed class DeleteSnippetsForGoodCommand : MainWindowCommandBase
{
    public DeleteSnippetsForGoodCommand(MainWindowVM vm)
        : base(vm)
    {
    }

    public override bool CanExecute(object parameter)
    {
        // Enabled only when at least one snippet is selected and the sidebar selection is the
        // trash node.
        return MainViewModel.SelectedSnippets.Count() > 0 && MainViewModel.Sidebar.SelectedNode is TrashElementVM;
    }

    public override void Execute(object parameter)
    {
        var dlg = new CustomDialogWindow();
        dlg.OverrideYesText(Localization.CustomDialogs.DELETE);
        dlg.OverrideNoText(Localization.CustomDialogs.NOT_DELETE);
        dlg.Title = Localization.Dialogs.GENERIC_WARNING;
        // THOSE_SNIPPETS is inserted only for two or more selected snippets; a single snippet
        // formats the message with an empty string.
        dlg.Message = string.Format(Localization.Dialogs.ARE_YOU_SURE_DELETE_SNIPPETS, MainViewModel.SelectedSnippets.Count() > 1 ? StringConsts.THOSE_SNIPPETS : string.Empty);
        var isOk = dlg.ShowDialog();

        // Continues only when the dialog returned true; false, or null when it was closed without
        // a choice, cancels.
        if (!isOk.GetValueOrDefault() || !isOk.HasValue)
        {
            return;
        }

        var snippets = MainViewModel.SelectedSnippets.ToList();
        foreach (SnippetVM s in snippets)
        {
            var snippet = s.Model;
            // Walks a copy so the list being iterated stays fixed while group membership is
            // edited.
            var snippetCopyGroups = new List<SidebarItem>(snippet.Groups);
            foreach (var group in snippetCopyGroups)
            {
                group.Snippets.Remove(snippet);
                AppServices.GetStorage().Update(group);
            }
            AppServices.GetStorage().Update(snippet);

            // Logged after detaching, so the recorded keys are the groups still on the snippet,
            // and before Delete removes it.
            ActivityLogger.LogChange(
                AppServices.GetStorage(),
                snippet.Key,
                FieldEditActionType.UpdateGroupsCollection,
                snippet.Groups.Select(g => g.Key).ToArray(),
                snippet.DateModified);

            AppServices.GetStorage().Delete(snippet);

            ActivityLogger.LogSnippetDeletion(AppServices.GetStorage(), snippet.Key);
        }

        MainViewModel.ViewFeedback.MoveSelectionToNextSnippet();
    }
}
