/*
 * Adds no data to its base, but its own type lets callers catch it separately.
 */
using System;

[Serializable]
sealed class SyncException : AuthenticationException
{
    public SyncException(string message)
        : base(message) { }

    public SyncException(string message, Exception inner)
        : base(message, inner) { }
}
