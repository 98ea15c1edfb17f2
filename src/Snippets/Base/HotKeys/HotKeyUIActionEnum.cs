/*
 * Names the UI actions that a global hot key can trigger.
 */
namespace Snippets.Base.HotKeys {
	internal enum HotKeyUIActionEnum {
		NewSnippet,
		ShowPopupSearch
	}
}
