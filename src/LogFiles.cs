/*
 * Names the dedicated log files that loggers pass and the adapter maps to rolling writers.
 */
namespace Plugin.SEM.Infrastructure
{
    public static class LogFiles
    {
        public const string ImageProcessing = "Maps3.SEM.ImageProcessing.log";
        public const string Jobs = "Maps3.SEM.Jobs.log";
        public const string ProcessingService = "Maps3.PS.log";
    }
}
