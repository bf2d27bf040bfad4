using System.Collections.Generic;
using ConfigSuite.Security;
using Kernel.Security;

namespace Graphics.Objects
{
    /// <summary>
    /// Members of AbstractGObject that GDocument.UpdateSecurity and GLogic.Clone call and no piece
    /// declares (document share).
    /// </summary>
    public abstract partial class AbstractGObject
    {
        /// <summary>
        /// Refreshes the object's edit/action and e-signature permission lists from the profiles, as
        /// the document refreshes its own.
        /// </summary>
        public void UpdateSecurity()
        {
            Refresh(m_oCanEditDoActionPermissions, PermissionHandler.getCanEditDoActionPermissions(this));
            Refresh(m_oCanEsignPermissions, PermissionHandler.getCanEsignPermissions(this));
        }

        /// <summary>
        /// Makes the object the container of one of its scripts (GLogic.Clone(AbstractGObject) calls it
        /// on any object; it stood on AbstractGObjectWithAction only).
        /// </summary>
        public void InitLogic(GLogic l)
        {
            if (l != null)
                l.Container = this;
        }

        private static void Refresh(LocalSecurityConfig permissions, List<PermissionConfig> source)
        {
            if (permissions == null)
                return;
            permissions.PermissionSource = source;
            permissions.canUpdateSource = true;
            permissions.UpdateItemsSource();
        }
    }
}
