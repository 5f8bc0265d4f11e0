/*
 * Checks whether a newer plugin release exists and, if the user agrees, stages files and starts an
 * external updater. CallUpdater downloads a text file holding one integer and compares it with
 * SoftwareState.Version. If it is newer and the user answers Yes, PrepareFiles copies the assembly
 * directory into a temp "current version" folder and extracts a downloaded zip into a temp "new
 * version" folder. CallUpdaterProgram then starts PlanFinderUpdater.exe from that copy and passes
 * it both directories.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Windows;
using Utils;

namespace PluginUtils.SoftwareUpdating
{
    public static class SoftwareUpdate
    {
        public static void CallUpdater(SoftwareState softwareState)
        {
            // These ServicePointManager settings are process-wide and must be set before the
            // WebClient downloads below.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            var assemblyDirectory = Utilities.GetAssemblyDirectory();

            try
            {
                string tempPlanFinderDirectory = Directories.GetTempPlanFinderDirectory();
                IO.CreateDirectoryIfNotExists(tempPlanFinderDirectory);

                // For Grasshopper the suffix is "GH", so the local file becomes ReleaseInfoGH.txt.
                string url = $"https://downloads.example/release/PlanFinderReleaseInfo{softwareState.Software.ToCustomString()}.txt";
                string filePath = tempPlanFinderDirectory + $"//ReleaseInfo{softwareState.Software.ToCustomString()}.txt";
                DownloadFile(url, filePath);

                // The file must contain only an integer; anything else makes int.Parse throw,
                // which the catch below absorbs.
                int releaseVersion = int.Parse(IO.ReadFile(filePath));

                // Example: a release of 12 against an installed 12 returns here, while 13 goes on
                // to the prompt.
                if (releaseVersion <= softwareState.Version)
                    return;

                if (MessageBox.Show(
                    $"There is a new version of PlanFinder for {softwareState.Software.ToCustomString()} available. Do you want to download it?",
                    "PlanFinder",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                // PrepareFiles must run first, because the updater executable is started from the
                // folder it fills.
                string userTempPlanFinderCurrentVersionDirectory = PrepareFiles(softwareState, assemblyDirectory, tempPlanFinderDirectory, out string tempPlanFinderNewVersionDirectory);
                CallUpdaterProgram(softwareState, userTempPlanFinderCurrentVersionDirectory, assemblyDirectory, tempPlanFinderNewVersionDirectory);
            }
            catch (Exception)
            {
            }
        }

        private static void CallUpdaterProgram(SoftwareState softwareState, string tempPlanFinderCurrentVersionDirectory, string assemblyDirectory, string tempPlanFinderNewVersionDirectory)
        {
            // The updater runs from the temp copy of the assembly files, and it receives the
            // assembly directory itself as its first argument.
            string exePath = tempPlanFinderCurrentVersionDirectory + "\\PlanFinderUpdater.exe";
            var process = new Process();
            process.StartInfo.FileName = exePath;

            // Only Revit and Revit2024 request elevation; the other hosts start the updater with
            // the default start settings.
            if (softwareState.Software == Software.Revit || softwareState.Software == Software.Revit2024)
            {
                process.StartInfo.Verb = "runas";  // This requests elevation of privileges
                process.StartInfo.UseShellExecute = true;  // Needed for elevation
            }

            // The quotes keep paths that contain spaces as single arguments.
            process.StartInfo.Arguments = $"\"{assemblyDirectory}\" \"{tempPlanFinderNewVersionDirectory}\"";

            // The call does not wait for the updater to exit, so CallUpdater returns right after
            // it starts.
            process.Start();
        }

        private static string PrepareFiles(SoftwareState softwareState, string assemblyDirectory, string tempPlanFinderDirectory, out string tempPlanFinderNewVersionDirectory)
        {
            string tempPlanFinderCurrentVersionDirectory = Directories.GetTempPlanFinderCurrentVersionDirectory();

            tempPlanFinderNewVersionDirectory = Directories.GetTempPlanFinderNewVersionDirectory();
            // Ensure the directory exists
            IO.CreateDirectoryIfNotExists(tempPlanFinderCurrentVersionDirectory);
            IO.CreateDirectoryIfNotExists(tempPlanFinderNewVersionDirectory);

            // Empty the directory
            IO.EmptyDirectory(tempPlanFinderCurrentVersionDirectory);
            IO.EmptyDirectory(tempPlanFinderNewVersionDirectory);


            IO.CopyFilesRecursively(
                new DirectoryInfo(assemblyDirectory),
                new DirectoryInfo(tempPlanFinderCurrentVersionDirectory)
                );

            string url = $"https://downloads.example/release/PlanFinder{softwareState.Software.ToCustomString()}Updater.zip";
            string tempPlanFinderZipPath = tempPlanFinderDirectory + $"//PlanFinder{softwareState.Software.ToCustomString()}.zip";
            DownloadFile(url, tempPlanFinderZipPath);

            ZipFile.ExtractToDirectory(tempPlanFinderZipPath, tempPlanFinderNewVersionDirectory);

            // The zip is deleted only after a successful extraction; if extraction throws, the zip
            // stays in the temp folder.
            IO.RemoveFileIfExists(tempPlanFinderZipPath);

            return tempPlanFinderCurrentVersionDirectory;
        }

        private static void DownloadFile(string url, string filePath)
        {
            // The using block disposes the WebClient, and any download error reaches the caller
            // through the rethrow.
            using (WebClient client = new())
            {
                try
                {
                    client.DownloadFile(url, filePath);
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }
    }
}
