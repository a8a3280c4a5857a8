/*
 * Creates one shared logger per channel when the type initializes, each using its channel name as
 * the default originator. A logger emits nothing until a handler, such as the adapter's Report,
 * subscribes to its event. Jobs, ToPS and FromPS also name a dedicated log file, so their messages
 * reach that file as well.
 */
namespace Plugin.SEM.Infrastructure
{
    /// <summary>
    /// Log container class
    /// Use to group all usable logs from the central point.
    /// Use like this:
    /// Logs.UI.Info("message");
    /// </summary>
    public static class Logs
    {
        // Single Log channels
        public static CommonLogger UI = new CommonLogger("UI");
        public static CommonLogger Jobs = new CommonLogger("Jobs", LogFiles.Jobs);
        public static CommonLogger Amira = new CommonLogger("Amira");
        public static CommonLogger ToMapsCore = new CommonLogger("ToMapsCore");
        /// <summary>
        /// ToPS and FromPS share the processing service file, so only their originator tells their
        /// lines apart there.
        /// </summary>
        public static CommonLogger ToPS = new CommonLogger("ToPS", LogFiles.ProcessingService);
        public static CommonLogger FromPS = new CommonLogger("FromPS", LogFiles.ProcessingService);
        public static CommonLogger Log1 = new CommonLogger("SEMplugin");
        public static CommonLogger Configuration = new CommonLogger("Configuration");
        public static CommonLogger SlicerMock = new CommonLogger("SlicerMock");
        public static CommonLogger XTUI = new CommonLogger("XTUI");
        public static CommonLogger DebrisAnalysis = new CommonLogger("DebrisAnalysis");
        public static CommonLogger AFLib = new CommonLogger("AFLib");
    }
}
