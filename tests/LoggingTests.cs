/*
 * Sends messages from the Logs channels and from custom CommonLogger instances through
 * MapsLoggingAdapter into a HostLog that writes into a temporary folder. Each test then reads the
 * files back or collects what its own handlers hear. Every handler that is added is recorded as an
 * unsubscribe action and removed in Dispose, because the Logs channels are shared across tests and
 * would otherwise keep handlers from earlier tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Maps.Common.Services.Logging;
using Maps.LoggingService;
using Xunit;

namespace Plugin.SEM.Infrastructure.Tests
{
    public sealed class LoggingTests : IDisposable
    {
        private readonly TempFolder folder = new TempFolder();
        private readonly HostLog hostLog;
        private readonly MapsLoggingAdapter adapter;
        /// <summary>
        /// Each entry removes one handler; they all run in Dispose before the folder is deleted.
        /// </summary>
        private readonly List<Action> unsubscribe = new List<Action>();

        public LoggingTests()
        {
            hostLog = new HostLog(folder.Path);
            adapter = new MapsLoggingAdapter(hostLog);
        }

        public void Dispose()
        {
            unsubscribe.ForEach(action => action());
            folder.Dispose();
        }

        private void Subscribe(CommonLogger logger, LogginggMessageEventHandler handler = null)
        {
            // Without an explicit handler, messages go to the adapter, which writes them through
            // the host log.
            handler = handler ?? adapter.Report;
            logger.NewLoggingMessageArrived += handler;
            // The removal captures the same handler instance that was added, so -= detaches it.
            unsubscribe.Add(() => logger.NewLoggingMessageArrived -= handler);
        }

        private string Read(string fileName)
        {
            var path = Path.Combine(folder.Path, fileName);
            // A file that was never created reads as empty, so an empty assert also proves nothing
            // was written.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        [Fact]
        public void ChannelWithFileWritesItsRollingFileAndTheHostPerformanceLog()
        {
            Subscribe(Logs.Jobs);
            Subscribe(Logs.ToPS);
            Subscribe(Logs.FromPS);

            Logs.Jobs.Info("Cut {0} done", 3);
            Logs.Jobs.Trace("tracing cut {0}", 4);
            Logs.ToPS.Warning("sent");
            Logs.FromPS.Error("received");

            var jobs = Read(LogFiles.Jobs);
            // A channel with its own file writes severity, channel, flags and message separated by
            // tabs. Trace is written as Debug in that file.
            Assert.Contains("Info\tJobs\tUserMessage, Performance\tCut 3 done", jobs);
            Assert.Contains("Debug\tJobs\tUserMessage, Performance\ttracing cut 4", jobs);
            // ToPS and FromPS share the processing-service file.
            var ps = Read(LogFiles.ProcessingService);
            Assert.Contains("Warning\tToPS\tUserMessage, Performance\tsent", ps);
            Assert.Contains("Error\tFromPS\tUserMessage, Performance\treceived", ps);

            var performance = Read("Host.Performance.log");
            // Channels with a file also write to the host performance log, named as group.channel.
            // Trace lines are left out of it and Host.log stays empty.
            Assert.Contains("FilePerformance\tInfo\tJobs.Jobs\tCut 3 done", performance);
            Assert.Contains("FilePerformance\tWarning\tPS.ToPS\tsent", performance);
            Assert.Contains("FilePerformance\tError\tPS.FromPS\treceived", performance);
            Assert.DoesNotContain("tracing", performance);
            Assert.Equal("", Read("Host.log"));
        }

        [Fact]
        public void ChannelWithoutFileWritesTheRegularLogAndTraceOnlyReachesListeners()
        {
            var heard = new List<string>();
            Subscribe(Logs.UI);
            // Two handlers are added to UI: the adapter, which writes files, and a listener that
            // records severity, message and log file.
            Subscribe(Logs.UI, (originator, severity, message, logFile) => heard.Add($"{severity} {message} {logFile ?? "none"}"));

            Logs.UI.Info("shown");
            Logs.UI.Warning("careful");
            Logs.UI.Error("failed");
            Logs.UI.Trace("detail");

            // A channel without its own file writes Info, Warning and Error to Host.log, and
            // nothing to the performance log.
            Assert.Equal(
                "File\tInfo\tUI\tshown" + Environment.NewLine +
                "File\tWarning\tUI\tcareful" + Environment.NewLine +
                "File\tError\tUI\tfailed" + Environment.NewLine,
                Read("Host.log"));
            // The listener hears Trace as Debug even though no file gets it. The log file argument
            // is null, shown as "none".
            Assert.Equal(new[] { "Info shown none", "Warning careful none", "Error failed none", "Debug detail none" }, heard);
            Assert.Equal("", Read("Host.Performance.log"));
        }

        [Fact]
        public void UnknownLogFileIsReportedAndTheMessageGoesToTheRegularLog()
        {
            // A file name the host does not know leads to a warning in Host.log before the message
            // itself, and no file of that name is created.
            var logger = new CommonLogger("Custom", "Other.log");
            Subscribe(logger);

            logger.Error("lost?");

            Assert.Equal(
                "File\tWarning\tCustom\tUnable to find logfile Other.log" + Environment.NewLine +
                "File\tError\tCustom\tlost?" + Environment.NewLine,
                Read("Host.log"));
            Assert.False(File.Exists(Path.Combine(folder.Path, "Other.log")));
        }

        [Fact]
        public void ExceptionIsLoggedAsErrorWithEachInnerExceptionUnderTheCurrentOriginator()
        {
            var logger = new CommonLogger("Default");
            var messages = new List<string>();
            Subscribe(logger, (originator, severity, message, logFile) => messages.Add($"{originator}|{severity}|{message}"));
            var inner = new InvalidOperationException("inner");
            var outer = new ApplicationException("outer", inner);

            // The set originator applies to the exception message, and RestoreOriginator brings
            // back "Default" for the next message.
            logger.SetOriginator("Scan");
            logger.Exception(outer, "Cut {0} failed", 7);
            logger.RestoreOriginator();
            logger.Info("after");

            // An exception message is the formatted text, then "Exception occured:" with the outer
            // exception, then "InnerException: " with the inner one, joined by newlines.
            Assert.Equal(
                "Scan|Error|Cut 7 failed" + Environment.NewLine + "Exception occured:" + Environment.NewLine + outer +
                Environment.NewLine + "InnerException: " + Environment.NewLine + inner,
                messages[0]);
            Assert.Equal("Default|Info|after", messages[1]);
        }

        [Fact]
        public void MessageWithoutArgumentsKeepsItsBraces()
        {
            var messages = new List<string>();
            Subscribe(Logs.Amira, (originator, severity, message, logFile) => messages.Add(message));

            // Without format arguments the text is not formatted, so braces stay as they are, even
            // "{0}" in an exception message.
            Logs.Amira.Info("{not a placeholder}");
            Logs.Amira.Exception(new Exception("e"), "{0} stays");

            Assert.Equal("{not a placeholder}", messages[0]);
            Assert.StartsWith("{0} stays" + Environment.NewLine, messages[1]);
        }
    }
}
