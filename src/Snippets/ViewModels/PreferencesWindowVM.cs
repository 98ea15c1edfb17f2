/*
 * Gives the preferences window an editable copy of the settings. The constructor copies each
 * setting into a plain property, builds the assistant start choices and the highlight rows, and
 * hands itself to SavePreferencesCommand. Only ProxyUsing and each row's IsDefault raise change
 * events, because the radio buttons and the single default depend on other values.
 */
namespace Snippets.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Input;
  using Snippets.Storage;

  /// <summary>
  /// The preferences window's values, read from the settings when it opens; SaveCommand writes
  /// them back, and closing without it keeps the settings as they were.
  /// </summary>
  public class PreferencesWindowVM : INotifyPropertyChanged
  {
    /// <summary>
    /// Set directly in the constructor so loading raises no event; later changes go through
    /// ProxyUsing.
    /// </summary>
    private ProxyUsingEnum _proxyUsing;

    public event PropertyChangedEventHandler PropertyChanged;

    public PreferencesWindowVM()
    {
      ISettingsAccessor settings = AppServices.GetStorage().Settings;
      SyncEnabled = settings.Sync_IsEnabled;
      TaskbarTrayVisibility = settings.UI_TaskbarTrayVisibility;
      MaxRecentItems = settings.UI_Assistant_MaxRecentItems;
      NewSnippetHotKey = settings.UI_HotKeys_NewSnippet;
      PopupSearchHotKey = settings.UI_HotKeys_PopupSearch;
      SelectedFont = settings.UI_CodeEditor_FontName;
      FontSize = settings.UI_CodeEditor_FontSize;
      WordWrap = settings.UI_CodeEditor_WordWrap;
      _proxyUsing = settings.Sync_ProxyUsing;
      ManualProxyAddress = settings.Sync_ManualProxyAddress;
      ManualProxyPort = settings.Sync_ManualProxyPort;

      // Library, with a null key, comes first, then every sidebar item except smart groups in the
      // order storage returns them; with folders A and B and one smart group the list is Library,
      // A, B.
      AssistantItems = new[] { new PreferencesAssistantItem(null, "Library") }
        .Concat(AppServices.GetStorage().GetAllSidebarItems(item => item.Type != SidebarItemTypeEnum.SmartGroup)
          .Select(item => new PreferencesAssistantItem(item.Key, item.Name)))
        .ToList();
      // When the saved key matches no item, the first entry, Library, is chosen; a saved null key
      // matches Library directly.
      AssistantSelectedItem = AssistantItems.FirstOrDefault(item => item.GetKey() == settings.UI_Assistant_RootItemKey) ?? AssistantItems[0];

      // IsVisible is the inverse of the stored IsHidden flag. IsDefault is set before
      // OnHighlightChanged is attached below, so building the rows clears no default.
      Highlights = AppServices.GetStorage().GetAllHighlights()
        .Select(h => new PreferencesHighlightItem { Key = h.Key, Name = h.Name, IsVisible = !h.IsHidden, IsDefault = h.IsDefault })
        .ToList();
      Highlights.ForEach(h => h.PropertyChanged += OnHighlightChanged);

      SaveCommand = new SavePreferencesCommand(this);
    }

    public bool SyncEnabled { get; set; }

    public TaskbarTrayVisibilityEnum TaskbarTrayVisibility { get; set; }

    public IEnumerable<TaskbarTrayVisibilityEnum> TaskbarTrayVisibilities
    {
      // Enum.GetValues returns an Array of every declared value, hence the cast; the choices
      // follow the enum without a hand-kept list.
      get { return (TaskbarTrayVisibilityEnum[])Enum.GetValues(typeof(TaskbarTrayVisibilityEnum)); }
    }

    public int MaxRecentItems { get; set; }

    public List<PreferencesAssistantItem> AssistantItems { get; private set; }

    public PreferencesAssistantItem AssistantSelectedItem { get; set; }

    public HotKey NewSnippetHotKey { get; set; }

    public HotKey PopupSearchHotKey { get; set; }

    /// <summary>
    /// The hot keys keep their keys; the window turns them on or off.
    /// </summary>
    public bool NewSnippetHotKeyEnabled
    {
      get { return NewSnippetHotKey.IsEnabled; }
      // The HotKey is rebuilt with the same key and modifiers, so only the enabled flag changes.
      set { NewSnippetHotKey = new HotKey(value, NewSnippetHotKey.Key, NewSnippetHotKey.Modifiers); }
    }

    public bool PopupSearchHotKeyEnabled
    {
      get { return PopupSearchHotKey.IsEnabled; }
      set { PopupSearchHotKey = new HotKey(value, PopupSearchHotKey.Key, PopupSearchHotKey.Modifiers); }
    }

    /// <summary>
    /// The font family name of the code editor.
    /// </summary>
    public string SelectedFont { get; set; }

    public double FontSize { get; set; }

    public bool WordWrap { get; set; }

    public ProxyUsingEnum ProxyUsing
    {
      get { return _proxyUsing; }
      set
      {
        _proxyUsing = value;
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
          // An empty property name tells bindings that every property changed, which also
          // refreshes NoProxy, SystemProxy and ManualProxy.
          handler(this, new PropertyChangedEventArgs(string.Empty));
        }
      }
    }

    // One for each radio button of the proxy choice.
    public bool NoProxy
    {
      get { return ProxyUsing == ProxyUsingEnum.NoProxy; }
      // Only true acts: unchecking a radio button sets it to false, and that must leave the choice
      // to the button being checked.
      set { if (value) ProxyUsing = ProxyUsingEnum.NoProxy; }
    }

    public bool SystemProxy
    {
      get { return ProxyUsing == ProxyUsingEnum.UseSystemProxy; }
      set { if (value) ProxyUsing = ProxyUsingEnum.UseSystemProxy; }
    }

    public bool ManualProxy
    {
      get { return ProxyUsing == ProxyUsingEnum.ManualProxySettings; }
      set { if (value) ProxyUsing = ProxyUsingEnum.ManualProxySettings; }
    }

    public string ManualProxyAddress { get; set; }

    public int ManualProxyPort { get; set; }

    public List<PreferencesHighlightItem> Highlights { get; private set; }

    public ICommand SaveCommand { get; private set; }

    /// <summary>
    /// There is one default highlight: choosing one clears the others.
    /// </summary>
    private void OnHighlightChanged(object sender, PropertyChangedEventArgs e)
    {
      // Clearing another row raises this handler again with IsDefault false, which returns here,
      // so the loop does not recurse; ticking C while A is default sets A to false and leaves C as
      // the default.
      if (!((PreferencesHighlightItem)sender).IsDefault) return;
      foreach (PreferencesHighlightItem item in Highlights)
      {
        if (item != sender) item.IsDefault = false;
      }
    }
  }
}
