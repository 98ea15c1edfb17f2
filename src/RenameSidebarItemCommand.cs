/*
 * Asks for a new name in a modal input box, titled with the item's type and filled with its
 * current name, and assigns the entered text to the view model.
 */
using System;

using Snippets.Base;

using Snippets.ViewModels;

using Snippets.View;

internal sealed class RenameSidebarItemCommand : CommandBase {
    
    private readonly UserSidebarItemVM _item;
    
    public RenameSidebarItemCommand(UserSidebarItemVM item) {
        _item = item;
    }
    
    public override bool CanExecute(object parameter) {
        return _item != null;
    }
    
    public override void Execute(object parameter) {
        InputBoxWindow dialog = new InputBoxWindow {
            Title = string.Format(StringResources.GetString(-1183880839), StringConsts.GetTypeName(_item.Type)),
            Text = _item.Name
        };
        // ShowDialog returns a nullable bool, so only true applies the text; cancelling or closing
        // the dialog keeps the old name.
        if (dialog.ShowDialog() == true) {
            _item.Name = dialog.Text;
        }
    }
}
