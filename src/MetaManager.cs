/// <summary>
/// Batches of logged changes.
/// </summary>
internal static class MetaManager
{
    /// <summary>
    /// Opens a batch of changes. Each change is queued as it is logged and nothing closes a batch,
    /// so nothing is held back here.
    /// </summary>
    public static void BeginChanges()
    {
    }
}
