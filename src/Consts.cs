/*
 * Compile-time constants shared by the plugin: the license module id for the entry point
 * attribute, logging endpoints, and release and project values used in logger setup.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;

        public const string SentryDsn = "https://PUBLIC_KEY@sentry.example/15";
        public const string ElkUrl = "https://logs.example";

        /// <summary>
        /// ReleaseType and ReleaseVersion become Sentry's Environment and Release and are also
        /// passed to SailPlay.Main.Run.
        /// </summary>
        public const string ReleaseVersion = "10.13.79";
        public const string ReleaseType = "dev";

        // values for sentry / elk
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
