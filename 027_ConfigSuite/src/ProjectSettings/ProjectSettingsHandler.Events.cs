using System.Security.Cryptography;

namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {
        /// <summary>
        /// Raised after the settings were saved while the application is redundant.
        /// </summary>
        public delegate void SendToRedundantHandler();

        // The auxiliary scaling modifiers, kept in memory only.
        private static double _auxScalingModifierHeight;
        private static double _auxScalingModifierWidth;

        // Hex text of the hash of a string; the hash code and EPHC code call it under these names.
        private static string GetMd5Hash(HashAlgorithm hashAlgorithm, string input)
        {
            return getBytesToStringHEX(hashAlgorithm, input);
        }

        private static string GetHashCode(HashAlgorithm hashAlgorithm, string input)
        {
            return getBytesToStringHEX(hashAlgorithm, input);
        }

        // The ids of new profiles and users.
        internal static long getNextId()
        {
            return GetNextProfileId();
        }

        internal static long NextSeed()
        {
            return GetNextUserId();
        }
    }
}
