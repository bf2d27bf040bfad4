/*
 * Shows a window with gauges for CPU, overall memory, project memory and install memory. Callers
 * push new readings into UpdateSystemResources, which sets each progress bar's value and
 * percentage tooltip and recolours a matching ellipse by threshold. The four colour methods share
 * one pattern: green, then yellow, then red as the value rises, changing brushes only when the
 * fill differs. On close, the window removes UpdateSystemResources from the Main window's
 * resource-change handlers so that closed dialogs are no longer called.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Kernel.Helpers;
using ConfigSuite.Internationalization;

namespace Suite.Dialogs
{
    /// <summary>
    /// Lógica de interacción para ResourcesMonitor.xaml
    /// </summary>
    public partial class ResourcesMonitor : Window
    {

        /// <summary>
        /// InitializeComponent must run before the named controls are touched, because they are
        /// unset until the XAML loads. The install label text comes from a localized format string
        /// filled with the version text, and the two tooltips show the install and project paths.
        /// </summary>
        public ResourcesMonitor()
        {

            //Set Version
            string Version = "QUAMELIN SmartView";

            //Init
            InitializeComponent();

            //Update
            lMemoryInstall.Content = string.Format(StringTable.System_MemoryUsageInstall, Version);
            lMemoryInstall.ToolTip = Paths.InstallPath;
            lMemoryProject.ToolTip = Paths.ProjectPath;

        }

        /// <summary>
        /// When the owner (else the application's main window) is a Main, this removes the update
        /// handler from it before the base close runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {

            //Check
            if ((this.Owner ?? Application.Current?.MainWindow) is Suite.Main form)
                form.UnregisterSystemResourcesChanged(UpdateSystemResources);

            //Base
            base.OnClosed(e);

        }

        /// <summary>
        /// CPU uses lower thresholds than memory: below 25 is green, 25 up to but not including 50
        /// is yellow, and 50 or more is red. For example, 24.9 gives green and 25 gives yellow. The
        /// inequality test compares brush references against the shared Brushes instances, so
        /// repeated readings in the same band assign nothing.
        /// </summary>
        public void UpdateCpuUsageColor(float value)
        {

            //Check
            if (value < 25)
            {

                //Check
                if (eCpuUsage.Fill != Brushes.Green)
                {

                    //Change
                    eCpuUsage.Fill = Brushes.Green;
                    // Stroke only changes together with Fill, so the outline always matches the
                    // fill's band.
                    eCpuUsage.Stroke = Brushes.DarkGreen;

                }

            }
            else if (value < 50)
            {

                //Check
                if (eCpuUsage.Fill != Brushes.Yellow)
                {

                    //Change
                    eCpuUsage.Fill = Brushes.Yellow;
                    eCpuUsage.Stroke = Brushes.Gold;

                }

            }
            else
            {

                //Check
                if (eCpuUsage.Fill != Brushes.Red)
                {

                    //Change
                    eCpuUsage.Fill = Brushes.Red;
                    eCpuUsage.Stroke = Brushes.DarkRed;

                }

            }

        }

        /// <summary>
        /// Memory bands are below 50 green, 50 up to but not including 75 yellow, and 75 or more
        /// red. For example, 74.99 gives yellow and 75 gives red. NaN fails both comparisons and
        /// ends up red.
        /// </summary>
        public void UpdateMemoryProjectColor(double value)
        {

            //Check
            if (value < 50)
            {

                //Check
                if (eMemoryProject.Fill != Brushes.Green)
                {

                    //Change
                    eMemoryProject.Fill = Brushes.Green;
                    eMemoryProject.Stroke = Brushes.DarkGreen;

                }

            }
            else if (value < 75)
            {

                //Check
                if (eMemoryProject.Fill != Brushes.Yellow)
                {

                    //Change
                    eMemoryProject.Fill = Brushes.Yellow;
                    eMemoryProject.Stroke = Brushes.Gold;

                }

            }
            else
            {

                //Check
                if (eMemoryProject.Fill != Brushes.Red)
                {

                    //Change
                    eMemoryProject.Fill = Brushes.Red;
                    eMemoryProject.Stroke = Brushes.DarkRed;

                }

            }

        }

        /// <summary>
        /// Same 50/75 bands as the other memory gauges, applied to the install ellipse.
        /// </summary>
        public void UpdateMemoryInstallColor(double value)
        {

            //Check
            if (value < 50)
            {

                //Check
                if (eMemoryInstall.Fill != Brushes.Green)
                {

                    //Change
                    eMemoryInstall.Fill = Brushes.Green;
                    eMemoryInstall.Stroke = Brushes.DarkGreen;

                }

            }
            else if (value < 75)
            {

                //Check
                if (eMemoryInstall.Fill != Brushes.Yellow)
                {

                    //Change
                    eMemoryInstall.Fill = Brushes.Yellow;
                    eMemoryInstall.Stroke = Brushes.Gold;

                }

            }
            else
            {

                //Check
                if (eMemoryInstall.Fill != Brushes.Red)
                {

                    //Change
                    eMemoryInstall.Fill = Brushes.Red;
                    eMemoryInstall.Stroke = Brushes.DarkRed;

                }

            }

        }

        /// <summary>
        /// Same 50/75 bands, applied to the overall memory ellipse.
        /// </summary>
        public void UpdateMemoryUsageColor(double value)
        {

            //Check
            if (value < 50)
            {

                //Check
                if (eMemoryUsage.Fill != Brushes.Green)
                {

                    //Change
                    eMemoryUsage.Fill = Brushes.Green;
                    eMemoryUsage.Stroke = Brushes.DarkGreen;

                }

            }
            else if (value < 75)
            {

                //Check
                if (eMemoryUsage.Fill != Brushes.Yellow)
                {

                    //Change
                    eMemoryUsage.Fill = Brushes.Yellow;
                    eMemoryUsage.Stroke = Brushes.Gold;

                }

            }
            else
            {

                //Check
                if (eMemoryUsage.Fill != Brushes.Red)
                {

                    //Change
                    eMemoryUsage.Fill = Brushes.Red;
                    eMemoryUsage.Stroke = Brushes.DarkRed;

                }

            }

        }

        /// <summary>
        /// This is the handler that OnClosed unregisters from Main. Each decimal is turned into a
        /// double by formatting and reparsing it; both steps use the current culture, so a normal
        /// value round-trips. If a parse fails, that gauge keeps its previous value, colour and
        /// tooltip.
        /// </summary>
        public void UpdateSystemResources(float cpuUsage, decimal memoryOccupied, decimal memoryProject, decimal memoryInstall)
        {

            //Update CPU usage
            pbCpuUsage.Value = cpuUsage;
            // The CPU value is already a float, so it needs no parse and is always applied.
            UpdateCpuUsageColor(cpuUsage);

            //Update memory usage
            if (double.TryParse(memoryOccupied.ToString(), out double dMemoryOccupied))
            {

                //Update UI
                pbMemoryUsage.Value = dMemoryOccupied;
                // The colour is derived from the same parsed value as the bar, so the two cannot
                // disagree.
                UpdateMemoryUsageColor(dMemoryOccupied);

                //Set Tooltips
                pbMemoryUsage.ToolTip = Math.Round(dMemoryOccupied, 2).ToString() + " %";

            }

            //Set Tooltips
            pbCpuUsage.ToolTip = Math.Round((double)cpuUsage, 2).ToString() + " %";

            //Update project memory usage
            if (double.TryParse(memoryProject.ToString(), out double dMemoryProject))
            {

                //Update UI
                pbMemoryProject.Value = dMemoryProject;
                // Tooltips round to two decimals, so 37.456 shows as "37.46 %".
                UpdateMemoryProjectColor(dMemoryProject);

                //Set Tooltips
                pbMemoryProject.ToolTip = Math.Round(dMemoryProject, 2).ToString() + " %";

            }

            //Update install memory usage
            if (double.TryParse(memoryInstall.ToString(), out double dMemoryInstall))
            {

                //Update UI
                pbMemoryInstall.Value = dMemoryInstall;
                // Install memory follows the same parse, bar, colour and tooltip order as the
                // other memory gauges.
                UpdateMemoryInstallColor(dMemoryInstall);

                //Set Tooltips
                pbMemoryInstall.ToolTip = Math.Round(dMemoryInstall, 2).ToString() + " %";

            }

        }

    }

}
