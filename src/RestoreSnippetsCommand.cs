using System;
using System.Linq;
using System.Collections.Generic;
using Snippets.Storage;
using Snippets.ViewModels;
using Snippets.View;


// un delete snippet command
internal sealed class RestoreSnippetsCommand : MainWindowCommandBase
{
  public RestoreSnippetsCommand(MainWindowVM vm) : base(vm) { }

  public override bool CanExecute(object param)
  {
    // Enabled only while the trash node is selected, the reverse of the move-to-trash condition.
    return MainViewModel.SelectedSnippets.Count() > 0  &&  MainViewModel.Sidebar.SelectedNode is TrashElementVM;
  }

  public override void Execute(object param)
  {
    List<SnippetVM> snippets = MainViewModel.SelectedSnippets.ToList();
    foreach (SnippetVM svm in snippets) {
      Snippet snp = svm.Model;
      // Clearing DateRemoved is what takes the snippet out of the trash.
      snp.DateRemoved = null;
      AppServices.GetStorage().Update(snp);
      // Logged with a null DateRemoved so the restore appears as a change of the same property.
      ActivityLogger.LogChange(AppServices.GetStorage(), snp.Key, "DateRemoved", snp.DateRemoved, snp.DateModified);
    }

    // selecting the next item in case someone restored the currently selected snippets
    MainViewModel.ViewFeedback.MoveSelectionToNextSnippet();
  }
}
