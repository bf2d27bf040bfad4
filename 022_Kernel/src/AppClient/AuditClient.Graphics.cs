namespace Kernel.Helpers
{
    /// <summary>
    /// What AuditClient's constructor prepares before its first call, written from that caller (the audit
    /// rows a screen's data grid shows come through AuditClient.Read).
    /// </summary>
    public abstract partial class GrpcCertificateHelper
    {
        /// <summary>
        /// Opens (or keeps) the shared client channel, whose server certificate is checked against the
        /// pinned issuer (ValidateCertificate).
        /// </summary>
        public static void SetPinnedCertificate()
        {
            CreateGrpcChannel(false);
        }

        /// <summary>
        /// The address the clients' channel connects to ("https://host:port/").
        /// </summary>
        internal static string GrpcAddress
        {
            get { return "https://" + GetServerTarget() + "/"; }
        }
    }

    /// <summary>
    /// The gRPC address as AuditClient asks for it.
    /// </summary>
    public static class GrpcProtobufHelper
    {
        public static string LoadGrpcAddress()
        {
            return GrpcCertificateHelper.GrpcAddress;
        }
    }
}
