using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Writes the program's log: one dated file in the archive folder once Configure has run, and the
/// trace output before that. A message is formatted only when arguments are given.
/// </summary>
internal static class Logger
{
    private static readonly object s_Lock = new object();
    private static string s_LogFilePath;

    public static void Configure(AppDataLocation location)
    {
        s_LogFilePath = Path.Combine(location.Directory, AppDataLocation.FormatIsoDate(DateTime.Today) + ".log");
    }

    public static string GetLogFilePath()
    {
        return s_LogFilePath;
    }

    public static void Log(object value)
    {
        Log("{0}", value);
    }

    public static void Log(string message, params object[] args)
    {
        string text = DateTime.Now.ToString("s") + " " + (args == null || args.Length == 0 ? message : string.Format(message, args));
        lock (s_Lock) {
            if (s_LogFilePath == null) {
                Trace.WriteLine(text);
                return;
            }
            File.AppendAllText(s_LogFilePath, text + Environment.NewLine);
        }
    }
}
