// Stand-in for the updater library AppLimit.NetSparkle (not served by any package registry).
using System;

namespace AppLimit.NetSparkle
{
    /// <summary>
    /// What the update check compares against: the version of the running program.
    /// </summary>
    public class NetSparkleConfiguration
    {
        public Version InstalledVersion { get; set; }
    }
}
