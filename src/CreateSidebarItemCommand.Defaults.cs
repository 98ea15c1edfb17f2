using Snippets.Storage;

/// <summary>
/// What each kind of new sidebar item starts with.
/// </summary>
internal abstract partial class CreateSidebarItemCommand
{
    protected abstract string DefaultName { get; }

    protected abstract SidebarItemTypeEnum ItemType { get; }

    protected abstract bool DefaultIsExpanded { get; }
}
