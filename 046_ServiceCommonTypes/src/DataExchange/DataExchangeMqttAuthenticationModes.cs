using System;
using System.Linq;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// How an MQTT connection signs in to its broker, stored as text in the connection settings.
    /// </summary>
    public static class DataExchangeMqttAuthenticationModes
    {
        public const string None = "None";
        public const string UsernamePassword = "UsernamePassword";
        public const string ClientCertificate = "ClientCertificate";
        public const string UsernamePasswordAndClientCertificate = "UsernamePasswordAndClientCertificate";

        private static readonly string[] Modes = { None, UsernamePassword, ClientCertificate, UsernamePasswordAndClientCertificate };

        /// <summary>
        /// Gives the stored mode in its own spelling, whatever the case and surrounding blanks. A
        /// blank or unknown mode becomes UsernamePassword when credentials are present, else None.
        /// </summary>
        public static string Normalize(string mode, bool hasCredentials)
        {
            string text = (mode ?? "").Trim();
            string known = Modes.FirstOrDefault(m => string.Equals(m, text, StringComparison.OrdinalIgnoreCase));
            if (known != null)
            {
                return known;
            }

            return hasCredentials ? UsernamePassword : None;
        }

        public static bool UsesUserNamePassword(string mode)
        {
            string text = (mode ?? "").Trim();
            return string.Equals(text, UsernamePassword, StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, UsernamePasswordAndClientCertificate, StringComparison.OrdinalIgnoreCase);
        }

        public static bool UsesClientCertificate(string mode)
        {
            string text = (mode ?? "").Trim();
            return string.Equals(text, ClientCertificate, StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, UsernamePasswordAndClientCertificate, StringComparison.OrdinalIgnoreCase);
        }
    }
}
