/*
 * Reacts to change notifications from the text box's property objects and computes whether its
 * text lies within the value limits. HandlePropertyChanged checks the sender against one property
 * after another. The first match pushes the new value onto the live WPF control held in
 * passwordBoxFrontEnd (a TextBox or a PasswordBox), raises SetChanged with the property's name and
 * returns. Senders that match nothing fall through to the base ProcessPropertyChanged.
 * UpdateLimitStatus parses the expression text and sets LimitStatus from ValueLimits.
 */
using Graphics.Model;
using Kernel.Tag;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using Kernel;
using System.Runtime.CompilerServices;
using Kernel.AttributeHelper;
using System.Collections.Generic;
using System.ComponentModel;
using Graphics.Actions;
using Kernel.Expressions;

namespace Graphics.Objects
{
	public partial class GTextBox : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IScriptSetText
	{
		private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Until _component is set, every notification is dropped, so no control is touched and
			// no SetChanged is raised.
			if (_component == null || e.PropertyName == "IsCommonPropertyEqual")
			{
				return;
			}

			// Changes to the expression or Format refresh the shown text, except for the
			// AcceptReservedWords and Error notifications.
			if ((sender == expressionHolder || sender == Format)
				&& e.PropertyName != "AcceptReservedWords"
				&& e.PropertyName != "Error")
			{
				UpdateText();
				if (sender == expressionHolder)
				{
					SetChanged("Expression");
					return;
				}

				// Only a TextBox front end takes the Format's font family; a PasswordBox is left
				// as it is.
				if (passwordBoxFrontEnd is TextBox textBox)
				{
					textBox.FontFamily = Format.GetFontFamily();
				}
				SetChanged(nameof(Format));
				return;
			}

			// Switching password mode replaces the control: the old one is removed from the parent
			// panel and the new one is inserted at index 0.
			if (sender == Password && e.PropertyName != "AcceptReservedWords")
			{
				if (!Password.Value)
				{
					(Parent as Panel).Children.Remove(passwordBoxFrontEnd);
					passwordBoxFrontEnd = new TextBox();
					(Parent as Panel).Children.Insert(0, passwordBoxFrontEnd);
				}
				else
				{
					(Parent as Panel).Children.Remove(passwordBoxFrontEnd);
					PasswordBox passwordBox = new PasswordBox();
					passwordBoxFrontEnd = passwordBox;
					passwordBox.VerticalContentAlignment = VerticalAlignment.Center;
					(Parent as Panel).Children.Insert(0, passwordBoxFrontEnd);
				}

				// Value limits are disabled while password mode is on. Text, style and alignment
				// are then reapplied because the new control starts without them.
				ValueLimits.IsPropEnabled = !Password.Value;
				UpdateText();
				UpdateTextBoxStyle();
				UpdateTextAlignment();
				SetChanged("Expression");
				SetChanged(nameof(Password));
				return;
			}

			if (sender == Foreground)
			{
				Control control = GetFrontEndControl();
				if (control != null)
				{
					control.Foreground = Foreground.SelectedBrush;
				}

				SetChanged(nameof(Foreground));
				return;
			}

			if (sender == Foreground.Expression)
			{
				if (Foreground.IsDynamic)
				{
					// A dynamic brush from the expression is applied only when ConvertToBrush
					// returns non-null, and only then is DynamicChanged set.
					Brush foregroundBrush = Foreground.ConvertToBrush(true);
					if (foregroundBrush != null)
					{
						Control control = GetFrontEndControl();
						if (control != null)
						{
							control.Foreground = foregroundBrush;
						}
						Foreground.DynamicChanged = true;
					}
				}

				SetChanged(nameof(Foreground) + ".Expression");
				return;
			}

			if (sender == Background)
			{
				// The background brush is set at once. scope.Apply is then queued on the
				// dispatcher to run later, and is not queued when DispatcherObject is null.
				TextBoxUpdateScope scope = new TextBoxUpdateScope();
				scope.Owner = this;
				scope.Control = GetFrontEndControl();
				if (scope.Control != null)
				{
					scope.Control.Background = Background.SelectedBrush;
					DispatcherObject?.InvokeAsync(new Action(scope.Apply));
				}

				SetChanged(nameof(Background));
				return;
			}

