/*
 * Tests the licence check and error logging against the local server that StandInServers starts
 * once for the class and points the environment variables at. Each test has a fresh app folder.
 * SaveSignUp writes a licence that was never confirmed. WithNothingListening points one URI at a
 * closed port for a single action, to exercise the offline paths.
 */
using System;
using System.IO;
using PluginUtils;
using PluginUtils.ErrorLogging;
using SharedLicensing;
using Xunit;

namespace Security.Tests
{
    public class ServerTests : IClassFixture<StandInServers>, IDisposable
    {
        readonly StandInServers servers;
        readonly AppFolder app = new();

        public ServerTests(StandInServers servers) => this.servers = servers;

        public void Dispose() => app.Dispose();

        void SaveSignUp(string appName, DateTime signUpDate)
        {
            // The licence always lands in this test's folder even when appName differs, which
            // SignUpIsRefused uses to store the Chonk name.
            Utilities.EnsureAppDataFolderExistence(app.AppName);
            Check.SaveLicense(app.LicensePath, new Input { AppName = appName, SignUpDate = signUpDate, LastTimeOk = false });
        }

        /// <summary>
        /// The previous value is restored even if the action throws. FreePort has already released
        /// its port, so connections there are refused.
        /// </summary>
        static void WithNothingListening(string setting, Action action)
        {
            string uri = Environment.GetEnvironmentVariable(setting);
            Environment.SetEnvironmentVariable(setting, $"http://127.0.0.1:{StandInServers.FreePort()}/");
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable(setting, uri);
            }
        }

        [Fact]
        public void CheckWithoutLicenseFileStopsThere()
        {
            var result = new Check(app.AppName).CheckLicense();

            // Without a licence file the check fails with trial days -1 and leaves no file behind.
            Assert.Equal((false, "Could not read existing license", false, -1), (result.Ok, result.FeedBack, result.LicenseExists, result.TrialDaysLeft));
            Assert.False(File.Exists(app.LicensePath));
        }

        [Theory]
        [InlineData(false, "The {0} license is not valid anymore. Please upgrade to Pro on www.plugin-shop.example")]
        [InlineData(true, "The Chonk license is not valid anymore. Please upgrade to Pro on www.plugin-shop.example/chonk")]
        public void SignUpIsRefused(bool chonk, string feedback)
        {
            // With chonk the licence stores AppNames.Chonk while the check runs for this test's
            // app, and the feedback then names Chonk and its own page.
            string appName = chonk ? AppNames.Chonk : app.AppName;
            SaveSignUp(appName, DateTime.Now);

            var result = new Check(app.AppName).CheckLicense();

            // The local server answers Error1 to every licence query, so the check fails with
            // licence type 0, while a sign-up from today still leaves 30 trial days.
            Assert.Equal((false, string.Format(feedback, appName), true, 0, 30), (result.Ok, result.FeedBack, result.LicenseExists, result.LicenseType, result.TrialDaysLeft));
            var saved = Check.ReadLicense(app.LicensePath);
            Assert.False(saved.LastTimeOk);
            // Even a refused check rewrites the licence with today's check time and LastTimeOk
            // false.
            Assert.Equal(DateTime.Today, saved.LastCheckTime.Date);
        }

        [Theory]
        [InlineData(10, 20)]
        [InlineData(40, 0)]
        public void TrialDaysCountDownFromSignUp(int daysAgo, int trialDaysLeft)
        {
            SaveSignUp(app.AppName, DateTime.Now.AddDays(-daysAgo));

            Assert.Equal(trialDaysLeft, new Check(app.AppName).CheckLicense().TrialDaysLeft);
        }

        [Fact]
        public void UnreachableLicenseServerAsksToTryAgain()
        {
            SaveSignUp(app.AppName, DateTime.Now);
            CheckResult result = null;

            WithNothingListening("LICENSE_API_URI", () => result = new Check(app.AppName).CheckLicense());

            // With the server unreachable, trial days are -1, the same as with no licence.
            Assert.Equal((false, "Couldn't validate license, please try again.", -1), (result.Ok, result.FeedBack, result.TrialDaysLeft));
        }

        [Fact]
        public void ErrorIsLoggedOnline()
        {
            Logger.LogError("online error of " + app.AppName, app.AppName, 7);

            // Printed waits up to ten seconds for the server to print the package body, expected
            // as "version 7 - " followed by the message.
            Assert.True(servers.Printed("version 7 - online error of " + app.AppName));
        }

        [Fact]
        public void ErrorIsLoggedLocallyWhenOffline()
        {
            Utilities.EnsureAppDataFolderExistence(app.AppName);

            WithNothingListening("ERROR_LOG_URI", () => Logger.LogError("offline error", app.AppName, 7));

            string log = File.ReadAllText(Path.Combine(Utilities.GetAppDataDirectoryApp(app.AppName), "log.txt"));
            // The local log holds the timestamp and message without the version; the fresh folder
            // keeps other entries out of the anchored match.
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} - offline error$", log);
        }
    }
}
