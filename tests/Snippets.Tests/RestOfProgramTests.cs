/*
 * Exercises SyncRetryPolicy's delay sequence, the preferences view model's save, snippet export to
 * a file, and TokenProvider's sign-in, all against the shared store. Queued drains the sync queue
 * and returns each row as type, state and first edited field. This means every row these tests
 * leave must carry a FieldEditActionContainer. Dispose calls it after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Snippets.Storage;
using Snippets.ViewModels;
using Xunit;

/// <summary>
/// The jobs outside the main window whose path runs without WPF: the sync delays, the preferences
/// and the sign-in that the upload side starts with. Each test ends with an empty sync queue.
/// </summary>
[Collection("store")]
public class RestOfProgramTests : IDisposable
{
    private readonly SnippetStore _store;

    public RestOfProgramTests(StoreFixture fixture)
    {
        _store = fixture.Store;
    }

    public void Dispose()
    {
        Queued();
    }

    /// <summary>
    /// The cast assumes a field-edit payload, so a row with a null or different payload makes this
    /// line throw and fails the test.
    /// </summary>
    private List<string> Queued()
    {
        List<string> rows = new List<string>();
        for (PendingChange change = _store.SyncQueue.GetNextChange(); change != null; change = _store.SyncQueue.GetNextChange()) {
            rows.Add(change.ItemType + " " + change.ItemState + " " + ((FieldEditActionContainer)change.ItemData).Actions[0].Field);
            change.Acknowledge();
        }
        return rows;
    }

    [Fact]
    public void SyncDelaysFollowSuccessErrorsAndIdle()
    {
        SyncRetryPolicy policy = new SyncRetryPolicy();
        // A new policy starts at the delay used after a successful run.
        Assert.Equal(DefaultSettings.DefaultTimeBeforeNextRun, policy.GetDelay());

        policy.IncreaseRetryDelay();
        // The first error sets FirstErrorTimeBeforeNextRun, and each further error doubles it. For
        // example, if the first delay were 5 minutes, the second would be 10.
        Assert.Equal(DefaultSettings.FirstErrorTimeBeforeNextRun, policy.GetDelay());
        policy.IncreaseRetryDelay();
        Assert.Equal(TimeSpan.FromMinutes(DefaultSettings.FirstErrorTimeBeforeNextRun.TotalMinutes * 2), policy.GetDelay());
        // Ten more doublings must stop at MaxTimeBeforeNextRun and stay there, not grow past it.
        for (int i = 0; i < 10; i++) policy.IncreaseRetryDelay();
        Assert.Equal(DefaultSettings.MaxTimeBeforeNextRun, policy.GetDelay());

        // SetFailureDelay jumps to the special wait. The next error then starts again from the
        // first-error delay instead of doubling the special wait.
        policy.SetFailureDelay();
        Assert.Equal(DefaultSettings.SpecialWaitTimeBeforeNextRun, policy.GetDelay());
        policy.IncreaseRetryDelay();
        Assert.Equal(DefaultSettings.FirstErrorTimeBeforeNextRun, policy.GetDelay());

        policy.ResetRetry();
        Assert.Equal(DefaultSettings.DefaultTimeBeforeNextRun, policy.GetDelay());
        // SetNoRetry returns TimeSpan.MaxValue as the delay.
        policy.SetNoRetry();
        Assert.Equal(TimeSpan.MaxValue, policy.GetDelay());
    }

    [Fact]
    public void PreferencesAreSavedAndChangedHighlightsQueued()
    {
        PreferencesWindowVM vm = new PreferencesWindowVM();
        Assert.Equal(_store.Settings.UI_Assistant_MaxRecentItems, vm.MaxRecentItems);
        // A null key on the selected assistant item means no root item is chosen yet.
        Assert.Null(vm.AssistantSelectedItem.GetKey());

        SidebarItem group = new SidebarItem { Name = "Tray group", Type = SidebarItemTypeEnum.Group };
        _store.Add(group);
        // The view model is built again so that AssistantItems includes the group added just
        // before.
        vm = new PreferencesWindowVM();
        vm.AssistantSelectedItem = vm.AssistantItems.Single(item => item.GetKey() == group.Key);
        vm.MaxRecentItems = 7;
        vm.FontSize = 15.5;
        vm.SelectedFont = "Courier New";
        // ManualProxy set to true is saved as ProxyUsingEnum.ManualProxySettings.
        vm.ManualProxy = true;
        vm.ManualProxyPort = 3128;
        vm.PopupSearchHotKeyEnabled = false;
        // Marking a visible, non-default highlight as default clears the old default at once,
        // before the save.
        PreferencesHighlightItem shown = vm.Highlights.First(h => h.IsVisible && !h.IsDefault);
        PreferencesHighlightItem oldDefault = vm.Highlights.Single(h => h.IsDefault);
        shown.IsVisible = false;
        shown.IsDefault = true;
        Assert.False(oldDefault.IsDefault);
        vm.SaveCommand.Execute(null);

        ISettingsAccessor settings = _store.Settings;
        Assert.Equal(group.Key, settings.UI_Assistant_RootItemKey);
        Assert.Equal(7, settings.UI_Assistant_MaxRecentItems);
        Assert.Equal(15.5, settings.UI_CodeEditor_FontSize);
        Assert.Equal("Courier New", settings.UI_CodeEditor_FontName);
        Assert.Equal(ProxyUsingEnum.ManualProxySettings, settings.Sync_ProxyUsing);
        Assert.Equal(3128, settings.Sync_ManualProxyPort);
        Assert.False(settings.UI_HotKeys_PopupSearch.IsEnabled);
        Highlight saved = _store.GetHighlightByKey(shown.Key);
        Assert.True(saved.IsHidden);
        Assert.True(saved.IsDefault);
        Assert.False(_store.GetHighlightByKey(oldDefault.Key).IsDefault);
        // A cleared default is saved but not queued.
        Assert.Equal(new[] { "SSG Edited IsHidden", "SSG Edited IsDefault" }, Queued());
    }

    [Fact]
    public void ExportedFileIsTheCodeByteForByte()
    {
        string file = Path.GetTempFileName();
        try {
            // The expected bytes are Encoding.UTF8.GetBytes of the same text. So the export must
            // keep the bare "\n", write the non-ASCII character as UTF-8, and add no byte-order
            // mark.
            Snippets.SnippetExporter.ExportSnippet(new Snippet { SourceCode = "#!/bin/sh\necho \u00e9" }, file);
            Assert.Equal(Encoding.UTF8.GetBytes("#!/bin/sh\necho \u00e9"), File.ReadAllBytes(file));
        } finally {
            File.Delete(file);
        }
    }

    [Fact]
    public void SignInUsesTheStoredTokenOrStopsSyncWhenTheUserDeclines()
    {
        ScriptedGate gate = new ScriptedGate();
        // The scripted gate gives the user's answers, so sign-in runs without a window.
        TokenProvider tokens = new TokenProvider(_store, new StorageRepository(SignatureMethod.HmacSha1, _store.Settings), gate);
        Credential stored = new Credential();
        stored.SetToken("token");
        stored.SetTokenSecret("secret");
        _store.Settings.Sync_AccessToken = stored.ToString();
        // With a stored token the credential is rebuilt from the settings text. The gate is never
        // asked, as the exact list of calls below shows.
        Credential model = tokens.GetCredential();
        Assert.Equal("token", model.GetToken());
        Assert.Equal("secret", model.GetTokenSecret());

        _store.Settings.Sync_IsEnabled = true;
        _store.Settings.Sync_AccessToken = null;
        // With sync on and no token, the provider asks Proceed. The false answer leads to Close,
        // an AuthenticationException, and sync being switched off.
        Assert.Throws<AuthenticationException>(() => tokens.GetCredential());
        Assert.Equal(new[] { "Proceed", "Close" }, gate.Calls);
        Assert.False(_store.Settings.Sync_IsEnabled);
    }

    /// <summary>
    /// Records every call in order and declines each request.
    /// </summary>
    private sealed class ScriptedGate : LoginGate
    {
        public readonly List<string> Calls = new List<string>();

        public override bool Proceed() { Calls.Add("Proceed"); return false; }
        public override void Close() { Calls.Add("Close"); }
        public override bool AskRetry(string message) { Calls.Add("AskRetry"); return false; }
        public override string Authorize(string authorizeUrl) { Calls.Add("Authorize"); return null; }
    }
}
