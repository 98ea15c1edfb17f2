/*
 * Supplies the folder settings for the shared sidebar-item creation command: a default name read
 * from a string resource, an empty smart-group filter, and a new folder that starts expanded so
 * its future children are visible.
 */
using Snippets.ViewModels;

using Snippets.Storage;

internal sealed class CreateFolderCommand : CreateSidebarItemCommand {
    
    public CreateFolderCommand(SidebarItemVM target) : base(target) {
    }
    
    protected override string DefaultName {
        get { return StringResources.GetString(-1183880870); }
    }
    
    protected override SidebarItemTypeEnum ItemType {
        get { return SidebarItemTypeEnum.Folder; }
    }
    
    protected override string GetSmartGroupFilter() {
        return string.Empty;
    }
    
    protected override bool DefaultIsExpanded {
        get { return true; }
    }
}