			if (sender == Background.Expression)
			{
				if (Background.IsDynamic)
				{
					Brush backgroundBrush = Background.ConvertToBrush(true);
					if (backgroundBrush != null)
					{
						BorderUpdateScope scope = new BorderUpdateScope();
						scope.Owner = this;
						scope.Control = GetFrontEndControl();
						if (scope.Control != null)
						{
							scope.Control.Background = backgroundBrush;
							DispatcherObject?.InvokeAsync(new Action(scope.Apply));
						}
						Background.DynamicChanged = true;
					}
				}

				SetChanged(nameof(Background) + ".Expression");
				return;
			}

			if (sender == BorderBrush)
			{
				Control control = GetFrontEndControl();
				if (control != null)
				{
					control.BorderBrush = BorderBrush.SelectedBrush;
				}

				SetChanged(nameof(BorderBrush));
				return;
			}

			// BorderBrush is null-checked here before its Expression is read.
			if (BorderBrush != null && sender == BorderBrush.Expression)
			{
				if (BorderBrush.IsDynamic)
				{
					Brush borderBrush = BorderBrush.ConvertToBrush(true);
					if (borderBrush != null)
					{
						Control control = GetFrontEndControl();
						if (control != null)
						{
							control.BorderBrush = borderBrush;
						}
						BorderBrush.DynamicChanged = true;
					}
				}

				SetChanged(nameof(BorderBrush) + ".Expression");
				return;
			}

			if (sender == TextAlign)
			{
				UpdateTextAlignment();
				SetChanged(nameof(TextAlign));
				return;
			}

			if (sender == TextVerticalAlign)
			{
				UpdateTextAlignment();
				SetChanged(nameof(TextVerticalAlign));
				return;
			}

			if (sender == TextWrapping)
			{
				UpdateTextBoxStyle();
				SetChanged(nameof(TextWrapping));
				return;
			}

			if (sender == SelectAllText)
			{
				SetChanged(nameof(SelectAllText));
				return;
			}

			if (sender == Esign)
			{
				SetChanged(nameof(Esign));
				return;
			}

			if (sender == CornerRadius)
			{
				UpdateTextBoxStyle();
				SetChanged(nameof(CornerRadius));
				return;
			}

			if (sender == NumberOfDecimals)
			{
				SetChanged(nameof(NumberOfDecimals));
				return;
			}

			if (sender == ValueLimits)
			{
				SetChanged(nameof(ValueLimits));
				return;
			}

			// Min or max expression changes recompute LimitStatus but raise no SetChanged.
			if (sender == ValueLimits.MaxExpr || sender == ValueLimits.MinExpr)
			{
				UpdateLimitStatus();
				return;
			}

			base.ProcessPropertyChanged(sender, e);
		}

		/// <summary>
		/// Recomputes LimitStatus from the raw expression text. A parse failure always yields
		/// false, whatever the limits.
		/// </summary>
		public void UpdateLimitStatus()
		{
			string txtToDisplay = expressionHolder.Expression;
			// Non-numeric expressions are still parsed as double. For example, "12.5" is tested
			// with InRange(12.5), and "abc" gives false.
			if (!expressionHolder.IsNumeric)
			{
				var parseSuccessDouble =
					double.TryParse(txtToDisplay, out double parseValueD);

				LimitStatus = parseSuccessDouble && ValueLimits.InRange(parseValueD);
				return;
			}
			if (expressionHolder.IsDecimal)
			{
				var parseSuccessD =
					double.TryParse(txtToDisplay, out double parseValueD);
				LimitStatus = parseSuccessD && ValueLimits.InRange(parseValueD);
			}
			else
			{
				// The integer path rejects fractional text. "3.7" fails int.TryParse, so
				// LimitStatus is false even if 3.7 lies within the limits.
				var parseSuccessI =
					int.TryParse(txtToDisplay, out int parseValueI);
				LimitStatus = parseSuccessI && ValueLimits.InRange(parseValueI);
			}

		}
	}
}
