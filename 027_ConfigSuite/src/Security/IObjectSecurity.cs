/*
 * Object-level security: two per-object settings, a link to the parent graphic's security, and an
 * audit message.
 */
namespace ConfigSuite.Security
{
    public interface IObjectSecurity
    {
        IGraphicSecurity ParentSecurity { get; set; }

        LocalSecurityConfig CanEditDoAction { get; }

        LocalSecurityConfig CanEsign { get; }

        string GetAuditMessage();
    }
}
