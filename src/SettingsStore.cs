/*
 * Stores typed application settings as string rows in a key/value metadata table, one row per
 * SettingKey, named by the key's ToString text. Each typed property reads through a Get helper
 * that parses the row and falls back to a per-property default. Each property writes through a Set
 * helper that reads the old value, writes the new text and then raises CustomPropertyValueChanged
 * with the old and new values. All database access goes through ReadValue, WriteValue and
 * DeleteKey. Each of these opens a fresh SnippetsContext per call and guards it with a
 * reader-writer lock.
 */
using System;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using Snippets.Storage;

internal sealed class SettingsStore : ISettingsAccessor
{
    /// <summary>
    /// Used to open a new SnippetsContext for every read, write and delete; no context is kept
    /// between calls.
    /// </summary>
    private readonly string connectionString;
    /// <summary>
    /// Lets many ReadValue calls run together while WriteValue and DeleteKey run alone. The Set
    /// helpers take it twice in sequence, read and then write, and never nest one inside the other,
    /// which the default no-recursion policy would reject with an exception.
    /// </summary>
    private readonly ReaderWriterLockSlim syncLock;
    /// <summary>
    /// Backing delegate for the event, replaced only through Interlocked.CompareExchange in the
    /// accessors below.
    /// </summary>
    private SettingChangedHandler customPropertyValueChanged;

    public SettingsStore(string connectionString)
    {
        this.connectionString = connectionString;
        syncLock = new ReaderWriterLockSlim();
    }

    public event SettingChangedHandler CustomPropertyValueChanged
    {
        // Lock-free subscribe: builds the combined delegate from the value last seen and publishes
        // it only if the field still holds that value. If another thread changed the field in
        // between, it retries with the newer value.
        add
        {
            SettingChangedHandler current = customPropertyValueChanged;
            SettingChangedHandler original;
            do
            {
                original = current;
                SettingChangedHandler combined = (SettingChangedHandler) Delegate.Combine((Delegate) original, (Delegate) value);
                current = Interlocked.CompareExchange(ref customPropertyValueChanged, combined, original);
            } while (current != original);
        }
        // Same retry loop as add, but removing the handler; removing a handler that was never
        // added leaves the delegate as it was.
        remove
        {
            SettingChangedHandler current = customPropertyValueChanged;
            SettingChangedHandler original;
            do
            {
                original = current;
                SettingChangedHandler combined = (SettingChangedHandler) Delegate.Remove((Delegate) original, (Delegate) value);
                current = Interlocked.CompareExchange(ref customPropertyValueChanged, combined, original);
            } while (current != original);
        }
    }

    /// <summary>
    /// The field is copied to a local before the null check, so a concurrent removal of the last
    /// handler cannot null it between the check and the call.
    /// </summary>
    private void OnCustomPropertyValueChanged(SettingKey key, object oldValue, object newValue)
    {
        SettingChangedHandler handler = customPropertyValueChanged;
        if (handler != null) {
            handler.Invoke(key, oldValue, newValue);
        }
    }

    /// <summary>
    /// True only when a row exists and its Value is not null; the full value is read to find this
    /// out.
    /// </summary>
    public bool ContainsKey(SettingKey key)
    {
        return ReadValue(key) != null;
    }

    public void DeleteKey(SettingKey key)
    {
        // SettingKey.None is never deleted; the call returns without touching the database.
        if (key == SettingKey.None) return;

        syncLock.EnterWriteLock();
        try {
            using (SnippetsContext context = new SnippetsContext(connectionString)) {
                string name = key.ToString();
                // SingleOrDefault throws if more than one row shares the name. It yields null when
                // there is none, in which case nothing is saved.
                Meta meta = context.GetMetas().SingleOrDefault(item => item.Key == name);
                if (meta != null) {
                    context.GetMetas().DeleteObject(meta);
                    context.SaveChanges();
                }
            }
        }
        finally {
            syncLock.ExitWriteLock();
        }
    }

    /// <summary>
    /// Returns null both for a missing row and for a row whose Value is null. The Get helpers treat
    /// that as "use the default".
    /// </summary>
    private string ReadValue(SettingKey key)
    {
        syncLock.EnterReadLock();
        try {
            string name = key.ToString();
            using (SnippetsContext context = new SnippetsContext(connectionString)) {
                Meta meta = context.GetMetas().SingleOrDefault(item => item.Key == name);

                return meta == null ? null : meta.Value;
            }
        }
        finally {
            syncLock.ExitReadLock();
        }
    }

