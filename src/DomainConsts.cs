/// <summary>
/// Fixed texts of the snippet domain.
/// </summary>
internal static class DomainConsts
{
    /// <summary>
    /// Marks a wrapped continuation row in the code editor's line-number gutter.
    /// </summary>
    public const string NUMBER_SEPARATOR = "·";
}
