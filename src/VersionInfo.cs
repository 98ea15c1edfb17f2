using System.Reflection;

/// <summary>
/// The running program's version, as text that System.Version parses.
/// </summary>
internal static class VersionInfo
{
    public static string GetVersion()
    {
        return typeof(VersionInfo).Assembly.GetName().Version.ToString();
    }
}