    private void WriteValue(SettingKey key, string value)
    {
        syncLock.EnterWriteLock();
        try {
            string name = key.ToString();
            using (SnippetsContext context = new SnippetsContext(connectionString)) {
                // Updates the row in place when the name exists, otherwise inserts one, so this
                // path never adds a second row for a key.
                Meta existing = context.GetMetas().SingleOrDefault(item => item.Key == name);

                if (existing != null) {
                    existing.Value = value;
                }
                else {
                    Meta meta = new Meta();
                    meta.Key = name;
                    meta.Value = value;

                    context.GetMetas().AddObject(meta);
                }
                // One SaveChanges commits either the update or the insert.
                context.SaveChanges();
            }
        }
        finally {
            syncLock.ExitWriteLock();
        }
    }

    private bool GetBool(SettingKey key, bool defaultValue)
    {
        string value = ReadValue(key);

        // The stored text is lower-cased and compared with the resource string SetBool writes for
        // true, so its letter case does not matter. Any other present text reads as false even
        // when defaultValue is true. For example, an empty row for UI_Sidebar_Library_Expanded
        // returns false, not its default true.
        return value == null ? defaultValue : value.ToLower() == StringResources.GetString(-1183897937);
    }

    private void SetBool(SettingKey key, bool value)
    {
        // The old value is read with default false, so the first write of a key reports false as
        // the previous value.
        bool oldValue = GetBool(key, false);

        WriteValue(key, value ? StringResources.GetString(-1183897937) : StringResources.GetString(-1183897948));
        // Raised on every set, even when the value did not change; old and new values arrive boxed
        // as bool.
        OnCustomPropertyValueChanged(key, oldValue, value);
    }

    private string GetString(SettingKey key)
    {
        // A missing row reads as the empty string.
        return GetStringOrDefault(key, string.Empty);
    }

    private string GetStringOrDefault(SettingKey key, string defaultValue)
    {
        string value = ReadValue(key);

        return value == null ? defaultValue : value;
    }

    private void SetString(SettingKey key, string value)
    {
        string oldValue = GetString(key);
        // Null is stored as the empty string, so a later read returns empty rather than null, and
        // the event reports empty as the new value.
        string newValue = value == null ? string.Empty : value;

        WriteValue(key, newValue);
        OnCustomPropertyValueChanged(key, oldValue, newValue);
    }

    private double GetDouble(SettingKey key, double defaultValue)
    {
        string value = ReadValue(key);
        double result;

        // TryParse fails on null, so a missing row gives the default. It parses with the current
        // culture, as value.ToString in SetDouble also formats, so text written under one culture
        // can read back differently or fail under another.
        return double.TryParse(value, out result) ? result : defaultValue;
    }

    private void SetDouble(SettingKey key, double value)
    {
        // The old value falls back to 0.0 when absent or unparsable, whatever default the
        // property's own getter uses, e.g. 12.0 for the editor font size.
        double oldValue = GetDouble(key, 0.0);

        WriteValue(key, value.ToString());
        OnCustomPropertyValueChanged(key, oldValue, value);
    }

    private int GetInt(SettingKey key, int defaultValue)
    {
        string value = ReadValue(key);
        int result;

        // Missing or non-numeric text returns defaultValue. For example, Sync_ManualProxyPort with
        // no row reads 8080, and a row holding "abc" also reads 8080.
        return int.TryParse(value, out result) ? result : defaultValue;
    }

    private void SetInt(SettingKey key, int value)
    {
        // The old value falls back to 0, so for a property whose getter default is 8080 or 5, the
        // first change event reports 0 as the previous value.
        int oldValue = GetInt(key, 0);

        WriteValue(key, value.ToString());
        OnCustomPropertyValueChanged(key, oldValue, value);
    }

    private long GetLong(SettingKey key)
    {
        string value = ReadValue(key);
        long result;

        // Unlike the other numeric getters, the fallback here is fixed at 0.
        return long.TryParse(value, out result) ? result : 0;
    }

    private void SetLong(SettingKey key, long value)
    {
        long oldValue = GetLong(key);

        WriteValue(key, value.ToString());
        OnCustomPropertyValueChanged(key, oldValue, value);
    }

