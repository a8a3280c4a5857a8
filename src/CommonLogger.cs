using System;
using Maps.LoggingService;

namespace Plugin.SEM.Infrastructure
{
    /// <summary>
    /// Provides a common and consistent logging framework for every pluginpart.
    /// PLs can log simple messages, warnings, exceptions with or without reports ID
    /// and also can throw task related exceptions potentially
    /// causing job cancellation.
    /// Every plugin creates logger instances by Logs.Log1, Logs.UI etc.
    /// <example>
    /// Sample for getting a logger instance:
    /// Logs.UI.Info("MyForm Shown",  "MyFormsLoadMethod");
    /// Important messages can be logged into adidional logfiles. See LogFiles class for logfilenames,
    /// and read maps env config file for logfolder.
    /// </example>
    /// </summary>
    public class CommonLogger
    {
        /// <summary>
        /// Null or whitespace means messages go only to the host's regular log file.
        /// </summary>
        private readonly string logFile;

        /// <summary>
        /// A default and global module specific originator string for logging module instances.
        /// </summary>
        private readonly string defaultOriginator;

        /// <summary>
        /// Gets the current originator string.
        /// </summary>
        /// <value>The current originator string.</value>
        public string CurrentOriginator { get; private set; }

        /// <summary>
        /// Start to listen on new logging messages.
        /// </summary>
        public event LogginggMessageEventHandler NewLoggingMessageArrived;

        /// <summary>
        /// Initializes a new instance of the CommonLogger class.
        /// </summary>
        /// <param name="defaultOriginator">
        /// A default and global module specific originator string for logging module instances.
        /// It makes possible to use common logger class instances over module boundaries, where the module
        /// specific originator can be changed.
        /// </param>
        /// <param name="logFile">
        /// A logfilename, where messages will be logged additionally.
        /// </param>
        public CommonLogger(string defaultOriginator, string logFile = null)
        {
            this.defaultOriginator = defaultOriginator;
            this.logFile = logFile;
            // Starts with the default originator so CurrentOriginator is never unset after
            // construction.
            this.RestoreOriginator();
        }

        /// <summary>
        /// Sets the originator.
        /// Use this when originator of the messages change without creating a new logger instance.
        /// </summary>
        /// <param name="originator">The originator.</param>
        public void SetOriginator(string originator)
        {
            // Changes the originator for every later message on this shared instance until
            // RestoreOriginator is called.
            this.CurrentOriginator = originator;
        }

        /// <summary>
        /// Restores the default originator.
        /// </summary>
        public void RestoreOriginator()
        {
            this.CurrentOriginator = this.defaultOriginator;
        }

        public void Info(string Message, params object[] pars)
        {
            this.HandleLogMessage(Message, pars, Severity.Info);
        }

        public void Warning(string Message, params object[] pars)
        {
            this.HandleLogMessage(Message, pars, Severity.Warning);
        }

        public void Error(string Message, params object[] pars)
        {
            this.HandleLogMessage(Message, pars, Severity.Error);
        }

        public void Exception(Exception e, string Message, params object[] pars)
        {
            // Copying the event to a local keeps the null check and the call on the same delegate
            // if a listener unsubscribes in between.
            LogginggMessageEventHandler handler = this.NewLoggingMessageArrived;
            if (handler == null)
            {
                return;
            }

            string formattedMessage = Message;

            // Without arguments the message is used verbatim, so literal braces in it do not throw
            // a FormatException.
            if (pars.Length > 0)
            {
                formattedMessage = string.Format(Message, pars);
            }

            // An exception's ToString already includes its inner exceptions, so the loop below
            // appends each inner one again.
            string exceptionMessage = string.Format(
                "{0}" + Environment.NewLine + "Exception occured:" + Environment.NewLine + "{1}",
                formattedMessage,
                e);
            // For a chain A -> B -> C the loop runs twice, appending B and then C; e must not be
            // null or this throws.
            for (Exception exception = e; exception.InnerException != null; exception = exception.InnerException)
            {
                exceptionMessage = exceptionMessage + Environment.NewLine + "InnerException: " + Environment.NewLine + exception.InnerException?.ToString();
            }

            // Exceptions are always reported as Error, whatever method severity callers might
            // expect.
            handler(this.CurrentOriginator, Severity.Error, exceptionMessage, this.logFile);
        }

        public void Trace(string Message, params object[] pars)
        {
            // Trace maps to Debug, which the adapter drops, so these messages reach listeners but
            // not the host log.
            this.HandleLogMessage(Message, pars, Severity.Debug);
        }

        private void HandleLogMessage(string Message, object[] pars, Severity severity)
        {
            LogginggMessageEventHandler handler = this.NewLoggingMessageArrived;
            if (handler == null)
            {
                return;
            }

            string formattedMessage = Message;
            if (pars.Length > 0)
            {
                formattedMessage = string.Format(Message, pars);
            }

            handler(this.CurrentOriginator, severity, formattedMessage, this.logFile);
        }
    }
}
