using System;
using Snippets.Storage;

/// <summary>
/// Records each local change as one row of the sync queue, which the upload side sends to the
/// online service; rows wait there while sync is off.
/// </summary>
internal static class ActivityLogger
{
    /// <summary>
    /// A field of a snippet was changed.
    /// </summary>
    public static void LogChange(IEntityStorage storage, string key, string field, object value, DateTime? date)
    {
        storage.SyncQueue.Enqueue(key, SyncItemType.Snippet, ChangeAction.Edited, new FieldEditActionContainer(field, value, date));
    }

    /// <summary>
    /// A sidebar item was created.
    /// </summary>
    public static void LogChange(IEntityStorage storage, SidebarItem item)
    {
        storage.SyncQueue.Enqueue(item.Key, SyncItemType.SidebarItem, ChangeAction.New, new SidebarItemContract(item));
    }

    /// <summary>
    /// A snippet was created.
    /// </summary>
    public static void LogChange(IEntityStorage storage, Snippet snippet)
    {
        storage.SyncQueue.Enqueue(snippet.Key, SyncItemType.Snippet, ChangeAction.New, new SnippetContract(snippet));
    }

    /// <summary>
    /// A label was created.
    /// </summary>
    public static void LogChange(IEntityStorage storage, Label label)
    {
        storage.SyncQueue.Enqueue(label.Key, SyncItemType.Label, ChangeAction.New, new LabelContract(label));
    }

    /// <summary>
    /// A field of a label was changed.
    /// </summary>
    public static void LogChange(IEntityStorage storage, Label label, string field, object value)
    {
        storage.SyncQueue.Enqueue(label.Key, SyncItemType.Label, ChangeAction.Edited, new FieldEditActionContainer(field, value, DateTime.Now));
    }

    /// <summary>
    /// A label was deleted.
    /// </summary>
    public static void LogDeletion(IEntityStorage storage, Label label)
    {
        storage.SyncQueue.Enqueue(label.Key, SyncItemType.Label, ChangeAction.Deleted, null);
    }

    /// <summary>
    /// A sidebar item was deleted.
    /// </summary>
    public static void LogDeletion(IEntityStorage storage, string key)
    {
        storage.SyncQueue.Enqueue(key, SyncItemType.SidebarItem, ChangeAction.Deleted, null);
    }

    /// <summary>
    /// A field of a sidebar item was changed.
    /// </summary>
    public static void LogSidebarItemChange(IEntityStorage storage, string key, string field, object value)
    {
        storage.SyncQueue.Enqueue(key, SyncItemType.SidebarItem, ChangeAction.Edited, new FieldEditActionContainer(field, value, DateTime.Now));
    }

    /// <summary>
    /// A snippet was deleted for good.
    /// </summary>
    public static void LogSnippetDeletion(IEntityStorage storage, string key)
    {
        storage.SyncQueue.Enqueue(key, SyncItemType.Snippet, ChangeAction.Deleted, null);
    }

    /// <summary>
    /// A field of a highlight was changed.
    /// </summary>
    public static void LogHighlightChange(IEntityStorage storage, string key, string field, object value)
    {
        storage.SyncQueue.Enqueue(key, SyncItemType.SSG, ChangeAction.Edited, new FieldEditActionContainer(field, value, DateTime.Now));
    }
}
