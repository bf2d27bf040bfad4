using AvalonDock;
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using MigratorVersionHelper;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;

namespace Suite.Dialogs
{
	/// <summary>
	/// Interaction logic for RuntimeSplashImage.xaml
	/// </summary>
	public partial class RuntimeSplashImage : Window , INotifyPropertyChanged , IDisposable
	{
		private string _oldFileName { get; set; }

		private string _oldfileNameInImages;

		#region Constructors

		/// <summary>
		/// Constructs an instance of RuntimeSplashImage class.
		/// </summary>
		public RuntimeSplashImage()
		{
			// Falls back to the default splash file name when no image is set.
			_oldfileNameInImages = !string.IsNullOrEmpty(ProjectSettingsHandler.RuntimeSplashImage) ? ProjectSettingsHandler.RuntimeSplashImage : "QuamelinLogoSplash.png";

			_completeFileName = string.Empty;

			InitializeComponent();
			this.PropertyChanged += new PropertyChangedEventHandler(this.OnProperty_changed);

			ConfigurationHelper.SetWindowImage(this, "Suite");
		}

		private void Chooser_Picture(object _object, RoutedEventArgs routedEventArgs)
		{
			System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
			fileDialog.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";

			// The setting may hold a full path or a bare name inside the images folder. The dialog
			// opens in whichever of the two exists.
			if (File.Exists(ProjectSettingsHandler.RuntimeSplashImage ?? string.Empty))
				fileDialog.InitialDirectory = Path.GetDirectoryName(ProjectSettingsHandler.RuntimeSplashImage);
			else if (File.Exists(Paths.ImagesPath + ProjectSettingsHandler.RuntimeSplashImage))
				fileDialog.InitialDirectory = Paths.ImagesPath;

			if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// On a copy failure the name is not taken, so only a file that reached the images
				// folder is shown.
				try
				{
					// An image of the same name in the images folder is replaced, unless the
					// picked file is that very file. The comparison uses normalised full paths
					// and ignores letter case.
					if (File.Exists(Paths.ImagesPath + Path.GetFileName(fileDialog.FileName)) && !string.Equals(Path.GetFullPath(Paths.ImagesPath + Path.GetFileName(fileDialog.FileName)), Path.GetFullPath(fileDialog.FileName), StringComparison.OrdinalIgnoreCase))
						File.Delete(Paths.ImagesPath + Path.GetFileName(fileDialog.FileName));

					if (!File.Exists(Paths.ImagesPath + Path.GetFileName(fileDialog.FileName)))
						File.Copy(fileDialog.FileName, Paths.ImagesPath + Path.GetFileName(fileDialog.FileName));
				}
				catch
				{
					return;
				}

				// Only the bare file name is kept, and it is resolved against the images folder
				// later.
				CompleteFileName = Path.GetFileName(fileDialog.FileName);
			}
		}

		private void FileName_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (!string.IsNullOrEmpty(CompleteFileName))
			{
				string folder = null;
				// Opens the containing folder when the name is a full path or sits in the images
				// folder. Otherwise clicking does nothing.
				if (File.Exists(CompleteFileName))
					folder = Path.GetDirectoryName(CompleteFileName);
				else if (File.Exists(Paths.ImagesPath + CompleteFileName))
					folder = Paths.ImagesPath;

				if (folder != null)
					Process.Start("explorer.exe", folder);
			}
		}

		#endregion

		#region Properties

		private string _completeFileName;

		/// <summary>
		/// CompleteFileName Property.
		/// </summary>
		public string CompleteFileName
		{
			get
			{
				return _completeFileName;
			}
			set
			{
				_completeFileName = value;
				SetChanged("CompleteFileName");
			}
		}

		private void OnProperty_changed(object sender, PropertyChangedEventArgs e)
		{
		}

		private bool _dialogResult;

		/// <summary>
		/// This hides Window.DialogResult, which is never set here, so callers read this flag after
		/// the dialog closes.
		/// </summary>
		public bool DialogResult
		{
			get
			{
				return _dialogResult;
			}
		}

		#endregion

		#region Methods

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// _oldFileName is assigned only in Delete_Click. Without a Delete first, OK saves
			// nothing and reports false.
			if (!string.IsNullOrEmpty(_oldFileName))
			{
				try
				{
					ProjectSettingsHandler.RuntimeSplashImage = _oldFileName;

					_dialogResult = true;
					this.Close();
				}
				catch
				{
					_dialogResult = false;
					this.Close();
				}
			}
			else
			{
				_dialogResult = false;
				this.Close();
			}
		}

		private PropertyChangedEventHandler PropertyChangedEventHandler;

		/// <summary>
		/// Property changed event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				this.PropertyChangedEventHandler += value;
			}
			remove
			{
				this.PropertyChangedEventHandler -= value;
			}
		}

		/// <summary>
		/// Set property changed
		/// </summary>
		/// <param name="property">Property name</param>
		public void SetChanged(string property)
		{
			if (this.PropertyChangedEventHandler != null)
				this.PropertyChangedEventHandler(this, new PropertyChangedEventArgs(property));
		}

		private void Delete_Click(object sender, RoutedEventArgs e)
		{
			// The default name is shown, and OK stores it.
			try
			{
				_oldFileName = "QuamelinLogoSplash.png";
			}
			catch
			{
				// Do nothing.
			}

			CompleteFileName = "QuamelinLogoSplash.png";
		}

		private void NoChangeButton_Click(object sender, RoutedEventArgs e)
		{
			// The shown name is written only when it differs from the setting. After Delete this
			// stores the default name.
			if (ProjectSettingsHandler.RuntimeSplashImage != _completeFileName)
			{
				ProjectSettingsHandler.RuntimeSplashImage = _completeFileName;
				_dialogResult = true;
				this.Close();
			}
			else
			{
				_dialogResult = false;
				this.Close();
			}
		}

		#endregion

		#region IDisposable implementation

		/// <summary>
		/// Destructor.
		/// </summary>
		~RuntimeSplashImage()
		{
			// Call Dispose with false. Since we're in the
			// destructor call, the managed resources will be
			// disposed of anyways.
			Dispose(false);
		}

		/// <summary>
		/// Dispose method.
		/// </summary>
		public void Dispose()
		{
			// Call the Dispose method with true to dispose of managed resources.
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		private bool m_disposed;

		/// <summary>
		/// Ensure that all managed resources are released when the code leaves the using statement.
		/// </summary>
		/// <param name="disposing">Disposing parameter.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls do nothing after the first.
			if (m_disposed) return;

			// If the Dispose method is called directly, free both
			// managed and unmanaged resources.
			if (disposing)
			{
				DisposeBackground();
			}
			m_disposed = true;
		}

		/// <summary>
		/// Disposes managed resources.
		/// </summary>
		private void DisposeBackground()
		{
			// Finalize managed resources.
			_oldfileNameInImages = null;
			// Only these strings are released, so the finalizer path has nothing left to do.
			_completeFileName = null;
		}

		#endregion

		private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
		{
			this.Cursor = Cursors.Hand;
		}

		private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
		{
			this.Cursor = Cursors.Arrow;
		}
	}
}
