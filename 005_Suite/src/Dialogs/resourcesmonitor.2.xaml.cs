/*
 * Shows CPU and memory readings as progress bars, each with a percentage tooltip and an ellipse
 * coloured by load. UpdateSystemResources takes the four readings and sets each bar and its
 * tooltip. It then calls the matching colour method, which moves that ellipse between green,
 * yellow and red at fixed thresholds. On close, the window unregisters UpdateSystemResources from
 * the Main window it can find.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace Suite.Dialogs
{
	/// <summary>
	/// Interaction logic for ResourcesMonitor.xaml
	/// </summary>
	public partial class ResourcesMonitor : Window
	{
		public ResourcesMonitor()
		{
			InitializeComponent();
			// This text fills the placeholder of the localized install-memory format string, and
			// the two memory labels show the project and install paths as tooltips.
			string text = "QUAMELIN SmartView";
			this.lMemoryInstall.Content = string.Format(StringTable.System_MemoryUsageInstall, text);
			this.lMemoryProject.ToolTip = Paths.ProjectPath;
			this.lMemoryInstall.ToolTip = Paths.InstallPath;
		}

		protected override void OnClosed(EventArgs e)
		{
			// The owner is tried first, then the application's main window; if neither is a Main,
			// nothing is unregistered.
			if ((this.Owner ?? Application.Current?.MainWindow) is Main form)
				form.UnregisterSystemResourcesChanged(new Main.SystemResourcesChangedDelegate(UpdateSystemResources));
		}

		public void UpdateCpuUsageColor(float value)
		{
			// CPU bands are below 25 for green, 25 up to but not including 50 for yellow, and 50
			// or more for red. For example, 49.9 gives yellow and 50 gives red.
			if (value < 25f)
			{
                // The reference check on the cached brush means the fill and stroke are only
                // reassigned when the band changes.
                if (eCpuUsage.Fill != Brushes.Green)
                {
                    eCpuUsage.Fill = Brushes.Green;
					eCpuUsage.Stroke = Brushes.DarkGreen;
                }
			}
			else if (value < 50f)
			{
                if (eCpuUsage.Fill != Brushes.Yellow)
                {
                    eCpuUsage.Fill = Brushes.Yellow;
					eCpuUsage.Stroke = Brushes.Gold;
                }
			}
			else
			{
                if (eCpuUsage.Fill != Brushes.Red)
                {
                    eCpuUsage.Fill = Brushes.Red;
					eCpuUsage.Stroke = Brushes.DarkRed;
                }
			}
		}

		public void UpdateMemoryProjectColor(double value)
		{
			// Memory bands are wider than the CPU ones: below 50 for green, 50 up to but not
			// including 75 for yellow, and 75 or more for red. For example, 75.0 gives red.
			if (value < 50.0)
			{
                if (eMemoryProject.Fill != Brushes.Green)
                {
                    eMemoryProject.Fill = Brushes.Green;
					eMemoryProject.Stroke = Brushes.DarkGreen;
                }
			}
			else if (value < 75.0)
			{
                if (eMemoryProject.Fill != Brushes.Yellow)
                {
                    eMemoryProject.Fill = Brushes.Yellow;
					eMemoryProject.Stroke = Brushes.Gold;
                }
			}
			else
			{
                if (eMemoryProject.Fill != Brushes.Red)
                {
                    eMemoryProject.Fill = Brushes.Red;
					eMemoryProject.Stroke = Brushes.DarkRed;
                }
			}
		}

		public void UpdateMemoryInstallColor(double value)
		{
			if (value < 50.0)
			{
                if (eMemoryInstall.Fill != Brushes.Green)
                {
                    eMemoryInstall.Fill = Brushes.Green;
					eMemoryInstall.Stroke = Brushes.DarkGreen;
                }
			}
			else if (value < 75.0)
			{
                if (eMemoryInstall.Fill != Brushes.Yellow)
                {
                    eMemoryInstall.Fill = Brushes.Yellow;
					eMemoryInstall.Stroke = Brushes.Gold;
                }
			}
			else
			{
                if (eMemoryInstall.Fill != Brushes.Red)
                {
                    eMemoryInstall.Fill = Brushes.Red;
					eMemoryInstall.Stroke = Brushes.DarkRed;
                }
			}
		}

		public void UpdateMemoryUsageColor(double value)
		{
			if (value < 50.0)
			{
                if (eMemoryUsage.Fill != Brushes.Green)
                {
                    eMemoryUsage.Fill = Brushes.Green;
					eMemoryUsage.Stroke = Brushes.DarkGreen;
                }
			}
			else if (value < 75.0)
			{
                if (eMemoryUsage.Fill != Brushes.Yellow)
                {
                    eMemoryUsage.Fill = Brushes.Yellow;
					eMemoryUsage.Stroke = Brushes.Gold;
                }
			}
			else
			{
                if (eMemoryUsage.Fill != Brushes.Red)
                {
                    eMemoryUsage.Fill = Brushes.Red;
					eMemoryUsage.Stroke = Brushes.DarkRed;
                }
			}
		}

        public void UpdateSystemResources(float cpuUsage, decimal memoryOccupied, decimal memoryProject, decimal memoryInstall)
        {
            this.pbCpuUsage.Value = cpuUsage;
            // The tooltip shows the value rounded to two decimals followed by a percent sign.
            this.pbCpuUsage.ToolTip = Math.Round(cpuUsage, 2) + " %";
            this.UpdateCpuUsageColor(cpuUsage);

            // The decimal goes through its string form and is parsed back with the same current
            // culture. For example, 63.456 becomes the double 63.456, with tooltip "63.46 %" and a
            // yellow ellipse. If parsing fails, the bar, tooltip and colour keep their previous
            // state.
            if (double.TryParse(memoryOccupied.ToString(), out double usedmem))
            {
                this.pbMemoryUsage.Value = usedmem;
                this.pbMemoryUsage.ToolTip = Math.Round(usedmem, 2) + " %";
                this.UpdateMemoryUsageColor(usedmem);
            }

            if (double.TryParse(memoryProject.ToString(), out double projectmem))
            {
                this.pbMemoryProject.Value = projectmem;
                this.pbMemoryProject.ToolTip = Math.Round(projectmem, 2) + " %";
                this.UpdateMemoryProjectColor(projectmem);
            }

            if (double.TryParse(memoryInstall.ToString(), out double installmem))
            {
                this.pbMemoryInstall.Value = installmem;
                this.pbMemoryInstall.ToolTip = Math.Round(installmem, 2) + " %";
                this.UpdateMemoryInstallColor(installmem);
            }
        }
    }
}
