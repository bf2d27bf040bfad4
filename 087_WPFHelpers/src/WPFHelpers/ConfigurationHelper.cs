/*
 * Provides static helpers for a WPF application. One method loads an icon into a given window from
 * an embedded resource. The other checks the temp folder and, when it holds more than 60000 files,
 * asks the user before trying to delete them.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WPFHelpers
{
  public class ConfigurationHelper
  {
    #region Singleton

    private static ConfigurationHelper _instance;

    #endregion Singleton

    #region Helper functions

    /// <summary>
    /// Sets the window icon for the specific project
    /// </summary>
    public static void SetWindowImage(Window oWindow, string project = "Suite")
    {
      // The project argument becomes the assembly name in the pack URI. For example, "Suite"
      // resolves the image inside the Suite assembly's component/images folder.
      oWindow.Icon =
       BitmapFrame.Create(new Uri(string.Format("pack://application:,,,/{0};component/images/adisralogo-only.png",
         project),
         UriKind.RelativeOrAbsolute));
    }

    /// <summary>
    /// Returns true when the temp folder is at or under the limit, or when deletion brought it
    /// there. Returns false if the user declines or too many files remain. isRunTime only chooses
    /// the project name shown in the messages.
    /// </summary>
    public static bool CleanTemps(bool isRunTime)
    {
      string project = "Suite";
      if (isRunTime)
        project = "RunTime";

      string path = System.IO.Path.GetTempPath();
      string[] files = System.IO.Directory.GetFiles(path);
      if (files.Length > 60000)
      {
        if (Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.Temp_RemoveAsk, ConfigSuite.Internationalization.StringTable.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
        {
          string solutions = string.Format(ConfigSuite.Internationalization.StringTable.Temp_AnswerNo, project);
          Dialogs.CustomMessageBox.Show(solutions);
          return false;
        }

        foreach (var file in files)
        {
          // Each delete is tried on its own, and a failure is ignored, so one file that cannot be
          // removed does not stop the rest.
          try
          {
            System.IO.File.Delete(file);
          }
          catch (Exception)
          {
          }
        }

        // Recount after deleting, because ignored failures may still leave the folder over the
        // limit.
        files = System.IO.Directory.GetFiles(path);
        if (files.Length > 60000)
        {
          string msg = string.Format(ConfigSuite.Internationalization.StringTable.Temp_CouldnotRemove, project);
          Dialogs.CustomMessageBox.Show(msg);
          return false;
        }
      }
      return true;
    }

    #endregion Helper functions

    #region Constructors / destructors

    public ConfigurationHelper()
    {
    }

    #endregion Constructors / destructors
  }
}
