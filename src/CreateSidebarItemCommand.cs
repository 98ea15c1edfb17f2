/*
 * Base command that creates a new sidebar entry either inside a folder or at the top level of a
 * library, with subclasses supplying the name, type, smart-group filter and expanded state.
 * Execute builds the entity, stores it, attaches it to its parent, logs the change and selects the
 * matching view model.
 */
using System;

using Snippets.ViewModels;

using Snippets.Storage;

internal abstract partial class CreateSidebarItemCommand : CommandBase {
    
    protected readonly SidebarItemVM Target;
    
    protected abstract string GetSmartGroupFilter();
    
    protected CreateSidebarItemCommand(SidebarItemVM target) {
        Target = target;
    }
    
    public override bool CanExecute(object parameter) {
        // Only a folder or a library element can receive a new item, so any other target,
        // including null, disables the command.
        return Target is FolderVM || Target is LibraryElementVM;
    }
    
    public override void Execute(object parameter) {
        SidebarItem parent;
        LibraryElementVM library;
        if (Target is FolderVM) {
            library = ((FolderVM)Target).LibraryElement;
            parent = ((FolderVM)Target).Model;
        } else if (Target is LibraryElementVM) {
            library = (LibraryElementVM)Target;
            parent = null;
        } else {
            // Execute repeats the CanExecute check and returns quietly, so a direct call with an
            // unsupported target changes nothing.
            return;
        }
        SidebarItem item = new SidebarItem();
        item.Name = DefaultName;
        item.Type = ItemType;
        item.SmartGroupFilter = GetSmartGroupFilter();
        item.IsExpanded = DefaultIsExpanded;
        // Siblings are reindexed before the next index is taken, so the new item's index follows
        // the reindexed sequence; with a null parent this applies to the library's top-level
        // items.
        SidebarIndexHelper.ReindexChildren(parent);
        item.Index = SidebarIndexHelper.GetNextIndex(parent);
        item.Parent = parent;
        AppServices.GetStorage().Add(item);
        if (item.Parent != null) {
            item.Parent.Children.Add(item);
            // The parent is expanded and saved so that the new child shows at once.
            item.Parent.IsExpanded = true;
            AppServices.GetStorage().Update(item.Parent);
        }
        ActivityLogger.LogChange(AppServices.GetStorage(), item);
        // This can return null when no view model exists for the item, and then nothing is
        // selected.
        UserSidebarItemVM viewModel = library.GetViewModel(item);
        if (viewModel != null) {
            viewModel.IsSelected = true;
        }
    }
}
