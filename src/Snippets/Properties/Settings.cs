/*
 * Gives the main window two fixed addresses through one shared instance. Each address is built on
 * every read by appending a path to ServerPath.SnippetsMeHomePage.
 */
using Snippets.Base;

namespace Snippets.Properties
{
    /// <summary>
    /// Fixed addresses the main window opens.
    /// </summary>
    internal sealed class Settings
    {
        private static readonly Settings s_Default = new Settings();

        public static Settings Default
        {
            get { return s_Default; }
        }

        public string ProblemReportUrl
        {
            // No separator is added, so the home page value must end with one for the address to
            // be well formed.
            get { return ServerPath.SnippetsMeHomePage + "problem-report"; }
        }

        public string FeatureRequestUrl
        {
            get { return ServerPath.SnippetsMeHomePage + "feature-request"; }
        }
    }
}
