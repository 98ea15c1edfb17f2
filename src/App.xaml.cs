using System.Windows;

namespace Snippets
{
    /// <summary>
    /// The program's start. The store is initialized first, because the main window builds its view
    /// models from it; the program ends when the main window closes.
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            SnippetStore.GetInstance().Initialize();

            View.MainWindow window = new View.MainWindow();
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            SnippetStore.GetInstance().Dispose();
        }
    }
}
