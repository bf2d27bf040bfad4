/*
 * Hosts a Windows Forms control inside a WPF user control. On each resize, the host and the border
 * are given the wrapper's Width and Height. ControlEnabled reports every change through
 * PropertyChanged, so bindings can follow it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms.Integration;
using System.Timers;


namespace Graphics.Dialogs
{
    // Класс обёртки для WinForm-элементов (WindowsFormsHost)
    public partial class NetControlWrapper : UserControl, INotifyPropertyChanged
    {
        private System.Windows.Forms.Control _formsControl;
        private bool _controlEnabled = false;

        public NetControlWrapper()
        {
            InitializeComponent();
        }

        // При изменении размера виджета обновляет отображаемую часть
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The host and the border get the same size, so the border frames the hosted control
            // exactly.
            wfHost.Width = Width;
            wfHost.Height = Height;
            oBorder.Width = Width;
            oBorder.Height = Height;
        }

        public System.Windows.Forms.Control FormsControl
        {
            get { return _formsControl; }
            private set { _formsControl = value; }
        }

        public bool ControlEnabled
        {
            get
            {
                return _controlEnabled;
            }
            set
            {
                // The change is raised even when the new value equals the old one, so every
                // assignment notifies listeners.
                _controlEnabled = value;
                SetChanged("ControlEnabled");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string prop)
        {
            // Nothing is raised while no one is subscribed; prop must match the property name for
            // bindings to react.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
