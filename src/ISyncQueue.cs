using System;

/// <summary>
/// The queue of changes waiting to be sent; handlers are told when it changes or runs empty.
/// </summary>
internal interface ISyncQueue
{
  void Enqueue(string key, SyncItemType itemType, ChangeAction action, object value);
  void AddCommandQueueChangedHandler(Action action);
  void RemoveCommandQueueChangedHandler(Action action);
  void AddCommandQueueEmptyHandler(Action action);
  void RemoveCommandQueueEmptyHandler(Action action);
  PendingChange GetNextChange();
}