    private HotKey GetHotKey(SettingKey key, HotKey defaultValue)
    {
        // Goes through GetString, so both a missing row and an empty stored string fall back to
        // defaultValue; any other text is passed to HotKey.Parse.
        string value = GetString(key);

        return string.IsNullOrEmpty(value) ? defaultValue : HotKey.Parse(value);
    }

    private void SetHotKey(SettingKey key, HotKey value)
    {
        // Stored as formatted text through SetString, so the change event carries the old and new
        // strings, not HotKey values.
        SetString(key, HotKey.Format(value));
    }

    public bool Install_DatabaseSuccessfullyCreated
    {
        get { return GetBool(SettingKey.Install_DatabaseSuccessfullyCreated, false); }
        set { SetBool(SettingKey.Install_DatabaseSuccessfullyCreated, true); }
    }

    public bool Install_SuppressDefaultSnippetsGenerationWindow
    {
        get { return GetBool(SettingKey.Install_SuppressDefaultSnippetsGenerationWindow, false); }
        set { SetBool(SettingKey.Install_SuppressDefaultSnippetsGenerationWindow, value); }
    }

    public string App_Version
    {
        get { return GetString(SettingKey.App_Version); }
        set { SetString(SettingKey.App_Version, value); }
    }

    public bool App_SuppressCrashDialog
    {
        get { return GetBool(SettingKey.App_SuppressCrashDialog, false); }
        set { SetBool(SettingKey.App_SuppressCrashDialog, value); }
    }

    public bool Sync_IsEnabled
    {
        get { return GetBool(SettingKey.Sync_IsEnabled, false); }
        set { SetBool(SettingKey.Sync_IsEnabled, value); }
    }

    public bool Sync_IsUserAskedAboutSynchronization
    {
        get { return GetBool(SettingKey.Sync_IsUserAskedAboutSynchronization, false); }
        set { SetBool(SettingKey.Sync_IsUserAskedAboutSynchronization, value); }
    }

    public string Sync_AccessToken
    {
        get { return GetString(SettingKey.Sync_AccessToken); }
        set { SetString(SettingKey.Sync_AccessToken, value); }
    }

    public bool Sync_IsFirstSynchronizationOccured
    {
        get { return GetBool(SettingKey.Sync_IsFirstSynchronizationOccured, false); }
        set { SetBool(SettingKey.Sync_IsFirstSynchronizationOccured, value); }
    }

    public int Sync_LastProcessedUpdateKey
    {
        get { return GetInt(SettingKey.Sync_LastProcessedUpdateKey, 0); }
        set { SetInt(SettingKey.Sync_LastProcessedUpdateKey, value); }
    }

    public long Sync_LastSyncTime
    {
        get { return GetLong(SettingKey.Sync_LastSyncTime); }
        set { SetLong(SettingKey.Sync_LastSyncTime, value); }
    }

    public ProxyUsingEnum Sync_ProxyUsing
    {
        // The cast from int does not check that the stored number matches a member of
        // ProxyUsingEnum; an absent row gives the member with value 0.
        get { return (ProxyUsingEnum)GetInt(SettingKey.Sync_ProxyUsing, 0); }
        set { SetInt(SettingKey.Sync_ProxyUsing, (int)value); }
    }

    public string Sync_ManualProxyAddress
    {
        get { return GetString(SettingKey.Sync_ManualProxyAddress); }
        set { SetString(SettingKey.Sync_ManualProxyAddress, value); }
    }

    public int Sync_ManualProxyPort
    {
        get { return GetInt(SettingKey.Sync_ManualProxyPort, 8080); }
        set { SetInt(SettingKey.Sync_ManualProxyPort, value); }
    }

    public double UI_MainWindow_Left
    {
        get { return GetDouble(SettingKey.UI_MainWindow_Left, 0.0); }
        set { SetDouble(SettingKey.UI_MainWindow_Left, value); }
    }

    public double UI_MainWindow_Top
    {
        get { return GetDouble(SettingKey.UI_MainWindow_Top, 0.0); }
        set { SetDouble(SettingKey.UI_MainWindow_Top, value); }
    }

    public double UI_MainWindow_Width
    {
        get { return GetDouble(SettingKey.UI_MainWindow_Width, 0.0); }
        set { SetDouble(SettingKey.UI_MainWindow_Width, value); }
    }

