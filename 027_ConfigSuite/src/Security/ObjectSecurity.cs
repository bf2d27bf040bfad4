
/*
 * Plain data holder for an object's security settings: a parent security, two local security
 * configurations and an optional audit message.
 */
namespace ConfigSuite.Security
{
    public class ObjectSecurity : IObjectSecurity
    {

        public IGraphicSecurity ParentSecurity { get; set; }
        public LocalSecurityConfig CanEditDoAction { get; set; }
        public LocalSecurityConfig CanEsign { get; set; }
        public string? AuditMessage { get; set; }
        #region method
        /// <summary>
        /// Returns AuditMessage unchanged, so the result is null when no message has been set.
        /// </summary>
        public string? GetAuditMessage()
        {
            return AuditMessage;
        }
        #endregion method
    }
}
