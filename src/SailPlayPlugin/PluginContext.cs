using Resto.Front.Api;
using Serilog;

namespace SailPlayPlugin
{
    /// <summary>
    /// The loyalty part's handles: its logger and the till's notifications.
    /// </summary>
    public static class PluginContext
    {
        internal static ILogger Log { get; private set; }

        internal static INotificationService Notifications { get; private set; }

        /// <summary>
        /// Runs after the plugin's Serilog logger is built, since the loyalty logger is made from it.
        /// </summary>
        public static void Initialize()
        {
            Log = Serilog.Log.ForContext(typeof(Plugin));
            Notifications = Resto.Front.Api.PluginContext.Notifications;
        }
    }
}
