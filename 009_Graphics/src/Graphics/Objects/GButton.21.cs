/*
 * Disposes a button object's owned property objects and detaches its UI event handlers. Each
 * property object first has this button's ProcessPropertyChanged and ProcessPropertyChanging
 * handlers removed, then is disposed and its field set to null. Brush properties also carry an
 * Expression that is handled the same way before the brush itself. The layout grid and button
 * element keep their WPF event subscriptions until this runs, when they are removed. Then the base
 * class disposes, and the disposed flag makes any later call return at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects
{
	public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler,
												IExpandProperty, IScriptSetText
	{
		/// <summary>
		/// Standard dispose pattern: managed cleanup runs only when disposing is true, while the
		/// base call and the disposed flag are reached on both paths.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The flag is set only on the last line, after base.Dispose, so if any step throws,
			// disposed stays false and a later call runs the cleanup again.
			if (disposed) return;
			if (disposing)
			{
				// Each block follows the same order: unregister both handlers, dispose, then null
				// the field, so a repeated pass skips objects already released.
				if (foregroundBrush != null)
				{
					foregroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					foregroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					// The brush's Expression has its own handler registrations with the same two
					// methods, so they are removed separately. It is disposed and detached from
					// the brush before the brush itself is disposed.
					if (foregroundBrush.Expression != null)
					{
						foregroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
						foregroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
						foregroundBrush.Expression.Dispose();
						foregroundBrush.Expression = null;
					}
					foregroundBrush.Dispose();
					foregroundBrush = null;
				}

				if (backgroundBrush != null)
				{
					backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					if (backgroundBrush.Expression != null)
					{
						backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
						backgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
						backgroundBrush.Expression.Dispose();
						backgroundBrush.Expression = null;
					}
					backgroundBrush.Dispose();
					backgroundBrush = null;
				}

				if (borderBrush != null)
				{
					borderBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					borderBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					if (borderBrush.Expression != null)
					{
						borderBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
						borderBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
						borderBrush.Expression.Dispose();
						borderBrush.Expression = null;
					}
					borderBrush.Dispose();
					borderBrush = null;
				}

				if (mouseOverBrush != null)
				{
					mouseOverBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					mouseOverBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					if (mouseOverBrush.Expression != null)
					{
						mouseOverBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
						mouseOverBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
						mouseOverBrush.Expression.Dispose();
						mouseOverBrush.Expression = null;
					}
					mouseOverBrush.Dispose();
					mouseOverBrush = null;
				}

				if (pressedBrush != null)
				{
					pressedBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					pressedBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					if (pressedBrush.Expression != null)
					{
						pressedBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
						pressedBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
						pressedBrush.Expression.Dispose();
						pressedBrush.Expression = null;
					}
					pressedBrush.Dispose();
					pressedBrush = null;
				}

				// This standalone expression field has no nested Expression, so only its own
				// handlers are removed.
				if (expression != null)
				{
					expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					expression.Dispose();
					expression = null;
				}

				if (fontFormat != null)
				{
					fontFormat.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					fontFormat.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					fontFormat.Dispose();
					fontFormat = null;
				}

				if (cornerRadius != null)
				{
					cornerRadius.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					cornerRadius.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					cornerRadius.Dispose();
					cornerRadius = null;
				}

				if (borderThickness != null)
				{
					borderThickness.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					borderThickness.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					borderThickness.Dispose();
					borderThickness = null;
				}

				if (pressedBorderThickness != null)
				{
					pressedBorderThickness.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					pressedBorderThickness.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					pressedBorderThickness.Dispose();
					pressedBorderThickness = null;
				}

				if (srcFileBrowser != null)
				{
					srcFileBrowser.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					srcFileBrowser.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					srcFileBrowser.Dispose();
					srcFileBrowser = null;
				}

				if (contentStyleCombo != null)
				{
					contentStyleCombo.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					contentStyleCombo.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					contentStyleCombo.Dispose();
					contentStyleCombo = null;
				}

				if (buttonContentStyle != null)
				{
					buttonContentStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					buttonContentStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					buttonContentStyle.Dispose();
					buttonContentStyle = null;
				}

				if (toggleButtonFlag != null)
				{
					toggleButtonFlag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					toggleButtonFlag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					toggleButtonFlag.Dispose();
					toggleButtonFlag = null;
				}

				if (tagEditor != null)
				{
					tagEditor.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					tagEditor.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					tagEditor.Dispose();
					tagEditor = null;
				}

				// Toggle and momentary button properties also hold a Tag on which GetScreenTags is
				// registered. That registration is dropped before the property is disposed, and a
				// null Tag skips the step.
				if (toggleButton != null)
				{
					if (toggleButton.Tag != null)
						toggleButton.Tag.UnregisterScreenTag(GetScreenTags);
					toggleButton.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					toggleButton.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					toggleButton.Dispose();
					toggleButton = null;
				}

				if (momentaryButton != null)
				{
					if (momentaryButton.Tag != null)
						momentaryButton.Tag.UnregisterScreenTag(GetScreenTags);
					momentaryButton.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					momentaryButton.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					momentaryButton.Dispose();
					momentaryButton = null;
				}

				// tempResource registers no property handlers here, so it is only disposed. The
				// field is cleared whether or not it was already null.
				if (tempResource != null)
					tempResource.Dispose();
				tempResource = null;

				if (textWrapping != null)
				{
					textWrapping.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					textWrapping.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					textWrapping.Dispose();
					textWrapping = null;
				}

				if (esignConfig != null)
				{
					esignConfig.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					esignConfig.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					esignConfig.Dispose();
					esignConfig = null;
				}

				if (setTags != null)
				{
					setTags.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					setTags.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					setTags.Dispose();
					setTags = null;
				}

				if (buttonAction != null)
				{
					buttonAction.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					buttonAction.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					buttonAction.Dispose();
					buttonAction = null;
				}

				if (numberOfDecimals != null)
				{
					numberOfDecimals.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					numberOfDecimals.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					numberOfDecimals.Dispose();
					numberOfDecimals = null;
				}

				// Removes the size and layout-update handlers and empties the grid's Children, so
				// the grid no longer holds the button's visual elements.
				if (layoutGrid != null)
				{
                    layoutGrid.SizeChanged -= OnButtonSizeChanged;
                    layoutGrid.LayoutUpdated -= OnWrapRefresh;
                    layoutGrid.Children.Clear();
					layoutGrid = null;
				}

				// Detaches the mouse and preview-key handlers that drive the hover, pressed and
				// keyboard behaviour of the element.
				if (buttonElement != null)
				{
                    buttonElement.MouseEnter -= HandleMouseOverUpdate;
                    buttonElement.MouseLeave -= HandleMouseLeaveUpdate;
                    buttonElement.MouseDown -= ApplyPressedVisual;
                    buttonElement.MouseUp -= UpdateHoverVisual;
                    buttonElement.PreviewKeyDown -= HandleKeyDown;
                    buttonElement.PreviewKeyUp -= HandleKeyUp;
					// Checked and Unchecked exist only on ToggleButton, so they are detached only
					// when the element is one. Both events share OnToggleCheckChanged.
					if (buttonElement is ToggleButton)
					{
						((ToggleButton)(object)buttonElement).Checked -= OnToggleCheckChanged;
						((ToggleButton)(object)buttonElement).Unchecked -= OnToggleCheckChanged;
					}
					// Dispatcher.Invoke blocks until RefreshButtonContent has run on the element's
					// dispatcher thread. It is attempted only when that thread is alive and in the
					// Running state; otherwise the call is skipped and the element is just
					// released.
					if (buttonElement.Dispatcher.Thread.IsAlive
						&& buttonElement.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
					{
                        buttonElement.Dispatcher.Invoke(new Action(RefreshButtonContent));
					}
					// Cleared only after the Invoke returns, so RefreshButtonContent still runs
					// while buttonElement refers to the element.
					buttonElement = null;
				}

				// Walks each TagToSet entry in setTags and disposes and clears any Logic it holds;
				// entries with no Logic are left as they are.
				if (setTags != null)
				{
					foreach (TagToSet tagToSet in setTags.TagsAndValues)
					{
						if (tagToSet.Logic != null)
						{
							tagToSet.Logic.Dispose();
							tagToSet.Logic = null;
						}
					}
				}

				// The text alignment properties follow the same unregister, dispose and clear
				// pattern as the other property objects.
				if (textVerticalAlign != null)
				{
					textVerticalAlign.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					textVerticalAlign.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					textVerticalAlign.Dispose();
					textVerticalAlign = null;
				}

				if (textHorizontalAlign != null)
				{
					textHorizontalAlign.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					textHorizontalAlign.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					textHorizontalAlign.Dispose();
					textHorizontalAlign = null;
				}
			}

			// The base class is disposed after this class's own fields, and only then is the
			// object marked as disposed.
			base.Dispose(disposing);
			disposed = true;
		}
	}
}
