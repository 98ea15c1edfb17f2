using System;

/// <summary>
/// The program cannot go on from the state it is in (for example a database that cannot be set up).
/// </summary>
[Serializable]
public class InvalidStateException : Exception
{
    public InvalidStateException(string message) : base(message)
    {
    }

    public InvalidStateException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
