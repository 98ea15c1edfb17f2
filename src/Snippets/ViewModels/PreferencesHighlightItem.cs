namespace Snippets.ViewModels
{
  using System.ComponentModel;

  /// <summary>
  /// One highlight in the preferences: whether it is shown and whether it is the default.
  /// </summary>
  public class PreferencesHighlightItem : INotifyPropertyChanged
  {
    private bool _isDefault;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Key { get; set; }

    public string Name { get; set; }

    public bool IsVisible { get; set; }

    public bool IsDefault
    {
      get { return _isDefault; }
      set
      {
        _isDefault = value;
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
          handler(this, new PropertyChangedEventArgs("IsDefault"));
        }
      }
    }
  }
}
