using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Snippets.Base {
	/// <summary>
	/// The Win32 calls the tray uses to find and bring back the window it pastes into.
	/// </summary>
	internal static class NativeWindowHelper {
		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int GetWindowTextLength(IntPtr hWnd);

		public static string GetWindowText(IntPtr hWnd) {
			var text = new StringBuilder(GetWindowTextLength(hWnd) + 1);
			GetWindowText(hWnd, text, text.Capacity);
			return text.ToString();
		}
	}
}
