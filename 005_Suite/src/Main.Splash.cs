using System;
using System.Windows.Threading;
using Suite.Controls;

namespace Suite
{
    /// <summary>
    /// The splash window shown while a project loads (InitializeProject starts ShowSplash on its own STA thread, the
    /// loading steps move it on with UpdateSplash and StopSplash closes it), written from those calls: the splash runs
    /// its own dispatcher, so every change is handed to it.
    /// </summary>
    public partial class Main
    {
        private void ShowSplash()
        {
            SuiteSplashScreen splash = new SuiteSplashScreen();
            splash.Closed += (sender, e) => splash.Dispatcher.InvokeShutdown();
            spl = splash;
            SplashInit = true;
            IsSplashShown = true;
            splash.Show();
            Dispatcher.Run();
        }

        /// <summary>Moves the bar on by the step (App.IncrementProgressBar; 100 fills it) and shows the description.</summary>
        private void UpdateSplash(int step, string description)
        {
            SuiteSplashScreen splash = spl;
            if (splash == null)
                return;
            splash.Dispatcher.BeginInvoke(new Action(() =>
            {
                splash.ProgressBarIncr = App.IncrementProgressBar(splash.ProgressBarIncr, step);
                splash.LoadDescription = description;
            }));
        }

        /// <summary>The project tree names each document it loads (StudioTreeNode.updateSplashDelegate).</summary>
        private void UpdateSplash(string documentPath, string documentName)
        {
            SuiteSplashScreen splash = spl;
            if (splash == null)
                return;
            splash.Dispatcher.BeginInvoke(new Action(() => splash.LoadDescription = documentName));
        }

        private void StopSplash()
        {
            SuiteSplashScreen splash = spl;
            spl = null;
            SplashInit = false;
            IsSplashShown = false;
            if (splash != null)
                splash.Dispatcher.BeginInvoke(new Action(splash.Close));
        }
    }
}
