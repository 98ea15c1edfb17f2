using Snippets.ViewModels;

/// <summary>
/// Deletes a label; the snippets that carried it lose it and are kept.
/// </summary>
internal sealed class DeleteLabelCommand : CommandBase
{
    private readonly LabelVM _label;

    public DeleteLabelCommand(LabelVM label)
    {
        _label = label;
    }

    public override bool CanExecute(object parameter)
    {
        return _label != null;
    }

    public override void Execute(object parameter)
    {
        AppServices.GetStorage().Delete(_label.Model);
        ActivityLogger.LogDeletion(AppServices.GetStorage(), _label.Model);
    }
}
