using System.Linq;
using Snippets.Storage;
using Snippets.ViewModels;

/// <summary>
/// Puts the label named by the parameter text on the selected snippet, creating the label when no
/// label has that name. Empty text does nothing (the window also sends it when the box loses focus).
/// </summary>
internal sealed class AddLabelCommand : MainWindowCommandBase
{
    public AddLabelCommand(MainWindowVM vm)
        : base(vm)
    {
    }

    public override bool CanExecute(object parameter)
    {
        return MainViewModel.SelectedSnippet != null && !string.IsNullOrEmpty(parameter as string);
    }

    public override void Execute(object parameter)
    {
        if (!CanExecute(parameter)) return;

        string name = (string)parameter;
        Snippet snippet = MainViewModel.SelectedSnippet.Model;
        Label label = AppServices.GetStorage().FindLabelByName(name);
        if (label == null) {
            label = new Label();
            label.Name = name;
            AppServices.GetStorage().Add(label);
            ActivityLogger.LogChange(AppServices.GetStorage(), label);
        }

        if (!snippet.Labels.Contains(label)) {
            snippet.Labels.Add(label);

            AppServices.GetStorage().Update(snippet);
            // The log records the snippet's label keys after the addition, as RemoveLabelCommand does.
            ActivityLogger.LogChange(AppServices.GetStorage(), snippet.Key, StringResources.GetString(-1183880259), snippet.Labels.Select(item => item.Key).ToArray(), snippet.DateModified);
        }
    }
}
