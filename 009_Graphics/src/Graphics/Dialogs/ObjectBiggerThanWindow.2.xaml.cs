/*
 * Asks how to handle an object larger than its window: resize the object, resize the window, or
 * cancel. Each button handler records its choice in SelectedButton, sets ExitDialog to true and
 * then closes the window, so the caller reads both once the dialog has closed. Closing the window
 * any other way leaves Cancel selected and ExitDialog false.
 */
using ConfigSuite.Internationalization;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Graphics.Dialogs
{
    /// <summary>
    /// Interaction logic for ObjectBiggerThanWindow.xaml
    /// </summary>
    public partial class ObjectBiggerThanWindow : Window
    {
        /// <summary>
        /// Lets the caller tell a button press apart from closing the window directly.
        /// </summary>
        public bool ExitDialog { get; set; } = false;
        public enum Buttons
        {
            ObjectResize,
            WindowResize,
            Cancel
        }
        /// <summary>
        /// Cancel by default, so a dialog closed without a button reads as cancelled.
        /// </summary>
        Buttons selectedButton = Buttons.Cancel;

        public Buttons SelectedButton
        {
            get { return selectedButton; }
            set { selectedButton = value; }
        }

        public ObjectBiggerThanWindow(bool unresizableObject = false) : base()
        {
            InitializeComponent();

            ConfigurationHelper.SetWindowImage(this, "Suite");

            // For an object that cannot be resized, the message changes, the object-resize button
            // is hidden and the window-resize button is relabelled OK, so choosing OK still
            // reports WindowResize.
            if (unresizableObject)
            {
                label1.Text = StringTable.ObjectBiggerThanWindow_UnresizableObjectMessage;
                btnResizeObject.Visibility = Visibility.Collapsed;
                btnResizeWindow.Content = StringTable.btnOK;
            }
        }

        private void btnResizeObject_Click(object sender, RoutedEventArgs e)
        {
            // The choice is stored before Close so it is already set when the caller resumes after
            // the dialog closes.
            selectedButton = Buttons.ObjectResize;
            ExitDialog = true;
            this.Close();
        }

        private void btnResizeWindow_Click(object sender, RoutedEventArgs e)
        {
            selectedButton = Buttons.WindowResize;
            ExitDialog = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            selectedButton = Buttons.Cancel;
            ExitDialog = true;
            this.Close();
        }
    }
}
