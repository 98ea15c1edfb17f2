using System.IO;

/// <summary>
/// Opens the program's embedded resources by their logical name; null when there is none.
/// </summary>
internal static class ResourceLoader
{
    public static Stream GetStreamFromResourceKey(string name)
    {
        return typeof(ResourceLoader).Assembly.GetManifestResourceStream(name);
    }
}
