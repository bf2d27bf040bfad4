using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using Graphics.Objects.ChartObjects;
using Kernel.Logic;
using Graphics.Objects.Properties;
using Graphics.Objects.Properties.Commands;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using TagsGroupEditor;
using Graphics.Dialogs.Controls;
using System.Windows;
using Graphics.Dialogs;
using Graphics.Dialogs.Trends;
using Graphics.Objects.Converter;
using System.IO.Compression;
using System.Threading;
using System.Timers;
using System.Resources;
using System.Web;
using GEditorApplication.UserMgmt.model;
using Timer = System.Timers.Timer;
using ConfigSuite.Security;
using Memento.Enums;

namespace Graphics
{
    /// <summary>
    /// L'objet partag et reli  l'aperu graphique et au dialogue des proprits.
    /// Note :
    /// - Cette classe utilise un sous-ensemble d'instruction sur lequel on peut applique undo / redo
    /// </summary>
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
#if false // repeat of GDocument.2.cs
        private void OnScreenTagChanging2(object a, PropertyChangingEventArgs b)
        {
// Signals that ScreenTag is about to change, before the matching SetChanged call.
SetChanging("ScreenTag");        }
#endif
        private void OnScreenTagPropertyChanged(object a, PropertyChangedEventArgs b)
        {
            // A BlankScreenTagItem change attaches ValidateScreenTagName to the last tag in the
            // list, and marks the screen changed only when the list is empty.
            if (b.PropertyName == "BlankScreenTagItem")
            {
                if (ScreenTags.Items.Count > 0)
                {   
                    // Count is above zero here, so Count - 1 is a valid index: with 3 tags it is
                    // Items[2].
                    ScreenTags.Items[ScreenTags.Items.Count - 1].RegisterAcceptNameValue(ValidateScreenTagName);
                }
                else
                {
SetChanged("ScreenTag");                }

            }
            else
            {
                // Any other tag property change marks the screen as changed.
                SetChanged("ScreenTag");
            }
        }
        private void ApplySecurityPermissions(LocalSecurityConfig securityConfig)
        {
// Returns early on the HTML export thread, the same way UpdateSecurity does.
if(Thread.CurrentThread.Name == SAVE_HTML_THREAD_NAME) return;            List<PermissionConfig> permissions;
            // Only the list matching the config type is given a new source here, and
            // UpdateItemsSource is not called; unknown types change nothing.
            switch (securityConfig.Type)
            {
                case EPermissionType.GRAPHIC_EDIT_DO_ACTION:
                    permissions = Kernel.Security.PermissionHandler.getCanEditDoActionPermissions(this);
                    m_oCanEditDoActionPermissions.PermissionSource = permissions;
                    break;
                case EPermissionType.GRAPHIC_CLOSE_GRAPHIC:
                    permissions = Kernel.Security.PermissionHandler.getCanCloseGraphicsPermissions(this);
                    m_oCanCloseThisGraphicPermissions.PermissionSource = permissions;
                    break;
                case EPermissionType.GRAPHIC_OPEN_GRAPHIC:
                    permissions = Kernel.Security.PermissionHandler.getCanOpenGraphicsPermissions(this);
                    m_oCanOpenThisGraphicPermissions.PermissionSource = permissions;
                    break;
                default:
                    break;
            }
        }
#if false // repeat of GDocument.2.cs
        /// <summary>
        /// Update the current security
        /// </summary>
        public void UpdateSecurity()
        {
// Skipped entirely when running on the HTML export thread, so the export never touches the
// permission lists or the objects' security.
if(Thread.CurrentThread.Name == SAVE_HTML_THREAD_NAME) return;            try
            {
                List<PermissionConfig> permissions = null;
                #region Edit Do Action
                // Each permission list is refreshed only if it already exists; a null list is left
                // as is.
                if (m_oCanEditDoActionPermissions != null)
                {
                    permissions = Kernel.Security.PermissionHandler.getCanEditDoActionPermissions(this);
                    m_oCanEditDoActionPermissions.PermissionSource = permissions;
                    // canUpdateSource is set before UpdateItemsSource is called, so the assigned
                    // PermissionSource is pushed to the items.
                    m_oCanEditDoActionPermissions.canUpdateSource = true;
                    m_oCanEditDoActionPermissions.UpdateItemsSource();
                }
                #endregion

                #region Close Graphic
                if (m_oCanCloseThisGraphicPermissions != null)
                {
                    permissions = Kernel.Security.PermissionHandler.getCanCloseGraphicsPermissions(this);
                    m_oCanCloseThisGraphicPermissions.PermissionSource = permissions;
                    m_oCanCloseThisGraphicPermissions.canUpdateSource = true;
                    m_oCanCloseThisGraphicPermissions.UpdateItemsSource();
                }
                #endregion

                #region Open Graphic
                if (m_oCanOpenThisGraphicPermissions != null)
                {
                    permissions = Kernel.Security.PermissionHandler.getCanOpenGraphicsPermissions(this);
                    m_oCanOpenThisGraphicPermissions.PermissionSource = permissions;
                    m_oCanOpenThisGraphicPermissions.canUpdateSource = true;
                    m_oCanOpenThisGraphicPermissions.UpdateItemsSource();
                }
                #endregion

                // After the screen's own lists, each item that is an AbstractGObject refreshes its
                // own security; other item types are skipped.
                foreach (var graphicObject in Items)
                {
                    var gObject = graphicObject as AbstractGObject;
                    if (gObject == null) continue;
                    gObject.UpdateSecurity();
                }
            }
            catch
            {
            }
        }
#endif
        /// <summary>
        /// Left empty, so fired events are received and ignored.
        /// </summary>
        private void OnEventFired(object a, System.EventArgs b)
        {
        }
    }
}
