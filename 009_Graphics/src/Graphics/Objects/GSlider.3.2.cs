/*
 * Wires the slider's own properties into its base object's change-notification and
 * expression-acceptance handlers, and renders the slider's box as an inline CSS style attribute.
 * SetNotificationChange runs the base setup first. It then attaches changed handlers and passes
 * the subscription state to both brushes. Last, it removes or adds accept-expression handlers,
 * depending on whether the object is subscribed or the program is at runtime. The style getter
 * combines size, location, z-index and background into one absolutely positioned style string.
 */
using System;
using System.Linq;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Kernel.Logic;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class GSlider : AbstractGObjectWithActionRotatable, IEventHandler
    {
        #region Overrides from AbstractGObject

        /// <summary>
        /// Always returns true, whichever branch runs; the result of the base call is not used.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            // While LogicalCompiler is validating the application, no changed or changing handlers
            // are attached, but the brush and accept-expression steps below still run.
            if (!LogicalCompiler.ValidatingApplication)
            {
                this.stepFrequency.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                this.minimum.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                this.maximum.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                this.valueExpr.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                this.thickness.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                this.foregroundBrush.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                // Each brush is registered twice, once on the brush and once on its Expression, so
                // a change to either one reaches ProcessPropertyChanged.
                this.foregroundBrush.Expression.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                this.backgroundBrush.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                this.backgroundBrush.Expression.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                if (this.verticalAlignmentCombo != null)
                {
                    this.verticalAlignmentCombo.RegisterOnPropertyChanged(base.ProcessPropertyChanged);
                }
            }

            // Both brushes receive the current IsSubscribed value, so they follow the same
            // subscribed or unsubscribed state as the slider.
            this.foregroundBrush.SetNotificationChanges(base.IsSubscribed);
            this.backgroundBrush.SetNotificationChanges(base.IsSubscribed);

            // When subscribed, or when the program is at runtime, the accept-expression handlers
            // are removed and no changing handlers are added; otherwise both kinds are attached.
            if (base.IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                this.stepFrequency.UnregisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.minimum.UnregisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.maximum.UnregisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.valueExpr.UnregisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.foregroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(base.AcceptExpression);
            }
            else
            {
                // Changing handlers are attached only outside validation, while the
                // accept-expression registration after this block runs either way.
                if (!LogicalCompiler.ValidatingApplication)
                {
                    this.stepFrequency.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    this.minimum.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    this.maximum.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    this.valueExpr.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    this.thickness.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    this.foregroundBrush.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    this.foregroundBrush.Expression.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    this.backgroundBrush.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    this.backgroundBrush.Expression.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    // As with the changed-registration above, this call is made only when
                    // verticalAlignmentCombo is not null.
                    if (this.verticalAlignmentCombo != null)
                    {
                        this.verticalAlignmentCombo.RegisterOnPropertyChanging(base.ProcessPropertyChanging);
                    }
                }

                // Only the four numeric expressions and the two brush expressions accept
                // expression values; thickness and verticalAlignmentCombo get no accept-expression
                // handler.
                this.stepFrequency.RegisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.minimum.RegisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.maximum.RegisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.valueExpr.RegisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(base.AcceptExpression);
                this.backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(base.AcceptExpression);
            }

            return true;
        }

        #endregion

        #region Metodi

        /// <summary>
        /// Stile CSS usato per il render da file
        /// </summary>
        public override string GetStyle
        {
            get
            {
                double width = this.Size.Width.Value.Value;
                double height = this.Size.Height.Value.Value;

                // Math.Round on a decimal with zero digits sends halves to the nearest even
                // number, so 12.5 becomes 12 and 13.5 becomes 14; the whole number is stored back
                // as a double.
                width = (int)Math.Round((decimal)width, 0);

                height = (int)Math.Round((decimal)height, 0);

                // Left and Top are cast to int, which drops any fraction toward zero, so 10.9
                // gives 10. Any comma in the width and height text becomes a dot, which keeps the
                // CSS number valid under a culture with comma decimals. The background gets the
                // rounded size and the parent document's web relative path, or null when there is
                // no parent document.
                return string.Format("style=\"position:absolute; left:{0}px; top:{1}px; width:{2}px; height:{3}px; z-index:{4}; outline:none; {5};\"",
                    ((int)this.Location.Left.Value).ToString(),
                    ((int)this.Location.Top.Value).ToString(),
                    width.ToString().Replace(',', '.'),
                    height.ToString().Replace(',', '.'),
                    this.ZIndex,
                    this.Background.GetHTML("background", width, height, this.ParentDocument?.WebRelativePath));
            }
        }

        #endregion
    }
}
