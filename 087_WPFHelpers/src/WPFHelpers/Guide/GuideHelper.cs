/*
 * Opens a help file in the Windows hh.exe viewer at a topic page chosen from an optional IGuide
 * selection, then moves the viewer over the application's main window. OpenGuide returns without
 * doing anything when the Windows folder, hh.exe or the help file is missing. GetWindowsFolder
 * finds that folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Diagnostics;
using System.Security;
using System.Globalization;
using Kernel.Helpers;
using WPFHelpers.Utils;
using System.Drawing;

namespace WPFHelpers.Guide
{
    public class GuideHelper
    {
        public static void OpenGuide(object selected)
        {
            string systemRoot;
            string hhExe;
            string helperfilename;
            string helppath;
            Window mainwin;
            IGuide helpitem;

            systemRoot = GetWindowsFolder();
            if (String.IsNullOrEmpty(systemRoot))
                return;


            hhExe = Path.Combine(systemRoot, @"hh.exe");            
            if (!File.Exists(hhExe))
                return;

            helppath = Paths.HelperPath;
            if (!File.Exists(helppath))
                return;
            
            // A null or non-IGuide selection, or the placeholder object, opens the default page.
            // An index without a dot gets .htm appended, so "Topic-2" becomes "Topic-2.htm" and
            // then "Topic2.htm" once the dashes are removed.
            helpitem = selected as IGuide;
            if (helpitem == null)
                helperfilename = "HelpSmartView1.htm";           
            else if (helpitem.ToString() == "Editors.DummyObject")
                helperfilename = "HelpSmartView1.htm";
            else
                helperfilename = helpitem.getIndex() + ((helpitem.getIndex().Contains(".")) ? "" : ".htm");
            helperfilename = helperfilename.Replace("-", "");

            mainwin = Application.Current.MainWindow;

            // The main window's bounds are read before launch and inset by 20 and 50: a window at
            // (100,100) sized 800x600 gives (120,150,780,550).
            Rectangle winsizerect = new Rectangle((int)mainwin.Left + 20, (int)mainwin.Top + 50, ((int)mainwin.ActualWidth) - 20, ((int)mainwin.ActualHeight) - 50);
            ProcessStartInfo processstart = new ProcessStartInfo(hhExe);
            processstart.WindowStyle = ProcessWindowStyle.Minimized;
            if (!String.IsNullOrWhiteSpace(helperfilename))
                processstart.Arguments = string.Format(CultureInfo.InvariantCulture, "{0}::/{1}",
                    helppath, helperfilename);
            
            Process process = Process.Start(processstart);
            // Waiting for input idle gives the viewer time to create its main window, so its
            // handle can be moved.
            process.WaitForInputIdle();

            HelpWindowUtils.MoveWindowEx(winsizerect, process.MainWindowHandle);

        }

        public static string GetWindowsFolder()
        {
            string windowsFolder = "";

            try
            {
                windowsFolder = Environment.GetEnvironmentVariable("windir");
            }
            catch (SecurityException)
            {
                // If reading windir is denied, the system folder's parent is used, for example
                // C:\Windows\System32 becomes C:\Windows.
                windowsFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                int lastSeparatorIndex = windowsFolder.LastIndexOf('\\');
                if (lastSeparatorIndex > -1)
                {
                    windowsFolder = windowsFolder.Substring(0, lastSeparatorIndex);
                }
            }

            return windowsFolder;
        }

        public GuideHelper() {
        }
    }
}
