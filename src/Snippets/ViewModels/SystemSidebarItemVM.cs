/*
 * Gives system sidebar entries a fixed key set by the subclass, a display name looked up from that
 * key, and an expansion flag held only in memory.
 */
namespace Snippets.ViewModels
{
  using global::Snippets.Base;
  using global::Snippets.Storage;

  public abstract class SystemSidebarItemVM : SidebarItemVM
  {
    private readonly string _key;

    protected SystemSidebarItemVM(string key)
    {
      _key = key;
    }

    public override string Key
    {
      get { return _key; }
    }

    public override string Name
    {
      get { return StringConsts.GetSystemSidebarItemName(_key); }
      // Assignments are ignored, so the name always follows the key.
      set { }
    }

    public override bool IsExpanded 
    { 
      get; 
      set; 
    }
  }
}
