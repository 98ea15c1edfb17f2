using System.Windows;
using AppLimit.NetSparkle;
using Snippets;
using Snippets.Base;
using Snippets.ViewModels;

/// <summary>
/// The program's shared services: the running App, the one store, the library and the updater.
/// </summary>
internal static class AppServices
{
    private static Sparkle s_Updater;

    /// <summary>
    /// Set while the tray writes a snippet's usage date.
    /// </summary>
    public static bool IgnoreFilewatcher { get; set; }

    /// <summary>
    /// The running program; null outside it.
    /// </summary>
    public static App CurrentOrNull
    {
        get { return Application.Current as App; }
    }

    public static SnippetStore GetStorage()
    {
        return SnippetStore.GetInstance();
    }

    /// <summary>
    /// The library entry of the main window's sidebar.
    /// </summary>
    public static LibraryElementVM GetLibrary()
    {
        return ((MainWindowVM)Application.Current.MainWindow.DataContext).Sidebar.LibraryElement;
    }

    public static Sparkle GetUpdater()
    {
        if (s_Updater == null) {
            s_Updater = new Sparkle(ServerPath.SnippetsMeHomePage + "appcast.xml");
        }
        return s_Updater;
    }
}
