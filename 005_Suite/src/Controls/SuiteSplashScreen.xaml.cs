/*
 * Backs the splash window's bindings: fixed image paths and product name, the version read from
 * configuration, and two settable values (load text and progress increment). Setting either
 * settable value raises PropertyChanged through SetChanged so bound XAML elements refresh while
 * loading runs.
 */
using System;
using System.Windows;
using Configuration = ConfigSuite.Configuration;
using System.ComponentModel;
using System.CodeDom.Compiler;

using ConfigSuite;
using AvalonDock;

using System.Runtime.CompilerServices;

namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for SuiteSplashScreen.xaml
    /// </summary>
    public partial class SuiteSplashScreen : Window, INotifyPropertyChanged
    {
        private string loadDescription;

        private double progressBarIncr;

        public string LogoImage
        {
            get
            {
                return "../images/QUAMELINLogo.jpg";
            }
        }

        public string RobotImage
        {
            get
            {
                return "../images/QUAMELINRobot.jpg";
            }
        }

        public string ProductName
        {
            get
            {
                return "QUAMELIN SmartView";
            }

        }

        public string ProductVersion
        {
            get
            {
                // Read from configuration on every get, so no copy is kept here.
                return Configuration.Version.JalleTixVersion;
            }
        }

        public string LoadDescription
        {
            get
            {
                // A null description comes back as an empty string, so bound text shows blank
                // rather than null.
                if (loadDescription != null)
                {
                    return loadDescription.ToString();
                }
                return "";
            }
            set
            {
                loadDescription = value;
                // The string passed must match the property name exactly, or bindings will not
                // refresh.
                SetChanged("LoadDescription");
            }
        }

        public double ProgressBarIncr
        {
            get
            {
                return progressBarIncr;
            }
            set
            {
                // There is no equality check, so every assignment raises a notification, even when
                // the value is unchanged.
                progressBarIncr = value;
                SetChanged("ProgressBarIncr");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string PropertyName)
        {
            // With no subscribers the event is null, and this guard skips the call.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        public SuiteSplashScreen()
        {
            InitializeComponent();
        }
    }
}
