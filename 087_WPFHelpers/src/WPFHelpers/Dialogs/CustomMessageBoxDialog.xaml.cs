using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;

namespace WpfHelpers.Dialogs
{
    /// <summary>
    /// Interaction logic for CustomMessageBoxDialog.xaml
    /// </summary>
    internal partial class CustomMessageBoxDialog : Window
    {
        #region Private fields
        /// <summary>
        /// Set by the preview key-down for any key except Tab and System, cleared on every key-up.
        /// </summary>
        private bool isCmdKeyDown = false;             // True while a key is held down
        /// <summary>
        /// Once set it is never cleared, so the next key-up after a deferred click always closes
        /// the window.
        /// </summary>
        private bool wasKeyPressedAndReleased = false; // True if a button was activated while a key was held down
        /// <summary>
        /// Defaults to MessageBoxResult.None when the window closes without a button, such as by
        /// the title bar close box.
        /// </summary>
        private MessageBoxResult messageBoxResult;     // User choice result button
        #endregion

        #region Public class parameters
        /// <summary>
        /// Gets window title
        /// </summary>
        public string GetTitle()
        {
            // Title is empty unless one of the titled constructors or SetTitle sets it.
            return base.Title;
        }

        /// <summary>
        /// Sets window title
        /// </summary>
        /// <param name="title"></param>
        public void SetTitle(string title)
        {
            base.Title = title;
        }

        /// <summary>
        /// Text to represent on dialog
        /// </summary>
        public string Message
        {
            get
            {
                // Reads back the TextBlock, so the value is whatever was last assigned, wrapped
                // for display by the layout, not altered.
                return tbMessage.Text;
            }

            set
            {
                tbMessage.Text = value;
            }
        }

        /// <summary>
        /// Gets user choice result button
        /// </summary>
        public MessageBoxResult GetResult()
        {
            return messageBoxResult;
        }

        /// <summary>
        /// Sets user choice result button
        /// </summary>
        /// <param name="result"></param>
        public void SetResult(MessageBoxResult result)
        {
            messageBoxResult = result;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor simplest
        /// </summary>
        /// <param name="message"></param>
        public CustomMessageBoxDialog(string message)
        {
            // InitializeComponent must run first in every constructor, since the named controls
            // used below are null until it does.
            InitializeComponent();

            // Set message
            this.Message = message;

            // Hide images
            this.imgMessageBox.Visibility = Visibility.Collapsed;

            // Configure to show OK button only
            ApplyButtons(MessageBoxButton.OK);
        }

        /// <summary>
        /// Constructor with message and title
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        public CustomMessageBoxDialog(string message, string title)
        {
            InitializeComponent();

            // Set message
            this.Message = message;

            // Hide images
            this.imgMessageBox.Visibility = Visibility.Collapsed;

            // Set title
            SetTitle(title);

            // Configure to show OK button only
            ApplyButtons(MessageBoxButton.OK);
        }

        /// <summary>
        /// Constructor with message, title and buttonsets
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="buttons"></param>
        public CustomMessageBoxDialog(string message, string title, MessageBoxButton buttons)
        {
            // Unlike the shorter constructors, this one takes the caller's button set as given,
            // including values outside the known sets, which ApplyButtons maps to OK.
            InitializeComponent();

            // Set message
            this.Message = message;

            // Set title
            SetTitle(title);

            // Hide images
            this.imgMessageBox.Visibility = Visibility.Collapsed;

            // Configure Message Button Set
            ApplyButtons(buttons);
        }

        /// <summary>
        /// Constructor with message, title, buttonset and image
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="buttons"></param>
        /// <param name="image"></param>
        public CustomMessageBoxDialog(string message, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            // Only this constructor shows the image panel; the others collapse it so the message
            // uses the full width.
            InitializeComponent();

            // Set message
            this.Message = message;

            // Set title
            SetTitle(title);

            // Configure image
            ConfigureImageBox(image);

            // Configure Message Button Set
            ApplyButtons(buttons);
        }

        /// <summary>
        /// Configure message box
        /// </summary>
        /// <param name="buttons"></param>
        public void ApplyButtons(MessageBoxButton buttons)
        {
            // Choose which display buttons to what buttons
            switch (buttons)
            {
                // Each case sets all four buttons, because the dialog can be reconfigured after
                // construction and a partial update would leave buttons from the previous set
                // showing.
                case MessageBoxButton.OKCancel:
                    btOK.Visibility = Visibility.Visible;
                    btCancel.Visibility = Visibility.Visible;
                    btNo.Visibility = Visibility.Collapsed;
                    btYes.Visibility = Visibility.Collapsed;
                    // Focus goes to the first button of the set; it is the one activated by a held
                    // Enter or Space, which then closes on release.
                    btOK.Focus();
                    return;
                case MessageBoxButton.YesNoCancel:
                    btOK.Visibility = Visibility.Collapsed;
                    btCancel.Visibility = Visibility.Visible;
                    btNo.Visibility = Visibility.Visible;
                    btYes.Visibility = Visibility.Visible;
                    // Yes takes focus here even though Cancel is present, so a key press accepts
                    // rather than dismisses.
                    btYes.Focus();
                    return;
                case MessageBoxButton.YesNo:
                    btOK.Visibility = Visibility.Collapsed;
                    btCancel.Visibility = Visibility.Collapsed;
                    btNo.Visibility = Visibility.Visible;
                    btYes.Visibility = Visibility.Visible;
                    btYes.Focus();
                    return;
                case MessageBoxButton.OK:
                // Any value outside the handled sets falls back to OK only, so the dialog always
                // has at least one way to close.
                default:
                    btOK.Visibility = Visibility.Visible;
                    btCancel.Visibility = Visibility.Collapsed;
                    btNo.Visibility = Visibility.Collapsed;
                    btYes.Visibility = Visibility.Collapsed;
                    btOK.Focus();
                    return;
            }
        }

        /// <summary>
        /// Configures image panel
        /// </summary>
        /// <param name="image"></param>
        private void ConfigureImageBox(MessageBoxImage image)
        {
            // Try to determine image to display
            System.Drawing.Icon icon = null;

            // Determine which image type to use
            if ((image == MessageBoxImage.Information) | (image == MessageBoxImage.Asterisk))
            {
                // Information and Asterisk share one enum value, so either test alone would match;
                // the same holds for the other pairs below.
                icon = SystemIcons.Information;
            } else if ((image == MessageBoxImage.Warning) | (image == MessageBoxImage.Exclamation))
            {
                icon = SystemIcons.Exclamation;
            } else if (image == MessageBoxImage.Question)
            {
                icon = SystemIcons.Question;
            } else if ((image == MessageBoxImage.Error) | (image == MessageBoxImage.Hand))
            {
                // Any other value, including None, leaves icon null and keeps the image source
                // unset, yet the panel is still made visible, reserving its 32 by 32 slot with its
                // margin.
                icon = SystemIcons.Error;
            }

            // If it's a valid icon, set the image source to the icon
            if (icon != null)
                this.imgMessageBox.Source = ConvertIconToImageSource(icon);

            // Ensure icon panel is visible
            this.imgMessageBox.Visibility = Visibility.Visible;
        }
        #endregion

        #region Control events
        /// <summary>
        /// OK button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Go to next stage
            SetResult(MessageBoxResult.OK);

            // If no key is held down
            if (!isCmdKeyDown)
                // Then close window
                this.Close();
            else
                wasKeyPressedAndReleased = true;
        }

