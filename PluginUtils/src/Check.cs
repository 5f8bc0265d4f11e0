/*
 * Decides whether a plugin's license is valid, using an encrypted license file in the app's data
 * folder as a local cache and a license server as the authority. CheckLicense reads and decrypts
 * that file and returns the cached verdict when the last check passed recently. Otherwise it posts
 * the stored data to the server and writes the updated state back. AskServer turns the server's
 * QueryResult into a CheckResult carrying a license type, a user message and the remaining trial
 * days. ReadLicense and SaveLicense are the static read and write halves of the same
 * decrypt/encrypt file format.
 */
using SharedLicensing;
using Utils;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PluginUtils.ErrorLogging;

namespace PluginUtils {

	public class Check
	{
		private readonly string licensePath;
		private readonly string appName;
		/// <summary>
		/// The server address comes from the LICENSE_API_URI environment variable when it is set,
		/// and is read again on each access.
		/// </summary>
		static string uri => Environment.GetEnvironmentVariable("LICENSE_API_URI") ?? "https://license-api.example/first_deployment_stage/myresource/";
		
		readonly HttpClient client;
		const int trialDays = 30;

		public Check(string appName)
		{
            this.appName = appName;
            licensePath = Utilities.GetLicensePath(appName);
			client = new HttpClient();
			// Caps each server request at ten seconds, so a hung connection makes AskServer return
			// a failed result instead of blocking the caller.
			client.Timeout = TimeSpan.FromSeconds(10);           
		}

		public CheckResult CheckLicense(int daysToNotCheck = 5)
		{
            Input input = ReadExistingLicense(out bool successful, out var justSignedUp, out var licenseExists);
            // A missing or unreadable license file fails at once without contacting the server;
            // LicenseExists is false in both cases, and -1 marks the trial days as unknown.
            if (successful == false) return new CheckResult(false, "Could not read existing license", licenseExists, 0, -1);

            var currentDay = Common.DayInt();
            var dayDiff = currentDay - Common.DayInt(input.LastCheckTime);

            // Skips the server while the last check passed and fewer than daysToNotCheck days have
            // gone by: with the last check on day 100, today day 103 and the default of 5, the
            // difference is 3 and the cached answer is used; on day 105 the server is asked.
            if (dayDiff < daysToNotCheck && justSignedUp == false && input.LastTimeOk == true) {
                var trialLeft = TrialDaysLeft(input);
                // A stored Pro flag reports type 1, the same value LicenseTypeByQueryResult gives
                // for Ok4.
                var licenseType = input.Pro ? 1 : input.LicenseType;
                return new CheckResult(true, "", true, licenseType, trialLeft);
            }
                

            var result = AskServer(input);

            // The outcome is saved even when the server call failed; LastTimeOk is then false, so
            // the next call goes to the server again instead of using the cache.
            input.LastTimeOk = result.Ok;
            input.LastCheckTime = DateTime.Now;
            input.LicenseType = result.LicenseType;
            // SaveLicense catches no exceptions, so an error while writing the file reaches the
            // caller of CheckLicense.
            SaveLicense(licensePath, input);

            return result;
        }

		/// <summary>
		/// Asks the server for a license or a new trial with the given input as parameter, then gives the result as a CheckResult.
		/// </summary>
		private CheckResult AskServer(Input input)
		{
			//inputs
			string inputJson = IO.Serialize(input, true);
			var content = new StringContent(inputJson, Encoding.UTF8, "application/json");
			var postTask = Task.Run(() => client.PostAsync(uri, content));

			try
			{
				// PostAsync runs on the thread pool and Wait blocks here until it finishes; a
				// timeout or network error surfaces as an exception from Wait, which is logged and
				// turned into a failed result.
				postTask.Wait();
			}
			catch (Exception e)
			{
				Logger.LogError(e, appName);
                return new CheckResult(false, "Couldn't validate license, please try again.", true, 0, -1); 
			}

			// Get the result
			QueryResult result = IO.SafeDeserialize<QueryResult>(postTask.Result.Content.ReadAsStringAsync().Result,
				true, out var successful);
			// An unparseable response is treated as Error6, but the check further down still
			// returns the generic retry message for it.
			if (!successful) result = QueryResult.Error6;

            int licenseType = LicenseTypeByQueryResult(result);

            // Only these four results count as a valid license; every other value, including Ok5,
            // gives Ok false.
            bool ok = result is QueryResult.Ok4 or QueryResult.Ok2 or QueryResult.Ok3 or QueryResult.Ok;
			var feedback = FeedbackString(result, input.AppName);
			var trialLeft = TrialDaysLeft(input);

            if (!successful) return new CheckResult(false, "Couldn't validate license, please try again.", true, 0, -1);
            return new CheckResult(ok, feedback, true, licenseType, trialLeft);
        }

