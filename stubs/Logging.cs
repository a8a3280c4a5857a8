// Stand-in for the host application's logging service, which cannot be had here: severities and
// log targets, a static Log that writes warnings to standard error, a host log that appends one
// line per message to a file in its log folder, and a writer for the dedicated log files.
using System;
using System.IO;

namespace Maps.LoggingService
{
    public enum Severity
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }

    public enum LogTarget
    {
        File,
        FilePerformance
    }

    public static class Log
    {
        public static void Warning(Type source, string message)
        {
            Console.Error.WriteLine($"Warning {source.Name}: {message}");
        }
    }
}

namespace Maps.Common.Services.Logging
{
    using Maps.LoggingService;

    [Flags]
    public enum Category
    {
        UserMessage = 1,
        Performance = 2
    }

    public interface IAdapterLoggingService
    {
        string LogLocation { get; }

        void LogInfo(string message, string originator, LogTarget logTarget = LogTarget.File);

        void LogWarning(string message, string originator, LogTarget logTarget = LogTarget.File);

        void LogError(string message, string originator, LogTarget logTarget = LogTarget.File);
    }

    /// <summary>
    /// The host's log: LogTarget.File goes to Host.log, LogTarget.FilePerformance to
    /// Host.Performance.log, both in LogLocation.
    /// </summary>
    public class HostLog : IAdapterLoggingService
    {
        public HostLog(string logLocation)
        {
            LogLocation = logLocation;
            Directory.CreateDirectory(logLocation);
        }

        public string LogLocation { get; }

        public string GetLogFilePath(LogTarget logTarget)
        {
            return Path.Combine(LogLocation, logTarget == LogTarget.File ? "Host.log" : "Host.Performance.log");
        }

        public void LogInfo(string message, string originator, LogTarget logTarget = LogTarget.File)
        {
            Append(logTarget, Severity.Info, originator, message);
        }

        public void LogWarning(string message, string originator, LogTarget logTarget = LogTarget.File)
        {
            Append(logTarget, Severity.Warning, originator, message);
        }

        public void LogError(string message, string originator, LogTarget logTarget = LogTarget.File)
        {
            Append(logTarget, Severity.Error, originator, message);
        }

        private void Append(LogTarget logTarget, Severity severity, string originator, string message)
        {
            File.AppendAllText(GetLogFilePath(logTarget), $"{logTarget}\t{severity}\t{originator}\t{message}{Environment.NewLine}");
        }
    }

    /// <summary>
    /// Appends each message as one line to its file; the folder is created on the first write.
    /// </summary>
    public class RollingFileWriter
    {
        private readonly string path;

        public RollingFileWriter(string path)
        {
            this.path = path;
        }

        public void Write(string message, string originator, Severity severity, Category category)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, $"{severity}\t{originator}\t{category}\t{message}{Environment.NewLine}");
        }
    }
}
