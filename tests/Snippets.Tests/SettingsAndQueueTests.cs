/*
 * Checks the typed settings accessor and the sync queue of the shared store. The settings test
 * reads each default, writes one value of each kind (bool, int, long, double, string, enum and
 * HotKey), reads them back and counts the change notices. The queue tests enqueue rows and drain
 * them, checking order, the difference between releasing and acknowledging an entry, and how
 * server entries replace local ones for the same key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Input;
using Snippets.Storage;
using Xunit;

[Collection("store")]
public class SettingsAndQueueTests
{
    private readonly StoreFixture _fixture;

    public SettingsAndQueueTests(StoreFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public void EachKindOfSettingReadsBackWhatWasWrittenOrItsDefault()
    {
        ISettingsAccessor settings = _fixture.Store.Settings;
        List<object> notices = new List<object>();
        // Each notice is recorded as "key=newValue", one for each write.
        settings.CustomPropertyValueChanged += new SettingChangedHandler((key, oldValue, newValue) => notices.Add(key + "=" + newValue));

        Assert.True(settings.UI_Sidebar_Library_Expanded);
        Assert.Equal(5, settings.UI_Assistant_MaxRecentItems);
        Assert.Equal(0L, settings.Sync_LastSyncTime);
        Assert.Equal(12.0, settings.UI_CodeEditor_FontSize);
        Assert.Equal(DefaultSettings.CodeEditorFontName, settings.UI_CodeEditor_FontName);
        Assert.Equal(ProxyUsingEnum.NoProxy, settings.Sync_ProxyUsing);
        Assert.Equal(ModifierKeys.Alt, settings.UI_HotKeys_PopupSearch.Modifiers);
        // Reading a default does not store it, so the key is still absent.
        Assert.False(settings.ContainsKey(SettingKey.UI_Sidebar_Library_Expanded));

        settings.UI_Sidebar_Library_Expanded = false;
        settings.UI_Assistant_MaxRecentItems = 9;
        // This value does not fit in an int, so a value narrowed on the way through would not read
        // back equal.
        settings.Sync_LastSyncTime = 1234567890123L;
        settings.UI_CodeEditor_FontSize = 10.5;
        settings.UI_CodeEditor_FontName = "Courier New";
        settings.Sync_ProxyUsing = ProxyUsingEnum.ManualProxySettings;
        // A HotKey holds an enabled flag, a key and modifier flags, and all three must survive the
        // round trip.
        settings.UI_HotKeys_PopupSearch = new HotKey(false, Keys.F, ModifierKeys.Control | ModifierKeys.Shift);

        Assert.False(settings.UI_Sidebar_Library_Expanded);
        Assert.Equal(9, settings.UI_Assistant_MaxRecentItems);
        Assert.Equal(1234567890123L, settings.Sync_LastSyncTime);
        Assert.Equal(10.5, settings.UI_CodeEditor_FontSize);
        Assert.Equal("Courier New", settings.UI_CodeEditor_FontName);
        Assert.Equal(ProxyUsingEnum.ManualProxySettings, settings.Sync_ProxyUsing);
        HotKey hotKey = settings.UI_HotKeys_PopupSearch;
        Assert.False(hotKey.IsEnabled);
        Assert.Equal(Keys.F, hotKey.Key);
        Assert.Equal(ModifierKeys.Control | ModifierKeys.Shift, hotKey.Modifiers);
        // Seven writes give seven notices. The bool prints as "False" when joined into the string.
        Assert.Equal(7, notices.Count);
        Assert.Equal("UI_Sidebar_Library_Expanded=False", notices[0]);

        // Once the stored key is deleted, the getter returns the default true again.
        settings.DeleteKey(SettingKey.UI_Sidebar_Library_Expanded);
        Assert.True(settings.UI_Sidebar_Library_Expanded);
    }

    [Fact]
    public void SyncQueueHandsOutTheOldestEntryAndDeletesItOnlyOnAck()
    {
        ISyncQueue queue = _fixture.Store.SyncQueue;
        int changed = 0;
        // The handler runs once for each Enqueue, so two enqueues give 2.
        queue.AddCommandQueueChangedHandler(new Action(() => changed++));
        queue.Enqueue("first", SyncItemType.Snippet, ChangeAction.New, new[] { "a", "b" });
        queue.Enqueue("second", SyncItemType.Label, ChangeAction.Deleted, null);
        Assert.Equal(2, changed);

        PendingChange change = queue.GetNextChange();
        Assert.Equal("first", change.ItemKey);
        Assert.Equal(SyncItemType.Snippet, change.ItemType);
        Assert.Equal(ChangeAction.New, change.ItemState);
        Assert.Equal(new[] { "a", "b" }, (string[])change.ItemData);
        // ReleaseEntry gives the entry back without deleting it, so the next GetNextChange returns
        // "first" again. Only Acknowledge removes it.
        change.ReleaseEntry();

        change = queue.GetNextChange();
        Assert.Equal("first", change.ItemKey);
        change.Acknowledge();

        bool empty = false;
        // Registered after the first entry is gone, this handler fires when the last entry is
        // acknowledged.
        queue.AddCommandQueueEmptyHandler(() => empty = true);
        change = queue.GetNextChange();
        Assert.Equal("second", change.ItemKey);
        // A null payload is stored and handed out as null.
        Assert.Null(change.ItemData);
        change.Acknowledge();
        Assert.True(empty);
        Assert.Null(queue.GetNextChange());
    }

    [Fact]
    public void SyncQueueDropsEntriesSupersededByServerChanges()
    {
        ISyncQueue queue = _fixture.Store.SyncQueue;
        // For "both", a FromServer entry following a ToServer entry means neither one is handed
        // out.
        queue.Enqueue("both", SyncItemType.Snippet, ChangeAction.ToServer, null);
        queue.Enqueue("both", SyncItemType.Snippet, ChangeAction.FromServer, null);
        // For "server", the local Edited entry is dropped and only the FromServer entry comes out.
        queue.Enqueue("server", SyncItemType.Snippet, ChangeAction.Edited, null);
        queue.Enqueue("server", SyncItemType.Snippet, ChangeAction.FromServer, null);
        // A key with no server entry is handed out unchanged, and rows keep the order in which
        // they were enqueued.
        queue.Enqueue("local", SyncItemType.Label, ChangeAction.Edited, null);

        List<string> handedOut = new List<string>();
        for (PendingChange change = queue.GetNextChange(); change != null; change = queue.GetNextChange()) {
            handedOut.Add(change.ItemKey + " " + change.ItemState);
            change.Acknowledge();
        }
        Assert.Equal(new[] { "server FromServer", "local Edited" }, handedOut);
    }
}
