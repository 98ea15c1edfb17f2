using Snippets.ViewModels;
using Snippets.View;

/// <summary>
/// Asks for a label's new name, as RenameSidebarItemCommand does for folders and groups.
/// </summary>
internal sealed class RenameLabelCommand : CommandBase
{
    private readonly LabelVM _label;

    public RenameLabelCommand(LabelVM label)
    {
        _label = label;
    }

    public override bool CanExecute(object parameter)
    {
        return _label != null;
    }

    public override void Execute(object parameter)
    {
        InputBoxWindow dialog = new InputBoxWindow {
            Title = Localization.Menus.RENAME,
            Text = _label.Name
        };
        if (dialog.ShowDialog() == true) {
            _label.Name = dialog.Text;
        }
    }
}
