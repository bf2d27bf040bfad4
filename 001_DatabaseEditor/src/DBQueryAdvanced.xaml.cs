/*
 * Shows a DBQuery in a WPF window and exposes the same object through Settings after the window
 * closes. Pressing Enter while OK is enabled closes the window just as clicking OK does.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WPFHelpers;

namespace DatabaseEditor
{
	/// <summary>
	/// Interaction logic for DBQueryAdvanced.xaml
	/// </summary>
	public partial class DBQueryAdvanced : Window, IDisposable
	{
		DBQuery settings;
		bool disposed = false;

		public DBQueryAdvanced(DBQuery q)
		{
			settings = q;
			InitializeComponent();
			ConfigurationHelper.SetWindowImage(this, "Suite");
			// Preview events tunnel from the window down, so Enter is caught here before the
			// focused child control handles it.
			PreviewKeyDown += HandleKeyDown;
		}

		public DBQuery Settings { get => settings; }

		void ok_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		void HandleKeyDown(object sender, KeyEventArgs e)
		{
			// Enter does nothing while OK is disabled, so the keyboard cannot close the window
			// when the button could not.
			if (btnOk.IsEnabled)
			{
				switch (e.Key)
				{
					case Key.Enter:
						ok_Click(sender, e);
						e.Handled = true;
						break;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
			}
		}
	}
}
