// Stand-in for the view-session library (Awesome.Iiko.ViewSession), which no registry serves; nothing
// in the plug-in opens a view, so each call only writes one line to the host log.
using Resto.Front.Api;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize() => PluginContext.Log.Info("View session initialized.");

        public static void Shutdown() => PluginContext.Log.Info("View session shut down.");
    }
}
