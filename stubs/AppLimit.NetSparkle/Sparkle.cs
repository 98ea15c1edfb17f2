// Stand-in for the updater library AppLimit.NetSparkle (not served by any package registry).
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;

namespace AppLimit.NetSparkle
{
    /// <summary>
    /// Reads an appcast feed (RSS items, each with a version and a download link) from the URL it is
    /// given and compares its newest release with the running program.
    /// </summary>
    public class Sparkle
    {
        private readonly string m_AppCastUrl;

        public Sparkle(string appCastUrl)
        {
            m_AppCastUrl = appCastUrl;
        }

        /// <summary>
        /// Opens the download of the newest release when it is newer than the running program.
        /// </summary>
        public void UpdateNow()
        {
            NetSparkleAppCastItem latest = GetLatestItem();
            if (latest != null && latest.Version > GetRunningVersion()) {
                Process.Start(latest.DownloadLink);
            }
        }

        private static Version GetRunningVersion()
        {
            Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return entry.GetName().Version;
        }

        private NetSparkleAppCastItem GetLatestItem()
        {
            XDocument feed;
            using (WebClient client = new WebClient()) {
                feed = XDocument.Parse(client.DownloadString(m_AppCastUrl));
            }
            XNamespace sparkle = "http://www.andymatuschak.org/xml-namespaces/sparkle";
            return feed.Descendants("item")
                .Select(item => item.Element("enclosure"))
                .Where(enclosure => enclosure != null && enclosure.Attribute(sparkle + "version") != null)
                .Select(enclosure => new NetSparkleAppCastItem {
                    Version = new Version((string)enclosure.Attribute(sparkle + "version")),
                    DownloadLink = (string)enclosure.Attribute("url")
                })
                .OrderByDescending(item => item.Version)
                .FirstOrDefault();
        }
    }
}
