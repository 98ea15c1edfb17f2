/*
 * Supplies the group settings for the shared sidebar-item creation command: a default name read
 * from a string resource, an empty smart-group filter, and a new group that starts collapsed,
 * unlike a new folder.
 */
using Snippets.ViewModels;

using Snippets.Storage;

internal sealed class CreateGroupCommand : CreateSidebarItemCommand {
    
    public CreateGroupCommand(SidebarItemVM target) : base(target) {
    }
    
    protected override string DefaultName {
        get { return StringResources.GetString(-1183880887); }
    }
    
    protected override SidebarItemTypeEnum ItemType {
        get { return SidebarItemTypeEnum.Group; }
    }
    
    protected override string GetSmartGroupFilter() {
        return string.Empty;
    }
    
    protected override bool DefaultIsExpanded {
        get { return false; }
    }
}
