/*
 * Describes typed access to application settings: install flags, the app version, sync state and
 * proxy, window and sidebar layout, and snippets table sorting and column visibility. It also
 * covers tray visibility, assistant options, hot keys and the code editor font. Each setting is
 * named by a SettingKey member, which ContainsKey and DeleteKey take and which
 * SettingChangedHandler reports along with the old and new values.
 */
using Snippets.Storage;

/// <summary>
/// Every setting, one property for each SettingKey in SettingKey order; a change is reported
/// through CustomPropertyValueChanged.
/// </summary>
internal interface ISettingsAccessor
{
  /// <summary>
  /// Handlers receive the SettingKey and both values as object, so they cast according to that
  /// key's property type, for example bool for Sync_IsEnabled.
  /// </summary>
  event SettingChangedHandler CustomPropertyValueChanged;
  bool Install_DatabaseSuccessfullyCreated { get; set; }
  bool Install_SuppressDefaultSnippetsGenerationWindow { get; set; }
  string App_Version { get; set; }
  bool App_SuppressCrashDialog { get; set; }
  bool Sync_IsEnabled { get; set; }
  bool Sync_IsUserAskedAboutSynchronization { get; set; }
  string Sync_AccessToken { get; set; }
  bool Sync_IsFirstSynchronizationOccured { get; set; }
  int Sync_LastProcessedUpdateKey { get; set; }
  long Sync_LastSyncTime { get; set; }
  ProxyUsingEnum Sync_ProxyUsing { get; set; }
  string Sync_ManualProxyAddress { get; set; }
  int Sync_ManualProxyPort { get; set; }
  double UI_MainWindow_Left { get; set; }
  double UI_MainWindow_Top { get; set; }
  double UI_MainWindow_Width { get; set; }
  double UI_MainWindow_Height { get; set; }
  /// <summary>
  /// The window state is held as a plain int, while tray visibility and proxy use are typed enums.
  /// </summary>
  int UI_MainWindow_WindowState { get; set; }
  double UI_Sidebar_Width { get; set; }
  bool UI_Sidebar_Library_Expanded { get; set; }
  bool UI_Sidebar_Highlights_Expanded { get; set; }
  bool UI_Sidebar_Labels_Expanded { get; set; }
  int UI_InspectorViewMode { get; set; }
  int UI_SnippetsViewMode { get; set; }
  double UI_SnippetsTable_Height { get; set; }
  double UI_SnippetsList_Width { get; set; }
  /// <summary>
  /// The six Sort properties and the six Visible properties below cover the same six table columns
  /// by name, so a new column needs one of each plus matching SettingKey members.
  /// </summary>
  int UI_SnippetsTable_Sort_IsLocked { get; set; }
  int UI_SnippetsTable_Sort_IsStarred { get; set; }
  int UI_SnippetsTable_Sort_Name { get; set; }
  int UI_SnippetsTable_Sort_Highlight_Name { get; set; }
  int UI_SnippetsTable_Sort_DateAdded { get; set; }
  int UI_SnippetsTable_Sort_CodeLength { get; set; }
  bool UI_SnippetsTable_Visible_IsLocked { get; set; }
  bool UI_SnippetsTable_Visible_IsStarred { get; set; }
  bool UI_SnippetsTable_Visible_Name { get; set; }
  bool UI_SnippetsTable_Visible_Highlight_Name { get; set; }
  bool UI_SnippetsTable_Visible_DateAdded { get; set; }
  bool UI_SnippetsTable_Visible_CodeLength { get; set; }
  string UI_SnippetsExportFolder { get; set; }
  TaskbarTrayVisibilityEnum UI_TaskbarTrayVisibility { get; set; }
  int UI_Assistant_MaxRecentItems { get; set; }
  string UI_Assistant_RootItemKey { get; set; }
  /// <summary>
  /// Each HotKey setting has a matching _Enabled SettingKey member with no property of its own on
  /// this interface.
  /// </summary>
  HotKey UI_HotKeys_NewSnippet { get; set; }
  HotKey UI_HotKeys_PopupSearch { get; set; }
  string UI_CodeEditor_FontName { get; set; }
  double UI_CodeEditor_FontSize { get; set; }
  bool UI_CodeEditor_WordWrap { get; set; }
  /// <summary>
  /// ContainsKey and DeleteKey address a setting by key rather than through its property, letting a
  /// caller test for or drop a stored value.
  /// </summary>
  bool ContainsKey(SettingKey key);
  void DeleteKey(SettingKey key);
}

/// <summary>
/// Members take implicit values counting from 0 in declaration order, so inserting a member shifts
/// the numeric value of every later member.
/// </summary>
internal enum SettingKey
{
  Install_DatabaseSuccessfullyCreated,
  Install_SuppressDefaultSnippetsGenerationWindow,
  App_Version,
  App_SuppressCrashDialog,
  Sync_IsEnabled,
  Sync_IsUserAskedAboutSynchronization,
  Sync_AccessToken,
  Sync_IsFirstSynchronizationOccured,
  Sync_LastProcessedUpdateKey,
  Sync_LastSyncTime,
  Sync_ProxyUsing,
  Sync_ManualProxyAddress,
  Sync_ManualProxyPort,
  UI_MainWindow_Left,
  UI_MainWindow_Top,
  UI_MainWindow_Width,
  UI_MainWindow_Height,
  UI_MainWindow_WindowState,
  UI_Sidebar_Width,
  UI_Sidebar_Library_Expanded,
  UI_Sidebar_Highlights_Expanded,
  UI_Sidebar_Labels_Expanded,
  UI_InspectorViewMode,
  UI_SnippetsViewMode,
  UI_SnippetsTable_Height,
  UI_SnippetsList_Width,
  UI_SnippetsTable_Sort_IsLocked,
  UI_SnippetsTable_Sort_IsStarred,
  UI_SnippetsTable_Sort_Name,
  UI_SnippetsTable_Sort_Highlight_Name,
  UI_SnippetsTable_Sort_DateAdded,
  UI_SnippetsTable_Sort_CodeLength,
  UI_SnippetsTable_Visible_IsLocked,
  UI_SnippetsTable_Visible_IsStarred,
  UI_SnippetsTable_Visible_Name,
  UI_SnippetsTable_Visible_Highlight_Name,
  UI_SnippetsTable_Visible_DateAdded,
  UI_SnippetsTable_Visible_CodeLength,
  UI_SnippetsExportFolder,
  UI_TaskbarTrayVisibility,
  UI_Assistant_MaxRecentItems,
  UI_Assistant_RootItemKey,
  UI_HotKeys_NewSnippet_Enabled,
  UI_HotKeys_NewSnippet,
  UI_HotKeys_PopupSearch_Enabled,
  UI_HotKeys_PopupSearch,
  UI_CodeEditor_FontName,
  UI_CodeEditor_FontSize,
  UI_CodeEditor_WordWrap,
  /// <summary>
  /// None names no setting and has no property.
  /// </summary>
  None,
  // Column paths of the snippets table (SnippetVM property names), not stored settings.
  Snippet_IsLocked,
  Snippet_IsStarred,
  Snippet_Title,
  Snippet_DateAdded,
}

/// <summary>
/// Value-type settings such as bool, int and double arrive boxed in oldValue and newValue.
/// </summary>
internal delegate void SettingChangedHandler(SettingKey key, object oldValue, object newValue);
