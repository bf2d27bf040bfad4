/*
 * Routes property-change notifications from the object's parts (size, location, enabled and
 * visible flags, name, tooltip, hotkeys, permission configs) onto the WPF element that renders it,
 * and re-raises them as the object's own changes through SetChanged. ProcessPropertyChanged first
 * reacts to the plain names Width, Height, SizeTag and LocationTag whatever the sender, then
 * branches on which part sent the event, compared by reference. For size and location it keeps tag
 * expressions and numeric values in step in both directions, then calls MoveMarkers. Nothing
 * happens until _component exists.
 */
using Editors;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using ConfigSuite.Security;
using Kernel.Helpers;
using Kernel.Security;

namespace Graphics.Objects
{
   #region AbstractGObject

   public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject, ISelectable, ICloneable, IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, IReferencedObject, IObjectSecurity, IPropertyGridHelper, IRuntimeLoggerHelp, IPropertyGridActions, ICommomProperties, IPGUserObject
   {
      #region Private Methods

      #region IGraphicObject Members

      /// <summary>
      /// Because the name checks below run for any sender, a Width or Height raised by sizeData is
      /// handled twice: once here, and again in the sizeData branch further down.
      /// </summary>
      protected virtual void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
      {
         // Notifications named IsCommonPropertyEqual or Error are dropped without raising
         // anything.
         if (e.PropertyName == "IsCommonPropertyEqual")
            return;

         if (e.PropertyName == "Error")
            return;

         // Every later step writes to _component, so a null component ends the method.
         if (_component == null)
            return;

         string propertyName = e.PropertyName;
         if (propertyName == "Width")
         {
            // A GTrend is held to a minimum width of 145: a width of 120 is reset to 145 through
            // Size, and the method returns without resizing the component in this pass.
            if (this is GTrend && sizeData._Width < 145)
            {
               Size._Width = 145;
               return;
            }

            _component.Width = sizeData._Width;

            // A GUserObject's content control is not resized along with the component.
            if (_contentControlComponent != null && !(this is GUserObject))
               _contentControlComponent.Width = sizeData._Width;

            SetChanged("Size");
         }
         else if (propertyName == "Height")
         {
            _component.Height = sizeData._Height;

            if (_contentControlComponent != null && !(this is GUserObject))
               _contentControlComponent.Height = sizeData._Height;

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

         // Without CanEditDoAction permission, the component's IsEnabled is left untouched and no
         // IsEnabled change is raised. An unsubscribed object is always enabled; a subscribed one
         // follows the flag's ExpressionBool.
         if (obj == isEnabledFlag)
         {
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
               return;

            ((UIElement)this._component).IsEnabled = !this.IsSubscribed || isEnabledFlag.ExpressionBool;

            Grid grid = _component as Grid;
            // For a Grid whose first child is a FrameworkElement, that child copies the
            // component's enabled state. A second child is shown when the flag is false, except in
            // a GComboBox. Otherwise it is collapsed, but only if it is a Label and the first
            // child is not a TextBlock.
            if (grid != null && grid.Children.Count > 0 && grid.Children[0] is FrameworkElement)
            {
               grid.Children[0].IsEnabled = ((UIElement)this._component).IsEnabled;

               if (grid.Children.Count > 1)
               {
                  if (!isEnabledFlag.ExpressionBool && !(this is GComboBox))
                  {
                     grid.Children[1].Visibility = Visibility.Visible;
                  }
                  else if (!(grid.Children[0] is TextBlock) && grid.Children[1] is Label)
                  {
                     grid.Children[1].Visibility = Visibility.Collapsed;
                  }
               }
            }

            SetChanged("IsEnabled");
            return;
         }

         if (obj == isVisibleFlag)
         {
            // Unsubscribed objects are always visible; subscribed ones take VisibilityValue.
            if (this.IsSubscribed)
               ((UIElement)this._component).Visibility = this.VisibilityValue;
            else
               ((UIElement)this._component).Visibility = Visibility.Visible;

            SetChanged("IsVisible");
            return;
         }

         if (obj == sizeData)
         {
            if (e.PropertyName == "Height")
            {
               // If the height tag holds a tag expression, the value is written back into
               // Height.Value. Otherwise, outside undo/redo, the expression is overwritten with
               // the height rounded to whole-number text, so 120.6 becomes "121".
               if (sizeData._HeightTag.LogicalExpr != null && ((ILogicalUnit)sizeData._HeightTag.LogicalExpr).HasTagExpression)
               {
                  sizeData.Height.Value = ((GSize)obj).Height.Value;
               }
               else if (!sizeData.InUndoRedo)
               {
                  sizeData._HeightTag.Expression = sizeData._Height.ToString("F0");
               }

               _component.Height = sizeData._Height;
               SetChanged("Height");
            }
            else if (e.PropertyName == "Width")
            {
               if (sizeData._WidthTag.LogicalExpr != null && ((ILogicalUnit)sizeData._WidthTag.LogicalExpr).HasTagExpression)
               {
                  sizeData.Width.Value = ((GSize)obj).Width.Value;
               }
               else if (!sizeData.InUndoRedo)
               {
                  sizeData._WidthTag.Expression = sizeData._Width.ToString("F0");
               }

               _component.Width = sizeData._Width;
               SetChanged("Width");
            }

            // MoveMarkers is called with zero offsets after any size change, and Size is raised in
            // addition to the dimension-specific name.
            MoveMarkers(0, 0);
            SetChanged("Size");
            return;
         }

         if (obj == locationData)
         {
            if (e.PropertyName == "Left")
            {
               if (locationData._LeftTag.LogicalExpr != null && ((ILogicalUnit)locationData._LeftTag.LogicalExpr).HasTagExpression)
               {
                  locationData.Left.Value = ((GLocation)obj).Left.Value;
               }
               else if (!locationData._LeftTag.InUndoRedo)
               {
                  string name = locationData._LeftTag.Expression;
                  double num = locationData._Left;
                  // The expression is rewritten only when its text differs from the rounded value:
                  // a left of 10.7 with the expression "11" is left alone.
                  if (name != num.ToString("F0"))
                     locationData._LeftTag.Expression = num.ToString("F0");
               }

               // The component is positioned on its parent Canvas through the attached Left
               // property.
               Canvas.SetLeft((UIElement)this._component, locationData._Left);
               SetChanged("Left");
            }
            else if (e.PropertyName == "Top")
            {
               if (locationData._TopTag.LogicalExpr != null && ((ILogicalUnit)locationData._TopTag.LogicalExpr).HasTagExpression)
               {
                  locationData.Top.Value = ((GLocation)obj).Top.Value;
               }
               else if (!locationData._TopTag.InUndoRedo)
               {
                  string name = locationData._TopTag.Expression;
                  double num = locationData._Top;
                  if (name != num.ToString("F0"))
                     locationData._TopTag.Expression = num.ToString("F0");
               }

               System.Windows.Controls.Canvas.SetTop((System.Windows.UIElement)this._component, locationData._Top);
               this.SetChanged("Top");
            }

            MoveMarkers(0, 0);
            SetChanged("Location");

            // The remaining steps run only at runtime, and only for a rotatable object whose
            // GAngle.RelativeTo has index 1 selected.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
               return;

            AbstractGObjectWithActionRotatable rotatable = this as AbstractGObjectWithActionRotatable;
            if (rotatable == null || rotatable.GAngle.RelativeTo.SelectedIndex != 1)
               return;

            double leftValue = 0;
            double topValue = 0;

            // Both display tag expressions must parse as numbers, otherwise nothing is adjusted.
            if (!Double.TryParse(Location.DisplayLeftTag.Expression, out leftValue))
               return;
            if (!Double.TryParse(Location.DisplayTopTag.Expression, out topValue))
               return;

            // This compares the display text with the default ToString of the current left, not
            // F0. If the left changed since OldLeft, the current location goes first and the
            // display values second; otherwise the order is swapped. Top is checked only when the
            // left text matches.
            if (Location.DisplayLeftTag.Expression != Location._Left.ToString())
            {
               if (Location.OldLeft != Location._Left)
                  rotatable.ReajustLeftTopRuntimeCenterMarker(Location._Left, Location._Top, leftValue, topValue);
               else
                  rotatable.ReajustLeftTopRuntimeCenterMarker(leftValue, topValue, Location._Left, Location._Top);
            }
            else if (Location.DisplayTopTag.Expression != Location._Top.ToString())
            {
               if (Location.OldTop != Location._Top)
                  rotatable.ReajustLeftTopRuntimeCenterMarker(Location._Left, Location._Top, leftValue, topValue);
               else
                  rotatable.ReajustLeftTopRuntimeCenterMarker(leftValue, topValue, Location._Left, Location._Top);
            }
            return;
         }

         if (obj == draggableValue)
         {
            SetChanged("Draggable");
            return;
         }

         if (obj == nameEditor)
         {
            SetChanged("Name");
            // Name subscribers are notified after the Name change is raised.
            nameChanged?.Invoke(this, new EventArgs());
            return;
         }

         if (obj == tooltipExpression)
         {
            // The tooltip is applied only when the object is subscribed, but a Tooltip change is
            // raised either way. Language lookup applies when the expression is marked as language
            // and languages are enabled.
            if (this.IsSubscribed)
            {
               string tooltip = tooltipExpression.Expression;
               if (tooltipExpression.IsLanguage && Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                  tooltip = Kernel.Helpers.LanguageHelper.GetLanguageValue(tooltipExpression.Expression);

               // For Line, Polyline or Polygon content, the tooltip goes on the content control;
               // for anything else it goes on the component.
               if ((object)this._contentControlComponent is Line || (object)this._contentControlComponent is Polyline || (object)this._contentControlComponent is Polygon)
                  this._contentControlComponent.ToolTip = tooltip;
               else
                  this._component.ToolTip = tooltip;
            }

            SetChanged("Tooltip");
            return;
         }

         if (obj is GHotKeys)
         {
            // Hotkey changes to DisplayHKKey are ignored; any other hotkey property raises HotKey.
            if (e.PropertyName == "DisplayHKKey")
               return;
            SetChanged("HotKey");
            return;
         }

         if (obj == m_oCanEditDoActionPermissions)
         {
            // The update is taken only when the config's type matches this permission set, and
            // CanEditDoAction is raised only when setPermissions reports true.
            if (((GLocalSecurityConfig)obj).Type != EPermissionType.doactionconfig)
               return;

            if (m_oCanEditDoActionPermissions.setPermissions(((GLocalSecurityConfig)obj).NotDefaultPermissions, true))
               SetChanged("CanEditDoAction");
            return;
         }

         if (obj == m_oCanEsignPermissions)
         {
            // The same rule applies to e-signature permissions: the type must be esignconfig, and
            // CanEsign is raised only on a true result.
            if (((GLocalSecurityConfig)obj).Type != EPermissionType.esignconfig)
               return;

            if (m_oCanEsignPermissions.setPermissions(((GLocalSecurityConfig)obj).NotDefaultPermissions, true))
               SetChanged("CanEsign");
         }
      }
      #endregion

      #endregion
   }
   #endregion
}
