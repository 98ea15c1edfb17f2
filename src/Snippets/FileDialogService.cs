using Microsoft.Win32;

namespace Snippets {
	/// <summary>
	/// Asks the user for file names through the system's file dialogs.
	/// </summary>
	internal sealed class FileDialogService {
		public static readonly FileDialogService Instance = new FileDialogService();

		/// <summary>
		/// Shows a save dialog proposing the given file name; null when it is cancelled.
		/// </summary>
		public string AskSaveFileName(string fileName) {
			var dialog = new SaveFileDialog();
			dialog.FileName = fileName;
			return dialog.ShowDialog() == true ? dialog.FileName : null;
		}
	}
}
