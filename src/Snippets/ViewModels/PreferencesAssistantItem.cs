namespace Snippets.ViewModels
{
  /// <summary>
  /// A folder or group the tray menu can start from; a null key stands for the whole library.
  /// </summary>
  public class PreferencesAssistantItem
  {
    private readonly string _key;

    public PreferencesAssistantItem(string key, string name)
    {
      _key = key;
      Name = name;
    }

    public string Name { get; private set; }

    public string GetKey()
    {
      return _key;
    }

    public override string ToString()
    {
      return Name;
    }
  }
}
