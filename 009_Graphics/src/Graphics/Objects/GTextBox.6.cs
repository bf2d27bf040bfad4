/*
 * Reacts to change notifications from the text box's property objects. A chain of sender
 * comparisons finds the matching property, reapplies it to the hosted WPF input control and
 * reports the change by name through SetChanged. Senders that match no branch go to the base class
 * handler. Turning the password flag on or off swaps the input control between a PasswordBox and a
 * TextBox, then reapplies text, style and alignment. UpdateLimitStatus parses the current
 * expression text according to the expression's type and checks it against the configured value
 * limits.
 */
using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
	public partial class GTextBox :  AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IScriptSetText
	{

    #region "Process Property Changed Event"

		private void OnSourcePropertyChanged (object sender, PropertyChangedEventArgs e)
        
        {
			// Nothing is processed before the component exists, and IsCommonPropertyEqual
			// notifications are ignored whatever their sender.
			if (_component == null || e.PropertyName == "IsCommonPropertyEqual")
			{
				return;
			}

            #region "password = Password"

            // An AcceptReservedWords change on the password property skips the control swap and
            // falls through to the later branches.
            if (sender == password && e.PropertyName != "AcceptReservedWords")
			{
				if (password.Value)
				{
					var Grid = ContentPanel;
					// The old control is removed before the new one is created. The new control is
					// inserted at index 0 so the input stays the first child of the content panel.
					Grid.Children.Remove(InputControl);
					InputControl = new PasswordBox();
					((PasswordBox)InputControl).VerticalContentAlignment = VerticalAlignment.Center;
					Grid.Children.Insert(0, InputControl);
				}
				else
				{
					var Grid = ContentPanel;
					Grid.Children.Remove(InputControl);
					InputControl = new TextBox();
					Grid.Children.Insert(0, InputControl);
				}
				// Value limits are disabled while password input is active.
				valueLimits.IsPropEnabled = !password.Value;
				// The freshly created control carries none of the earlier text, style or
				// alignment, so all three are reapplied here.
				UpdateText();
				UpdateTextBoxStyle();
				ApplyTextAlignment();
				SetChanged("Expression");
				SetChanged("Password");
            }

            #endregion

            else if (sender == valueLimits)
			{
				SetChanged("ValueLimits");
            }
            else if (sender == valueLimits.MinExpr || sender == valueLimits.MaxExpr)
			{
				// A new minimum or maximum re-evaluates LimitStatus against the current text.
				UpdateLimitStatus();
            }
            else if (sender == expressionValue && e.PropertyName != "AcceptReservedWords" && e.PropertyName != "Error")
			{
				// Changes named Error or AcceptReservedWords on the expression do not reach this
				// point.
				UpdateText();
				SetChanged("Expression");
            }
             
            #region "foreground = Foreground"

            else if (sender == foreground)
			{
                // When UpdateControl yields null, no brush is applied, but the change is still
                // reported.
                Control control = UpdateControl();
                if (control != null)
				{
					control.Foreground = foreground.SelectedBrush;
                }
                SetChanged("Foreground");
			}
			else if (sender == foreground.Expression)
			{
				if (foreground.IsDynamic)
				{
					// A null conversion result leaves the control's previous brush and
					// DynamicChanged untouched, although the expression change is still reported
					// below.
					Brush Foreground = foreground.ConvertToBrush(true);
					if (Foreground != null)
					{
						Control control = UpdateControl();
						if (control != null)
						{
							control.Foreground = Foreground;
						}
						foreground.DynamicChanged = true;
					}
				}
				SetChanged("Foreground.Expression");
			}  
			
			#endregion

			#region "background = Background"
																	   
			else if (sender == background)  
			{
				Control control = UpdateControl();
				if (control != null)
				{
					control.Background = background.SelectedBrush;
					// The style refresh is queued on the dispatcher and runs after this handler
					// returns. It is skipped entirely when DispatcherObject is null.
					DispatcherObject?.InvokeAsync(new Action(() => { UpdateTextBoxStyle(); }));
				}
				SetChanged("Background");
            }
			else if (sender == background.Expression)
			{
				if (background.IsDynamic)
				{
					Brush Background = background.ConvertToBrush(true);
					if (Background != null)
					{
						Control control = UpdateControl();
						if (control != null)
						{
							control.Background = Background;
							DispatcherObject?.InvokeAsync(new Action(() => { UpdateTextBoxStyle(); }));
						}
						background.DynamicChanged = true;
					}
				}
				SetChanged("Background.Expression");
            }

			#endregion 

			#region "borderBrush = BorderBrush"

			else if (sender == borderBrush)
			{
				Control control = UpdateControl();
                if (control != null)
				{
					control.BorderBrush = borderBrush.SelectedBrush;
                }
                SetChanged("BorderBrush");
            }
            else if (borderBrush != null && sender == borderBrush.Expression)
			{
				if (borderBrush.IsDynamic)
				{
					Brush BorderBrush = borderBrush.ConvertToBrush(true);
					if (BorderBrush != null)
					{
						Control control = UpdateControl();
						if (control != null)
						{
							control.BorderBrush = BorderBrush;
						}
						borderBrush.DynamicChanged = true;
					}
				}
				SetChanged("BorderBrush.Expression");
            }

			#endregion 

			#region "cornerRadius = Corner Radius"
			 
			else if (sender == cornerRadius)
			{
				UpdateTextBoxStyle();
				SetChanged("CornerRadius");
            }

			#endregion

			#region "textAlign = Text Align"

			else if (sender == textAlign)
			{
				ApplyTextAlignment();
				SetChanged("TextAlign");
            }
			
			#endregion

			#region "textWrapping = Text Wrapping"

			else if (sender == textWrapping)
			{
				UpdateTextBoxStyle();
				SetChanged("TextWrapping");
			}

			#endregion

			#region "numberOfDecimals = NumberOfDecimals"

			else if (sender == numberOfDecimals)
			{
				SetChanged("NumberOfDecimals");
            }
			
            #endregion

            #region "format = Format"
            
			else if (sender == format && e.PropertyName != "AcceptReservedWords" && e.PropertyName != "Error")
			{
                UpdateText();
				// The font family is only applied to a TextBox, so a PasswordBox keeps its own
				// font.
				if (InputControl is TextBox) {
					var textBox = InputControl as TextBox;
					textBox.FontFamily = format.GetFontFamily();
				}
				SetChanged("Format");
            }
			
            #endregion

            #region "selectAllText = SelectAllText"

            else if (sender == selectAllText)
			{
				SetChanged("SelectAllText");
			}

            #endregion

            #region "textVerticalAlign = TextVerticalAlign"

            else if (sender == textVerticalAlign)
			{
				ApplyTextAlignment();
				SetChanged("TextVerticalAlign");
            }
                
             
            #endregion  

			#region "esign = Esign"

			else if (sender == esign)
			{
				SetChanged("Esign");
			}

			#endregion
			else
			{
                // Every sender not matched above, including inherited properties, is handled by
                // the base class.
                base.ProcessPropertyChanged(sender, e);
            }
        }

		#endregion

		#region "Update Limit Status"

		/// <summary>
		/// LimitStatus is false whenever the text fails to parse for the chosen type. For example,
		/// a numeric expression with text 3.5 fails int.TryParse and gives false, while a decimal
		/// expression with the same text parses and is range-checked. Parsing uses the current
		/// culture.
		/// </summary>
		public void UpdateLimitStatus()
		{
			string expression = expressionValue.Expression;
			if (expressionValue.IsDecimal)
			{
				LimitStatus = double.TryParse(expression, out double d) && valueLimits.InRange(d);
			}
			else if (expressionValue.IsNumeric) 
			{
				LimitStatus = int.TryParse(expression, out int i) && valueLimits.InRange(i);
			}
			else
			{
				// Expressions that are neither decimal nor numeric are still parsed as double, so
				// non-numeric text such as abc yields false.
				LimitStatus = double.TryParse(expression, out double value) && valueLimits.InRange(value);
			}
		}

		#endregion
	}
} 
