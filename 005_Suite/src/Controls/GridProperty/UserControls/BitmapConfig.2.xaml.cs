/*
 * WPF user control that holds a GBitmapConfig dependency property and handles edit and delete
 * clicks; both handlers take an IPropertyContainer from the clicked element's Tag and call its
 * Config, with Edit passing the sender and Delete passing null.
 */
using Editors;
using Graphics;
using Graphics.Objects.Properties;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Controls.GridProperty.UserControls
{
	public partial class BitmapConfig : UserControl
	{
		public static readonly DependencyProperty BitmapConfigurationProperty;

		public GBitmapConfig BitmapConfiguration
		{
			get
			{
				return (GBitmapConfig)GetValue(BitmapConfigurationProperty);
			}
			set
			{
				SetValue(BitmapConfigurationProperty, value);
			}
		}

		static BitmapConfig()
		{
			// Default metadata gives no change callback and a null value until set.
			BitmapConfigurationProperty = DependencyProperty.Register("BitmapConfiguration", typeof(GBitmapConfig), typeof(BitmapConfig), new PropertyMetadata());
		}

		public BitmapConfig()
		{
			InitializeComponent();
		}

		private void Edit(object sender, RoutedEventArgs e)
		{
			// If the Tag holds no IPropertyContainer, the click does nothing.
			IPropertyContainer propertyContainer = ((FrameworkElement)sender).Tag as IPropertyContainer;
			if (propertyContainer != null)
			{
				// A GPropBrush has ShowDynamic set to visible before Config runs.
				if (propertyContainer is GPropBrush)
				{
					((GPropBrush)propertyContainer).ShowDynamic = Visibility.Visible;
				}
				propertyContainer.Config(sender, e);
			}
		}

		private void Delete(object sender, RoutedEventArgs e)
		{
			IPropertyContainer propertyContainer = ((FrameworkElement)sender).Tag as IPropertyContainer;
			if (propertyContainer != null)
			{
				// Delete differs from Edit only in passing null as the sender.
				propertyContainer.Config(null, e);
			}
		}
	}
}
