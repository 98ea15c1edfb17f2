using System.Runtime.Serialization;
using Snippets.Storage;

/// <summary>
/// A sidebar item as the online service and the sync queue carry it; the parent is given by key.
/// </summary>
[DataContract]
public class SidebarItemContract
{
    public SidebarItemContract()
    {
    }

    public SidebarItemContract(SidebarItem item)
    {
        Key = item.Key;
        Name = item.Name;
        Type = item.Type;
        IsExpanded = item.IsExpanded;
        SmartGroupFilter = item.SmartGroupFilter;
        Index = item.Index;
        ParentKey = item.Parent == null ? null : item.Parent.Key;
    }

    [DataMember] public string Key { get; set; }
    [DataMember] public string Name { get; set; }
    [DataMember] public SidebarItemTypeEnum Type { get; set; }
    [DataMember] public bool IsExpanded { get; set; }
    [DataMember] public string SmartGroupFilter { get; set; }
    [DataMember] public long Index { get; set; }
    [DataMember] public string ParentKey { get; set; }

    /// <summary>
    /// A detached entity with the contract's values; the parent is left for the library to resolve
    /// from ParentToSetKey.
    /// </summary>
    public SidebarItem ConstructEntity()
    {
        return new SidebarItem {
            Key = Key, Name = Name, Type = Type, IsExpanded = IsExpanded,
            SmartGroupFilter = SmartGroupFilter, Index = Index, ParentToSetKey = ParentKey
        };
    }
}
