/*
 * A modal WPF progress window that exposes its message, range and value as properties raising
 * PropertyChanged. Setting Value to a figure inside pb's limits stores it and notifies listeners.
 * Reaching pb.Maximum shows a finishing message, pauses, sets DialogResult to true and closes the
 * window. The constructors fill in the title, message, range and indeterminate mode.
 */
using ConfigSuite.Internationalization;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace ProgressDialogs
{
    /// <summary>
    /// Interaction logic for ProgressBarPopupDialog.xaml
    /// </summary>
    internal partial class ProgressBarPopupDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes, so assigning an
        /// equal value notifies no one.
        /// </summary>
        private string currentMessage = "";
        public string CurrentMessage
        {
            get { return currentMessage; }
            set
            {
                if (currentMessage != value)
                {
                    currentMessage = value;
                    OnPropertyChanged(nameof(CurrentMessage));
                }
            }
        }

        private double minimum;
        public double Minimum
        {
            get { return minimum; }
            set
            {
                if (minimum != value)
                {
                    minimum = value;
                    OnPropertyChanged(nameof(Minimum));
                }
            }
        }

        private double maximum = 100.0d;
        public double Maximum
        {
            get { return maximum; }
            set
            {
                if (maximum != value)
                {
                    maximum = value;
                    OnPropertyChanged(nameof(Maximum));
                }
            }
        }

        private double value;
        public double Value
        {
            get { return value; }
            set
            {
                // The range check uses pb.Minimum and pb.Maximum, not the minimum and maximum
                // fields. A value outside that range is dropped silently; for example, with limits
                // 0 to 100, setting 150 leaves Value unchanged.
                if (this.value != value)
                {
                    if (value >= pb.Minimum && value <= pb.Maximum)
                    {
                        this.value = value;
                        OnPropertyChanged(nameof(Value));

                        // With a maximum of 100, setting 100 stores it, notifies listeners, then
                        // shows the finishing message and closes the dialog.
                        if (this.value >= pb.Maximum)
                        {
                            CurrentMessage = StringTable.RuntimeSplash_Finishing;
                            // This blocks the thread that set Value for half a second before
                            // closing.
                            Thread.Sleep(500);

                            // WPF throws InvalidOperationException here unless the window was
                            // opened with ShowDialog.
                            DialogResult = true;
                            Close();
                        }
                    }
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string nameOf) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameOf));

        public ProgressBarPopupDialog()
        {
            // The loading message is set before InitializeComponent, so it is already in place
            // when the window is built.
            CurrentMessage = StringTable.SplashDescr_Loading;
            InitializeComponent();
        }

        public ProgressBarPopupDialog(double maximum) : this()
        {
            Maximum = maximum;
        }

        public ProgressBarPopupDialog(double minimum, double maximum) : this()
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public ProgressBarPopupDialog(string title, double minimum, double maximum) : this()
        {
            Title = title;
            CurrentMessage = title;
            Minimum = minimum;
            Maximum = maximum;
        }

        public ProgressBarPopupDialog(string title, double minimum, double maximum, bool indeterminate) : this()
        {
            Title = title;
            CurrentMessage = title;
            Minimum = minimum;
            Maximum = maximum;
            // This setting goes straight to pb and has no property of its own.
            pb.IsIndeterminate = indeterminate;
        }
    }
}
