/*
 * Console demo that takes an app name and an e-mail address. It ensures the app's data folder
 * exists and prints the licence, settings and resource paths, the fingerprint and the icon's size.
 * It then runs the licence check before and after saving a sign-up licence dated now, and finally
 * logs an error.
 */
using System;
using PluginUtils;
using PluginUtils.ErrorLogging;
using PluginUtils.Licensing;
using SharedLicensing;

namespace Example
{
    /// <summary>
    /// A plug-in's part: Example.exe appName email
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Fewer than two arguments throw IndexOutOfRangeException here or at args[1].
            string appName = args[0];

            Utilities.EnsureAppDataFolderExistence(appName);
            Console.WriteLine("Licence: " + Utilities.GetLicensePath(appName));
            Console.WriteLine("Settings: " + Utilities.GetCustomSettingsPath(appName));
            Console.WriteLine("Assets: " + Utilities.GetAssetsPath());
            Console.WriteLine("Models: " + Utilities.GetModelsPath());
            Console.WriteLine("Templates: " + Utilities.GetTemplatesPath());
            Console.WriteLine("Fingerprint: " + FingerPrintCreator.Create(args[1]));
            Console.WriteLine("Icon: " + PluginUtils.Properties.Resources.activate_ultimate_final.Size);

            // The first check runs with no licence file saved; the second sees the new sign-up.
            var check = new Check(appName);
            Print(check.CheckLicense());
            Check.SaveLicense(Utilities.GetLicensePath(appName), new Input { AppName = appName, SignUpDate = DateTime.Now });
            Print(check.CheckLicense());

            Logger.LogError("Example error", appName, 1);
        }

        static void Print(CheckResult result)
        {
            Console.WriteLine($"Check: ok {result.Ok}, feedback \"{result.FeedBack}\", licence exists {result.LicenseExists}, " +
                $"licence type {result.LicenseType}, trial days left {result.TrialDaysLeft}");
        }
    }
}
