/*
 * Holds constant strings giving the plugin's identifier, display name and version.
 */
namespace BrackenRandomizer {
    public static class MyPluginInfo {
        public const string PLUGIN_GUID = "BrackenRandomizer";
        public const string PLUGIN_NAME = "BrackenRandomizer";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
