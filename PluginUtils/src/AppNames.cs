/*
 * Fixed app name strings, used to name per-app data folders and to pick license feedback text.
 */
namespace PluginUtils
{
    public static class AppNames
    {
        public const string TorbeFen = "TorbeFen";
        public const string Chonk = "Chonk";
        public const string SpaceFill = "SpaceFill";
        public const string RhinoTab = "RhinoTab";
    }
}
