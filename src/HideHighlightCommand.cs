/*
 * Hides a highlight by setting IsHidden on the view model given at construction, and is disabled
 * if that view model is null.
 */
using Snippets.Storage;
using Snippets.ViewModels;

sealed class HideHighlightCommand : CommandBase
{
    readonly HighlightVM _vm;

    public HideHighlightCommand(HighlightVM vm)
    {
        _vm = vm;
    }

    public override bool CanExecute(object parameter)
    {
        return _vm != null;
    }

    public override void Execute(object parameter)
    {
        _vm.IsHidden = true;
    }
}
