/*
 * Wraps an AbstractGObject so scripts can reach its WPF component, enabled and visible state,
 * size, position and per-profile permissions through IAbstractGObject. The enabled state goes
 * through the component's Dispatcher, while visibility, size and position are written to the
 * object's expression-backed properties. Dispose tears down the documents nested in tab and user
 * objects before disposing the wrapped object and dropping the reference. The permission methods
 * pass straight through to the wrapped object.
 */
using ConfigSuite.Security;
using Graphics.Variables;
using Kernel.Security;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects.ScriptObjects
{
    public class ScriptAbstracGObject
        : IAbstractGObject, IDisposable
    {

        /// <summary>
        /// The wrapped object, set by the constructor and set to null by Dispose.
        /// </summary>
        AbstractGObject _abstractGObject;
        public ScriptAbstracGObject(AbstractGObject gObject)
        {
            _abstractGObject = gObject;
        }
        public FrameworkElement getComponent()
        {
            return _abstractGObject.Component;
        }
        /// <summary>
        /// Order matters: tab-page documents are unsubscribed and disposed first, then a user
        /// object's template document, and the wrapped object last. A second call does nothing,
        /// because every cast of the null reference yields null.
        /// </summary>
        virtual public void Dispose()
        {
            GTab _abstractGObjectTAB = _abstractGObject as GTab;
            if (_abstractGObjectTAB != null)
            {
                TabControl _abstractGObjectTABComponent = _abstractGObjectTAB.Component as TabControl;
                if (_abstractGObjectTABComponent != null)
                {

                    // Only pages whose content is a ScrollViewer holding a GTabRuntimeView are
                    // torn down; any other page is skipped.
                    foreach (TabItem item in _abstractGObjectTABComponent.Items)
                    {


                        ScrollViewer sv = item.Content as ScrollViewer;
                        if (sv == null)
                        {
                            continue;
                        }

                        GTabRuntimeView tab = sv.Content as GTabRuntimeView;
                        if (tab != null)
                        {
                            GDocument doc = tab.Document as GDocument;
                            if (doc != null)
                            {
                                // A subscribed document and its objects are unsubscribed (false)
                                // from the wrapped object's engine before disposal. An
                                // unsubscribed document goes straight to Dispose.
                                if (doc.IsSubscribed)
                                {
                                    doc.Subscribe(_abstractGObject.Engine, false);
                                    doc.SubscribeObjects(_abstractGObject.Engine, false);
                                }
                                doc.Dispose();
                            }
                            tab.Dispose();
                        }
                    }
                }
            }

            GUserObject _abstractGObjectUserObject = _abstractGObject as GUserObject;
            if (_abstractGObjectUserObject != null)
            {
                GDocument templateDoc = _abstractGObjectUserObject.TemplateDocument;
                if (templateDoc != null)
                {
                    templateDoc.Dispose();
                }
            }

            if (_abstractGObject != null)
            {
                _abstractGObject.Dispose();

                _abstractGObject = null;
            }
        }
        virtual public bool IsEnabled
        {
            get
            {
                try
                {
                    var component = _abstractGObject.Component;
                    // The read runs on the component's dispatcher thread. Any exception, including
                    // one raised after Dispose, makes the getter report false.
                    return component.Dispatcher.Invoke(() => component.IsEnabled);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // The change is applied on the dispatcher thread and only when
            // PermissionHandler.CanEditDoAction allows it. It then updates both the live component
            // and the IsEnabled expression, which bool.ToString writes as "True" or "False".
            // Exceptions are swallowed, so a denied or failed set leaves both unchanged without
            // signalling.
            set
            {
                ((UIElement)_abstractGObject.Component).Dispatcher.Invoke(
                    new Action(() => {
                        try
                        {
                            if (PermissionHandler.CanEditDoAction((IObjectSecurity)_abstractGObject))
                            {
                                ((UIElement)_abstractGObject.Component).IsEnabled = value;
                                _abstractGObject.IsEnabled.Expression = value.ToString();
                            }
                        }
                        catch (Exception)
                        {
                            
                        }
                    }));
            }
        }

        virtual public bool IsVisible
        {
            get
            {
                try
                {
                    // Returns the evaluated boolean of the visibility expression, or false if
                    // evaluation throws.
                    return _abstractGObject.IsVisible.ExpressionBool;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                try
                {
                    // Writes the expression text "TRUE" or "FALSE". Errors are swallowed.
                    if (value)
                    {
                        _abstractGObject.IsVisible.Expression = "TRUE";
                    }
                    else
                    {
                        _abstractGObject.IsVisible.Expression = "FALSE";
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        double IAbstractGObject.Width
        {
            // Truncates toward zero, so a width of 120.7 is read as 120.
            get { return (int)_abstractGObject.Size._Width; }
            set
            {
                // Keeps the previous width in OldWidth before changing it. For example, setting 80
                // on a width of 120 leaves OldWidth 120 and _Width 80. The expression text is
                // rewritten only when the width tag has a logical expression.
                _abstractGObject.Size.OldWidth = _abstractGObject.Size._Width;
                if (_abstractGObject.Size._WidthTag.LogicalExpr != null)
                {
                    _abstractGObject.Size._WidthTag.Expression = value.ToString();
                }
                _abstractGObject.Size._Width = value;
            }
        }
        double IAbstractGObject.Height
        {
            get { return (int)_abstractGObject.Size._Height; }
            // Truncates like Width. The setter records OldHeight and rewrites the tag expression
            // under the same rule.
            set
            {
                _abstractGObject.Size.OldHeight = _abstractGObject.Size._Height;
                if (_abstractGObject.Size._HeightTag.LogicalExpr != null)
                {
                    _abstractGObject.Size._HeightTag.Expression = value.ToString();
                }
                _abstractGObject.Size._Height = value;
            }
        }
        double IAbstractGObject.Left
        {
            // Objects without points report Canvas.Left of their component, while point-based
            // objects report Location._Left. Both values are truncated to int.
            get
            {
                if (!(_abstractGObject is AbstractGObjectWithPoints))
                    return (int)Canvas.GetLeft(_abstractGObject.Component);
                else
                    return (int)_abstractGObject.Location._Left;
            }
            set
            {
                // Location is always updated, and no previous value is stored. The expression text
                // changes only when the tag has a logical expression.
                _abstractGObject.Location._Left = value;
                if (_abstractGObject.Location._LeftTag.LogicalExpr != null)
                {
                    _abstractGObject.Location._LeftTag.Expression = value.ToString();
                }
            }
        }
        double IAbstractGObject.Top
        {
            // Read like Left: Canvas.Top for objects without points, Location._Top for point-based
            // ones.
            get
            {
                if (!(_abstractGObject is AbstractGObjectWithPoints))
                    return (int)Canvas.GetTop(_abstractGObject.Component);
                else
                    return (int)_abstractGObject.Location._Top;
            }
            set
            {
                _abstractGObject.Location._Top = value;
                if (_abstractGObject.Location._TopTag.LogicalExpr != null)
                {
                    _abstractGObject.Location._TopTag.Expression = value.ToString();
                }
            }
        }
        /// <summary>
        /// The action and e-sign permission pairs read or set a flag for the named profile on the
        /// wrapped object.
        /// </summary>
        public bool GetCanDoAction(string profileName)
        {
            return _abstractGObject.GetCanDoAction(profileName);
        }

        public void SetCanDoAction(string profileName, bool permission)
        {
            _abstractGObject.SetCanDoAction(profileName, permission);
        }

        public bool GetCanESign(string profileName)
        {
            return _abstractGObject.GetCanESign(profileName);
        }

        public void SetCanESign(string profileName, bool permission)
        {
            _abstractGObject.SetCanESign(profileName, permission);
        }
    }
}
