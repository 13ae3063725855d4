// Stand-in for the plug-in's core (SailPlay), which this source does not hold: each call writes one
// line to the host log, so that the plug-in's start and its shutdown order can be seen.
using System;
using System.Collections.Generic;

namespace SailPlay
{
    public static class PluginContext
    {
        public static void Initialize() => Main.Log("Core context initialized.");
    }

    public static class Main
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            Log($"Core running: project {projectName}, release type {releaseType}, version {releaseVersion}.");
            subscriptions.Push(new Subscription());
        }

        public static void Stop() => Log("Core stopped.");

        internal static void Log(string message) => Resto.Front.Api.PluginContext.Log.Info(message);

        private sealed class Subscription : IDisposable
        {
            public void Dispose() => Log("Core subscription disposed.");
        }
    }
}