    public double UI_MainWindow_Height
    {
        get { return GetDouble(SettingKey.UI_MainWindow_Height, 0.0); }
        set { SetDouble(SettingKey.UI_MainWindow_Height, value); }
    }

    public int UI_MainWindow_WindowState
    {
        get { return GetInt(SettingKey.UI_MainWindow_WindowState, 0); }
        set { SetInt(SettingKey.UI_MainWindow_WindowState, value); }
    }

    public double UI_Sidebar_Width
    {
        get { return GetDouble(SettingKey.UI_Sidebar_Width, 0.0); }
        set { SetDouble(SettingKey.UI_Sidebar_Width, value); }
    }

    /// <summary>
    /// Defaults to true only when no row exists; see GetBool for how a present but unmatched value
    /// reads.
    /// </summary>
    public bool UI_Sidebar_Library_Expanded
    {
        get { return GetBool(SettingKey.UI_Sidebar_Library_Expanded, true); }
        set { SetBool(SettingKey.UI_Sidebar_Library_Expanded, value); }
    }

    public bool UI_Sidebar_Highlights_Expanded
    {
        get { return GetBool(SettingKey.UI_Sidebar_Highlights_Expanded, true); }
        set { SetBool(SettingKey.UI_Sidebar_Highlights_Expanded, value); }
    }

    public bool UI_Sidebar_Labels_Expanded
    {
        get { return GetBool(SettingKey.UI_Sidebar_Labels_Expanded, false); }
        set { SetBool(SettingKey.UI_Sidebar_Labels_Expanded, value); }
    }

    public int UI_InspectorViewMode
    {
        get { return GetInt(SettingKey.UI_InspectorViewMode, 1); }
        set { SetInt(SettingKey.UI_InspectorViewMode, value); }
    }

    public int UI_SnippetsViewMode
    {
        get { return GetInt(SettingKey.UI_SnippetsViewMode, 1); }
        set { SetInt(SettingKey.UI_SnippetsViewMode, value); }
    }

    public double UI_SnippetsTable_Height
    {
        get { return GetDouble(SettingKey.UI_SnippetsTable_Height, 0.0); }
        set { SetDouble(SettingKey.UI_SnippetsTable_Height, value); }
    }

    public double UI_SnippetsList_Width
    {
        get { return GetDouble(SettingKey.UI_SnippetsList_Width, 0.0); }
        set { SetDouble(SettingKey.UI_SnippetsList_Width, value); }
    }

    public int UI_SnippetsTable_Sort_IsLocked
    {
        get { return GetInt(SettingKey.UI_SnippetsTable_Sort_IsLocked, 0); }
        set { SetInt(SettingKey.UI_SnippetsTable_Sort_IsLocked, value); }
    }

    public int UI_SnippetsTable_Sort_IsStarred
    {
        get { return GetInt(SettingKey.UI_SnippetsTable_Sort_IsStarred, 0); }
        set { SetInt(SettingKey.UI_SnippetsTable_Sort_IsStarred, value); }
    }

    public int UI_SnippetsTable_Sort_Name
    {
        get { return GetInt(SettingKey.UI_SnippetsTable_Sort_Name, 0); }
        set { SetInt(SettingKey.UI_SnippetsTable_Sort_Name, value); }
    }

    public int UI_SnippetsTable_Sort_Highlight_Name
    {
        get { return GetInt(SettingKey.UI_SnippetsTable_Sort_Highlight_Name, 0); }
        set { SetInt(SettingKey.UI_SnippetsTable_Sort_Highlight_Name, value); }
    }

    public int UI_SnippetsTable_Sort_DateAdded
    {
        get { return GetInt(SettingKey.UI_SnippetsTable_Sort_DateAdded, 0); }
        set { SetInt(SettingKey.UI_SnippetsTable_Sort_DateAdded, value); }
    }

    public int UI_SnippetsTable_Sort_CodeLength
    {
        get { return GetInt(SettingKey.UI_SnippetsTable_Sort_CodeLength, 0); }
        set { SetInt(SettingKey.UI_SnippetsTable_Sort_CodeLength, value); }
    }

    public bool UI_SnippetsTable_Visible_IsLocked
    {
        get { return GetBool(SettingKey.UI_SnippetsTable_Visible_IsLocked, false); }
        set { SetBool(SettingKey.UI_SnippetsTable_Visible_IsLocked, value); }
    }

