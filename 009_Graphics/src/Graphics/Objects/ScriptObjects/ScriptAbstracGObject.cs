/*
 * Wraps a graphics object so that scripts can read and change its enabled state, visibility, size,
 * position and permissions, and forwards each call to the wrapped object held in _base. Enabled
 * state is read and written through the WPF dispatcher of the object's component. The visibility,
 * size and position setters also write expression text to the object's tags. Dispose first tears
 * down the nested documents of tab and user objects, then disposes the wrapped object and clears
 * the reference. After that, members that do not catch exceptions throw on the null reference.
 */
using System;
using System.Windows.Controls;

namespace Graphics.Objects.ScriptObjects
{
    public class ScriptAbstracGObject : IAbstractGObject, IDisposable
    {
        /// <summary>
        /// Base object
        /// </summary>
        private AbstractGObject _base;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="gObject"></param>
        public ScriptAbstracGObject(AbstractGObject gObject)
        {
            _base = gObject;
        }

        /// <summary>
        /// Return Gui
        /// </summary>
        /// <returns></returns>
        public System.Windows.FrameworkElement getComponent()
        {
            return _base.Component;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public virtual void Dispose()
        {
            // Give them a chance to Garbagecollect. Tabitem with scrollviewer and a Tabruntime with Document and Tabs !
            if ((_base as GTab) != null)
            {
                // For a tab object, each TabItem is expected to hold a ScrollViewer whose content
                // is a GTabRuntimeView. Items with any other content are skipped because the
                // as-casts yield null.
                var _TabItems = ((_base as GTab).Component as TabControl);
                if (_TabItems != null)
                {
                    foreach (TabItem _tabitem in _TabItems.Items)
                    {
                        var _scrollviewer = _tabitem.Content as ScrollViewer;
                        if (_scrollviewer != null)
                        {
                            var _tabview = _scrollviewer.Content as GTabRuntimeView;
                            if (_tabview != null)
                            {
                                var _doc = _tabview.Document;
                                if (_doc != null)
                                {
                                    // A subscribed document has both its own subscription and its
                                    // objects' subscriptions to the engine switched off (passing
                                    // false) before the document itself is disposed.
                                    if (_doc.IsSubscribed)
                                    {
                                        _doc.Subscribe(_base.Engine, false);
                                        _doc.SubscribeObjects(_base.Engine, false);
                                    }
                                    _doc.Dispose();
                                }
                                _tabview.Dispose();
                            }
                        }
                    }
                }
            }
            else if ((_base as GUserObject) != null)
            {
                // For a user object only the template document is disposed here. The wrapped
                // object itself is disposed below for every kind of object.
                var _doc = (_base as GUserObject).TemplateDocument;
                if (_doc != null)
                {
                    _doc.Dispose();
                }
            }

            // Clearing _base makes a second Dispose call do nothing, because the type checks above
            // then see null as well.
            if (_base != null)
            {
                _base.Dispose();
                // release the base object, so it can be collected
                _base = null;
            }
        }

        /// <summary>
        /// Enabled?
        /// </summary>
        public virtual bool IsEnabled
        {
            get
            {
                try
                {
                    var component = _base.Component;
                    // The read runs on the component's dispatcher thread. Any exception, including
                    // one from a null _base after Dispose, yields false.
                    return component.Dispatcher.Invoke(() => component.IsEnabled);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                // The dispatcher is reached outside the try, so a null _base throws here. Inside,
                // the change is applied only if the permission check passes. It updates both the
                // live control and the expression text, which is bool.ToString(), so "True" or
                // "False". Denied or failed changes are silent.
                _base.Component.Dispatcher.Invoke( () =>
                {
                    try
                    {
                        if (Kernel.Security.PermissionHandler.CanEditDoAction(_base))
                        {
                            _base.Component.IsEnabled = value;
                            _base.IsEnabled.Expression = value.ToString();
                        }
                    }
                    catch(Exception)
                    {

                    }
                });
            }
        }

        /// <summary>
        /// Is visible
        /// </summary>
        public virtual bool IsVisible
        {
            get
            {
                try
                {
                    // Returns the evaluated boolean of the visibility expression. Any failure
                    // evaluating it reads as not visible.
                    return _base.IsVisible.ExpressionBool;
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
                    // Visibility is stored as a literal "TRUE" or "FALSE" expression, which
                    // replaces whatever expression the tag held before.
                    if (value)
                    {
                        _base.IsVisible.Expression = "TRUE";
                    }
                    else
                    {
                        _base.IsVisible.Expression = "FALSE";
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        #region Interface(IAbstractGObject)

        double IAbstractGObject.Width
        {
            get
            {
                // The cast to int truncates the fraction before the value is returned as a double,
                // so a width of 120.7 reads back as 120.
                return (int)_base.Size._Width;
            }
            set
            {
                // The previous width is kept in OldWidth before it is overwritten. The tag
                // expression is rewritten only when the tag already has a logical expression.
                _base.Size.OldWidth = _base.Size._Width;

                if (_base.Size._WidthTag.LogicalExpr != null)
                {
                    _base.Size._WidthTag.Expression = value.ToString();
                }

                _base.Size._Width = value;
            }
        }

        double IAbstractGObject.Height
        {
            get
            {
                return (int)_base.Size._Height;
            }
            set
            {
                // Same steps as Width: save OldHeight, update the tag expression only if one
                // exists, then store the raw height.
                _base.Size.OldHeight = _base.Size._Height;

                if (_base.Size._HeightTag.LogicalExpr != null)
                {
                    _base.Size._HeightTag.Expression = value.ToString();
                }

                _base.Size._Height = value;
            }
        }

        double IAbstractGObject.Left
        {
            get
            {
                // Point-based objects report their stored location. Other objects read the
                // Canvas.Left attached property of their component. Both results are truncated to
                // whole units.
                if (_base is AbstractGObjectWithPoints)
                {
                    return (int)_base.Location._Left;
                }
                else
                {
                    return (int)System.Windows.Controls.Canvas.GetLeft(_base.Component);
                }
            }
            set
            {
                // The location is written before the tag, and the tag's expression text is updated
                // only when it already has a logical expression.
                _base.Location._Left = value;
                if (_base.Location._LeftTag.LogicalExpr != null)
                {
                    _base.Location._LeftTag.Expression = value.ToString();
                }
            }
        }

        double IAbstractGObject.Top
        {
            get
            {
                // Like Left: point-based objects use the stored location, others use Canvas.Top of
                // the component, truncated to int.
                if (_base is AbstractGObjectWithPoints)
                {
                    return (int)_base.Location._Top;
                }
                else
                {
                    return (int)System.Windows.Controls.Canvas.GetTop(_base.Component);
                }
            }
            set
            {
                // Same order as Left: store the raw top value, then update the tag expression only
                // if one exists.
                _base.Location._Top = value;
                if (_base.Location._TopTag.LogicalExpr != null)
                {
                    _base.Location._TopTag.Expression = value.ToString();
                }
            }
        }
        #endregion

        /// <summary>
        /// Can do action permission.
        /// </summary>
        /// <param name="profileName"></param>
        public bool GetCanDoAction(string profileName)
        {
            // The action and e-signature permission members pass the profile name straight through
            // to the wrapped object, with no exception handling.
            return _base.GetCanDoAction(profileName);
        }

        public void SetCanDoAction(string profileName, bool permission)
        {
            _base.SetCanDoAction(profileName, permission);
        }

        /// <summary>
        /// Can do electronic signature permission.
        /// </summary>
        /// <param name="profileName">Profile name.</param>
        /// <returns>True if permitted.</returns>
        public bool GetCanESign(string profileName)
        {
            return _base.GetCanESign(profileName);
        }

        /// <summary>
        /// Set electronic signature permission.
        /// </summary>
        /// <param name="profileName">Profile name.</param>
        /// <param name="permission">True to permit.</param>
        public void SetCanESign(string profileName, bool permission)
        {
            _base.SetCanESign(profileName, permission);
        }

    }
}
