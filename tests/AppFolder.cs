using System;
using System.IO;
using PluginUtils;

namespace Security.Tests
{
    /// <summary>
    /// An app name of the test's own, whose app-data folder is removed afterwards.
    /// </summary>
    public class AppFolder : IDisposable
    {
        public string AppName { get; } = "SecurityTests_" + Guid.NewGuid().ToString("N");

        public string LicensePath => Utilities.GetLicensePath(AppName);

        public void Dispose()
        {
            string folder = Utilities.GetAppDataDirectoryApp(AppName);
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }
}
