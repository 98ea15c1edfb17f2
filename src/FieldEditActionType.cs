/// <summary>
/// Names of the fields that queued edits carry.
/// </summary>
internal static class FieldEditActionType
{
    /// <summary>
    /// The groups of a snippet (the same field the group edits log).
    /// </summary>
    public static readonly string UpdateGroupsCollection = StringResources.GetString(-1183880281);
}
