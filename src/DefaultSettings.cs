using System;

/// <summary>
/// Defaults for settings that have no stored value.
/// </summary>
internal static class DefaultSettings
{
    public const string CodeEditorFontName = "Consolas";

    // Delays of the sync job: after a successful pass (and the first), after a failed connection,
    // at the first error of a streak (then doubled), and the most it waits.
    public static readonly TimeSpan DefaultTimeBeforeNextRun = TimeSpan.FromSeconds(5);
    public static readonly TimeSpan SpecialWaitTimeBeforeNextRun = TimeSpan.FromMinutes(1);
    public static readonly TimeSpan FirstErrorTimeBeforeNextRun = TimeSpan.FromMinutes(5);
    public static readonly TimeSpan MaxTimeBeforeNextRun = TimeSpan.FromMinutes(60);
}
