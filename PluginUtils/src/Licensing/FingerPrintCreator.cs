using Utils;

namespace PluginUtils.Licensing {
    public static class FingerPrintCreator
    {
        /// <summary>
        /// Returns a machine-specific fingerprint, or the email
        /// if the fingerprint is too short
        /// </summary>
        public static string Create(string email)
        {
            string fingerPrint = FingerPrint.Value();

            // A fingerprint of 4 characters or fewer falls back to the email.
            if (fingerPrint.Length <= FingerPrint.amountBaseCharacters) return email;
            return fingerPrint;
        }


    }
}
