using Snippets.ViewModels;

internal sealed class RefreshLibraryCommand : MainWindowCommandBase {
    
    public RefreshLibraryCommand(MainWindowVM viewModel) : base(viewModel) {
    }
    
    /// <summary>
    /// Enabled only while the stored inspector view mode shows more than the code.
    /// </summary>
    public override bool CanExecute(object parameter) {
        return AppServices.GetStorage().Settings.UI_InspectorViewMode != (int)DetailedViewEnum.OnlyCode;
    }
    
    public override void Execute(object parameter) {
        AppServices.GetLibrary().Refresh();
    }
}
