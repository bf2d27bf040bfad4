namespace ConfigSuite.Security
{
    public partial class PermissionConfig
    {
        /// <summary>
        /// The password a document has when none was set for it (empty); documents store it
        /// encrypted with <see cref="_crypt"/>.
        /// </summary>
        public static string _defPass = string.Empty;
    }
}
