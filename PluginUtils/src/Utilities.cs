/*
 * Resolves file-system locations: asset folders relative to the running assembly, and per-app
 * files under the user's roaming application data folder. The per-app paths all build on
 * GetAppDataDirectoryApp. The Models and Templates paths build on GetAssetsPath with a trailing
 * separator added.
 */
using System;
using System.IO;
using System.Reflection;

namespace PluginUtils
{
    public static class Utilities
    {
        public static string GetAssetsPath()
        {
            var assemblyDirectory = GetAssemblyDirectory();
            var directPath = Path.Combine(assemblyDirectory, "Assets");
            if (Directory.Exists(directPath))
            {
                return directPath;
            }

            // Falls back to an Assets folder beside the assembly's folder: for an assembly in
            // app/bin this tries app/bin/Assets, then app/Assets.
            var parentDirectory = Directory.GetParent(assemblyDirectory)?.FullName;
            if (!string.IsNullOrEmpty(parentDirectory))
            {
                var parentAssetsPath = Path.Combine(parentDirectory, "Assets");
                if (Directory.Exists(parentAssetsPath))
                {
                    return parentAssetsPath;
                }
            }

            // When neither folder exists, the path beside the assembly is returned anyway, so
            // callers may get a folder that does not exist.
            return directPath;
        }

        public static string GetModelsPath()
        {
            return EnsureTrailingDirectorySeparator(Path.Combine(GetAssetsPath(), "Models"));
        }

        public static string GetTemplatesPath()
        {
            return EnsureTrailingDirectorySeparator(Path.Combine(GetAssetsPath(), "Templates"));
        }

        public static string GetAssemblyDirectory()
        {
            var assemblyLocation = Assembly.GetExecutingAssembly().Location;
            // Location is empty for assemblies loaded from bytes or bundled into a single file, so
            // the app base directory is used instead.
            if (string.IsNullOrEmpty(assemblyLocation))
            {
                return AppContext.BaseDirectory;
            }

            return Path.GetDirectoryName(assemblyLocation) ?? AppContext.BaseDirectory;
        }

        public static string GetAppDataDirectoryApp(string appName) {
            string roamingPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string appdataPath = Path.Combine(roamingPath, appName);
            return appdataPath;
        }

        public static string GetCustomSettingsPath(string appName) {
            return Path.Combine(GetAppDataDirectoryApp(appName), "settings.json");
        }

        public static string GetLicensePath(string appName) {
            return Path.Combine(GetAppDataDirectoryApp(appName), "license.txt");
        }

        public static string GetChonkSettingsPath() {
            return Path.Combine(GetAppDataDirectoryApp(AppNames.Chonk), "chonk_settings.json");
        }

        /// <summary>
        /// Creates the per-app folder under which the license, settings and log files are placed.
        /// </summary>
        public static void EnsureAppDataFolderExistence(string appName) {
            string appDataDirectory = GetAppDataDirectoryApp(appName);
            Utils.IO.CreateDirectoryIfNotExists(appDataDirectory);
        }

        private static string EnsureTrailingDirectorySeparator(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            if (path[path.Length - 1] == Path.DirectorySeparatorChar ||
                path[path.Length - 1] == Path.AltDirectorySeparatorChar)
            {
                return path;
            }

            // A trailing separator lets callers append file names by plain string concatenation.
            return path + Path.DirectorySeparatorChar;
        }

    }
}
