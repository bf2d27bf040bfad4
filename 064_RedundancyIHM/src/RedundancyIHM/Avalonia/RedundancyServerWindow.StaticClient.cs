/*
 * Builds one shared listener client for the local IP address when the window type is first used,
 * and routes view refreshes to the redundancy-state refresh.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Kernel.AppClient;
using Kernel.Helpers;
using System.ComponentModel;


#pragma warning disable CA1416

namespace RedundancyIHM.Avalonia
{
    public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs once per process before first use of the type, so every window instance shares this
        /// client.
        /// </summary>
        static RedundancyServerWindow()
        {
            localClient = new MasterListenerClientHelper(NetworkHelper.LocalIPAddress);
        }

        private void RefreshView()
        {
            RefreshRedundancyState();
        }

    }
}
