using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Snippets.Base.HotKeys {
	/// <summary>
	/// Registers the global hot keys of the settings on a window's handle and reports which UI
	/// action was pressed.
	/// </summary>
	internal sealed class GlobalHotKeys : IDisposable {
		private const int WM_HOTKEY = 0x0312;

		[DllImport("user32.dll")]
		private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint modifiers, uint virtualKey);

		[DllImport("user32.dll")]
		private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

		private readonly IntPtr _handle;
		private readonly HwndSource _source;
		private readonly Action<HotKeyUIActionEnum> _pressed;
		private readonly List<int> _registered = new List<int>();

		public GlobalHotKeys(Window window, Action<HotKeyUIActionEnum> pressed) {
			_handle = new WindowInteropHelper(window).EnsureHandle();
			_source = HwndSource.FromHwnd(_handle);
			_source.AddHook(WndProc);
			_pressed = pressed;
		}

		/// <summary>
		/// A disabled hot key is left unregistered; ModifierKeys and Keys carry the Win32 values.
		/// </summary>
		public void Register(HotKey hotKey, HotKeyUIActionEnum action) {
			if (!hotKey.IsEnabled) return;
			if (RegisterHotKey(_handle, (int)action, (uint)hotKey.Modifiers, (uint)hotKey.Key)) {
				_registered.Add((int)action);
			}
		}

		public void Dispose() {
			_registered.ForEach(id => UnregisterHotKey(_handle, id));
			_registered.Clear();
			_source.RemoveHook(WndProc);
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
			if (msg == WM_HOTKEY) {
				_pressed((HotKeyUIActionEnum)wParam.ToInt32());
				handled = true;
			}
			return IntPtr.Zero;
		}
	}
}
