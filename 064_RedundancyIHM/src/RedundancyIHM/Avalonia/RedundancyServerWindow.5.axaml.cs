using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using ConfigSuite.Manager;
using Kernel.AppClient;
using Kernel.Helpers;
using RedundancyIHM.Avalonia.UC.Dialogue;
using System.ComponentModel;


#pragma warning disable CA1416

namespace RedundancyIHM.Avalonia
{
    public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs once, before the first window is built, so every instance shares one client bound
        /// to the local address.
        /// </summary>
        static RedundancyServerWindow()
        {
            localClient = new MasterListenerClientHelper(NetworkHelper.LocalIPAddress);
        }

        public RedundancyServerWindow()
        {
            InitializeComponent();

            // Set before MasterListener.Initialize so the flag is already true while that call
            // runs.
            SafelyInitialized = true;
            MasterListener.Initialize();
            // The fixed 500 by 550 size applies only when the info grid exists and is shown.
            if (InfoGrid is { IsVisible: true })
            {
                Width = 500;
                Height = 550;
            }
        }

        private void RefreshView()
        {
            RefreshRedundancyState();
        }

    }
}
