/*
 * Tests of licensing and path helpers that need no server: the machine fingerprint, where the
 * app-data paths lie, that a saved licence is encrypted on disk yet reads back unchanged, that a
 * missing or unencrypted licence reads as null, and that the icon loads. xUnit makes a new
 * instance for each test, so each one gets its own app name, and Dispose deletes that app's folder
 * afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using PluginUtils;
using PluginUtils.Licensing;
using SharedLicensing;
using Xunit;

namespace Security.Tests
{
    public class PluginUtilsTests : IDisposable
    {
        readonly AppFolder app = new();

        public void Dispose() => app.Dispose();

        [Fact]
        public void FingerPrintIsThisMachines()
        {
            string fingerPrint = FingerPrintCreator.Create("user@mail.example");

            Assert.StartsWith($"x_{Environment.MachineName}_", fingerPrint);
            Assert.True(fingerPrint.Length <= 256);
        }

        [Fact]
        public void PathsLieInTheirFolders()
        {
            Utilities.EnsureAppDataFolderExistence(app.AppName);

            string folder = Utilities.GetAppDataDirectoryApp(app.AppName);
            Assert.True(Directory.Exists(folder));
            Assert.Equal(folder, Path.GetDirectoryName(app.LicensePath));
            Assert.StartsWith(Utilities.GetAssetsPath(), Utilities.GetModelsPath());
            Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), Utilities.GetModelsPath());
        }

        [Fact]
        public void SavedLicenseReadsBackEncrypted()
        {
            Utilities.EnsureAppDataFolderExistence(app.AppName);
            var input = new Input { AppName = app.AppName, SignUpDate = new DateTime(2026, 3, 4), LastCheckTime = new DateTime(2026, 5, 6, 7, 8, 9), LicenseType = 2, Pro = true };

            Check.SaveLicense(app.LicensePath, input);
            var read = Check.ReadLicense(app.LicensePath);

            // The plain JSON would contain the app name, so its absence from the file shows the
            // content is encrypted.
            Assert.DoesNotContain(app.AppName, File.ReadAllText(app.LicensePath));
            // Comparing tuples checks all six fields at once, including LastTimeOk at its default
            // false.
            Assert.Equal((input.AppName, input.SignUpDate, input.LastCheckTime, input.LastTimeOk, input.LicenseType, input.Pro),
                (read.AppName, read.SignUpDate, read.LastCheckTime, read.LastTimeOk, read.LicenseType, read.Pro));
        }

        [Fact]
        public void MissingOrGarbledLicenseReadsAsNull()
        {
            // Neither the folder nor the file exists yet, and this must read as null rather than
            // throw.
            Assert.Null(Check.ReadLicense(app.LicensePath));

            Utilities.EnsureAppDataFolderExistence(app.AppName);
            // Well-formed but unencrypted JSON, so ReadLicense must also give null for text it
            // cannot decrypt.
            File.WriteAllText(app.LicensePath, "{\"AppName\":\"" + app.AppName + "\"}");
            Assert.Null(Check.ReadLicense(app.LicensePath));
        }

        [Fact]
        public void IconLoadsAsBitmap()
        {
            Assert.IsType<Bitmap>(PluginUtils.Properties.Resources.activate_ultimate_final);
        }
    }
}
