using System.Windows;

namespace Snippets {
	/// <summary>
	/// Brings the main window to the front from any thread (tray, hot keys).
	/// </summary>
	internal static class MainWindowActions {
		public static void DisplayWindow_OnMainThread() {
			Application.Current.Dispatcher.Invoke(() => {
				Window window = Application.Current.MainWindow;
				window.Show();
				if (window.WindowState == WindowState.Minimized) {
					window.WindowState = WindowState.Normal;
				}
				window.Activate();
			});
		}
	}
}
