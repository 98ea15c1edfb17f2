/*
 * Keeps a database-backed queue of sync commands and hands them out one at a time. Enqueue
 * serializes the payload to XML, saves a row through a new SnippetsContext and raises the
 * queue-changed handlers. GetNextChange first drops conflicting or superseded rows, then takes the
 * row with the lowest ID, remembers that ID in m_CurrentCommandId and returns it in a
 * PendingChange with two callbacks: ack deletes that row and raises the queue-empty handlers once
 * nothing is left, nack only forgets the ID so the row is offered again. m_Lock covers retrieval,
 * deletion and the emptiness check; Enqueue does not take it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Snippets.Storage;

internal sealed class SyncQueueStore : ISyncQueue
{
    private readonly String m_ConnectionString;

    /// <summary>
    /// Guards the read-then-modify steps on the queue table and on m_CurrentCommandId in
    /// GetNextChange, the ack callback and IsEmpty.
    /// </summary>
    private readonly Object                          m_Lock              = new Object();
    /// <summary>
    /// ID of the row handed out by the last GetNextChange, or null when no change is outstanding.
    /// The ack callback deletes by this value, so a second GetNextChange before the ack replaces it
    /// and the ack then targets the newer row.
    /// </summary>
    private          Int64?                          m_CurrentCommandId;
    private          Action                          m_CommandQueueChanged;
    private          Action                          m_CommandQueueEmpty;
    private static readonly XmlSerializer            m_ChangesSerializer = new XmlSerializer(typeof (ChangesContainer));
    /// <summary>
    /// A namespace list with only an empty prefix and URI keeps the xsi and xsd namespace
    /// declarations out of the written XML.
    /// </summary>
    private static readonly XmlSerializerNamespaces  m_EmptySerializerNs = new XmlSerializerNamespaces(new [] { new XmlQualifiedName(String.Empty, String.Empty)} );

    public SyncQueueStore(String connectionString)
    {
        m_ConnectionString = connectionString;
        m_CurrentCommandId = null;
    }

    #region Event handler

    /// <summary>
    /// Combines the handler with the current delegate and publishes the result with
    /// CompareExchange; if another thread changed the field in between, the exchange returns a
    /// different reference and the loop retries on the fresh value, so no concurrent add or remove
    /// is lost.
    /// </summary>
    public void AddCommandQueueChangedHandler(Action value)
    {
        Action action;
        Action action3;
        do
        {
            action = m_CommandQueueChanged;
            var action2 = (Action)Delegate.Combine(action, value);
            action3 = System.Threading.Interlocked.CompareExchange(ref m_CommandQueueChanged, action2, action);
        }
        while (!ReferenceEquals(action3, action));
    }

    /// <summary>
    /// Same retry loop using Delegate.Remove; removing a handler that is not subscribed leaves the
    /// delegate unchanged.
    /// </summary>
    public void RemoveCommandQueueChangedHandler(Action value)
    {
        Action action;
        Action action3;
        do
        {
            action = m_CommandQueueChanged;
            var action2 = (Action)Delegate.Remove(action, value);
            action3 = System.Threading.Interlocked.CompareExchange(ref m_CommandQueueChanged, action2, action);
        }
        while (!ReferenceEquals(action3, action));
    }

    public void AddCommandQueueEmptyHandler(Action value)
    {
        Action action;
        Action action3;
        do
        {
            action = m_CommandQueueEmpty;
            var action2 = (Action)Delegate.Combine(action, value);
            action3 = System.Threading.Interlocked.CompareExchange(ref m_CommandQueueEmpty, action2, action);
        }
        while (!ReferenceEquals(action3, action));
    }

    public void RemoveCommandQueueEmptyHandler(Action value)
    {
        Action action;
        Action action3;
        do
        {
            action = m_CommandQueueEmpty;
            var action2 = (Action)Delegate.Remove(action, value);
            action3 = System.Threading.Interlocked.CompareExchange(ref m_CommandQueueEmpty, action2, action);
        }
        while (!ReferenceEquals(action3, action));
    }

    #endregion

    /// <summary>
    /// Each call uses its own context, disposed in the finally block. Null data and empty strings
    /// are stored as a null Data column. Handlers are raised only after SaveChanges succeeds; if it
    /// throws, the exception propagates with no notification.
    /// </summary>
    public void Enqueue(String key, SyncItemType type, ChangeAction direction, Object data)
    {
        var context = new SnippetsContext(m_ConnectionString);

        try
        {
            var queueEntry = new SyncQueue
                             {
                                 Timestamp  = DateTime.Now,
                                 ObjectKey  = key,
                                 ObjectType = type,
                                 Action     = direction,
                                 Data       = XmlSerialize(data)
                             };

            context.GetSyncQueues().AddObject(queueEntry);
            context.SaveChanges();

            // notify subscribers of the changed queue, if any
            OnCommandQueueChanged();
        }
        finally
        {
            context.Dispose();
        }
    }

    /// <summary>
    /// Loads the whole queue into memory, then checks each distinct ObjectKey. Example: key "a"
    /// with one ToServer and one FromServer row loses both rows; key "b" with only FromServer rows
    /// keeps all of them, duplicates included; a key with no FromServer row is left untouched. All
    /// deletions are written by the single SaveChanges at the end.
    /// </summary>
    private static void ShrinkDatabaseObjects(SnippetsContext context)
    {
        var all = context.GetSyncQueues().ToList();

        var distinctKeys = new HashSet<String>();

        foreach (var item in all)
        {
            distinctKeys.Add(item.ObjectKey);
        }

        // ReSharper disable PossibleUnintendedReferenceComparison
        foreach (var key in distinctKeys)
        {
            // Deferred query over the in-memory list, so each Any or Where below runs it again
            // over all rows.
            var allForKey = all.Where(v => v.ObjectKey == key);

            // if a key has both kinds of commands queued, all of its commands are dropped,
            // otherwise only the commands that are superseded by the FromServer command are dropped
            if (allForKey.Any(v => v.Action == ChangeAction.FromServer))
            {
                if (allForKey.Any(v => v.Action == ChangeAction.ToServer))
                {
                    allForKey.ToList().ForEach(context.DeleteObject);
                }
                else
                {
                    allForKey.Where(v => v.Action != ChangeAction.FromServer).ToList().ForEach(context.DeleteObject);
                }
            }
        }
        // ReSharper restore PossibleUnintendedReferenceComparison

        context.SaveChanges();
    }

    #region Methods for Command retrieval by main net component, so we do not have to expose the queue object or provide a "Remove(Command)" method.

    /// <summary>
    /// Returns null when the queue is empty before or after shrinking; in the second case the
    /// queue-empty handlers run while m_Lock is still held. Any exception clears m_CurrentCommandId
    /// before it is rethrown, so a failed call leaves no change outstanding.
    /// </summary>
    public PendingChange GetNextChange()
    {
        SyncQueue command;
        PendingChange change;

        SnippetsContext context;

        try
        {
            context = new SnippetsContext(m_ConnectionString);

            try
            {
                lock (m_Lock)
                {
                    if (!context.GetSyncQueues().Any())
                    {
                        return null;
                    }

                    // this first shrinks big groups of similar commands into smaller ones, i.e. removes duplicates
                    ShrinkDatabaseObjects(context);

                    if (!context.GetSyncQueues().Any())
                    {
                        // if there are no commands in the queue, then there is nothing to request,
                        // and we are already where we should be, so notify our listeners
                        OnCommandQueueEmpty();

                        return null;
                    }

                    // at this point we know the queue is not empty -- yet

                    m_CurrentCommandId = context.GetSyncQueues().Min(v => v.ID);

                    command = context.GetSyncQueues().Where(v => v.ID == m_CurrentCommandId).SingleOrDefault();

                    // The ack and nack callbacks passed here act on m_CurrentCommandId, not on
                    // this command object.
                    change = new PendingChange(command, XmlDeserialize(command.Data), FinishRetrieveAck, FinishRetrieveNack);
                }

                return change;
            }
            finally
            {
                context.Dispose();
            }
        }
        catch (Exception)
        {
            m_CurrentCommandId = null;
            throw;
        }
    }

    /// <summary>
    /// Opens a fresh context for each read and takes m_Lock, so it never sees the table between the
    /// delete and the emptiness check in the ack callback.
    /// </summary>
    public Boolean IsEmpty
    {
        get
        {
            lock (m_Lock)
            {
                var context = new SnippetsContext(m_ConnectionString);
                try
                {
                    return !context.GetSyncQueues().Any();
                }
                finally
                {
                    context.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Deletes the row whose ID matches m_CurrentCommandId; if no row matches, it only logs. The
    /// emptiness check runs in the same lock as the delete, but the handlers run after the lock is
    /// released. The outer finally clears the ID even when the delete or save throws.
    /// </summary>
    private void FinishRetrieveAck()
    {
        try
        {
            var context = new SnippetsContext(m_ConnectionString);

            try
            {
                Boolean isEmpty;

                // locking is vital here, because delete and requery operations must be performed atomically
                lock (m_Lock)
                {
                    var command = context.GetSyncQueues().Where(v => v.ID == m_CurrentCommandId).SingleOrDefault();
                    if (command != null) 
                    {
                        context.GetSyncQueues().DeleteObject(command);
                        context.SaveChanges();
                    }
                    else
                    {
                        Logger.Log(StringResources.ErrorCannotDeleteRequestedCommand, m_CurrentCommandId);
                    }

                    isEmpty = !context.GetSyncQueues().Any();
                }

                if (isEmpty)
                {
                    // if there are no commands in the queue, then there is nothing to request,
                    // and we are already where we should be, so notify our listeners
                    OnCommandQueueEmpty();
                }
            }
            finally
            {
                context.Dispose();
            }
        }
        finally
        {
            m_CurrentCommandId = null;
        }
    }

    /// <summary>
    /// Leaves the row in the table, so the next GetNextChange offers it again unless shrinking
    /// removes it.
    /// </summary>
    private void FinishRetrieveNack()
    {
        m_CurrentCommandId = null;
    }

    #endregion

    /// <summary>
    /// Copies the field first so a concurrent removal between the null check and the call cannot
    /// leave it null.
    /// </summary>
    private void OnCommandQueueChanged()
    {
        var handler = m_CommandQueueChanged;
        if (handler != null)
        {
            handler();
        }
    }

    private void OnCommandQueueEmpty()
    {
        var handler = m_CommandQueueEmpty;
        if (handler != null)
        {
            handler();
        }
    }

    #region De-/Serialization Helpers

    // See: https://stackoverflow.com/questions/4123590/serialize-an-object-to-xml

    private static String XmlSerialize(Object data)
    {
        // XmlDeserialize maps null or empty text back to null, so an empty string passed to
        // Enqueue comes back as null.
        if (data == null || (data is String && String.IsNullOrEmpty((String)data)))
        {
            return null;
        }

        using (var memoryStream = new System.IO.MemoryStream())
        {
            m_ChangesSerializer.Serialize(memoryStream, new ChangesContainer { Data = data }, m_EmptySerializerNs);
            // Rewinds the stream so the reader starts at the first serialized byte.
            memoryStream.Position = 0;

            var reader = new System.IO.StreamReader(memoryStream);
            return reader.ReadToEnd();
        }
    }

    private static Object XmlDeserialize(String xml)
    {
        if (String.IsNullOrEmpty(xml))
        {
            return null;
        }

        using (var memoryStream = new System.IO.MemoryStream())
        {
            // The string is written as UTF-16 bytes without a byte order mark, and the serializer
            // reads from that stream.
            var buffer = System.Text.Encoding.Unicode.GetBytes(xml);
            memoryStream.Write(buffer, 0, buffer.Length);

            memoryStream.Position = 0;

            // Unwraps the container, so callers get an object rebuilt from the stored XML rather
            // than the wrapper.
            return ((ChangesContainer) m_ChangesSerializer.Deserialize(memoryStream)).Data;
        }
    }

    #endregion
}
