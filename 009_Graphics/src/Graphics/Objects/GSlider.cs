/*
 * Sets up a slider graphic object after deserialization and reacts to changes in its properties.
 * After deserialization it fills in a missing step expression, thickness and brushes with
 * defaults, and it enables the mouse actions. At design time, property notifications are applied
 * at once. At runtime they are queued on the object's dispatcher. ApplyPropertyChange finds which
 * of the slider's property objects sent the notification, updates the control or its brush,
 * records the change name through SetChanged, and finally calls UpdateSlider.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Core;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using SYROZA.SymbolFactory.API;

namespace Graphics.Objects
{
	public partial class GSlider : AbstractGObjectWithActionRotatable, IEventHandler
	{
		#region Private methods

		/// <summary>
		/// Runs once the object is deserialized, so objects saved without these fields get usable
		/// defaults before any property notification is handled.
		/// </summary>
		[OnDeserialized()]
		void InitializeAfterDeserialize(StreamingContext c)
		{
			if (stepFrequency == null)
				stepFrequency = new GExpr();

			ConfigureExpression(stepFrequency, "StepFrequency");

			ConfigureExpression(minimum, "Minimum");

			ConfigureExpression(maximum, "Maximum");

			ConfigureExpression(sliderValue, "Value");

			if (thickness == null)
			{
				// A new thickness object starts at 1.
				thickness = new GThickness();
				thickness.Thickness = 1;
			}

			if (backgroundBrush == null)
			{
				// The default background copies the existing slider control's Background when
				// there is one, and is white otherwise.
				backgroundBrush = new GPropBrush()
				{
					SelectedBrush = sliderElement == null ? Brushes.White : ((Slider)sliderElement).Background
				};
			}

			if (foregroundBrush == null)
			{
				foregroundBrush = new GPropBrush();

				if (sliderElement == null)
					foregroundBrush.SelectedBrush = Brushes.Black;
				else
					foregroundBrush.SelectedBrush = ((Slider)sliderElement).Foreground;
			}
			else if (foregroundBrush.SelectedBrush is ImageBrush)
			{
				// The foreground never keeps an image brush. It falls back to black, and the image
				// option is hidden below.
				foregroundBrush.SelectedBrush = Brushes.Black;
			}

			foregroundBrush.ShowImage = System.Windows.Visibility.Collapsed;

			MouseDown.IsEnabled = true;
			MouseUp.IsEnabled = true;
			MouseWhile.IsEnabled = true;
			MouseRightDown.IsEnabled = true;
			MouseRightUp.IsEnabled = true;
			MouseDoubleClick.IsEnabled = true;

			ResetTag();
		}

		#endregion Private methods

		protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
		{
			// While notifications are suppressed, changes are dropped rather than deferred.
			if (suppressNotifications)
				return;

			if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
			{
				ApplyPropertyChange(obj, e);
				return;
			}

			// At runtime the change is applied asynchronously on the dispatcher. With no
			// dispatcher, the change is lost.
			System.Windows.Threading.Dispatcher dispatcher = DispatcherObject;

			if (dispatcher == null)
				return;

			dispatcher.BeginInvoke(new System.Action(() => ApplyPropertyChange(obj, e)));
		}

		void ApplyPropertyChange(object a, PropertyChangedEventArgs b)
		{
			if (_component == null)
				return;

			if (b.PropertyName == "IsCommonPropertyEqual" || b.PropertyName == "Error")
				return;

			// A change to any of the five value or thickness objects refreshes every slider
			// property, except when the change is to AcceptReservedWords.
			if ((a == stepFrequency || a == minimum || a == maximum || a == sliderValue || a == thickness)
				&& b.PropertyName != "AcceptReservedWords")
			{
				UpdateProperties();

				if (a == stepFrequency)
					SetChanged("SStepFrequency");
				else if (a == minimum)
					SetChanged("SMinimum");
				else if (a == maximum)
					SetChanged("SMaximum");
				else if (a == sliderValue)
					SetChanged("SValue");
				else
					SetChanged("Thickness");

				// The foreground is reapplied after UpdateProperties, so the refreshed control
				// keeps the chosen colour.
				SetForeground(foregroundBrush.SelectedBrush);
			}
			else if (a == verticalAlignment)
			{
				SetChanged("VerticalAlignment");
			}
			else if (a == backgroundBrush.Expression)
			{
				if (backgroundBrush.IsDynamic)
				{
					Brush brush = backgroundBrush.ConvertToBrush(true);

					if (brush != null)
					{
						System.Windows.Threading.Dispatcher dispatcher = DispatcherObject;

						// The brush goes on the UniformGrid container, preferring
						// ContentControlComponent over Component. Its first child, the slider, is
						// made transparent so the grid background shows through.
						if (ContentControlComponent != null)
						{
							((UniformGrid)ContentControlComponent).Background = brush;
							((Slider)((UniformGrid)ContentControlComponent).Children[0]).Background = Brushes.Transparent;

							if (dispatcher != null)
								dispatcher.InvokeAsync(RefreshContentControlDynamicBackground);
						}
						else
						{
							((UniformGrid)Component).Background = brush;
							((Slider)((UniformGrid)Component).Children[0]).Background = Brushes.Transparent;

							if (dispatcher != null)
								dispatcher.InvokeAsync(RefreshComponentDynamicBackground);
						}

						// DynamicChanged is set only when the expression produced a brush.
						backgroundBrush.DynamicChanged = true;
					}
				}

				SetChanged("Background.Expression");
			}
			else if (a == backgroundBrush)
			{
				System.Windows.Threading.Dispatcher dispatcher = DispatcherObject;

				if (ContentControlComponent != null)
				{
					((UniformGrid)ContentControlComponent).Background = backgroundBrush.SelectedBrush;
					((Slider)((UniformGrid)ContentControlComponent).Children[0]).Background = Brushes.Transparent;

					if (dispatcher != null)
						dispatcher.InvokeAsync(RefreshContentControlBackground);
				}
				else
				{
					((UniformGrid)Component).Background = backgroundBrush.SelectedBrush;
					((Slider)((UniformGrid)Component).Children[0]).Background = Brushes.Transparent;

					if (dispatcher != null)
						dispatcher.InvokeAsync(RefreshComponentBackground);
				}

				SetChanged("Background");
			}
			else if (a == foregroundBrush.Expression)
			{
				if (foregroundBrush.IsDynamic)
				{
					Brush brush = foregroundBrush.ConvertToBrush(true);

					if (brush != null)
					{
						SetForeground(brush);
						foregroundBrush.DynamicChanged = true;
					}
				}

				SetChanged("Foreground.Expression");
			}
			else if (a == foregroundBrush)
			{
				SetForeground(foregroundBrush.SelectedBrush);
				SetChanged("Foreground");
			}
			else
			{
				base.ProcessPropertyChanged(a, b);
			}

			// Every handled branch, including the base-class one, ends here. The early returns
			// above skip the slider update.
			UpdateSlider();
		}
	}
}
