/*
 * Keeps a momentary button's tag in step with its pressed and not-pressed expressions, attaches or
 * detaches every tag and expression the button holds, and resizes the inner button element on size
 * changes. The two match helpers compare the tag's current expression with one configured
 * expression, while UpdateTagFromState writes one of those expressions into the tag. LoadContainer
 * and CleanContainer mirror each other: one points each listed tag's Container at this button and
 * the other sets it back to null, so a tag added to one list belongs in the other as well.
 */
using System;
using System.Threading;
using System.Windows;
using Graphics.Objects.Properties;
using System.Windows.Controls;
using System.Xml.Serialization;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, Kernel.Helpers.IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Returns false when the momentary button, its tag or its Pressed part is null, or when
        /// Pressed has an empty Expr or an empty Expression; both Expr and Expression must be
        /// non-empty. An exact ordinal match wins first, otherwise the tag is compared
        /// case-insensitively with the FormatValue form of the pressed expression.
        /// </summary>
        private bool TagMatchesPressedExpression()
        {
            if (ButtonMomentaryButton == null)
                return false;

            if (ButtonMomentaryButton.Tag == null)
                return false;

            if (ButtonMomentaryButton.Pressed == null ||
                string.IsNullOrEmpty(ButtonMomentaryButton.Pressed.Expr))
                return false;

            if (string.IsNullOrEmpty(ButtonMomentaryButton.Pressed.Expression))
                return false;

            string exprTag = ButtonMomentaryButton.Tag.Expression;
            string exprPressed = ButtonMomentaryButton.Pressed.Expression;

            if (string.Equals(exprTag, exprPressed, StringComparison.Ordinal))
                return true;

            return string.Equals(exprTag, FormatValue(exprPressed), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same checks and two-step comparison as TagMatchesPressedExpression, but against the
        /// NotPressed expression.
        /// </summary>
        private bool TagMatchesNotPressedExpression()
        {
            if (ButtonMomentaryButton == null)
                return false;

            if (ButtonMomentaryButton.Tag == null)
                return false;

            if (ButtonMomentaryButton.NotPressed == null ||
                string.IsNullOrEmpty(ButtonMomentaryButton.NotPressed.Expr))
                return false;

            if (string.IsNullOrEmpty(ButtonMomentaryButton.NotPressed.Expression))
                return false;

            string exprTag = ButtonMomentaryButton.Tag.Expression;
            string exprNotPressed = ButtonMomentaryButton.NotPressed.Expression;

            if (string.Equals(exprTag, exprNotPressed, StringComparison.Ordinal))
                return true;

            return string.Equals(exprTag, FormatValue(exprNotPressed), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True copies the Pressed expression into the tag and false copies the NotPressed one.
        /// Nothing is written when IsMomentaryPressed returns false, when the tag's Expr is empty,
        /// or when the chosen source has an empty Expr.
        /// </summary>
        private void UpdateTagFromState(bool value)
        {
            if (!IsMomentaryPressed())
                return;

            if (string.IsNullOrEmpty(ButtonMomentaryButton.Tag.Expr))
                return;

            if (value)
            {
                if (string.IsNullOrEmpty(ButtonMomentaryButton.Pressed.Expr))
                    return;

                // UpdatingTag stays true only while the assignment runs, and the finally block
                // clears it even if the Expression setter throws.
                ButtonMomentaryButton.UpdatingTag = true;
                try
                {
                    ButtonMomentaryButton.Tag.Expression = ButtonMomentaryButton.Pressed.Expression;
                }
                finally
                {
                    ButtonMomentaryButton.UpdatingTag = false;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(ButtonMomentaryButton.NotPressed.Expr))
                    return;

                ButtonMomentaryButton.UpdatingTag = true;
                try
                {
                    ButtonMomentaryButton.Tag.Expression = ButtonMomentaryButton.NotPressed.Expression;
                }
                finally
                {
                    ButtonMomentaryButton.UpdatingTag = false;
                }
            }
        }

        public override void LoadContainer()
        {
            // On a thread named exactly "SaveHTMLThread" the method returns before
            // base.LoadContainer, so none of the containers below are set.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
            {
                return;
            }

            base.LoadContainer();

            // All four side tags of the normal border thickness and of the pressed border
            // thickness get this button as their container.
            borderThickness._LeftTag.Container = this;
            borderThickness._RightTag.Container = this;
            borderThickness._TopTag.Container = this;
            borderThickness._BottomTag.Container = this;

            pressedBorderThickness._LeftTag.Container = this;
            pressedBorderThickness._RightTag.Container = this;
            pressedBorderThickness._TopTag.Container = this;
            pressedBorderThickness._BottomTag.Container = this;

            // The brush expressions for foreground, background, mouse-over, border and pressed
            // states are attached in the same way.
            foreground.Expression.Container = this;
            backgroundBrush.Expression.Container = this;
            mouseOverBrush.Expression.Container = this;
            borderBrush.Expression.Container = this;
            pressedBrush.Expression.Container = this;

            expression.Container = this;

            toggleButton.Tag.Container = this;

            momentaryButton.Tag.Container = this;

            buttonAction.ToogleTag.Container = this;
        }

        public override void CleanContainer()
        {
            // Base cleanup runs first, matching LoadContainer, which also calls the base before
            // setting its own tags.
            base.CleanContainer();

            borderThickness._LeftTag.Container = null;
            borderThickness._RightTag.Container = null;
            borderThickness._TopTag.Container = null;
            borderThickness._BottomTag.Container = null;

            pressedBorderThickness._LeftTag.Container = null;
            pressedBorderThickness._RightTag.Container = null;
            pressedBorderThickness._TopTag.Container = null;
            pressedBorderThickness._BottomTag.Container = null;

            foreground.Expression.Container = null;
            backgroundBrush.Expression.Container = null;
            mouseOverBrush.Expression.Container = null;
            borderBrush.Expression.Container = null;
            pressedBrush.Expression.Container = null;

            expression.Container = null;

            toggleButton.Tag.Container = null;

            momentaryButton.Tag.Container = null;

            buttonAction.ToogleTag.Container = null;
        }

        private void OnElementSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Height comes from this first GetSizeChangedValues call with index 0, and width from
            // the second call below with the same index.
            System.Windows.Size newsize = WPFHelpers.MockHelper.Mock.GetSizeChangedValues(e, 0);

            double svgHeight = newsize.Height;

            newsize = WPFHelpers.MockHelper.Mock.GetSizeChangedValues(e, 0);

            double svgWidth = newsize.Width;

            // A NaN dimension falls back to the matching dimension of getMinimumSize, and each
            // dimension is checked on its own.
            buttonElement.Height = (!double.IsNaN(svgHeight)) ? svgHeight : getMinimumSize().Height;
            buttonElement.Width = (!double.IsNaN(svgWidth)) ? svgWidth : getMinimumSize().Width;
        }


        /// <summary>
        /// Ignores the sender and event data and only forwards to UpdateWrap.
        /// </summary>
        private void HandleWrapUpdate(object sender, EventArgs e)
        {
            UpdateWrap();
        }

    }

}
