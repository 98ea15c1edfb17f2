namespace Snippets.ViewModels
{
  /// <summary>
  /// One highlight in the preferences: whether it is shown and whether it is the default.
  /// </summary>
  public class PreferencesHighlightItem
  {
    public string Key { get; set; }

    public string Name { get; set; }

    public bool IsVisible { get; set; }

    public bool IsDefault { get; set; }
  }
}
