using System;
using ConfigSuite.Security;
using Kernel.Security;

namespace Graphics.Objects
{
    /// <summary>
    /// AbstractGObject members the screen designer (GView) calls and no piece declares, written from those
    /// callers (GView's share).
    /// </summary>
    public abstract partial class AbstractGObject
    {
        /// <summary>
        /// True for the objects drawn from points (lines, polylines, polygons): they keep their own
        /// coordinates when placed.
        /// </summary>
        public bool HasPoints
        {
            get { return this is AbstractGObjectWithPoints; }
        }

        /// <summary>
        /// Tells the handler when the object is renamed (NameChanged), so the script view's and the
        /// object tree's entry follows; a handler registered twice is called once.
        /// </summary>
        public void RegisterRenameScriptViewGraphicObjectItem(EventHandler handler)
        {
            NameChanged -= handler;
            NameChanged += handler;
        }

        /// <summary>
        /// Gives a pasted object the permission lists of the present profiles (who may act on it, who
        /// signs), as the object gets them when it is shown.
        /// </summary>
        public void UpdatePermissionSource()
        {
            RefreshPermissionSource(CanEditDoAction, PermissionHandler.getCanEditDoActionPermissions(this));
            RefreshPermissionSource(CanEsign, PermissionHandler.getCanEsignPermissions(this));
        }

        private static void RefreshPermissionSource(LocalSecurityConfig permissions, System.Collections.Generic.List<PermissionConfig> source)
        {
            if (permissions == null || source == null)
                return;
            permissions.canUpdateSource = true;
            permissions.PermissionSource = source;
            permissions.UpdateItemsSource();
        }
    }
}
