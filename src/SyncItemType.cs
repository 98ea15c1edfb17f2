using System.Data.Entity.Core.Objects.DataClasses;

/// <summary>
/// The kind of item a queued change is about; the numbers are stored in SyncQueues.ObjectType.
/// </summary>
[EdmEnumType(NamespaceName = "SnippetsModel")]
public enum SyncItemType
{
    Snippet = 0,
    SidebarItem = 1,
    Label = 2,
    SSG = 3,
}
