/*
 * Runs an OPC UA server on a background thread, listening on the port from the project settings.
 * Once the server starts, a one-second timer calls PlayRow on the server object. The thread then
 * polls a flag every 100 ms until process exit sets it, and finally stops the timer and the
 * server.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using LibUA;
using LibUA.Server;
using System;
using System.Timers;

namespace QuaveTo
{
    public class SVOpcUAServer
	{
		public static void Init()
		{
			new System.Threading.Thread(ServerThread) { IsBackground = true }.Start();			
		}

		private static void ServerThread()
		{
			Master sv = null;
			System.Timers.Timer aTimer = null;
			try
			{
				int port = ProjectSettingsHandler.OpcUaServerPort;
				SVServerUa svServerUa = new SVServerUa();
				var logger = new ServerLogger();
				sv = new Master(svServerUa, port, 10, 30, 100, logger, 1024 * 1024);
				if (sv.Start())
				{
					RuntimeLogger.Log(LogLevel.MessageSeverity.INFO, RuntimeSource.SERVER, StringTable.OPCUAServer_Started);
					aTimer = new System.Timers.Timer(1000);
					aTimer.Elapsed += (sender, e) => svServerUa.PlayRow();
					aTimer.Start();
				}
				else
				{
					// If Start returns false, the thread ends here without logging anything or
					// starting the timer.
					return;
				}

				bool shouldStop = false;
				var serverThread = System.Threading.Thread.CurrentThread;
				AppDomain.CurrentDomain.ProcessExit += (s, e) =>
				{
					shouldStop = true;
					// Joining makes the exit handler wait until the loop below has stopped the
					// timer and the server.
					serverThread.Join();
				};
				while (!System.Threading.Volatile.Read(ref shouldStop))
				{
					System.Threading.Thread.Sleep(100);
				}
				if (aTimer != null)
				{
					aTimer.Stop();
				}
				sv.Stop();
			}

			catch (Exception ex)
			{
				string exceptionText = string.Format(
				StringTable.OpcUaServer_FailureStopped, ex.Message
			);
				RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SERVER, ex.Message);
			}
		}
	}
}
