/*
 * Hooks a GButton's sub-properties into change tracking and expression evaluation, and tells
 * callers whether its expression text needs decimal checking. SetNotificationChange calls the base
 * class first. It then attaches ProcessPropertyChanged to every sub-property and passes the
 * subscription state down. Finally it takes one of two paths: when subscribed or at runtime it
 * removes the AcceptExpression handlers, and otherwise it attaches changing handlers and
 * AcceptExpression. GetScreenTags hands the owning document's screen tags to the toggle and
 * momentary tags on request. NeedCheckDecimals looks only at the first character of the expression
 * text.
 */
using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GButton: AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Returns the owning document's screen tags, or a new empty dictionary when the button has
        /// no parent document. Because a new instance is built on each such call, anything added to
        /// it is not kept by this button.
        /// </summary>
        DictionaryOfScreenTags GetScreenTags()
        {
            if (this.ParentDocument != null)
            {
                return this.ParentDocument.ScreenTags;
            }
            else
            {
                return new DictionaryOfScreenTags();
            }
        }


        #region [Override Public Methods]

        /// <summary>
        /// Always returns true once all registrations are done. Callers get no signal of partial
        /// failure from the return value.
        /// </summary>
        public override bool SetNotificationChange()
        {
            // The base class runs first, so its own setup is done before IsSubscribed is read by
            // the steps below.
            base.SetNotificationChange();

            this.borderThickness.SetNotificationChange();
            this.pressedBorderThickness.SetNotificationChange();
            // setTags gets both a collection-level call and a per-item call. The null argument is
            // passed through as given.
            this.setTags.SetNotificationChanges();
            this.setTags.SetItemsNotificationChanges(null);

            // Changed handlers are attached only when the application is not being validated.
            // During validation none of these sub-properties report to this button.
            if (!LogicalCompiler.ValidatingApplication)
            {
                // Each brush registers both itself and its Expression, so a change to either the
                // brush value or its expression reaches ProcessPropertyChanged.
                foreground.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foreground.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                borderBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                borderBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                mouseOverBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                mouseOverBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                pressedBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                pressedBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.cornerRadius.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.borderThickness.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.pressedBorderThickness.RegisterOnPropertyChanged(ProcessPropertyChanged);
                expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                fontFormat.RegisterOnPropertyChanged(ProcessPropertyChanged);
                buttonContentStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.toggleButton.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.momentaryButton.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.textWrapping.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.esignConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.buttonAction.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.buttonAction.ScreenTagsPicker.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.setTags.RegisterOnPropertyChanged(ProcessPropertyChanged);
                this.buttonType.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // Only the two text-alignment properties are null-checked. Every other
                // sub-property used here must already exist, or the call throws.
                if ((this.textVerticalAlign != null))
                {
                    this.textVerticalAlign.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
                if ((this.textHorizontalAlign != null))
                {
                    this.textHorizontalAlign.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
            }

            // Every brush, the toggle and momentary settings, the content style and the button
            // action receive the same IsSubscribed flag read from the base class.
            foreground.SetNotificationChanges(base.IsSubscribed);
            backgroundBrush.SetNotificationChanges(base.IsSubscribed);
            borderBrush.SetNotificationChanges(base.IsSubscribed);
            mouseOverBrush.SetNotificationChanges(base.IsSubscribed);
            pressedBrush.SetNotificationChanges(base.IsSubscribed);
            this.toggleButton.SetNotificationChanges(base.IsSubscribed);
            this.momentaryButton.SetNotificationChanges(base.IsSubscribed);
            buttonContentStyle.SetNotificationChanges(base.IsSubscribed);
            // GetScreenTags is passed as a delegate rather than as a dictionary, so the tag gets
            // whatever the parent document holds when it invokes it.
            this.toggleButton.Tag.RegisterScreenTag(GetScreenTags);
            this.momentaryButton.Tag.RegisterScreenTag(GetScreenTags);
            this.buttonAction.SetNotificationChanges(base.IsSubscribed);
            this.buttonAction.ScreenTagsPicker.SetNotificationChanges(base.IsSubscribed);

            // Taken when the button is subscribed or the program is running as runtime. Expression
            // results are then not accepted through AcceptExpression on any of the six
            // expressions.
            if (base.IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // Removes AcceptExpression from the main expression and the five brush
                // expressions, the same six that the else branch registers.
                expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                foreground.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                borderBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                mouseOverBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                pressedBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else
            {
                // Taken when the button is neither subscribed nor running at runtime. Changing
                // handlers are added only outside validation, just like the changed handlers
                // above.
                if (!LogicalCompiler.ValidatingApplication)
                {
                    foreground.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    foreground.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    borderBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    borderBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    mouseOverBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    mouseOverBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    pressedBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    pressedBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.cornerRadius.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.borderThickness.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.pressedBorderThickness.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    fontFormat.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    buttonContentStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.toggleButton.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.momentaryButton.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.textWrapping.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.esignConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.buttonAction.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.buttonAction.ScreenTagsPicker.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.setTags.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    this.buttonType.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    if ((this.textVerticalAlign != null))
                    {
                        this.textVerticalAlign.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    }
                    if ((this.textHorizontalAlign != null))
                    {
                        this.textHorizontalAlign.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    }
                }

                // AcceptExpression is registered here even during validation, because it sits
                // outside the ValidatingApplication check.
                foreground.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                borderBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                mouseOverBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                pressedBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }

            return true;
        }

        /// <summary>
        /// Hidden from property browsers. It is read only in code that decides whether
        /// number-of-decimals handling applies.
        /// </summary>
        [Browsable(false)]
        public bool NeedCheckDecimals
        {
            get
            {
                // The test is on the first character only. For example, "@Level" and "#Count" both
                // give true, while "Level@" gives false, and an empty Expr also gives false
                // because StartsWith finds no first character.
                if (Expression.Expr.StartsWith('@'))
                    return true;
                return Expression.Expr.StartsWith('#');
            }
        }
        #endregion
    }
}
