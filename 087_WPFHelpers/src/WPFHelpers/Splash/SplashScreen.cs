using System.Windows;
using System.Windows.Controls;

namespace WPFHelpers.Splash
{
    /// <summary>
    /// The start-up window of the runtime programs: a progress bar (LoadProgress) that each start
    /// step moves on by its increment, and the step's description (StatusText). The login dialog
    /// knows it as its owner during start-up.
    /// </summary>
    public class SplashScreen : Window
    {
        private double lastIncrement;

        public SplashScreen()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.Height;
            Width = 420;

            LoadProgress = new ProgressBar { Height = 16, Minimum = 0, Maximum = 100, Margin = new Thickness(12, 12, 12, 6) };
            StatusText = new TextBlock { Margin = new Thickness(12, 0, 12, 12), TextTrimming = TextTrimming.CharacterEllipsis };
            var panel = new StackPanel();
            panel.Children.Add(LoadProgress);
            panel.Children.Add(StatusText);
            Content = new Border { BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray, Child = panel };
        }

        public ProgressBar LoadProgress { get; }

        public TextBlock StatusText { get; }

        /// <summary>
        /// The share of the start a step took: setting it moves the bar on by that much.
        /// </summary>
        public double increment
        {
            get { return lastIncrement; }
            set
            {
                lastIncrement = value;
                LoadProgress.Value = LoadProgress.Value + value;
            }
        }

        /// <summary>The step being done, shown under the bar.</summary>
        public string description
        {
            get { return StatusText.Text; }
            set { StatusText.Text = value; }
        }
    }
}
