/*
 * Copies an object's stored settings onto its WPF component: its size, name, tooltip, canvas
 * position, enabled state and visibility. Sizes normally come from the stored values. When
 * subscribed, a size whose tag holds a tag expression is parsed instead, and it is raised to the
 * minimum size of the tag's container. Unsubscribed objects are enabled from the flag and shown,
 * and may be wrapped in a styled ContentControl by CreateContentControlComponent. Subscribed
 * objects get their tooltip, grid-child states, visibility and permission checks. At runtime with
 * a parent document, permission sources are looked up in two WPFHelper dictionaries under a
 * document-and-name key.
 */
using ConfigSuite;
using Editors;
using Graphics.Dialogs;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Security;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Graphics.Objects
{
    public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject, ISelectable
    {
        protected virtual void LoadComponentData()
        {
            // Nothing is applied when CheckViability fails; LoadContainer runs before any size is
            // read.
            if (!CheckViability())
                return;

            LoadContainer();

            bool heightFromTag = false;
            bool widthFromTag = false;
            // Tag-driven sizes are only considered for subscribed objects; otherwise both flags
            // stay false and the stored sizes are used.
            if (IsSubscribed)
            {
                heightFromTag = sizeData._HeightTag.LogicalExpr != null && sizeData._HeightTag.LogicalExpr.HasTagExpression;
                widthFromTag = sizeData._WidthTag.LogicalExpr != null && sizeData._WidthTag.LogicalExpr.HasTagExpression;
            }

            if (heightFromTag || widthFromTag)
            {
                // IsLoading stays true while tag-driven sizes are written and is cleared once both
                // dimensions are handled.
                sizeData.IsLoading = true;
                System.Windows.Size defaultSize = getDefaultSize();
                double height;
                double width;

                if (heightFromTag)
                {
                    // An unparsable expression falls back to the default size; for example "120"
                    // gives 120, while "abc" gives defaultSize.Height.
                    if (!double.TryParse(sizeData._HeightTag.Expression, out height))
                        height = defaultSize.Height;
                    // The previous height is kept in OldHeight before it is overwritten.
                    sizeData.OldHeight = sizeData._Height;

                    AbstractGObject heightContainer = sizeData._HeightTag.Container as AbstractGObject;
                    // Clamping only applies when the tag's container is an AbstractGObject; for
                    // example a parsed 10 with a container minimum of 30 stores and applies 30.
                    if (heightContainer != null && height < heightContainer.getMinimumSize().Height)
                    {
                        sizeData._Height = heightContainer.getMinimumSize().Height;
                        Component.Height = heightContainer.getMinimumSize().Height;
                    }
                    else
                    {
                        sizeData._Height = height;
                        Component.Height = height;
                    }

                    // When only the height is tag-driven, the stored width is applied here so that
                    // both dimensions are still set.
                    if (!widthFromTag)
                        Component.Width = sizeData._Width;
                }

                if (widthFromTag)
                {
                    if (!double.TryParse(sizeData._WidthTag.Expression, out width))
                        width = defaultSize.Width;
                    sizeData.OldWidth = sizeData._Width;

                    AbstractGObject widthContainer = sizeData._WidthTag.Container as AbstractGObject;
                    if (widthContainer != null && width < widthContainer.getMinimumSize().Width)
                    {
                        sizeData._Width = widthContainer.getMinimumSize().Width;
                        Component.Width = widthContainer.getMinimumSize().Width;
                    }
                    else
                    {
                        sizeData._Width = width;
                        Component.Width = width;
                    }

                    if (!heightFromTag)
                        Component.Height = sizeData._Height;
                }

                sizeData.IsLoading = false;
            }
            else
            {
                Component.Width = sizeData._Width;
                Component.Height = sizeData._Height;
            }

            Component.Name = nameEditor.Text;
            // The tooltip expression is enabled whether or not the object is subscribed.
            tooltipExpression.IsEnabled = true;

            if (IsSubscribed)
            {
                // Lets the tooltip appear even when the permission check or the enabled flag below
                // disables the component.
                ToolTipService.SetShowOnDisabled(Component, true);

                if (string.IsNullOrEmpty(tooltipExpression.Expression))
                {
                    Component.ToolTip = null;
                }
                else
                {
                    // The language lookup is used only when the expression is marked as language
                    // and languages are enabled; otherwise the raw text is shown.
                    if (tooltipExpression.IsLanguage && Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                    {
                        Component.ToolTip = Kernel.Helpers.LanguageHelper.GetLanguageValue(tooltipExpression.Expression);
                    }
                    else
                    {
                        Component.ToolTip = tooltipExpression.Expression;
                    }
                }
            }

            RegisterEvents();
            Canvas.SetLeft(Component, locationData._Left);
            Canvas.SetTop(Component, locationData._Top);

            if (!IsSubscribed)
            {
                Component.IsEnabled = isEnabledFlag.ExpressionBool;
                Component.Visibility = Visibility.Visible;

                // GUserObject is always wrapped; other objects are wrapped only outside runtime.
                if (this is GUserObject || !RuntimeConfiguration.Program.IsRuntime)
                    CreateContentControlComponent();
            }
            else
            {
                // For a grid with at least two children, child 0 takes the enabled flag. Child 1
                // is collapsed when the object is enabled or is a GComboBox, but only if it is a
                // Label and child 0 is not a TextBlock; when disabled, child 1 is shown.
                if (Component is Grid && ((Grid)Component).Children.Count > 1)
                {
                    ((Grid)Component).Children[0].IsEnabled = isEnabledFlag.ExpressionBool;

                    if (isEnabledFlag.ExpressionBool || this is GComboBox)
                    {
                        if (!(((Grid)Component).Children[0] is TextBlock) && ((Grid)Component).Children[1] is Label)
                            ((Grid)Component).Children[1].Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ((Grid)Component).Children[1].Visibility = Visibility.Visible;
                    }

                    // A TextBox grid also has the whole component's enabled state set from the
                    // flag.
                    if (((Grid)_component).Children[0] is TextBox)
                        _component.IsEnabled = isEnabledFlag.ExpressionBool;
                }
                else
                {
                    Component.IsEnabled = isEnabledFlag.ExpressionBool;
                }

                Component.Visibility = VisibilityValue;

                // A failed edit/do-action permission check overrides the enabled flag.
                if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                    Component.IsEnabled = false;
            }

            if (RuntimeConfiguration.Program.IsRuntime && ParentDocument != null)
            {
                string Key = string.Concat(string.Concat(ParentDocument.FullNameDocument, ".", new GEditor().Extention).Trim().ToUpper(), "|", this.Name.Text.Trim().ToUpper());

                if (WPFHelper.GraphicsObjectsCDA != null)
                {
                    if (WPFHelper.GraphicsObjectsCDA.ContainsKey(Key))
                    {
                        if (WPFHelper.GraphicsObjectsCDA[Key] != null)
                        {
                            // canUpdateSource is set before the source is assigned and
                            // UpdateItemsSource is called, and dependent components are refreshed
                            // afterwards.
                            CanEditDoAction.canUpdateSource = true;
                            CanEditDoAction.PermissionSource = WPFHelper.GraphicsObjectsCDA[Key];
                            CanEditDoAction.UpdateItemsSource();
                            UpdateEditDoActionComponents();
                        }
                    }
                }

                if (WPFHelper.GraphicsObjectsCES != null)
                {
                    if (WPFHelper.GraphicsObjectsCES.ContainsKey(Key))
                    {
                        if (WPFHelper.GraphicsObjectsCES[Key] != null)
                        {
                            CanEsign.canUpdateSource = true;
                            CanEsign.PermissionSource = WPFHelper.GraphicsObjectsCES[Key];
                            CanEsign.UpdateItemsSource();
                        }
                    }
                }

                // The permission check is repeated after the runtime permission source may have
                // changed.
                if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                    Component.IsEnabled = false;
            }

            // The hosted Windows Forms control is enabled regardless of the component's own
            // enabled state.
            if (Component is NetControlWrapper)
            {
                ((NetControlWrapper)Component).wfHost.IsEnabled = true;
            }

            SetNotificationChange();
        }

        /// <summary>
        /// Wraps _component in a ContentControl styled with "DesignerItemStyle" and makes the
        /// wrapper the new _component.
        /// </summary>
        private void CreateContentControlComponent()
        {
            // This must run before _component is replaced. It is null for GUserObject at runtime,
            // the Canvas's first child for AbstractGObjectWithPoints, and otherwise the unwrapped
            // component.
            this._contentControlComponent = this is GUserObject && RuntimeConfiguration.Program.IsRuntime ? null :
                (this is AbstractGObjectWithPoints ? (_component as Canvas).Children[0] as FrameworkElement :
                _component);

            ContentControl cc = new ContentControl();
            cc.Height = this.sizeData._Height;
            cc.Width = this.sizeData._Width;
            cc.Content = _component;
            cc.IsEnabled = true;
            cc.Visibility = System.Windows.Visibility.Visible;
            cc.Tag = this;
            // The "as" cast leaves Style null if the resource is not a Style.
            cc.Style = System.Windows.Application.Current.Resources["DesignerItemStyle"] as Style;
            cc.ApplyTemplate();
            // From here on _component is the wrapper, and the original element is its Content.
            _component = cc;
            // The canvas position is set again on the wrapper, since that is now the element
            // placed on the canvas.
            if (locationData != null)
            {
                Canvas.SetLeft(_component, this.locationData._Left);
                Canvas.SetTop(_component, this.locationData._Top);
            }
            return;
        }
    }
}
