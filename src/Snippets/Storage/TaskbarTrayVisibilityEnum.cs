/*
 * Choices for showing the app in the tray, the taskbar, or both.
 */
namespace Snippets.Storage
{
    public enum TaskbarTrayVisibilityEnum
    {
        TrayAndTaskbar,
        TrayOnly,
        TaskbarOnly,
    }
}
