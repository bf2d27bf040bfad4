/*
 * Wires a button graphic's change notifications and exposes whether its display expression needs a
 * decimal-count check. SetNotificationChange first lets the base class and the border-thickness
 * and set-tags properties set up their own notifications. Outside application validation, it hooks
 * ProcessPropertyChanged onto the brushes, their expressions and the other button properties. It
 * then passes IsSubscribed down to the nested brush, mode and action objects. Finally, it either
 * removes or attaches AcceptExpression on the main expression and the five brush expressions,
 * depending on IsSubscribed and whether the program runs as runtime.
 */
#region [Using directives]

using System.ComponentModel;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using System;
using Color = System.Windows.Media.Color;
using Graphics.Interface;
using Kernel.Tag;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Symbol;
using Esign;
using Esign.ESignatureDialog;
using Kernel.Variable;
using ConfigSuite;
using Kernel.Script;
using System.Diagnostics.CodeAnalysis;
using Kernel.File;
using Kernel.Notify;
using Esign.ESignatureConfig;
using Kernel.Authentication;

#endregion

// ReSharper disable once CheckNamespace
namespace Graphics.Objects
{
    /// <summary>
    /// GButton object of Graphics Library.
    /// </summary>
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, Kernel.Tag.IEventHandler, Kernel.Helpers.IExpandProperty, IScriptSetText
    {
        #region Public Properties
        /// <summary>
        /// Whether the number of decimals must be checked
        /// </summary>
        [Browsable(false)]
        public bool NeedCheckDecimals
        {
            get
            {
                // The check looks only at the first character of the expression text, so "@Level"
                // and "#Count" both give true while "Level" gives false.
                if (Expression.Expr.StartsWith('@')) return true;
                return Expression.Expr.StartsWith('#');
            }
        }
        #endregion


        #region SetNotification
        /// <summary>
        /// Always returns true, whichever branch is taken, so callers cannot learn from the result
        /// which handlers were attached.
        /// </summary>
        public override bool SetNotificationChange()
        {
            // Runs first so the base object's own notification state is in place before this
            // button's properties register on top of it.
            base.SetNotificationChange();

            // The two thickness properties and setTags get their own notification setup here,
            // ahead of the shared handler registration below, and independent of IsSubscribed.
            borderThickness.SetNotificationChange();
            pressedBorderThickness.SetNotificationChange();

            setTags.SetNotificationChanges();
            // Passes null for the item-level setup, after the collection-level call on the line
            // above.
            setTags.SetItemsNotificationChanges(null);

            // While LogicalCompiler.ValidatingApplication is true, no ProcessPropertyChanged or
            // ProcessPropertyChanging handlers are attached anywhere in this method, so validation
            // runs without property-change processing.
            if (!LogicalCompiler.ValidatingApplication)
            {
                foregroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foregroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                borderBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                borderBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                mouseOverBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                mouseOverBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                pressedBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                pressedBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                cornerRadius.RegisterOnPropertyChanged(ProcessPropertyChanged);
                borderThickness.RegisterOnPropertyChanged(ProcessPropertyChanged);
                pressedBorderThickness.RegisterOnPropertyChanged(ProcessPropertyChanged);
                expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                fontFormat.RegisterOnPropertyChanged(ProcessPropertyChanged);
                buttonContentStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
                toggleButton.RegisterOnPropertyChanged(ProcessPropertyChanged);
                momentaryButton.RegisterOnPropertyChanged(ProcessPropertyChanged);
                textWrapping.RegisterOnPropertyChanged(ProcessPropertyChanged);
                esignConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
                buttonAction.RegisterOnPropertyChanged(ProcessPropertyChanged);
                buttonAction.ScreenTagsPicker.RegisterOnPropertyChanged(ProcessPropertyChanged);
                numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);
                setTags.RegisterOnPropertyChanged(ProcessPropertyChanged);
                buttonType.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // The two alignment properties are null-checked before use, unlike the other
                // fields here. They are the only ones that get ProcessPropertyChanging in this
                // branch.
                if (textVerticalAlign != null)
                    textVerticalAlign.RegisterOnPropertyChanging(ProcessPropertyChanging);
                if (textHorizontalAlign != null)
                    textHorizontalAlign.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            // These calls run whatever the validation flag is, handing IsSubscribed on to each
            // nested object so that each adjusts its own notifications to match.
            foregroundBrush.SetNotificationChanges(IsSubscribed);
            backgroundBrush.SetNotificationChanges(IsSubscribed);
            borderBrush.SetNotificationChanges(IsSubscribed);
            mouseOverBrush.SetNotificationChanges(IsSubscribed);
            pressedBrush.SetNotificationChanges(IsSubscribed);
            toggleButton.SetNotificationChanges(IsSubscribed);
            momentaryButton.SetNotificationChanges(IsSubscribed);
            buttonContentStyle.SetNotificationChanges(IsSubscribed);
            // Both the toggle and the momentary tag are given GetScreenTags as their screen-tag
            // source, so each can look up the screen tags through this button.
            toggleButton.Tag.RegisterScreenTag(GetScreenTags);
            momentaryButton.Tag.RegisterScreenTag(GetScreenTags);
            buttonAction.SetNotificationChanges(IsSubscribed);
            buttonAction.ScreenTagsPicker.SetNotificationChanges(IsSubscribed);

            // When the object is subscribed or the program runs as runtime, the AcceptExpression
            // handlers are removed rather than added. This applies to the main expression and all
            // five brush expressions.
            if (IsSubscribed || RuntimeConfiguration.Program.IsRuntime)
            {
                // Unregistering happens in the same order as the registration in the other branch,
                // but here the main expression comes first.
                expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                foregroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                borderBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                mouseOverBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                pressedBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else
            {
                // In design mode the validation flag is checked again before the changing handlers
                // are hooked. Without this, those handlers would also be attached during
                // validation.
                if (!LogicalCompiler.ValidatingApplication)
                {
                    // This list mirrors the ProcessPropertyChanged registrations above, using
                    // ProcessPropertyChanging for the same brushes, expressions and properties.
                    foregroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    foregroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    borderBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    borderBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    mouseOverBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    mouseOverBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    pressedBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    pressedBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    cornerRadius.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    borderThickness.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    pressedBorderThickness.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    fontFormat.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    buttonContentStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    toggleButton.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    momentaryButton.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    textWrapping.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    esignConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    buttonAction.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    buttonAction.ScreenTagsPicker.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    setTags.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    buttonType.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    // The alignment properties get ProcessPropertyChanged here, the opposite of
                    // the handler they receive in the earlier block, and again only when not null.
                    if (textVerticalAlign != null)
                        textVerticalAlign.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    if (textHorizontalAlign != null)
                        textHorizontalAlign.RegisterOnPropertyChanged(ProcessPropertyChanged);
                }

                // Unlike the handler registrations above, these AcceptExpression hooks are
                // attached even while the application is being validated, as long as the object is
                // not subscribed and the program is not the runtime.
                foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                borderBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                mouseOverBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                pressedBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }

            return true;
        }
        #endregion
    }
}
