using System;

/// <summary>
/// BeginInvoke queues the action without waiting for it; Invoke blocks until it has run.
/// </summary>
internal interface IUiDispatcher
{
  void BeginInvoke(string key, DispatchPriority priority, ChangeAction action, object value);
  void BeginInvoke(Action action);
  void Invoke(Action action);
  void InvokeLater(Action action);
  void InvokeIdle(Action action);
  PendingChange GetNextChange();
}
