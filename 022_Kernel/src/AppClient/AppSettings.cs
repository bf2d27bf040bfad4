namespace Kernel.AppClient
{
    /// <summary>
    /// The client settings that DriversClientHelper.Client reads: with tempSettings.checkOwmId at 1 the
    /// drivers client once made is kept, otherwise a new one is made on each access (over the channel
    /// that GrpcCertificateHelper shares). Nothing in the code sets it, so it starts at 0.
    /// </summary>
    public static class AppSettings
    {
        public static SettingsValues Settings { get; } = new SettingsValues();

        public class SettingsValues
        {
            public TempSettings tempSettings { get; } = new TempSettings();
        }

        public class TempSettings
        {
            public int checkOwmId { get; set; }
        }
    }
}
