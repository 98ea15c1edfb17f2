using System.Windows;

namespace Snippets.View
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public sealed partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            versionText.Text = "Snippets " + VersionInfo.GetVersion();
        }
    }
}
