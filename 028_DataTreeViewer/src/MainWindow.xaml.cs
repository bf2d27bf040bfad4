/*
 * Builds the main window, hands the two connection flags to DataWatcher, and shuts DataWatcher
 * down when the window starts closing.
 */
using Editors;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Exception = System.Exception;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using WPFHelpers = WPFHelpers.ConfigurationHelper;

namespace DataTreeViewer
{
	[Serializable]
	public partial class MainWindow
	{
		public MainWindow(bool showConnection, bool hasConnection)
		{
			InitializeComponent();

			// Both flags are passed through unchanged.
			DataWatcher.UpdateConnection(showConnection, hasConnection);

			Closing += MainWindow_Closing;
		}

		private void MainWindow_Closing(
			object o,
			System.ComponentModel.CancelEventArgs t)
		{
			// The null-conditional call skips the shutdown when DataWatcher is null.
			DataWatcher?.CloseDataWatcher();
		}
	}
}
