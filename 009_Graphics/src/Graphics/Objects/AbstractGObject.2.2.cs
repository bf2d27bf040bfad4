/*
 * Keeps a graphic object's WPF element in step with its property holders, turning each
 * property-change notification into updates of size, position, enabled state, visibility or
 * tooltip, followed by SetChanged with a property name. A notification is first matched by
 * property name (Width, Height, SizeTag, LocationTag) whatever its sender, and then by which
 * holder field raised it (enabled, visible, size, location, draggable, name, tooltip, hot keys,
 * permissions). Nothing happens until _component has been assigned. For size and location, the
 * tag's expression text is rewritten as the value with no decimals, unless a tag expression is
 * present or an undo/redo is running.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using Graphics.Objects.Properties;
using Editors;
using Kernel.Helpers;
using ConfigSuite.Security;

namespace Graphics.Objects
{
    /// <summary>
    /// Classe abstrata que representa qualquer objeto grafico.
    /// </summary>
    public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject
    {
        #region protected methods
        /// <summary>
        /// Processes a change in one of the object's properties.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        protected virtual void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Notifications named IsCommonPropertyEqual or Error cause no element update and no
            // SetChanged.
            if (e.PropertyName == "IsCommonPropertyEqual" || e.PropertyName == "Error")
                return;

            // Every branch below dereferences _component, so without an element the notification
            // is dropped.
            if (_component == null)
                return;

            string propertyName = e.PropertyName;
            // These name checks do not return, except in the GTrend case, so a Width or Height
            // raised by size is also handled by the size branch further down.
            if (propertyName == "Width")
            {
                // Trends keep a minimum width of 145; for example, 100 is replaced by 145, and the
                // element is not resized in this call.
                if (this is GTrend && size._Width < 145d)
                {
                    Size._Width = 145d;
                    return;
                }
                _component.Width = size._Width;
                // A user object's inner content control keeps its own width; only the outer
                // element is resized.
                if (_contentControlComponent != null && !(this is GUserObject))
                {
                    _contentControlComponent.Width = size._Width;
                }
                SetChanged("Size");
            }
            else if (propertyName == "Height")
            {
                _component.Height = size._Height;
                if (_contentControlComponent != null && !(this is GUserObject))
                {
                    _contentControlComponent.Height = size._Height;
                }
                SetChanged("Size");
            }
            else if (propertyName == "SizeTag")
            {
                SetChanged("Size");
            }
            else if (propertyName == "LocationTag")
            {
                SetChanged("Location");
            }

            // When the permission check fails, nothing changes and no IsEnabled change is raised,
            // but the method still returns here.
            if (obj == isEnabledValue)
            {
                // Enable disable component if there is an expression
                if (Kernel.Security.PermissionHandler.CanEditDoAction(this))
                {
                    // An unsubscribed object is always enabled; once subscribed, it follows the
                    // boolean result of the expression.
                    _component.IsEnabled = !IsSubscribed || isEnabledValue.ExpressionBool;
                    var _Grid = _component as Grid;

                    // In a Grid, the first child mirrors the enabled state. A second child is
                    // shown when the expression is false, except on combo boxes. Otherwise it is
                    // hidden only when it is a Label and the first child is not a TextBlock.
                    if (_Grid != null && _Grid.Children.Count > 0 && _Grid.Children[0] is FrameworkElement)
                    {
                        (_Grid.Children[0] as FrameworkElement).IsEnabled = _component.IsEnabled;
                        if (_Grid.Children.Count > 1)
                        {
                            if (!isEnabledValue.ExpressionBool && !(this is GComboBox))
                            {
                                _Grid.Children[1].Visibility = Visibility.Visible;
                            }
                            else if (!(_Grid.Children[0] is TextBlock) && _Grid.Children[1] is Label)
                            {
                                _Grid.Children[1].Visibility = Visibility.Collapsed;
                            }
                        }
                    }

                    SetChanged("IsEnabled");
                }
                return;
            }

            if (obj == visibleValue)
            {
                // Until the object is subscribed it stays visible, whatever the expression
                // evaluates to.
                if (!IsSubscribed)
                {
                    _component.Visibility = Visibility.Visible;
                }
                else
                {
                    _component.Visibility = VisibilityValue;
                }
                SetChanged("IsVisible");
                return;
            }

            if (obj == size)
            {
                #region ISizeable events
                if (e.PropertyName == "Height")
                {
                    // Without a tag expression, and outside undo/redo, the expression text becomes
                    // the height rounded to a whole number; for example, 120.6 becomes "121".
                    if (size._HeightTag.LogicalExpr != null && size._HeightTag.LogicalExpr.HasTagExpression)
                    {
                        size.Height.Value = ((GSize)obj).Height.Value;
                    }
                    else if (!size.InUndoRedo)
                    {
                        size._HeightTag.Expression = size._Height.ToString("F0");
                    }
                    _component.Height = size._Height;
                    SetChanged("Height");
                }
                else if (e.PropertyName == "Width")
                {
                    if (size._WidthTag.LogicalExpr != null && size._WidthTag.LogicalExpr.HasTagExpression)
                    {
                        size.Width.Value = ((GSize)obj).Width.Value;
                    }
                    else if (!size.InUndoRedo)
                    {
                        size._WidthTag.Expression = size._Width.ToString("F0");
                    }
                    _component.Width = size._Width;
                    SetChanged("Width");
                }
                #endregion

                // MoveMarkers is called with zero deltas after either dimension changes, and
                // before Size is raised.
                MoveMarkers(0, 0);
                SetChanged("Size");
                return;
            }

            if (obj == location)
            {
                #region ILocatable events
                if (e.PropertyName == "Left")
                {
                    // Same rule as for size, except that the expression is rewritten only when its
                    // text differs from the rounded value, and the undo flag is read from the tag
                    // itself.
                    if (location._LeftTag.LogicalExpr != null && location._LeftTag.LogicalExpr.HasTagExpression)
                    {
                        location.Left.Value = ((GLocation)obj).Left.Value;
                    }
                    else if (!location._LeftTag.InUndoRedo && location._LeftTag.Expression != location._Left.ToString("F0"))
                    {
                        location._LeftTag.Expression = location._Left.ToString("F0");
                    }
                    Canvas.SetLeft(_component, location._Left);
                    SetChanged("Left");
                }
                else if (e.PropertyName == "Top")
                {
                    if (location._TopTag.LogicalExpr != null && location._TopTag.LogicalExpr.HasTagExpression)
                    {
                        location.Top.Value = ((GLocation)obj).Top.Value;
                    }
                    else if (!location._TopTag.InUndoRedo && location._TopTag.Expression != location._Top.ToString("F0"))
                    {
                        location._TopTag.Expression = location._Top.ToString("F0");
                    }
                    Canvas.SetTop(_component, location._Top);
                    SetChanged("Top");
                }
                #endregion

                MoveMarkers(0, 0);
                SetChanged("Location");

                // At runtime, for rotatable objects whose angle is relative to option index 1, the
                // center marker is readjusted from the displayed left and top.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime
                    && this is AbstractGObjectWithActionRotatable
                    && ((AbstractGObjectWithActionRotatable)this).GAngle.RelativeTo.SelectedIndex == 1)
                {
                    double left = 0d;
                    double top = 0d;
                    bool parsed = double.TryParse(Location.DisplayLeftTag.Expression, out left);
                    if (parsed)
                    {
                        parsed = double.TryParse(Location.DisplayTopTag.Expression, out top);
                    }
                    // If either displayed coordinate is not a number, no readjustment happens;
                    // Left/Top and Location have already been raised.
                    if (!parsed)
                        return;

                    // The comparison uses the unformatted value. If Left moved since OldLeft, the
                    // current position goes first and the displayed values second; otherwise the
                    // order is reversed. Top is checked only when Left's display text matches.
                    if (Location.DisplayLeftTag.Expression != Location._Left.ToString())
                    {
                        if (Location.OldLeft != Location._Left)
                        {
                            ((AbstractGObjectWithActionRotatable)this).ReajustLeftTopRuntimeCenterMarker(Location._Left, Location._Top, left, top);
                        }
                        else
                        {
                            ((AbstractGObjectWithActionRotatable)this).ReajustLeftTopRuntimeCenterMarker(left, top, Location._Left, Location._Top);
                        }
                    }
                    else if (Location.DisplayTopTag.Expression != Location._Top.ToString())
                    {
                        if (Location.OldTop != Location._Top)
                        {
                            ((AbstractGObjectWithActionRotatable)this).ReajustLeftTopRuntimeCenterMarker(Location._Left, Location._Top, left, top);
                        }
                        else
                        {
                            ((AbstractGObjectWithActionRotatable)this).ReajustLeftTopRuntimeCenterMarker(left, top, Location._Left, Location._Top);
                        }
                    }
                }
                return;
            }

            if (obj == draggableValue)
            {
                SetChanged("Draggable");
                return;
            }

            if (obj == nameValue)
            {
                SetChanged("Name");
                // Listeners to NameChanged are notified after the Name change has been raised.
                if (NameChanged != null)
                    NameChanged(this, new EventArgs());
                return;
            }

            if (obj == tooltipExpression)
            {
                if (IsSubscribed)
                {
                    // The tooltip text is translated only when the expression is marked as
                    // language text and languages are enabled.
                    string tooltip = (tooltipExpression.IsLanguage && LanguageHelper.IsLanguageEnabled) ? LanguageHelper.GetLanguageValue(tooltipExpression.Expression) : tooltipExpression.Expression;
                    // Line, polyline and polygon shapes carry the tooltip on the inner shape; any
                    // other kind puts it on the outer element. When unsubscribed, the tooltip is
                    // left unchanged but Tooltip is still raised.
                    if (_contentControlComponent is Line or Polyline or Polygon)
                    {
                        _contentControlComponent.ToolTip = tooltip;
                    }
                    else
                    {
                        _component.ToolTip = tooltip;
                    }
                }
                SetChanged("Tooltip");
            }
            else if (obj is GHotKeys)
            {
                // This matches any hot-key holder by type, not by identity. Changes to
                // DisplayHKKey are not reported as HotKey.
                if (e.PropertyName != "DisplayHKKey")
                {
                    SetChanged("HotKey");
                }
            }
            else if (obj == m_oCanEditDoActionPermissions)
            {
                // CanEditDoAction is raised only when the config is of the edit/action type and
                // setPermissions returns true.
                if (((GLocalSecurityConfig)obj).Type == EPermissionType.EditDoAction
                    && m_oCanEditDoActionPermissions.setPermissions(((GLocalSecurityConfig)obj).NotDefaultPermissions, true)) { SetChanged("CanEditDoAction"); }
            }
            else if (obj == m_oCanEsignPermissions)
            {
                // CanEsign follows the same rule for e-sign configs.
                if (((GLocalSecurityConfig)obj).Type == EPermissionType.ESign
                    && m_oCanEsignPermissions.setPermissions(((GLocalSecurityConfig)obj).NotDefaultPermissions, true)) { SetChanged("CanEsign"); }
            }
        }
        #endregion
    }
}