    public bool UI_SnippetsTable_Visible_IsStarred
    {
        get { return GetBool(SettingKey.UI_SnippetsTable_Visible_IsStarred, false); }
        set { SetBool(SettingKey.UI_SnippetsTable_Visible_IsStarred, value); }
    }

    public bool UI_SnippetsTable_Visible_Name
    {
        get { return GetBool(SettingKey.UI_SnippetsTable_Visible_Name, false); }
        set { SetBool(SettingKey.UI_SnippetsTable_Visible_Name, value); }
    }

    public bool UI_SnippetsTable_Visible_Highlight_Name
    {
        get { return GetBool(SettingKey.UI_SnippetsTable_Visible_Highlight_Name, false); }
        set { SetBool(SettingKey.UI_SnippetsTable_Visible_Highlight_Name, value); }
    }

    public bool UI_SnippetsTable_Visible_DateAdded
    {
        get { return GetBool(SettingKey.UI_SnippetsTable_Visible_DateAdded, false); }
        set { SetBool(SettingKey.UI_SnippetsTable_Visible_DateAdded, value); }
    }

    public bool UI_SnippetsTable_Visible_CodeLength
    {
        get { return GetBool(SettingKey.UI_SnippetsTable_Visible_CodeLength, false); }
        set { SetBool(SettingKey.UI_SnippetsTable_Visible_CodeLength, value); }
    }

    public string UI_SnippetsExportFolder
    {
        get { return GetString(SettingKey.UI_SnippetsExportFolder); }
        set { SetString(SettingKey.UI_SnippetsExportFolder, value); }
    }

    public TaskbarTrayVisibilityEnum UI_TaskbarTrayVisibility
    {
        // As with Sync_ProxyUsing, the stored int is cast without a range check.
        get { return (TaskbarTrayVisibilityEnum)GetInt(SettingKey.UI_TaskbarTrayVisibility, 0); }
        set { SetInt(SettingKey.UI_TaskbarTrayVisibility, (int)value); }
    }

    public int UI_Assistant_MaxRecentItems
    {
        // Missing or unparsable text reads as 5.
        get { return GetInt(SettingKey.UI_Assistant_MaxRecentItems, 5); }
        set { SetInt(SettingKey.UI_Assistant_MaxRecentItems, value); }
    }

    public string UI_Assistant_RootItemKey
    {
        get { return GetString(SettingKey.UI_Assistant_RootItemKey); }
        set { SetString(SettingKey.UI_Assistant_RootItemKey, value); }
    }

    public HotKey UI_HotKeys_NewSnippet
    {
        // The default is built anew on each read when nothing is stored: Keys.N with Control and
        // Alt.
        get { return GetHotKey(SettingKey.UI_HotKeys_NewSnippet, new HotKey(true, Keys.N, ModifierKeys.Alt | ModifierKeys.Control)); }
        set { SetHotKey(SettingKey.UI_HotKeys_NewSnippet, value); }
    }

    public HotKey UI_HotKeys_PopupSearch
    {
        // The default used when nothing is stored is Keys.Space with Alt.
        get { return GetHotKey(SettingKey.UI_HotKeys_PopupSearch, new HotKey(true, Keys.Space, ModifierKeys.Alt)); }
        set { SetHotKey(SettingKey.UI_HotKeys_PopupSearch, value); }
    }

    public string UI_CodeEditor_FontName
    {
        // Uses GetStringOrDefault, so a missing row gives DefaultSettings.CodeEditorFontName. A
        // row holding the empty string, which SetString writes for null, returns empty instead.
        get { return GetStringOrDefault(SettingKey.UI_CodeEditor_FontName, DefaultSettings.CodeEditorFontName); }
        set { SetString(SettingKey.UI_CodeEditor_FontName, value); }
    }

    public double UI_CodeEditor_FontSize
    {
        // A missing or unparsable row reads as 12.0.
        get { return GetDouble(SettingKey.UI_CodeEditor_FontSize, 12.0); }
        set { SetDouble(SettingKey.UI_CodeEditor_FontSize, value); }
    }

    public bool UI_CodeEditor_WordWrap
    {
        get { return GetBool(SettingKey.UI_CodeEditor_WordWrap, false); }
        set { SetBool(SettingKey.UI_CodeEditor_WordWrap, value); }
    }
}
