/*
 * Reports exceptions and messages to a remote error-log endpoint, falling back to a log file in
 * the app's data folder. Both LogError overloads end in the string version, which prefixes a
 * version tag and posts the text wrapped in an ErrorPackage.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using Utils;

namespace PluginUtils.ErrorLogging
{
    public class ErrorPackage {
        public string body { get; set; }

        public ErrorPackage(string errorLog) {
            body = errorLog;
        }
    }

    public static class Logger
    {
        /// <summary>
        /// Read from the ERROR_LOG_URI environment variable on each access when that variable is
        /// set.
        /// </summary>
        static string uri => Environment.GetEnvironmentVariable("ERROR_LOG_URI") ?? "https://error-log.example/prod/myresource/";

        public static void LogError(Exception e, string appName, int version = 0) {
            LogError(ExceptionString(e), appName, version);
        }

        public static void LogError(string message, string appName, int version = 0)
        {
            //first try to log online
            string versionString = "version " + version.ToString();
            // With the default version, a message "boom" is sent as "version 0 - boom"; the local
            // fallback writes the message without this prefix.
            string fullMessage = versionString + " - " + message;

            try {

                using HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(10);
                string postInput = IO.Serialize(new ErrorPackage(fullMessage), true);
                var content = new StringContent(postInput, Encoding.UTF8, "application/json");
                var postTask = Task.Run(() => client.PostAsync(uri, content));
                try {
                    postTask.Wait();
                }
                catch (Exception) {
                }
                // Errors from Wait are swallowed above, but reading Result rethrows them as an
                // AggregateException, which the outer catch turns into a local log entry; a
                // response with an error status code does not throw, so it is not logged locally.
                using var result = postTask.Result;


            }
            catch (Exception) {
                //the log online functionality didn't work, log it locally instead
                LogErrorLocal(message, appName);
            }
        }

        /// <summary>
        /// Any exception while building the path or writing the file is swallowed, so local logging
        /// never throws to the caller.
        /// </summary>
        static void LogErrorLocal(string message, string appName) {
            try {
                string appdataFolder = Utilities.GetAppDataDirectoryApp(appName);
                string logPath = System.IO.Path.Combine(appdataFolder, "log.txt");
                string logLine = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + message;
                Utils.IO.WriteFile(logPath, logLine);
            }
            catch {
                //nothing to do here
            }
        }


        private static string ExceptionString(Exception e)
        {
            return e.ToString();
        }
    }
}
