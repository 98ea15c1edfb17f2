// Stand-in for the updater library AppLimit.NetSparkle (not served by any package registry).
using System;

namespace AppLimit.NetSparkle
{
    /// <summary>
    /// One release of an appcast feed: its version and where to download it.
    /// </summary>
    public class NetSparkleAppCastItem
    {
        public Version Version { get; set; }

        public string DownloadLink { get; set; }
    }
}
