/*
 * Hosts a Windows Forms control inside a WPF user control and keeps the host and border the same
 * size as the control itself. ControlEnabled raises PropertyChanged through SetChanged each time
 * it is assigned, so data bindings on it pick up new values. Only this class can assign
 * FormsControl.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace Graphics.Dialogs
{
    /// <summary>
    /// Interaction logic for NetControlWrapper.xaml
    /// </summary>
    public partial class NetControlWrapper : UserControl, INotifyPropertyChanged
    {
        System.Windows.Forms.Control formsControl = null;
        public System.Windows.Forms.Control FormsControl
        {
            get { return formsControl; }
            private set
            {
                formsControl = value;
            }
        }

        bool controlEnabled = false;

        public bool ControlEnabled
        {
            get
            {
                return controlEnabled;
            }
            set
            {
                controlEnabled = value;
                // Raised after the field is stored, so a binding that re-reads ControlEnabled on
                // notification gets the new value.
                this.SetChanged("ControlEnabled");
            }
        }
        public NetControlWrapper()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the control's explicit Width and Height onto the host and the border, so both
        /// keep filling the control as it resizes.
        /// </summary>
        private void UC_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.wfHost.Width = this.Width;
            this.wfHost.Height = this.Height;
            this.oBorder.Width = this.Width;
            this.oBorder.Height = this.Height;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(String prop)
        {
            // Skips raising when no handler is subscribed, which would otherwise throw a
            // NullReferenceException.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
