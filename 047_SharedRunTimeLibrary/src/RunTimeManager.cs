/*
 * Enforces the licence at run time and ends the process when it fails. CheckLicenseCallback is
 * called repeatedly and re-checks the licence, keeping its retry count in licenseCheckTries
 * between calls. It tolerates a few failures in a row, then runs CheckLicense on the UI
 * dispatcher. KillRuntime, reached directly or after a two-hour countdown, logs, runs
 * Application_Exit and exits. A garbage-collection timer callback, a crash dialog and an
 * unhandled-exception logger complete the file.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using EventsEngine;
using Kernel;
using Kernel.Helpers;
using Kernel.License;
using Kernel.Messages;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using WPFHelpers;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        public void CheckLicenseCallback(object sender)
        {
            bool firstTrial = false;
            Kernel.License.LicenseApi.Status savedLicenseStatus;

            // sender is parsed from its ToString text, so the string "True" (any case) marks a
            // first trial; null or unparsable input leaves it false.
            if (sender != null)
                Boolean.TryParse(sender.ToString(), out firstTrial);

            // On a first trial the periodic timer is stopped, yet the check below still runs once.
            if (firstTrial)
            {
                LicenseShutDown();
                if (m_timerLicense != null)
                {
                    m_timerLicense.Dispose();
                    m_timerLicense = null;
                }
            }

            // The status is saved so a failed check can put it back and count a retry instead of
            // keeping the reset value.
            savedLicenseStatus = LicenseApi.LicenseStatus;
            LicenseApi.LicenseStatus = LicenseApi.Status.OK; //per fare in modo che quando riparsa, ci ritorni dentro
            LicenseApi.ResetCache();

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                LicenseControl.LicenseManager.CheckLicenseWaiting();
            }
            else
            {
                LicenseApi.CheckLicenseWaiting();
            }

            if (!LicenseApi.CanExecuteQuamelinSmartView())
            {
                // Counter trace: failures move it 0→1→2→3→4, so the fifth failure in a row shuts
                // down; any success resets it to 0.
                if (licenseCheckTries >= 4)
                    LicenseShutDown();
                else
                {
                    LicenseApi.LicenseStatus = savedLicenseStatus;
                    licenseCheckTries++;
                }
            }
            else
            {
                if (!LicenseApi.CheckLicenseVersion())
                {
                    if (licenseCheckTries >= 4)
                        LicenseShutDown();
                    else
                    {
                        LicenseApi.LicenseStatus = savedLicenseStatus;
                        licenseCheckTries++;
                    }
                }
                else
                    licenseCheckTries = 0;
            }
        }

        private void LicenseShutDown()
        {
            // Invoke is synchronous, so this caller waits until CheckLicense finishes on the UI
            // thread.
            System.Windows.Application.Current.Dispatcher.Invoke(CheckLicense);
        }

        public void KillRuntimeCallback(object sender)
        {
            KillRuntime(StringTable.Runtime_License_Changed, false, LogLevel.MessageSeverity.Critical);
        }

        private void KillRuntimeAfter2hoursThread()
        {
            // With 120 minutes, the warning is logged, the thread sleeps 119 minutes, warns again,
            // then sleeps the final minute. It blocks its thread for the whole two hours.
            int displayMinutes = 2 * 60;
            RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.License, string.Format(StringTable.LicenseEngineeringOrFirstTrial_Runtime_Warning, displayMinutes));
            Thread.Sleep((displayMinutes - 1) * 60 * 1000);
            RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.License, StringTable.LicenseEngineeringOrFirstTrial_Runtime_OneMinute);
            Thread.Sleep(60 * 1000);
            KillRuntime(string.Format(StringTable.LicenseEngineeringOrFirstTrial_Runtime_Shutdown, displayMinutes), false, LogLevel.MessageSeverity.Error);
        }

        private void KillRuntime(string message, bool closeSplash, LogLevel.MessageSeverity severity = LogLevel.MessageSeverity.Error)
        {
            if (closeSplash)
                CloseSplash();
            Thread.Sleep(500);
            if (!string.IsNullOrEmpty(message))
                RuntimeLogger.Log(severity, RuntimeSource.License, message);
            // The 500 ms pauses surround logging and Application_Exit, and Environment.Exit(0)
            // ends the process with code 0 even after errors.
            Application_Exit();
            Thread.Sleep(500);
            Environment.Exit(0);
        }

        private void GarbageCollectorTimer(object param)
        {
            GC.Collect();
        }

        private void AppCrashWindowExecute(MessageData msg)
        {
            new AppCrashWindow(msg, AppCrashWindow.CrashAppName.SharedCore).ShowDialog();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Thrown objects that are not Exception are not logged.
            if (e.ExceptionObject is Exception)
                RuntimeLogger.Log(LogLevel.MessageSeverity.Critical, RuntimeSource.License, (Exception)e.ExceptionObject);
        }
    }
}
