using System;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// How an MQTT connection over TLS checks the broker's certificate: against the operating
    /// system's trust store, or against a CA certificate file of its own.
    /// </summary>
    public static class DataExchangeMqttTlsServerValidationModes
    {
        public const string OsTrustStore = "OsTrustStore";
        public const string CustomCa = "CustomCa";

        /// <summary>
        /// CustomCa in any case stays CustomCa; everything else, blank included, is OsTrustStore.
        /// </summary>
        public static string Normalize(string mode)
        {
            return string.Equals((mode ?? "").Trim(), CustomCa, StringComparison.OrdinalIgnoreCase) ? CustomCa : OsTrustStore;
        }
    }
}
