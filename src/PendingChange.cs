using System;
using Snippets.Storage;

/// <summary>
/// One queued change handed out by the sync queue; the taker acknowledges it (the row is deleted)
/// or releases it (the row stays and is handed out again).
/// </summary>
internal sealed class PendingChange
{
    private readonly Action m_Ack;
    private readonly Action m_Nack;

    public PendingChange(SyncQueue entry, object data, Action ack, Action nack)
    {
        ItemType = entry.ObjectType;
        ItemState = entry.Action;
        ItemKey = entry.ObjectKey;
        EntryCreatedDate = entry.Timestamp;
        ItemData = data;
        m_Ack = ack;
        m_Nack = nack;
    }

    public SyncItemType ItemType { get; private set; }

    public ChangeAction ItemState { get; private set; }

    public string ItemKey { get; private set; }

    public object ItemData { get; private set; }

    public DateTime EntryCreatedDate { get; private set; }

    public void Acknowledge()
    {
        m_Ack();
    }

    public void ReleaseEntry()
    {
        m_Nack();
    }
}