        static int LicenseTypeByQueryResult(QueryResult queryResult) => 
            queryResult switch {
                QueryResult.Ok4 => 1,
                QueryResult.Ok2 => 2,
                _ => 0
            };

        /// <summary>
        /// Counts down from the sign-up day: signed up on day 100 and today day 110 gives 100 - 110
        /// + 30 = 20; from day 130 on the result is clamped to 0.
        /// </summary>
        static int TrialDaysLeft(Input input) {
            int currentDay = Common.DayInt();
            return Math.Max(Common.DayInt(input.SignUpDate) - currentDay + trialDays, 0);
        }

		/// <summary>
		/// Builds the user message for a server result; results not listed here, such as Ok, Ok2
		/// and Ok4, give an empty string.
		/// </summary>
		private string FeedbackString(QueryResult result, string appName)
		{
			switch(result)
			{
				case QueryResult.Error4:
					return string.Format("{0} Trial sign up failed. Please sign up with a valid email address", appName);
				case QueryResult.Error0:
					return string.Format("{0} could not make a connection to the internet. Please make sure you are connected to the internet.", appName);
				case QueryResult.Ok5:
					return "";
				case QueryResult.Error1:
                    // Chonk gets its own upgrade page; every other app gets the shop's main page.
                    if (appName == AppNames.Chonk) return "The Chonk license is not valid anymore. Please upgrade to Pro on www.plugin-shop.example/chonk";
					return string.Format("The {0} license is not valid anymore. Please upgrade to Pro on www.plugin-shop.example",appName);
				case QueryResult.Ok3:
					return string.Format("{0} Trial successfully activated.", appName);
				case QueryResult.Error2:
					return string.Format("{0} Trial not activated yet. Please try again.", appName);
                case QueryResult.Error6:
                    return string.Format("{0} Error code 921. Please make sure you are connected to the internet.", appName);
                case QueryResult.Error7:
                    return string.Format("{0} Error code 932. Please make sure you are connected to the internet.", appName);
                case QueryResult.Error3:
                    return string.Format("{0} Error code 942. Please try to sign up again.", appName);
                default:
					return "";
			}
		}


		/// <summary>
		/// The out values feed CheckLicense: successful is false when the file is missing, cannot
		/// be decrypted or parsed, or parses to null, and in each of those cases licenseExists is
		/// also false and null is returned.
		/// </summary>
		private Input ReadExistingLicense(out bool successful, out bool justSignedUp, out bool licenseExists)
		{
			Input input = null;
			justSignedUp = false;
			licenseExists = true;
			if (!File.Exists(licensePath))
			{
				licenseExists = false;
				successful = false;
				return input;
			}

			try
			{
				var encoded = IO.ReadFile(licensePath);
				string decoded = Encryption.Decrypt(encoded);
				input = IO.SafeDeserialize<Input>(decoded, false, out successful);
                successful = successful && input is not null;
			}
			catch (Exception)
			{
				successful = false;
			}



            if (!successful) {
                licenseExists = false;
                return null;
            }
			return input;
		}

        /// <summary>
        /// Reader for callers holding only a path; returns null when the file is missing, any step
        /// throws, or parsing reports failure.
        /// </summary>
        public static Input ReadLicense(string licensePath)
        {
            try {
                if (!File.Exists(licensePath)) {
                    return null;
                }

                var encoded = IO.ReadFile(licensePath);
                string decoded = Encryption.Decrypt(encoded);
                Input input = IO.SafeDeserialize<Input>(decoded, false, out bool successful);
                return successful ? input : null;
            }
            catch (Exception) {
                return null;
            }

        }

        /// <summary>
        /// Encrypts the given input and saves it into the computer's appdata.
        /// </summary>
        public static void SaveLicense(string licensePath, Input input)
		{
			//Do the serialization
			var plain = JsonConvert.SerializeObject(input);
			// Encrypting the JSON text matches the decrypt-then-deserialize order used by both
			// readers.
			var encoded = Encryption.Encrypt(plain);
			IO.WriteFile(licensePath, encoded);
        }




    }

	/// <summary>
	/// Carries one check's outcome; failed checks use license type 0 and trial days -1.
	/// </summary>
	public class CheckResult
	{
		public bool Ok { get; set; }
		public string FeedBack { get; set; }
		public bool LicenseExists { get; set; }
        public int LicenseType { get; set; }
        public int TrialDaysLeft { get; set; }

		/// <summary>
		/// Result of a license verification check
		/// </summary>
		/// <param name="ok">Indicates if the license is valid [true/false]</param>
		/// <param name="feedBack">Provides feedback for the user</param>
		public CheckResult(bool ok, string feedBack, bool licenseExists, int licenseType, int trialDaysLeft)
		{
			Ok = ok;
			FeedBack = feedBack;
			LicenseExists = licenseExists;
            LicenseType = licenseType;
            TrialDaysLeft = trialDaysLeft;
		}
	}

}
