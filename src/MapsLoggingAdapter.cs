/*
 * Receives logger messages and routes them to the host logging service and to three rolling files
 * in the host's log location. Report is the entry point and picks the route by the file name it
 * gets. With no file name, the message goes only to the main log file. With a known file name, it
 * goes to that rolling file and to the performance log under a prefixed originator. With an
 * unknown file name, a warning is logged and the message falls back to the main log file.
 */
using Maps.Common.Services.Logging;
using Maps.LoggingService;
using System.Collections.Generic;
using System.IO;

namespace Plugin.SEM.Infrastructure
{
    public class MapsLoggingAdapter
    {
        private RollingFileWriter jobLog;
        private RollingFileWriter psLog;
        private RollingFileWriter ipLog;

        /// <summary>
        /// Static, so every adapter instance logs through the service passed to the most recently
        /// constructed one.
        /// </summary>
        private static IAdapterLoggingService loggingService;

        /// <summary>
        /// Keys are the same LogFiles names that loggers pass as logFile, so lookups match by exact
        /// string.
        /// </summary>
        private Dictionary<string, RollingFileWriter> nameToLog = new Dictionary<string, RollingFileWriter>();

        public MapsLoggingAdapter(IAdapterLoggingService adapterLoggingService)
        {
            loggingService = adapterLoggingService;
            // All three rolling files live in the host's log location, named by the LogFiles
            // constants that are also their keys.
            jobLog = new RollingFileWriter(Path.Combine(loggingService.LogLocation, LogFiles.Jobs));
            psLog = new RollingFileWriter(Path.Combine(loggingService.LogLocation, LogFiles.ProcessingService));
            ipLog = new RollingFileWriter(Path.Combine(loggingService.LogLocation, LogFiles.ImageProcessing));
            nameToLog.Add(LogFiles.Jobs, jobLog);
            nameToLog.Add(LogFiles.ProcessingService, psLog);
            nameToLog.Add(LogFiles.ImageProcessing, ipLog);
        }

        public void Report(string originator, Severity severity, string s, string logFile)
        {
            // Loggers built without a file name pass null, which lands here.
            if (string.IsNullOrWhiteSpace(logFile))
            {
                ReportToMapsLogfile(originator, severity, s, LogTarget.File);
                return;
            }

            ReportToCustomFile(originator, severity, s, logFile);
            // For example, originator "Jobs" with file Maps3.SEM.Jobs.log becomes "Jobs.Jobs",
            // while an unrecognized file name leaves the originator unchanged.
            string localOriginator = AddPrefixForLocalLog(originator, logFile);
            ReportToMapsLogfile(localOriginator, severity, s, LogTarget.FilePerformance); // Do not flood the log file twice - therefore only the performance log file.
        }

        private string AddPrefixForLocalLog(string originator, string logFile)
        {
            switch (logFile)
            {
                case LogFiles.Jobs:
                    return $"Jobs.{originator}";
                case LogFiles.ProcessingService:
                    return $"PS.{originator}";
                case LogFiles.ImageProcessing:
                    return $"ImageProcessing.{originator}";
                default:
                    return originator;
            }
        }

        private void ReportToMapsLogfile(string originator, Severity severity, string s, LogTarget logTarget)
        {
            switch (severity)
            {
                case Severity.Info:
                    loggingService.LogInfo(s, originator, logTarget);
                    break;
                case Severity.Warning:
                    loggingService.LogWarning(s, originator, logTarget: logTarget);
                    break;
                case Severity.Error:
                case Severity.Fatal:
                    loggingService.LogError(s, originator, logTarget: logTarget);
                    break;
                // Any other severity, including the Debug that Trace sends, is dropped from the
                // host service, though a dedicated rolling file writer still receives it.
                default:
                    // LogX now doesn't support these cases.
                    break;
            }
        }

        private void ReportToCustomFile(string originator, Severity severity, string s, string logFile)
        {
            // An unknown file name is warned about and then sent to the main log file, and Report
            // still copies it to the performance log afterwards.
            if (nameToLog.ContainsKey(logFile))
            {
                nameToLog[logFile].Write(s, originator, severity, Category.UserMessage | Category.Performance);
                return;
            }

            loggingService.LogWarning($"Unable to find logfile {logFile}", originator, logTarget: LogTarget.File);
            ReportToMapsLogfile(originator, severity, s, LogTarget.File);
        }
    }
}
