using System;
using Utils;

namespace PluginUtils {

	static class FingerPrint
	{
        /// <summary>
        /// Minimum length that a fingerprint should have.
        /// </summary>
        internal const ushort amountBaseCharacters = 4;

        /// <summary>
        /// Builds a string that represents a fingerprint of the computer running this app.
        /// </summary>
        internal static string Value()
        {
            // Only the portable fingerprint is used.
            return FingerPrintPortable();
        }

		static string FingerPrintPortable()
		{
			var machineName = Environment.MachineName ?? string.Empty;
			var userDomainName = Environment.UserDomainName ?? string.Empty;
			var osVersion = Environment.OSVersion.VersionString ?? string.Empty;
			// Empty parts are kept as empty strings, so the result always starts with "x_" and its
			// separators.
			return Common.RemoveSafely($"x_{machineName}_{userDomainName}_{osVersion}", 256);
		}
	}

}
