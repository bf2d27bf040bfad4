/*
 * Asks the user what to do when an object does not fit its window. Each of the three buttons
 * records its choice in SelectedButton, sets ExitDialog and closes the window, so the caller reads
 * both after the dialog returns. Closing any other way leaves both at their initial values.
 */
using ConfigSuite.Internationalization;
using System.Windows;

namespace Graphics.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для ObjectBiggerThanWindow.xaml
    /// </summary>
    public partial class ObjectBiggerThanWindow : Window
    {
        public enum Buttons
        {
            ObjectResize,
            WindowResize,
            Cancel
        }

        /// <summary>
        /// Starts as Cancel, so a dialog closed without a button click reports Cancel.
        /// </summary>
        private Buttons _selectedButton = Buttons.Cancel;

        public ObjectBiggerThanWindow(bool unresizableObject = false)
        {
            InitializeComponent();
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
            // For an object that cannot be resized, the message changes and the object-resize
            // button is hidden, leaving OK and Cancel.
            if (unresizableObject)
            {
                label1.Text = StringTable.ObjectBiggerThanWindow_UnresizableObjectMessage;
                btnResizeObject.Visibility = Visibility.Collapsed;
                // The relabelled button still reports WindowResize when clicked.
                btnResizeWindow.Content = StringTable.btnOK;
            }
        }

        /// <summary>
        /// Stays false unless a button closed the window, which tells a choice apart from any other
        /// close.
        /// </summary>
        public bool ExitDialog { get; set; } = false;

        private void btnResizeObject_Click(object sender, RoutedEventArgs e)
        {
            ExitDialog = true;
            SelectedButton = Buttons.ObjectResize;
            Close();
        }

        private void btnResizeWindow_Click(object sender, RoutedEventArgs e)
        {
            ExitDialog = true;
            SelectedButton = Buttons.WindowResize;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ExitDialog = true;
            SelectedButton = Buttons.Cancel;
            Close();
        }

        public Buttons SelectedButton
        {
            set
            {
                _selectedButton = value;
            }
            get
            {
                return _selectedButton;
            }
        }
    }
}
