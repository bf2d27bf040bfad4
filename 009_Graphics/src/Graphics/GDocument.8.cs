/*
 * Reacts to PropertyChanged notifications from objects the document listens to and routes each by
 * sender. Permission configs are copied into the document's own permission sets, window size and
 * location changes go either to the open window or to the view element, and cache, title and
 * script-event changes raise SetChanged. Other property changes mark the document dirty. Every
 * notification that passes the first filter also clears Validated on an IGraphicObject sender.
 */
#region Using directives

using System.ComponentModel;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;

#endregion

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        private void OnSubjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Returning here also skips the Validated reset at the end, so these notifications
            // leave the document and the sender untouched.
            if (e.PropertyName == "IsCommonPropertyEqual") return;

            if (sender == m_oCanCloseThisGraphicPermissions
                || sender == m_oCanEditDoActionPermissions
                || sender == m_oCanOpenThisGraphicPermissions)
            {
                // The case is picked by the sender's Type, not by which of the three fields
                // matched; a Type outside the three cases changes nothing.
                var item = (LocalSecurityConfig)sender;
                bool changed;
                switch (item.Type)
                {
                    case EPermissionType.CanOpenThisGraphic:
                        // The call with false only yields the flag; the call with true below
                        // applies the permissions. SetChanging and SetChanged are raised only when
                        // the flag is set.
                        changed = m_oCanOpenThisGraphicPermissions.setPermissions(item.NotDefaultPermissions, false);
                        if (changed)
                        {
                            SetChanging("DCanOpenThisGraphic");
                        }
                        // This call runs even when nothing changed, but IsDirty and SetChanged
                        // stay untouched in that case.
                        m_oCanOpenThisGraphicPermissions.setPermissions(item.NotDefaultPermissions, true);
                        if (changed)
                        {
                            SetChanged("CanOpenThisGraphic");
                            IsDirty = true;
                        }
                        break;
                    case EPermissionType.CanCloseThisGraphic:
                        changed = m_oCanCloseThisGraphicPermissions.setPermissions(item.NotDefaultPermissions, false);
                        if (changed)
                        {
                            SetChanging("DCanCloseThisGraphic");
                        }
                        m_oCanCloseThisGraphicPermissions.setPermissions(item.NotDefaultPermissions, true);
                        if (changed)
                        {
                            SetChanged("CanCloseThisGraphic");
                            IsDirty = true;
                        }
                        break;
                    case EPermissionType.CanEditDoAction:
                        changed = m_oCanEditDoActionPermissions.setPermissions(item.NotDefaultPermissions, false);
                        if (changed)
                        {
                            SetChanging("DCanEditDoAction");
                        }
                        m_oCanEditDoActionPermissions.setPermissions(item.NotDefaultPermissions, true);
                        if (changed)
                        {
                            SetChanged("CanEditDoAction");
                            IsDirty = true;
                        }
                        break;
                }
            }
            else if (sender == WindowSize)
            {
                // When subscribed, the change goes straight to the live window. Otherwise it is
                // copied to viewElement, along with the tag expression behind the value.
                if (IsSubscribed)
                {
                    if (e.PropertyName == "Height")
                    {
                        // A GRuntimeView receives the whole WindowSize through UpdateSize. Any
                        // other window gets only the changed dimension.
                        var runtimeView = Window as GRuntimeView;
                        if (runtimeView != null)
                        {
                            runtimeView.UpdateSize(WindowSize);
                        }
                        else
                        {
                            Window.Height = WindowSize._Height;
                        }
                    }
                    else if (e.PropertyName == "Width")
                    {
                        var runtimeView = Window as GRuntimeView;
                        if (runtimeView != null)
                        {
                            runtimeView.UpdateSize(WindowSize);
                        }
                        else
                        {
                            Window.Width = WindowSize._Width;
                        }
                    }
                }
                else if (e.PropertyName == "Height")
                {
                    // The expression is copied before the value, so viewElement ends up holding
                    // both the tag expression and the current number.
                    viewElement.Size._HeightTag.Expression = WindowSize._HeightTag.Expression;
                    viewElement.Size._Height = WindowSize._Height;
                }
                else if (e.PropertyName == "Width")
                {
                    viewElement.Size._WidthTag.Expression = WindowSize._WidthTag.Expression;
                    viewElement.Size._Width = WindowSize._Width;
                }
            }
            else if (sender == WindowLocation)
            {
                if (IsSubscribed)
                {
                    if (e.PropertyName == "Left")
                    {
                        // No GRuntimeView branch exists for location. Left and Top are set on
                        // Window directly.
                        Window.Left = WindowLocation._Left;
                    }
                    else if (e.PropertyName == "Top")
                    {
                        Window.Top = WindowLocation._Top;
                    }
                }
                else if (e.PropertyName == "Left")
                {
                    viewElement.Location._LeftTag.Expression = WindowLocation._LeftTag.Expression;
                    viewElement.Location._Left = WindowLocation._Left;
                }
                else if (e.PropertyName == "Top")
                {
                    viewElement.Location._TopTag.Expression = WindowLocation._TopTag.Expression;
                    viewElement.Location._Top = WindowLocation._Top;
                }
            }
            else if (sender == Cache)
            {
                SetChanged("Cache");
            }
            else if (sender == Title)
            {
                if (e.PropertyName == "Expression")
                {
                    Title.Expression = Title.Expression;
                    // The runtime view's title follows the expression only while subscribed.
                    if (IsSubscribed && Window is GRuntimeView)
                    {
                        ((GRuntimeView)Window).Title = Title.Expression;
                    }
                }
                SetChanged("Title");
            }
            else if (e.PropertyName == "OnOpen" || e.PropertyName == "OnWhile" || e.PropertyName == "OnClose")
            {
                SetChanged(e.PropertyName);
            }
            else if (sender is AbstractGObject && e.PropertyName == "Top")
            {
                SetChanged("Top");
            }
            else if (sender is AbstractGObject && e.PropertyName == "Left")
            {
                SetChanged("Left");
            }
            else if (sender is AbstractGObject && e.PropertyName == "Tooltip")
            {
                SetChanged("Tooltip");
            }
            else if (e.PropertyName != "ZIndex" && e.PropertyName != "ScriptVisibility")
            {
                IsDirty = true;
            }

            // This runs after every branch above, so any graphic object that reported a change
            // must be validated again.
            if (sender is IGraphicObject graphicObject)
            {
                graphicObject.Validated = false;
            }
        }
    }
}
