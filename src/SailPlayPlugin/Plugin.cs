using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Resto.Front.Api;

namespace SailPlayPlugin
{
    /// <summary>
    /// The loyalty part: handles each order that the till closes while it runs.
    /// </summary>
    public static class Plugin
    {
        private static volatile bool running;

        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            subscriptions.Push(PluginContext.Notifications.OrderChanged
                .Where(order => order.Status == OrderStatus.Closed)
                .Subscribe(OnOrderClosed));
            running = true;
            PluginContext.Log.Information("Loyalty part {ProjectName:l} started: {ReleaseType:l} {ReleaseVersion:l}",
                projectName, releaseType, releaseVersion);
        }

        /// <summary>
        /// Also called when a failure at start kept Initialize and Run from running.
        /// </summary>
        public static void Stop()
        {
            running = false;
            PluginContext.Log?.Information("Loyalty part stopped");
        }

        private static void OnOrderClosed(Order order)
        {
            if (!running)
            {
                return;
            }

            PluginContext.Log.Information("Order {Number} closed, sum {ResultSum}", order.Number, order.ResultSum);
        }
    }
}
