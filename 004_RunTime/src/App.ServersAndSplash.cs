/*
 * Starts the background servers and the driver engine, checks whether a port is taken, updates the
 * splash window and enforces the license at startup and on timers. IsPortInUse parses netstat
 * output to find a listener on a port, and for the web port it ends a stale RunTime process
 * instead of reporting it busy. The gRPC and Web API servers each run their Main on a new thread.
 * CheckLicense validates once at startup, while WaitLicenseCallback and CheckLicenseCallback share
 * m_timerLicense and licenseCheckTries to re-check on a timer and shut the application down.
 */
using Kernel.Engine;
using Kernel.Helpers;
using RecipeEngine;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using FunctionLibrary;
using ConfigSuite.ProjectSettings;
using System.Security.Cryptography.X509Certificates;
using ConfigSuite.Internationalization;
using System.Net.Sockets;
using Kernel.License;

namespace RunTime
{
    public partial class App : Application
    {
        private bool IsPortInUse(int port, bool isWeb = false)
        {
            // Any exception, for example netstat failing to start or an address without a ':',
            // ends in the empty catch, and the port is then reported as free.
            try
            {
                using (Process p = new Process())
                {
                    ProcessStartInfo ps = new ProcessStartInfo();
                    ps.Arguments = "-a -n -o";
                    ps.FileName = "netstat.exe";
                    ps.UseShellExecute = false;
                    ps.CreateNoWindow = true;
                    ps.WindowStyle = ProcessWindowStyle.Hidden;
                    ps.RedirectStandardInput = true;
                    ps.RedirectStandardOutput = true;
                    ps.RedirectStandardError = true;

                    p.StartInfo = ps;
                    p.Start();

                    // Standard output is read to the end before standard error, and the combined
                    // text is split on CRLF into one entry per netstat line.
                    string[] res = System.Text.RegularExpressions.Regex.Split(p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd(), "\r\n");

                    for (int i = 0; i < res.Length; ++i)
                    {
                        // Netstat indents its lines, so splitting on whitespace leaves an empty
                        // first field: index 1 holds the protocol and index 2 the local address.
                        // Lines with five or fewer fields, and lines whose sixth field is "0", are
                        // skipped.
                        string[] arrstr = System.Text.RegularExpressions.Regex.Split(res[i], @"\s+");
                        if (arrstr.Length <= 5)
                            continue;

                        if (!arrstr[1].Equals("UDP") && !arrstr[1].Equals("TCP"))
                            continue;

                        if (arrstr[5].Equals("0"))
                            continue;

                        if (port.ToString() == Regex.Replace(arrstr[2], @"\[(.*?)\]", "1.1.1.1").Split(':')[1].Replace(" ", ""))
                        {
                            // Only with isWeb is the last field read as the owning process id. If
                            // that process is named RunTime, it is killed and the port counts as
                            // free.
                            if (isWeb && int.TryParse(arrstr[arrstr.Length - 1], out int procId))
                            {
                                using (Process proc = Process.GetProcessById(procId))
                                {
                                    if (proc.ProcessName.Equals("RunTime"))
                                    {
                                        proc.Kill();
                                        proc.Close();
                                        return false;
                                    }
                                }
                            }

                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        private void GrpcServerThread()
        {
            GrpcService.Program.Main(new string[0]);
        }

        private void StartGrpcServer()
        {
            // Each call creates a new thread, and a new thread is a foreground thread by default.
            new Thread(new ThreadStart(GrpcServerThread)).Start();
        }

        private void StartWebApiServer()
        {
            new Thread(new ThreadStart(WebApiServerThread)).Start();
        }
        private void WebApiServerThread()
        {
            WebAppServerApi.Program.Main(new string[0]);
        }

        /// <summary>
        /// Nothing loads unless the driver config folder holds at least one *.json file. The break
        /// after the first engine added means each call adds at most one engine to _engines.
        /// </summary>
        private void StartDriversEngines()
        {
            string confPath = Paths.DriverConfigPath;

            if (Directory.Exists(confPath))
            {
                string[] files = Directory.GetFiles(confPath, "*.json");

                for (int i = 0; i < files.Length; i++)
                {
                    string name = Path.GetFileNameWithoutExtension(files[i]);
                    // Any driver config starts the one driver engine (029: "DriverEngine.dll" in the
                    // install folder, type "DriverEngine.DriverEngine"), which runs every driver
                    // document; without the dll no driver engine runs.
                    string engineName = "DriverEngine";
                    string path = Paths.AppendInstallPath($"{engineName}.dll");
                    if (File.Exists(path))
                    {
                        Assembly assembly = Assembly.LoadFrom(path);
                        // If the created object does not implement IEngine, the 'as' cast gives
                        // null and nothing is added.
                        var engine = Activator.CreateInstance(assembly.GetType($"{engineName}.{engineName}")) as IEngine;
                        if (engine != null)
                        {
                            _engines.Add(engine);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The update is posted asynchronously to the splash window's own dispatcher. The calling
        /// thread then pauses for 20 ms, but only when a splash window exists.
        /// </summary>
        private void UpdateSplash(double increment, string description)
        {
            if (splashScreen != null)
            {
                splashScreen.Dispatcher.BeginInvoke(
                    () =>
                    {
                        splashScreen.increment = increment;
                        splashScreen.description = description;
                    });
                Thread.Sleep(20);
            }
        }

        private void CloseSplash()
        {
            if (splashScreen != null)
                splashScreen.Dispatcher.BeginInvoke(
                    () => splashScreen.Close());
        }
        /// <summary>
        /// The three LicenseApi calls run before the checks because the checks read LicenseInfo.
        /// The while(true) is only a breakable block that runs once: a failed version check or a
        /// tag count above the licensed count sets error and returns false.
        /// </summary>
        private bool CheckLicense(ref String error)
        {
            Kernel.License.LicenseApi.ReadLicenseActivationCode();
            Kernel.License.LicenseApi.CheckLicenseWaiting();
            Kernel.License.LicenseApi.FillLicenseInformations();


            while (true)
            {
                if (!Kernel.License.LicenseApi.CheckLicenseVersion())
                {
                    error = StringTable.Runtime_license_error_version;
                    break;
                }
                if (Kernel.Tag.TagManager.findNumberOfTags() > Kernel.ProjectInfo.LicenseInfo.NumberOfTags)
                {
                    error = StringTable.Runtime_license_error;
                    break;
                }
                if (Kernel.ProjectInfo.LicenseInfo.LicenseType == "ENG")
                {
                    new Thread(new ThreadStart(KillRuntimeThread)).Start();
                }

                IsRedundancyLicense = Kernel.ProjectInfo.LicenseInfo.LicenseType == "RED";

                return true;
            }

            return false;
        }
        /// <summary>
        /// A Timer due time is an int of milliseconds, about 24.8 days at most. When expiry is
        /// further off, this callback re-arms itself after Int32.MaxValue ms to recompute.
        /// Otherwise CheckLicenseCallback fires at expiry and then every 180000 ms (3 minutes),
        /// with state true.
        /// </summary>
        public void WaitLicenseCallback(object sender)
        {
            m_timerLicense.Dispose();

            DateTime exp = Kernel.License.LicenseApi.ExpirationDate.Value;

            TimeSpan ts = exp.Subtract(System.DateTime.Now);

            if (ts.TotalMilliseconds <= Int32.MaxValue)
            {
                m_timerLicense = new Timer(new TimerCallback(CheckLicenseCallback), true, (int)ts.TotalMilliseconds, 3 * 60 * 1000);
            }
            else
            {
                m_timerLicense = new Timer(new TimerCallback(WaitLicenseCallback), true, Int32.MaxValue, 3 * 60 * 1000);
            }
        }
        /// <summary>
        /// A state of true, as passed by the timers from WaitLicenseCallback, shuts the application
        /// down and disposes the timer before the re-check still runs. A passed re-check resets
        /// licenseCheckTries. A failed one restores the previous status and counts up, so the fifth
        /// failure in a row (tries already 4) shuts the application down.
        /// </summary>
        public void CheckLicenseCallback(object sender)
        {
            Kernel.License.LicenseApi.Status exsist;

            var r = false;
            if (sender != null)
                bool.TryParse(sender.ToString(), out r);

            if (r)
            {
                LicenseShutDown();
                if (m_timerLicense != null)
                {
                    m_timerLicense.Dispose();
                    m_timerLicense = null;
                }
            }

            exsist = Kernel.License.LicenseApi.LicenseStatus;

            Kernel.License.LicenseApi.LicenseStatus = 0;

            Kernel.License.LicenseApi.ResetCache();

            Kernel.License.LicenseApi.CheckLicenseWaiting();

            if (Kernel.License.LicenseApi.CanExecuteQuamelinSmartView() && Kernel.License.LicenseApi.CheckLicenseVersion())
            {
                licenseCheckTries = 0;
                return;
            }

            if (licenseCheckTries >= 4)
            {
                LicenseShutDown();
                return;
            }

            Kernel.License.LicenseApi.LicenseStatus = exsist;
            licenseCheckTries++;
        }
        private void LicenseShutDown()
        {
            // Invoke blocks until the shutdown has run on the application's dispatcher, since
            // these callbacks run on timer threads.
            this.Dispatcher.Invoke(() => Application.Current.Shutdown());
        }

        public void KillRuntimeCallback(object sender)
        {
            KillRuntime(StringTable.Runtime_License_Changed, false, LogLevel.MessageSeverity.CriticalError);
        }
    }
}
