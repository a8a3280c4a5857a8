/*
 * Callback that carries originator, severity, message and optional log file name from a logger.
 */
namespace Plugin.SEM.Infrastructure
{
    public delegate void LogginggMessageEventHandler(string originator, Maps.LoggingService.Severity severity, string s, string logFile);
}
