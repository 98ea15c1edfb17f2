using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using Snippets.Storage;
using Snippets.ViewModels;
using Snippets.View;


/// <summary>
/// Moves the selected snippets to the trash by stamping DateRemoved; the rows are kept, so
/// RestoreSnippetsCommand can undo it.
/// </summary>
internal sealed class MoveSnippetsToTrashCommand : MainWindowCommandBase
{
  public MoveSnippetsToTrashCommand(MainWindowVM vm): base(vm) { }

  public override bool CanExecute(object param)
  {
    // Disabled while the trash node is selected, since those snippets are already trashed and
    // restoring is handled separately.
    return MainViewModel.SelectedSnippets.Count() > 0  &&  MainViewModel.Sidebar.SelectedNode is TrashElementVM == false;
  }

  public override void Execute(object param)
  {
    if (MainViewModel.SelectedSnippets.Any(e => e.IsLocked)) {
      CustomDialogWindow warningWindow = new CustomDialogWindow();
      warningWindow.SetIconResource(StringResources.GetString(-1183881171));
      warningWindow.Message = "These snippets are locked and they won't be trashed.";
      warningWindow.Title = "Complete locked snippets found";
      warningWindow.OverrideYesText(StringResources.GetString(-1183880749));
      bool? result = warningWindow.ShowDialog();
      // Closing the dialog yields null, which is treated like a refusal, so nothing is trashed.
      if (result==false  ||  result==null)
        return;
    }


    // Copied to a list first because saving can change the selection while the loop runs. Locked
    // snippets are left out, as the warning says.
    List<SnippetVM> snippets = MainViewModel.SelectedSnippets.Where(e => !e.IsLocked).ToList();
    foreach (SnippetVM svm in snippets) {
      Snippet snp = svm.Model;
      snp.DateRemoved = DateTime.Now;
      AppServices.GetStorage().Update(snp);
      // Records the new DateRemoved together with DateModified so the change is logged per
      // snippet.
      ActivityLogger.LogChange(AppServices.GetStorage(), snp.Key, "DateRemoved", snp.DateRemoved, snp.DateModified);
    }

    // selecting the next item in case someone deleted the currently selected snippets
    MainViewModel.ViewFeedback.MoveSelectionToNextSnippet();
  }
}
