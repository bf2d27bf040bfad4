using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects;

public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
{
#if false // repeat of GButton.2.cs, GButton.3.cs
    /// <summary>
    /// Detaches every tag and expression this button holds from its container: all brush
    /// expressions, each side of both border thicknesses, the momentary and toggle tags, and the
    /// main expression.
    /// </summary>
    public override void CleanContainer()
    {
        base.CleanContainer();

        foregroundBrush.Expression.Container = null;
        backgroundBrush.Expression.Container = null;
        borderBrush.Expression.Container = null;
        mouseOverBrush.Expression.Container = null;
        pressedBrush.Expression.Container = null;

        borderThickness._TopTag.Container = null;
        borderThickness._BottomTag.Container = null;
        borderThickness._LeftTag.Container = null;
        borderThickness._RightTag.Container = null;

        pressedBorderThickness._TopTag.Container = null;
        pressedBorderThickness._BottomTag.Container = null;
        pressedBorderThickness._LeftTag.Container = null;
        pressedBorderThickness._RightTag.Container = null;

        momentaryButton.Tag.Container = null;
        toggleButton.Tag.Container = null;
        buttonAction.ToogleTag.Container = null;

        expression.Container = null;
    }

    protected override void LoadComponentData()
    {
        // When the object is not viable, nothing is loaded or changed.
        if (!CheckViability())
            return;

        // Mouse events are switched only when not subscribed. Button type index 0 enables all six,
        // and any other type disables all six.
        if (!IsSubscribed)
        {
            if (buttonAction.ButtonType.SelectedIndex == 0)
            {
                MouseDown.IsEnabled = true;
                MouseUp.IsEnabled = true;
                MouseWhile.IsEnabled = true;
                MouseRightDown.IsEnabled = true;
                MouseRightUp.IsEnabled = true;
                MouseDoubleClick.IsEnabled = true;
            }
            else
            {
                MouseDown.IsEnabled = false;
                MouseUp.IsEnabled = false;
                MouseWhile.IsEnabled = false;
                MouseRightDown.IsEnabled = false;
                MouseRightUp.IsEnabled = false;
                MouseDoubleClick.IsEnabled = false;
            }
        }

        // Set before base.LoadComponentData so the base load accepts reserved words in the
        // expression.
        Expression.AcceptReservedWords = true;
        base.LoadComponentData();

        if (!foregroundBrush.DynamicChanged)
            ((ButtonBase)buttonElement).Foreground = foregroundBrush.SelectedBrush;
        if (!borderBrush.DynamicChanged)
            ((ButtonBase)buttonElement).BorderBrush = borderBrush.SelectedBrush;
        // Background is set only when subscribed or outside runtime. The GIF background is applied
        // later through the dispatcher, and is skipped when there is no dispatcher.
        if (!backgroundBrush.DynamicChanged && (IsSubscribed || !ConfigSuite.RuntimeConfiguration.Program.IsRuntime))
        {
            ((ButtonBase)buttonElement).Background = backgroundBrush.SelectedBrush;
            var dispatcherObject = DispatcherObject;
            dispatcherObject?.InvokeAsync(ApplyBackgroundBrushGif);
        }
        UpdateText();

        // OnOpenValue is applied once and then cleared, so a later load does not apply it again.
        if (IsSubscribed && Expression.OnOpenValue != null)
        {
            Expression.Expression = Expression.OnOpenValue;
            Expression.OnOpenValue = null;
        }

        // A negative index means no style was chosen, so it defaults to the first entry.
        if (buttonContentStyle.ContentStyle.SelectedIndex < 0)
        {
            buttonContentStyle.ContentStyle.SelectedIndex = 0;
        }

        Background.UpdateImageSource();
        Foreground.UpdateImageSource();
        BorderBrush.UpdateImageSource();
        MouseOverBrush.UpdateImageSource();
        PressedBrush.UpdateImageSource();

        // A negative index means unset, so it defaults to the first wrapping mode.
        if (textWrapping.SelectedIndex < 0)
            textWrapping.SelectedIndex = 0;

        if (IsSubscribed)
            UpdateButtonState(true);

        // The control is created only once. The choice between ToggleButton and Button follows the
        // toggle setting at that moment, and an existing element is kept as it is.
        if (buttonElement == null)
        {
            if (ButtonToggleButton.ToggleButton.Value)
                buttonElement = new ToggleButton();
            else
                buttonElement = new Button();
        }

        // The target check applies only to a placed button whose Action type has an enabled,
        // non-blank target.
        if (string.IsNullOrWhiteSpace(ParentName) || ButtonAction == null)
            return;
        if (ButtonAction.ButtonType.SelectedValue != "Action" || !ButtonAction.ActionTarget.IsEnabledChecked)
            return;
        if (string.IsNullOrWhiteSpace(ButtonAction.ActionTarget.SelectedValue))
            return;

        string toolTipTextMessage;
        // A target may be stored with or without the ".gra" extension, so both forms are checked
        // before logging the error.
        var path = Path.Combine(Paths.GraphicsPath, ButtonAction.ActionTarget.SelectedValue);

        if (File.Exists(path) || File.Exists(path + ".gra"))
            return;

        toolTipTextMessage = string.Format(StringTable.GButton_TargetNotFound, ButtonAction.ActionTarget.SelectedValue, Name.Text);
        Logger.Log(LogLevel.MessageSeverity.Error, toolTipTextMessage);
    }
#endif

    /// <summary>
    /// Indexes 0, 1 and 2 map to Top, Center and Bottom. Any other index leaves the alignment
    /// unchanged.
    /// </summary>
    void ApplyTextVerticalAlign()
    {
        if (textVerticalAlign == null)
            return;

        if (buttonElement is Button button)
        {
            switch (textVerticalAlign.SelectedIndex)
            {
                case 0:
                    button.VerticalContentAlignment = VerticalAlignment.Top;
                    break;
                case 1:
                    button.VerticalContentAlignment = VerticalAlignment.Center;
                    break;
                case 2:
                    button.VerticalContentAlignment = VerticalAlignment.Bottom;
                    break;
            }
        }

        if (buttonElement is ToggleButton toggle)
        {
            switch (textVerticalAlign.SelectedIndex)
            {
                case 0:
                    toggle.VerticalContentAlignment = VerticalAlignment.Top;
                    break;
                case 1:
                    toggle.VerticalContentAlignment = VerticalAlignment.Center;
                    break;
                case 2:
                    toggle.VerticalContentAlignment = VerticalAlignment.Bottom;
                    break;
            }
        }
    }
}