        /// <summary>
        /// Cancel button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Go to next stage
            SetResult(MessageBoxResult.Cancel);

            // If no key is held down
            if (!isCmdKeyDown)
                // Then close window
                this.Close();
            else
                wasKeyPressedAndReleased = true;
        }

        /// <summary>
        /// No button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NoButtonClick(object sender, RoutedEventArgs e)
        {
            // Go to next stage
            SetResult(MessageBoxResult.No);

            // If no key is held down
            if (!isCmdKeyDown)
                // Then close window
                this.Close();
            else
                wasKeyPressedAndReleased = true;
        }

        /// <summary>
        /// Yes button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YesButtonClick(object sender, RoutedEventArgs e)
        {
            // Go to next stage
            SetResult(MessageBoxResult.Yes);

            // If no key is held down
            if (!isCmdKeyDown)
                // Then close window
                this.Close();
            else
                wasKeyPressedAndReleased = true;
        }

        /// <summary>
        /// Key release event handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Close window if a button was activated while the key was held down
            if (wasKeyPressedAndReleased)
                this.Close();

            // Set key was released
            isCmdKeyDown = false;
        }

        /// <summary>
        /// Key pre down handler event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomMessageBoxDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Records that a key is held before a button reacts to it, so the click handlers defer
            // closing until release; without this, the key-up would reach whatever window gains
            // focus after this one closes.
            switch (e.Key)
            {
                case Key.Tab:
                // Tab and System keys (Alt combinations) only move focus or open menus, never
                // click a button, so they are left out; marking them held would make a later mouse
                // click wait for a key-up.
                case Key.System:
                    return;
                default:
                    // Stays true until the next key-up, whichever key that is, so a click made
                    // meanwhile is deferred rather than closing at once.
                    this.isCmdKeyDown = true;
                    break;
            }
        }

        /// <summary>
        /// Converts icon to image source using icon handles
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        private ImageSource ConvertIconToImageSource(Icon icon)
        {
            // Load image from icon class
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
            icon.Handle,
            Int32Rect.Empty,
            BitmapSizeOptions.FromEmptyOptions());
        }
        #endregion
    }
}
