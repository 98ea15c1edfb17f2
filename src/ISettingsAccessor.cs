using Snippets.Storage;

/// <summary>
/// Overload sets are grouped by argument type; the handler overloads attach or detach a
/// SettingChangedHandler.
/// </summary>
internal interface ISettingsAccessor
{
  void SetValue(SettingChangedHandler handler);
  void ResetValue(SettingChangedHandler handler);
  void SetValue(bool value);
  void ResetValue(bool value);
  void SetValue(string value);
  void SetOption(bool value);
  void SetDefault(bool value);
  void SetLimit(bool value);
  void ResetValue(string value);
  void SetHint(bool value);
  void SetValue(int value);
  void SetValue(long value);
  void SetValue(ProxyUsingEnum value);
  void SetOption(string value);
  void ResetValue(int value);
  void SetValue(double value);
  void ResetValue(double value);
  void SetOption(double value);
  void SetDefault(double value);
  void SetOption(int value);
  void SetLimit(double value);
  void SetEnabled(bool value);
  void SetVisible(bool value);
  void SetLocked(bool value);
  void SetDefault(int value);
  void SetLimit(int value);
  void SetHint(double value);
  void SetEnabled(double value);
  void SetHint(int value);
  void SetEnabled(int value);
  void SetVisible(int value);
  void SetLocked(int value);
  void SetIndex(int value);
  void SetAlternate(int value);
  void SetIndex(bool value);
  void SetAlternate(bool value);
  void SetAuxiliary(bool value);
  bool AccessFlag();
  void AccessFlag(bool value);
  bool AccessHidden();
  void AccessHidden(bool value);
  bool AccessSecondaryFlag();
  void AccessSecondaryFlag(bool value);
  void SetDefault(string value);
  void SetValue(TaskbarTrayVisibilityEnum value);
  void SetAuxiliary(int value);
  void SetLimit(string value);
  void SetValue(HotKey value);
  void ResetValue(HotKey value);
  void SetHint(string value);
  void SetVisible(double value);
  bool AccessEnabledState();
  void AccessEnabledState(bool value);
  // Getters and row checks that callers read, under SettingsStore's names.
  bool ContainsKey(SettingKey key);
  void DeleteKey(SettingKey key);
  bool Install_SuppressDefaultSnippetsGenerationWindow { get; }
  bool App_SuppressCrashDialog { get; }
  bool Sync_IsEnabled { get; }
  string Sync_AccessToken { get; }
  double UI_MainWindow_Left { get; }
  double MainWindowTop { get; }
  double UI_MainWindow_Width { get; }
  double UI_MainWindow_Height { get; }
  int MainWindowState { get; }
  double UI_Sidebar_Width { get; }
  bool SidebarLibraryExpanded { get; }
  bool UI_Sidebar_Highlights_Expanded { get; }
  bool SidebarLabelsExpanded { get; }
  int InspectorViewMode { get; }
  int UI_SnippetsViewMode { get; }
  double UI_SnippetsTable_Height { get; }
  double UI_SnippetsList_Width { get; }
  int UI_SnippetsTable_Sort_IsLocked { get; }
  int UI_SnippetsTable_Sort_IsStarred { get; }
  int UI_SnippetsTable_Sort_Name { get; }
  int UI_SnippetsTable_Sort_Highlight_Name { get; }
  int SnippetsTableSortDateAdded { get; }
  int SnippetsTableSortCodeLength { get; }
  bool UI_SnippetsTable_Visible_IsLocked { get; }
  bool UI_SnippetsTable_Visible_IsStarred { get; }
  bool UI_SnippetsTable_Visible_Name { get; }
  TaskbarTrayVisibilityEnum UI_TaskbarTrayVisibility { get; }
  int UI_Assistant_MaxRecentItems { get; }
  string AssistantRootItemKey { get; }
  HotKey UI_HotKeys_NewSnippet { get; }
  HotKey UI_HotKeys_PopupSearch { get; }
  string CodeEditorFontName { get; }
  double CodeEditorFontSize { get; }
  ProxyUsingEnum Sync_ProxyUsing { get; }
  string Sync_ManualProxyAddress { get; }
  int Sync_ManualProxyPort { get; }
}

/// <summary>
/// These members are ordinal values, so adding or reordering entries shifts the number each key
/// maps to.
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
  None,
  // Column paths of the snippets table (SnippetVM property names), not stored settings.
  Snippet_IsLocked,
  Snippet_IsStarred,
  Snippet_Title,
  Snippet_DateAdded,
}

/// <summary>
/// oldValue and newValue are boxed, so handlers must cast them to the type used for that key.
/// </summary>
internal delegate void SettingChangedHandler(SettingKey key, object oldValue, object newValue);
