using Snippets.ViewModels;

internal sealed class RefreshLibraryCommand : CommandBase2 {
    
    public RefreshLibraryCommand(MainWindowVM viewModel) : base(viewModel) {
    }
    
    /// <summary>
    /// Enabled only when the stored settings report the inspector view mode.
    /// </summary>
    public override bool CanExecute(object parameter) {
        return AppServices.GetStorage().Settings.InspectorViewMode();
    }
    
    public override void Execute(object parameter) {
        AppServices.GetLibrary().Refresh();
    }
}
