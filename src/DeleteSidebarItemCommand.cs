/*
 * Deletes a user sidebar item with everything beneath it: a group's snippets are unlinked, a
 * folder's children are deleted recursively, and each deletion is saved and logged. Afterwards the
 * siblings that remain under the former parent are reindexed.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using Snippets.Storage;

using Snippets.ViewModels;

internal sealed class DeleteSidebarItemCommand : CommandBase {
    
    private readonly UserSidebarItemVM _item;
    
    public DeleteSidebarItemCommand(UserSidebarItemVM item) {
        _item = item;
    }
    
    public override bool CanExecute(object parameter) {
        // Only a null item disables the command; the item's type is not checked here.
        return _item != null;
    }
    
    public override void Execute(object parameter) {
        SidebarItem model = _item.Model;
        // This is read before deleting, because DeleteItem sets Parent to null.
        SidebarItem parent = model.Parent;
        DeleteItem(model);
        SidebarIndexHelper.ReindexChildren(parent);
    }
    
    /// <summary>
    /// Recursive example: deleting folder F that holds group G with snippet S removes F from its
    /// parent, then removes G from F, clears S's link to G and saves and logs S, deletes G, and
    /// finally deletes F.
    /// </summary>
    private static void DeleteItem(SidebarItem item) {
        SidebarItem parent = item.Parent;
        if (parent != null) {
            parent.Children.Remove(item);
            AppServices.GetStorage().Update(parent);
        }
        item.Parent = null;
        if (item.Type == SidebarItemTypeEnum.Group) {
            // Snippets are iterated from a copy because the collection is cleared before the loop.
            List<Snippet> snippets = new List<Snippet>(item.Snippets);
            item.Snippets.Clear();
            foreach (Snippet snippet in snippets) {
                AppServices.GetStorage().Update(snippet);
                ActivityLogger.LogChange(AppServices.GetStorage(), snippet.Key, FieldEditActionType.UpdateGroupsCollection,
                    snippet.Groups.Select(g => g.Key).ToArray(), snippet.DateModified);
            }
        } else if (item.Type == SidebarItemTypeEnum.Folder) {
            // A copy is needed because each recursive call removes its child from item.Children.
            List<SidebarItem> children = new List<SidebarItem>(item.Children);
            foreach (SidebarItem child in children) {
                DeleteItem(child);
            }
        }
        AppServices.GetStorage().Delete(item);
        ActivityLogger.LogDeletion(AppServices.GetStorage(), item.Key);
    }
}
