using System;
using System.Net.NetworkInformation;
using System.Threading;

/// <summary>
/// Runs DoWork on its own background thread, one pass at a time: a pass starts when work is
/// requested, and again after TimeToWaitBeforeNextRun unless that is TimeSpan.MaxValue, which
/// waits for the next request. Dispose stops the thread and calls FinalizeWork once.
/// </summary>
internal abstract class SyncJob : IDisposable
{
    private readonly object m_Lock = new object();
    private Thread m_Thread;
    private bool m_WorkRequested;
    private bool m_Disposed;

    protected abstract TimeSpan TimeToWaitBeforeNextRun { get; }

    protected abstract string DisplayName { get; }

    protected abstract void DoWork();

    protected abstract void FinalizeWork();

    public void RequestWork()
    {
        lock (m_Lock)
        {
            if (m_Disposed) return;
            m_WorkRequested = true;
            if (m_Thread == null)
            {
                m_Thread = new Thread(Run) { IsBackground = true, Name = DisplayName };
                m_Thread.Start();
            }
            Monitor.Pulse(m_Lock);
        }
    }

    public void Dispose()
    {
        lock (m_Lock)
        {
            if (m_Disposed) return;
            m_Disposed = true;
            Monitor.Pulse(m_Lock);
        }
        FinalizeWork();
    }

    protected bool IsOnline()
    {
        return NetworkInterface.GetIsNetworkAvailable();
    }

    private void Run()
    {
        while (true)
        {
            lock (m_Lock)
            {
                m_WorkRequested = false;
            }
            DoWork();
            lock (m_Lock)
            {
                TimeSpan wait = TimeToWaitBeforeNextRun;
                if (!m_WorkRequested && !m_Disposed)
                {
                    if (wait == TimeSpan.MaxValue) Monitor.Wait(m_Lock);
                    else Monitor.Wait(m_Lock, wait);
                }
                if (m_Disposed) return;
            }
        }
    }
}
