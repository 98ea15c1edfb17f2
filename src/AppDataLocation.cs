using System;
using System.Globalization;

/// <summary>
/// The folder that holds the log and archive files; their names start with the ISO date, so an
/// ordinal sort of the names is their time order.
/// </summary>
internal sealed class AppDataLocation
{
    public AppDataLocation(string directory)
    {
        Directory = directory;
    }

    public string Directory { get; private set; }

    public static string FormatIsoDate(DateTime date)
    {
        return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
