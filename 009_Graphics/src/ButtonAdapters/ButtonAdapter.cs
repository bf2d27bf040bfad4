/*
 * Wraps a GButton so script code can read and change its text, font color, border thickness and
 * checked state. Each property access runs through the component's Dispatcher, so the WPF control
 * is touched on its UI thread. The visible control is found as the first child of a UniformGrid
 * component, and any other layout is silently skipped. Caught exceptions are dropped, so failed
 * reads return "" or false and failed writes do nothing.
 */
using ConfigSuite.ProjectSettings;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableScriptBase;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ButtonAdapters
{
	internal class ButtonAdapter: RotatableScriptObject, IButton, IAbstractGObjectRotatable, IAbstractGObject
	{
		/// <summary>
		/// The same GButton given to the base constructor, kept here as the base type and cast back
		/// to GButton where button-specific members are needed.
		/// </summary>
		private AbstractGObject _aGObject;

		public ButtonAdapter(GButton obj)
			: base(obj)
		{
			this._aGObject = obj;
		}

		public string Text
		{
			get 
            {
				string value = "";
				this._aGObject.Component.Dispatcher.Invoke(() => 
				{ 
                    try
					{ 
                        // Returns the expression text, not the displayed content, so a button with
                        // no Expression yields null rather than "".
                        value = ((GButton)this._aGObject).Expression?.Expression;
					}
					catch (Exception ex) 
					{ }
				});
				return value;
			}
			set 
            {
                // Under unit tests the content is set directly, without going through the
                // Dispatcher.
                if (ProjectSettingsHandler.IsUnitTest)
                {
                    this.SetButtonContent(value);
                    return;
                }

                this._aGObject.Component.Dispatcher.Invoke(() => 
				{
                    this.SetButtonContent(value);
				});
			}
		}
        /// <summary>
        /// Chooses where the text goes. With no Expression, or a language Expression, it becomes
        /// the button's displayed Content. A subscribed object gets it as the expression itself,
        /// and an unsubscribed one as OnOpenValue.
        /// </summary>
        private void SetButtonContent(string value)
        {
            try
            {
                if (((GButton)this._aGObject).Expression != null)
                {
                    if (((GButton)this._aGObject).Expression.IsLanguage)
                    {
                        if (this._aGObject.Component is UniformGrid && ((UniformGrid)this._aGObject.Component).Children.Count > 0 && ((UniformGrid)this._aGObject.Component).Children[0] is ButtonBase)
                        {
                            ((ButtonBase)((UniformGrid)this._aGObject.Component).Children[0]).Content = value;
                        }
                    }
                    else if (this._aGObject.IsSubscribed)
                    {
                        ((GButton)this._aGObject).Expression.Expression = value;
                    }
                    else
                    {
                        ((GButton)this._aGObject).Expression.OnOpenValue = value;
                    }
                }
                else
                {
                    if (this._aGObject.Component is UniformGrid && ((UniformGrid)this._aGObject.Component).Children.Count > 0 && ((UniformGrid)this._aGObject.Component).Children[0] is ButtonBase)
                    {
                        ((ButtonBase)((UniformGrid)this._aGObject.Component).Children[0]).Content = value;
                    }
                }
            }
            catch (Exception ex) 
			{ }
        }
        public string FontColor
		{
			get 
            {
				string value = "";
				// Like the other accessors this getter reads the control on the UI thread.
				return this._aGObject.Component.Dispatcher.Invoke(() =>
				{
				try
				{
					if (this._aGObject.Component is UniformGrid)
					{
						if (((UniformGrid)this._aGObject.Component).Children.Count > 0)
						{
							if (((UniformGrid)this._aGObject.Component).Children[0] is Control)
							{
                                // BrushConverter writes a solid brush as #AARRGGBB, and dropping
                                // the first three characters removes the alpha. For example
                                // "#FFFF0000" becomes "#FF0000".
                                value = new BrushConverter().ConvertToString(((Control)((UniformGrid)this._aGObject.Component).Children[0]).Foreground);

                                if (value.Length > 3)
                                {
									value = "#" + value.Substring(3);
                                }
							}
						}
					}
                    return value;
				}
				catch (Exception ex) 
				{ }
				// Reached only after an exception, since the try block always returns.
				return "";
				});
			}
			set 
            {
                this._aGObject.Component.Dispatcher.Invoke(() => 
                {
					try
					{
						// Stores the color in the GButton's Foreground selection rather than on
						// the WPF control. A string the converter rejects, or one that is not a
						// solid brush, leaves the color unchanged or sets it to null.
						var converter = new BrushConverter();

                        ((GButton)this._aGObject).Foreground.SelectedBrush = converter.ConvertFromString(value) as SolidColorBrush;
					}
					catch (Exception ex) 
					{ }
                });
				return;
			}
		}

		/// <summary>
		/// Delegates straight to GButton, without using the Dispatcher.
		/// </summary>
		public void ChangeBorderThickness(Int32 left, Int32 top, Int32 right, Int32 bottom)
		{
			((GButton)this._aGObject).ChangeBorderThickness(left, top, right, bottom);
		}

		public void ChangeBorderThicknessPressed(Int32 left, Int32 top, Int32 right, Int32 bottom)
		{
			((GButton)this._aGObject).ChangeBorderThicknessPressed(left, top, right, bottom);
		}

		public bool IsChecked
		{
			get 
            {
				bool? result = false;
				this._aGObject.Component.Dispatcher.Invoke(() =>
				{
				if (this._aGObject.Component is UniformGrid)
                {
					if ( ((UniformGrid)this._aGObject.Component).Children.Count > 0 )
                    {
                        if (((UniformGrid)this._aGObject.Component).Children[0] is ToggleButton)
                        {
                            result = ((ToggleButton)((UniformGrid)this._aGObject.Component).Children[0]).IsChecked;
                        }
                    }
				}
				});

                // A ToggleButton in the indeterminate state gives null, which is reported as
                // false, as is a missing or non-toggle control.
                if (result != null)
                {
                    return (bool)result;
                }

                return false;
			}
			set 
            {
				this._aGObject.Component.Dispatcher.Invoke(() => 
				{
                    // The checked state is written only when the button is set up as a toggle
                    // button; otherwise the value is ignored.
                    if (((GButton)this._aGObject).ButtonToggleButton.ToggleButton.Value)
					{
						if (this._aGObject.Component is UniformGrid)
						{
							if ( ((UniformGrid)this._aGObject.Component).Children.Count > 0 )
							{
								if (((UniformGrid)this._aGObject.Component).Children[0] is ToggleButton)
								{
									((ToggleButton)((UniformGrid)this._aGObject.Component).Children[0]).IsChecked = value;
								}
							}
						}
					}
				});
				return;
			}
		}
	}
}
