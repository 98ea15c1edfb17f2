/*
 * Copies the preferences window's values into the stored settings. It then checks each highlight
 * entry against its stored record and writes back only those whose visibility or default flag
 * changed, logging each change.
 */
using System.Windows.Input;
using Snippets.ViewModels;
using Snippets.Storage;
using Snippets.View;


internal sealed class SavePreferencesCommand : CommandBase
{
  private readonly PreferencesWindowVM vm;

  public SavePreferencesCommand(PreferencesWindowVM vm)
  {
    this.vm = vm;
  }

  public override bool CanExecute(object param)
  {
    return true;
  }

  public override void Execute(object param)
  {
    ISettingsAccessor settings = AppServices.GetStorage().Settings;
    settings.Sync_IsEnabled = vm.SyncEnabled;
    settings.UI_TaskbarTrayVisibility = vm.TaskbarTrayVisibility;
    settings.UI_Assistant_MaxRecentItems = vm.MaxRecentItems;
    // A null key from the selected assistant item is stored as an empty string.
    settings.UI_Assistant_RootItemKey = vm.AssistantSelectedItem.GetKey() ?? "";
    settings.UI_HotKeys_NewSnippet = vm.NewSnippetHotKey;
    settings.UI_HotKeys_PopupSearch = vm.PopupSearchHotKey;
    settings.UI_CodeEditor_FontName = vm.SelectedFont.ToString();
    settings.UI_CodeEditor_FontSize = vm.FontSize;
    settings.UI_CodeEditor_WordWrap = vm.WordWrap;
    settings.Sync_ProxyUsing = vm.ProxyUsing;
    settings.Sync_ManualProxyAddress = vm.ManualProxyAddress;
    settings.Sync_ManualProxyPort = vm.ManualProxyPort;

    MetaManager.BeginChanges();

    foreach (var hgi in vm.Highlights)
    {
      Highlight highlight = AppServices.GetStorage().GetHighlightByKey(hgi.Key);
      // A key with no stored highlight is logged and skipped, so the rest of the list is still
      // saved.
      if (highlight == null) {
        Logger.Log("Cannot find entry: '{0}'", hgi.Key);
        continue;
      }
      var isVisible = !highlight.IsHidden;
      var isDefault = highlight.IsDefault;
      // The old values are read before assignment so that this test and the logging below can tell
      // which flag changed; unchanged entries cause no storage write.
      if (isVisible != hgi.IsVisible  ||  isDefault != hgi.IsDefault)
      {
        highlight.IsHidden = !hgi.IsVisible;
        highlight.IsDefault = hgi.IsDefault;

        if (isVisible != hgi.IsVisible) ActivityLogger.LogHighlightChange(AppServices.GetStorage(), highlight.Key, "IsHidden", highlight.IsHidden);
        // IsDefault is logged only when it turns on; clearing it is still written to storage but
        // not logged.
        if (isDefault != hgi.IsDefault  &&  hgi.IsDefault) ActivityLogger.LogHighlightChange(AppServices.GetStorage(), highlight.Key, "IsDefault", highlight.IsDefault);

        AppServices.GetStorage().Update(highlight);
      }
    }
  }
}
