using System;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// Whether an MQTT connection presents a client certificate, read from a PFX file.
    /// </summary>
    public static class DataExchangeMqttClientCertificateModes
    {
        public const string None = "None";
        public const string Pfx = "Pfx";

        /// <summary>
        /// Pfx in any case stays Pfx; everything else, blank included, is None.
        /// </summary>
        public static string Normalize(string mode)
        {
            return string.Equals((mode ?? "").Trim(), Pfx, StringComparison.OrdinalIgnoreCase) ? Pfx : None;
        }
    }
}
