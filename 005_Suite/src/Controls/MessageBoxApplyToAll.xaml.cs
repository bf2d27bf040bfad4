/*
 * Shows a modal yes/no prompt with an apply-to-all flag, bound through property notifications, and
 * then exposes the chosen answer. Show sets the owner, centers the dialog on it, clears two window
 * style bits once a handle exists, fills in the text and blocks in ShowDialog. Each button handler
 * stores its answer in m_Result and then closes the window. Callers should therefore read Result
 * and ApplyToAll only after Show returns.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using WPFHelpers;

namespace Suite.Controls
{
    public partial class MessageBoxApplyToAll : Window, INotifyPropertyChanged
    {
        private string m_Text;
        private string m_Caption;
        private bool m_ApplyToAll;
        private bool? m_Result;

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        public string Text
        {
            get { return m_Text; }
            set
            {
                m_Text = value;
                OnPropertyChanged("Text");
            }
        }

        public string Caption
        {
            get { return m_Caption; }
            set
            {
                m_Caption = value;
                OnPropertyChanged("Caption");
            }
        }

        public bool ApplyToAll
        {
            get { return m_ApplyToAll; }
            set
            {
                m_ApplyToAll = value;
                OnPropertyChanged("ApplyToAll");
            }
        }

        /// <summary>
        /// Callers can only read this value. It is true after Yes, false after No, and null after
        /// the third button or when no button has set it.
        /// </summary>
        public bool? Result
        {
            get { return m_Result; }
        }

        public MessageBoxApplyToAll()
        {
            InitializeComponent();
        }

        public void Show(Window owner, string text, string caption)
        {
            Owner = owner;
            // The empty handler means the event has at least one subscriber while the dialog is
            // up.
            PropertyChanged += delegate { };
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The style is changed on Loaded because the native handle is available by then. Only
            // the 0x10000 and 0x20000 bits of the value at index -16 are cleared, and every other
            // bit is kept.
            Loaded += delegate
            {
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                SetWindowLong(hwnd, -16, GetWindowLong(hwnd, -16) & ~0x10000 & ~0x20000);
            };
            Text = text;
            m_Caption = caption;
            ConfigurationHelper.SetWindowImage(this, "Suite");
            ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            m_Result = null;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            m_Result = false;
            Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            m_Result = true;
            Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string sPropName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(sPropName));
        }
    }
}
