using System.Data.Entity.Core.Objects.DataClasses;

/// <summary>
/// What a queued change does (New, Edited, Deleted) or which way it goes (FromServer, ToServer);
/// the numbers are stored in SyncQueues.Action.
/// </summary>
[EdmEnumType(NamespaceName = "SnippetsModel")]
public enum ChangeAction
{
    New = 0,
    Edited = 1,
    Deleted = 2,
    FromServer = 3,
    ToServer = 4,
}
