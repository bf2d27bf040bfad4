/*
 * A draggable WPF Thumb carrying an integer MarkerStyle dependency property, so styles, triggers
 * or bindings can set it.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Graphics.Objects.Thumbs
{
	public class ControlThumb : Thumb
	{
		public static readonly DependencyProperty MarkerStyleProperty =
			DependencyProperty.Register("MarkerStyle", typeof(int),
				typeof(ControlThumb), new FrameworkPropertyMetadata(0, PropertyChanged));

		public int MarkerStyle
		{
			// Returns the effective value, which may come from a style or binding, and is 0 when
			// nothing sets it.
			get => (int)GetValue(MarkerStyleProperty);
			set => SetValue(MarkerStyleProperty, value);
		}

		private static void PropertyChanged(object d, DependencyPropertyChangedEventArgs e)
		{
		}
	}
}
