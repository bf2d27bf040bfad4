using System.Windows;

namespace ProgressDialogs
{
	/// <summary>
	/// A popup window showing a progress bar.
	/// </summary>
	/// <seealso cref="System.Windows.Window" />
	/// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
	/// <seealso cref="System.Windows.Markup.IComponentConnector" />
	internal partial class ProgressBarPopupDialog : Window, System.ComponentModel.INotifyPropertyChanged
	{
		private string _CurrentMessage = "";
		private double _Minimum;
		private double _Maximum = 100;
		private double _Value;

		#region public properties

		/// <summary>
		/// Gets or sets the current message.
		/// </summary>
		public string CurrentMessage { get { return _CurrentMessage; }
			set
			{
				if (_CurrentMessage != value)
				{
					_CurrentMessage = value;
					OnPropertyChanged("CurrentMessage");
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum value of the progress bar.
		/// </summary>
		public double Minimum
		{
			get { return _Minimum; }
			set
			{
				if (_Minimum != value)
				{
					_Minimum = value;
					OnPropertyChanged("Minimum");
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum value of the progress bar.
		/// </summary>
		public double Maximum
		{
			get { return _Maximum; }
			set
			{
				if (_Maximum != value)
				{
					_Maximum = value;
					OnPropertyChanged("Maximum");
				}
			}
		}

		/// <summary>
		/// Gets or sets the value to show in the progress bar.
		/// </summary>
		public double Value
		{
			get { return _Value; }
			set
			{
				if (_Value != value)
				{
					// The range check reads the bar's Minimum and Maximum, which the bindings fill
					// from this window's properties, so out-of-range values are dropped silently
					// rather than clamped; with the defaults 0 and 100, setting 150 leaves Value
					// unchanged.
					if (value >= pb.Minimum && value <= pb.Maximum)
					{
						_Value = value;
						OnPropertyChanged("Value");

						// Reaching the maximum runs the finishing sequence inside the setter, so
						// the caller's assignment returns only after the dialog has closed.
						if (_Value >= pb.Maximum ) // close the dialog when we reach 100%
						{
							this.CurrentMessage = ConfigSuite.Internationalization.StringTable.RuntimeSplash_Finishing;

							// Sleep blocks the calling thread for half a second; on the UI thread
							// this also stops the message change from being drawn before the
							// window closes.
							System.Threading.Thread.Sleep(500);

							// Setting DialogResult only works while the window is shown with
							// ShowDialog; the close that follows ends the dialog.
							this.DialogResult = true;
							this.Close();
						}
					}
				}
			}
		}

		#endregion public properties

		#region ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressBarPopupDialog"/> class.
		/// </summary>
		public ProgressBarPopupDialog()
		{
			// The property is set before InitializeComponent so the binding picks up the loading
			// message when it first attaches.
			CurrentMessage = ConfigSuite.Internationalization.StringTable.SplashDescr_Loading;
			InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressBarPopupDialog"/> class.
		/// </summary>
		/// <param name="Size">The maximum value of the progress bar.</param>
		public ProgressBarPopupDialog(double Size) : this()
		{
			Maximum = Size;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressBarPopupDialog"/> class.
		/// </summary>
		/// <param name="newMinimum">The minimum value of the progress bar.</param>
		/// <param name="newMaximum">The maximum value of the progress bar.</param>
		public ProgressBarPopupDialog(double newMinimum, double newMaximum) : this()
		{
			this.Minimum = newMinimum;
			// Minimum is set before Maximum, as in the other constructors, so the two properties
			// are assigned in a fixed order.
			Maximum = newMaximum;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressBarPopupDialog"/> class.
		/// </summary>
		/// <param name="Title">The dialog title and message.</param>
		/// <param name="newMinimum">The minimum value of the progress bar.</param>
		/// <param name="Size">The maximum value of the progress bar.</param>
		public ProgressBarPopupDialog(string Title, double newMinimum, double Size) : this()
		{
			this.Title = Title;
			this.CurrentMessage = Title;
			this.Minimum = newMinimum;
			Maximum = Size;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressBarPopupDialog"/> class.
		/// </summary>
		/// <param name="Title">The title.</param>
		/// <param name="newMinimum">The minimum value of the progress bar.</param>
		/// <param name="newMaximum">The maximum value of the progress bar.</param>
		/// <param name="Indeterminate">if set to <c>true</c> the progress bar will display an indeterminate value.</param>
		public ProgressBarPopupDialog(string Title, double newMinimum, double newMaximum, bool Indeterminate) : this()
		{
			this.Title = Title;
			this.CurrentMessage = Title;
			this.Minimum = newMinimum;
			this.Maximum = newMaximum;
			// pb exists here because the chained default constructor has already called
			// InitializeComponent.
			pb.IsIndeterminate = Indeterminate;
		}

		#endregion ctor

		#region INotifyPropertyChenged

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="name">The name of the property.</param>
		protected void OnPropertyChanged(string name)
		{
			// Handlers are read from the field at call time; with no subscribers nothing is
			// raised.
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		#endregion INotifyPropertyChenged
	}
}
