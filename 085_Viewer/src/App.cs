using System;
using System.Windows;
using ConfigSuite.Configuration;
using ConfigSuite.RuntimeConfiguration;

namespace Viewer
{
    /// <summary>
    /// The viewer program: Viewer.exe [address port [true]] (057 SVApplications.RestartEngine starts it
    /// with the runtime's address, its port and "true"). Without arguments it takes the address and port
    /// last connected to (MainWindow.SaveConnectionData), else this machine and the default gRPC port;
    /// "true" connects at once. The application ends through the tray menu's Close.
    /// </summary>
    public class App : Application
    {
        internal const string RemoteIPSetting = "ViewerRemoteIP";
        internal const string RemotePortSetting = "ViewerRemotePort";

        [STAThread]
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : Config.GetConfigurationValue(RemoteIPSetting) ?? Program.RemoteIP;
            int port;
            if (!int.TryParse(args.Length > 1 ? args[1] : Config.GetConfigurationValue(RemotePortSetting), out port))
                port = SmartViewPorts.GrpcServerPort;
            bool connectAtStart = args.Length > 2 && string.Equals(args[2], "true", StringComparison.OrdinalIgnoreCase);

            var app = new App { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            // The style the charts give their legend items (009 GAbstractGraph), found through Application.Current.
            app.Resources.Add("LegendItemStyle", new Style());
            app.Run(new MainWindow(address, port, connectAtStart));
        }
    }
}
