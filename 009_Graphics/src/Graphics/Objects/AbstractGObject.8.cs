/*
 * Works out whether the current security profile may edit this graphic object, then queues that
 * result to be applied through the object's dispatcher.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Linq;
using System.Windows;

namespace Graphics.Objects
{
    #region TAGS SYMBOLS
    public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject, Kernel.Tag.IReferencedObject, ConfigSuite.Security.IObjectSecurity, Kernel.Helpers.IPropertyGridHelper, Kernel.Helpers.ICommomProperties, Kernel.Helpers.IPGUserObject
    {
        #region ISECURITYOBJECT
        public virtual void UpdateEditDoActionComponents()
        {
            var task = new EditDoActionState();
            task.Owner = this;

            // If the IsEnabled expression is literally false, in any case, it returns before
            // anything is queued, so no state is applied.
            if (IsEnabled.Expression.ToUpper() == "FALSE") return;

            task.CanEdit = true;
            var canEditDoNew = PermissionHandler.getCanEditDoActionPermissions(this);

            // Stored permissions replace the freshly fetched list only when both hold the same
            // number of entries.
            if (CanEditDoAction != null && CanEditDoAction.PermissionSource != null
                && CanEditDoAction.PermissionSource.Count == canEditDoNew.Count)
            {
                canEditDoNew = CanEditDoAction.PermissionSource;
            }

            foreach (var a in canEditDoNew)
            {
                // The first entry whose profile name matches the current profile, ignoring case
                // and outer spaces, decides; with no match CanEdit stays true.
                if (!a.ProfileName.ToUpper().Trim().Equals(Kernel.Security.SecurityHandler.CurrentProfile.Name.ToUpper().Trim()))
                    continue;

                task.CanEdit = a.IsPermissionTrue;
                break;
            }

            // Apply is queued to run later on the dispatcher, not inline.
            DispatcherObject.BeginInvoke(new Action(task.Apply), Array.Empty<object>());
        }
        #endregion
    }
    #endregion
}
