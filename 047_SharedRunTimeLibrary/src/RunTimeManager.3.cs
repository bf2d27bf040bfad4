/*
 * Sets up the runtime's tray icon and starts the failover side of the application.
 * FailoverApplicationStartup registers discrepancy callbacks with MasterListenerService and runs
 * only the communication engines in SPLASH mode. It then kills any uaPLUS processes and, when OPC
 * UA is enabled, launches uaPLUS.Net4.exe hidden before logging that the runtime started.
 * CheckAllEnginesStarted polls the shared _engines list until every engine reports Started, then
 * sets the static AbstractEngine.AllEnginesStarted flag. Both the kill and the launch steps lock
 * Program._processLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using DatabaseEngine;
using DriverEngine;
using GrpcService.Services;
using HistoryEngine;
using OPCDAClientEngine;
using OPCUAClientEngine;
using SimulationEngine;
using TunnelingEngine;
using VXLEngine;
using WPFHelpers.Dialogs;

namespace SharedRunTimeLibrary
{

	public partial class RunTimeManager
	{
		private void CreateIcon()
		{

			m_oNotifyIcon = new NotifyIcon();

			m_oNotifyIcon.Icon = WPFHelpers.Properties.Resources.Quamelin;
			m_oNotifyIcon.Visible = true;

			List<ToolStripItem> _items = new List<ToolStripItem>();

			ToolStripMenuItem openApplication = new ToolStripMenuItem(StringTable.Runtime_ContextMenu_OpenViewer);
			openApplication.Click += OnOpenViewerClicked;
			// The item stays visible but greyed out when Viewer.exe is absent from the install
			// path.
			openApplication.Enabled = File.Exists(Paths.AppendInstallPath("Viewer.exe"));
			_items.Add(openApplication);

			_items.Add(new ToolStripSeparator());
			ToolStripMenuItem connectedClients = new ToolStripMenuItem(StringTable.ConnectedViewers);
			connectedClients.Click += OnConnectedViewersClicked;
			_items.Add(connectedClients);

			_items.Add(new ToolStripSeparator());
			ToolStripMenuItem offApplication = new ToolStripMenuItem(StringTable.Runtime_Close);
			offApplication.Click += OnShutdownRequested;
			_items.Add(offApplication);

			ContextMenuStrip contextMenuStrips = new ContextMenuStrip();
			contextMenuStrips.Items.AddRange(_items.ToArray());

			m_oNotifyIcon.ContextMenuStrip = contextMenuStrips;


			m_oNotifyIcon.Text = StringTable.Runtime_Tray_Label;
			// Double-clicking the icon goes to OnOpenViewerRequested, a different handler from the
			// menu item's OnOpenViewerClicked.
			m_oNotifyIcon.DoubleClick += OnOpenViewerRequested;

		}

		private void FailoverApplicationStartup()
		{
			MasterListenerService.RegisterOnGetDiscrepantHistory(GetDiscrepantHistory);
			MasterListenerService.RegisterOnGetDiscrepantAlarm(GetDiscrepantAlarm);
			MasterListenerService.RegisterOnGetDiscrepantEvent(GetDiscrepantEvent);

			try
			{
				// Any exception from prelinking the IEngine methods is swallowed, so startup
				// continues either way.
				Marshal.PrelinkAll(typeof(IEngine));
			}
			catch (Exception) { }

			foreach (IEngine eng in _engines)
			{

				// Only database, driver, VXL, OPC DA, simulation and OPC UA client engines are run
				// here; all other engines are skipped.
				if (!IsCommunicationEngine(eng))
					continue;

				eng.Run(EngType.SPLASH);
			}

			Program.IsRuntime = true;

			lock (Program._processLock)
			{
				try
				{
					// Exceptions are ignored, so a failed Kill ends the loop early and leaves the
					// remaining matching processes running, but startup goes on.
					System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("uaPLUS");

					if (procs.Length > 0)
					{

						for (int i = 0; i < procs.Length; i++)
						{
							procs[i].Kill();
						}
					}
				}
				catch
				{
				}
			}

			if (ProjectSettingsHandler.UseOPCUA)
			{

				string uaPlusPath = Paths.FormPath(Paths.InstallPath, "uaPLUS.Net4.exe");

				// A missing executable shows the path in a message box and returns early, so the
				// Runtime_Started log entry is not written.
				if (File.Exists(uaPlusPath) == false)
				{
					WPFHelpers.Dialogs.CustomMessageBox.Show
					(
						string.Format
						(
							StringTable.uaPlusError,
							uaPlusPath
						)
					);

					return;
				}

				ProcessStartInfo startInfo = new ProcessStartInfo(uaPlusPath);

				startInfo.WindowStyle = ProcessWindowStyle.Hidden;
				startInfo.UseShellExecute = true;
				startInfo.CreateNoWindow = true;

				lock (Program._processLock)
				{
					// The launch takes the same lock as the kill step above, so the two never
					// overlap.
					new Process { StartInfo = startInfo }.Start();
				}
			}

			RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO, RuntimeSource.EVENT, StringTable.Runtime_Started);
		}

		bool IsCommunicationEngine(IEngine engine)
		{
			if (engine is DatabaseEngine.DBEngine)
				return true;

			if (engine is DriverEngine.DriverEngine)
				return true;

			if (engine is VXLEngine.VXLEngine)
				return true;

			if (engine is OPCDAEngine)
				return true;

			if (engine is SimEngine)
				return true;

			if (engine is OPCUAClientEngine.OPCUAClientEngine)
				return true;

			return false;
		}

		async void CheckAllEnginesStartedAsync()
		{
			await Task.Delay(10);

			CheckAllEnginesStarted();
		}

		void CheckAllEnginesStarted()
		{
			bool allUp = false;
			// Polls every 10 ms with no time limit and returns only once every engine reports
			// Started; with an empty _engines list it exits after one sleep.
			while (!allUp)
			{
				Thread.Sleep(10);

				allUp = true;
				foreach (IEngine eng in _engines)
				{
					if (!eng.Started)
					{
						allUp = false;
						break;
					}
				}
			}

			AbstractEngine.AllEnginesStarted = allUp;

			// allUp is always true here, since the loop can only exit that way.
			if (allUp)
			{
				UpdateSplash(0, "All engines have been started.");
			}
		}
	}
}
