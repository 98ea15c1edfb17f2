using System;

/// <summary>
/// Unix time: whole seconds since 1970-01-01 UTC.
/// </summary>
internal static class TimeStamper
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long ToUnixTime(DateTime value)
    {
        return (long)(value.ToUniversalTime() - Epoch).TotalSeconds;
    }
}
