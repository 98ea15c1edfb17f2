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
    /// Reads an appcast feed (RSS items, each with an enclosure carrying a version and a download
    /// link) from the URL it is given and compares its newest release with the running program.
    /// </summary>
    public class Sparkle
    {
        private static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";
        private readonly string m_AppCastUrl;

        public Sparkle(string appCastUrl)
        {
            m_AppCastUrl = appCastUrl;
        }

        public NetSparkleConfiguration GetApplicationConfig()
        {
            Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return new NetSparkleConfiguration { InstalledVersion = entry.GetName().Version };
        }

        /// <summary>
        /// Reads the feed; latest is its newest release (null when it has none).
        /// </summary>
        public bool IsUpdateRequired(NetSparkleConfiguration config, out NetSparkleAppCastItem latest)
        {
            XDocument feed;
            using (WebClient client = new WebClient()) {
                feed = XDocument.Parse(client.DownloadString(m_AppCastUrl));
            }
            latest = feed.Descendants("item")
                .Select(item => item.Element("enclosure"))
                .Where(enclosure => enclosure != null && enclosure.Attribute(SparkleNamespace + "version") != null)
                .Select(enclosure => new NetSparkleAppCastItem {
                    Version = new Version((string)enclosure.Attribute(SparkleNamespace + "version")),
                    DownloadLink = (string)enclosure.Attribute("url")
                })
                .OrderByDescending(item => item.Version)
                .FirstOrDefault();
            return latest != null && latest.Version > config.InstalledVersion;
        }

        /// <summary>
        /// Opens the download of the given release.
        /// </summary>
        public void ShowUpdateNeededUI(NetSparkleAppCastItem item)
        {
            Process.Start(item.DownloadLink);
        }

        /// <summary>
        /// Opens the download of the newest release when it is newer than the running program.
        /// </summary>
        public void UpdateNow()
        {
            NetSparkleAppCastItem latest;
            if (IsUpdateRequired(GetApplicationConfig(), out latest)) {
                ShowUpdateNeededUI(latest);
            }
        }
    }
}
