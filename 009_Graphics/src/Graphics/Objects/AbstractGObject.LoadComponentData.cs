/*
 * Pushes the object's stored model state onto its WPF Component: size, name, tooltip, canvas
 * position, enabled state and visibility, plus runtime permission sources. The work runs in a
 * fixed order. It checks viability, loads the container, resolves size, registers events and
 * places the control. It then applies state, refreshes the permission sources at runtime, and
 * finally calls SetNotificationChange. Much of the behaviour branches on base.IsSubscribed and on
 * whether the program is running at runtime.
 */
using ConfigSuite.Security;
using Editors;
using Editors.Actions;
using Editors.Dialogs;
using Graphics.Dialogs;
using Graphics.Objects.EditDoActions;
using Kernel.Enums;
using Kernel.Events;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Security;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Graphics.Objects
{
	public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject, ISelectable, ICloneable, IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, IReferencedObject, IObjectSecurity, IPropertyGridHelper, IRuntimeLoggerHelp, IPropertyGridActions, ICommomProperties, IPGUserObject
	{
        #region Functions

        /// <summary>
        /// Overridable so derived objects can extend loading; nothing is applied when
        /// CheckViability fails.
        /// </summary>
        protected virtual void LoadComponentData()
        {
            if (!this.CheckViability())
            {
                return;
            }
            LoadContainer();

            // Each flag is true only when subscribed and that dimension's LogicalExpr reports a
            // tag expression; otherwise the stored sizes are used directly.
            bool heightHasTag = false;
            bool widthHasTag = false;
            if (base.IsSubscribed)
            {
                heightHasTag = size._HeightTag.LogicalExpr != null && ((ILogicalUnit)size._HeightTag.LogicalExpr).HasTagExpression;
                widthHasTag = size._WidthTag.LogicalExpr != null && ((ILogicalUnit)size._WidthTag.LogicalExpr).HasTagExpression;
            }

            if (heightHasTag || widthHasTag)
            {
                // IsLoading stays true only while the tag-driven sizes are written and is cleared
                // at the end of this branch.
                this.size.IsLoading = true;
                var defaultSize = getDefaultSize();
                if (heightHasTag)
                {
                    // The tag's Expression text is parsed as a number, e.g. "120" gives 120, while
                    // unparsable text such as "abc" falls back to the default height.
                    if (!double.TryParse(size._HeightTag.Expression, out double height))
                    {
                        height = defaultSize.Height;
                    }
                    // The previous stored height is kept in OldHeight before it is overwritten.
                    this.size.OldHeight = size._Height;
                    // The minimum comes from the tag's Container, not from this object: with a
                    // container minimum of 30 and a parsed 20, both the model and the Component
                    // get 30.
                    if (size._HeightTag.Container is AbstractGObject heightContainer && height < heightContainer.getMinimumSize().Height)
                    {
                        size._Height = heightContainer.getMinimumSize().Height;
                        this.Component.Height = heightContainer.getMinimumSize().Height;
                    }
                    else
                    {
                        size._Height = height;
                        this.Component.Height = height;
                    }
                    // When only height is tag-driven, width still comes from the stored value.
                    if (!widthHasTag)
                    {
                        this.Component.Width = size._Width;
                    }
                }
                if (widthHasTag)
                {
                    if (!double.TryParse(size._WidthTag.Expression, out double width))
                    {
                        width = defaultSize.Width;
                    }
                    this.size.OldWidth = size._Width;
                    if (size._WidthTag.Container is AbstractGObject widthContainer && width < widthContainer.getMinimumSize().Width)
                    {
                        size._Width = widthContainer.getMinimumSize().Width;
                        this.Component.Width = widthContainer.getMinimumSize().Width;
                    }
                    else
                    {
                        size._Width = width;
                        this.Component.Width = width;
                    }
                    if (!heightHasTag)
                    {
                        this.Component.Height = size._Height;
                    }
                }
                this.size.IsLoading = false;
            }
            else
            {
                // Without tag-driven sizes, both dimensions come straight from the stored size.
                this.Component.Width = size._Width;
                this.Component.Height = size._Height;
            }

            this.Component.Name = nameEditor.Text;
            tooltipExpression.IsEnabled = true;
            if (base.IsSubscribed)
            {
                // Lets the tooltip show even if later steps disable the component.
                ToolTipService.SetShowOnDisabled(Component, true);
                if (string.IsNullOrEmpty(tooltipExpression.Expression))
                {
                    Component.ToolTip = null;
                }
                else
                {
                    // The language lookup is used only when the expression is flagged as language
                    // and the language system is enabled; otherwise the raw expression is shown.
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

            // Position on the parent Canvas comes from the stored location.
            Canvas.SetLeft(Component, location._Left);
            Canvas.SetTop(Component, location._Top);

            if (base.IsSubscribed)
            {
                // In a Grid with at least two children, child 0 is enabled from the expression and
                // child 1 is shown or collapsed. For example, a disabled non-combo object makes
                // child 1 visible. When the object is enabled, or is a GComboBox, child 1 is
                // collapsed only if child 0 is not a TextBlock and child 1 is a Label.
                if (Component is Grid && ((Grid)Component).Children.Count > 1)
                {
                    ((Grid)this.Component).Children[0].IsEnabled = isEnabledValue.ExpressionBool;
                    if (isEnabledValue.ExpressionBool || this is GComboBox)
                    {
                        if (!(((Grid)Component).Children[0] is TextBlock) && ((Grid)Component).Children[1] is Label)
                        {
                            ((Grid)this.Component).Children[1].Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        ((Grid)this.Component).Children[1].Visibility = Visibility.Visible;
                    }
                    // A TextBox child also drives the enabled state of the whole component.
                    if (((Grid)_component).Children[0] is TextBox)
                    {
                        _component.IsEnabled = isEnabledValue.ExpressionBool;
                    }
                }
                else
                {
                    Component.IsEnabled = isEnabledValue.ExpressionBool;
                }
                Component.Visibility = VisibilityValue;
                // The permission check can only disable; it never re-enables what the expression
                // disabled.
                bool permitted = Kernel.Security.PermissionHandler.CanEditDoAction(this);
                if (!permitted)
                {
                    Component.IsEnabled = false;
                }
            }
            else
            {
                // When not subscribed, the component is always visible, and designer state is
                // applied to a GUserObject or whenever the program is not at runtime.
                Component.IsEnabled = isEnabledValue.ExpressionBool;
                Component.Visibility = Visibility.Visible;
                if (this is GUserObject || !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    ApplyDesignerState();
                }
            }

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && ParentDocument != null)
            {
                // The key is the upper-cased document name plus editor extension, a bar, then the
                // upper-cased object name. For example, "Plant/Main", "gx" and " Pump1 " give
                // "PLANT/MAIN.GX|PUMP1".
                string key = string.Concat(string.Concat(ParentDocument.FullNameDocument, ".", new GEditor().Extention).Trim().ToUpper(), "|", Name.Text.Trim().ToUpper());
                // A non-null entry for this key becomes the CanEditDoAction source; its items are
                // then refreshed and the dependent components updated.
                if (WPFHelper.GraphicsObjectsCDA != null && WPFHelper.GraphicsObjectsCDA.ContainsKey(key) && WPFHelper.GraphicsObjectsCDA[key] != null)
                {
                    CanEditDoAction.canUpdateSource = true;
                    CanEditDoAction.PermissionSource = WPFHelper.GraphicsObjectsCDA[key];
                    CanEditDoAction.UpdateItemsSource();
                    UpdateEditDoActionComponents();
                }
                if (WPFHelper.GraphicsObjectsCES != null && WPFHelper.GraphicsObjectsCES.ContainsKey(key) && WPFHelper.GraphicsObjectsCES[key] != null)
                {
                    CanEsign.canUpdateSource = true;
                    CanEsign.PermissionSource = WPFHelper.GraphicsObjectsCES[key];
                    CanEsign.UpdateItemsSource();
                }
                // Permission is checked again so that a newly loaded source can disable the
                // component.
                bool permitted2 = Kernel.Security.PermissionHandler.CanEditDoAction(this);
                if (!permitted2)
                {
                    Component.IsEnabled = false;
                }
            }

            // The hosted control inside the wrapper is set enabled regardless of the outer state
            // set above.
            if (Component is NetControlWrapper)
            {
                var netControl = ((NetControlWrapper)Component).wfHost;
                netControl.IsEnabled = true;
            }
            SetNotificationChange();
        }
        #endregion

    }
}
