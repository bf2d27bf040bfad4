/*
 * Creates a desktop shortcut that starts the installed runtime executable with a project path as
 * its argument. The shortcut icon comes from the project's runtime splash image when one can be
 * found, and falls back to the default install-folder icon otherwise. After the shortcut is saved,
 * one byte of the file is rewritten in place. Every exception is caught and logged, so callers are
 * never told whether the shortcut was created.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using IWshRuntimeLibrary;
using System;
using System.IO;
using System.Drawing;
using ConfigSuite.ProjectSettings;
using File = System.IO.File;

namespace WPFHelpers.Utils
{
    public class FileHelper
    {
        /// <summary>
        /// Any existing shortcut with the same name on the desktop is deleted and rebuilt, so
        /// repeated calls leave one shortcut.
        /// </summary>
        public static void CreateShortcut(string projectPath, string projectName)
        {
            try
            {
                // Stays empty when neither splash image candidate exists, which selects the
                // default icon below.
                String icon = "";
                // For example, projectName "Demo" gives "<Desktop>\Demo.lnk".
                string shortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\" + projectName + ".lnk" ;
                WshShell wsh = new WshShell();
                if (File.Exists(shortcutPath))
                {
                    File.Delete(shortcutPath);
                }
                IWshShortcut shortcut = wsh.CreateShortcut(shortcutPath) as IWshShortcut;
                shortcut.Description = string.Format(StringTable.ShortCut_Description, projectName);
                // set the shortcut properties
                if(File.Exists(ProjectSettingsHandler.RuntimeSplashImage))
                {
                    icon = ProjectSettingsHandler.RuntimeSplashImage;
                }
                else if(File.Exists(Paths.ImagesPath + ProjectSettingsHandler.RuntimeSplashImage))
                {
                    icon = Paths.ImagesPath + ProjectSettingsHandler.RuntimeSplashImage;

                }

                // The "ico" suffix check has no dot, so any path ending in those letters is used
                // as an icon directly.
                if (icon.Length == 0)
                {
                    shortcut.IconLocation = Paths.AppendInstallPath("Quamelin.ico");
                }
                else if (icon.EndsWith("ico"))
                {
                    shortcut.IconLocation = icon;
                }
                else
                {
                    try
                    {
                        // Non-icon images are converted into this fixed install-folder file, which
                        // is overwritten on each call.
                        String iconPath = Paths.AppendInstallPath("Runtime.ico");

                        if (File.Exists(iconPath))
                        {
                            File.Delete(iconPath);
                        }

                        using (var stream = File.OpenWrite(iconPath))
                        {
                            Icon.FromHandle(((Bitmap)Bitmap.FromFile(icon)).GetHicon()).Save(stream);
                        }

                        if (File.Exists(iconPath))
                        {
                            try
                            {
                                // Loading the written file as a Bitmap checks it is readable; if
                                // that throws, the default icon is used instead.
                                using (Bitmap b = new Bitmap(iconPath))
                                {
                                    shortcut.IconLocation = iconPath;
                                }
                            }
                            catch
                            {
                                shortcut.IconLocation = Paths.AppendInstallPath("Quamelin.ico");
                            }
                        }
                        else
                        {
                            shortcut.IconLocation = Paths.AppendInstallPath("Quamelin.ico");
                        }
                    }
                    catch
                    {
                        shortcut.IconLocation = Paths.AppendInstallPath("Quamelin.ico");
                    }

                }

                shortcut.TargetPath = Paths.AppendInstallPath("RunTime.exe");
                // Quoting keeps a path with spaces as one argument, e.g. C:\My Proj becomes "C:\My
                // Proj".
                shortcut.Arguments = "\"" + projectPath + "\"";
                shortcut.Save();
                // Must run after Save, because it patches the file that Save wrote. Opening
                // without truncation changes only the single byte at offset 21.
                FileStream fs = new FileStream(shortcutPath, FileMode.Open, FileAccess.ReadWrite);
                try
                {
                    fs.Seek(21, SeekOrigin.Begin);
                    fs.WriteByte(34);
                }
                finally
                {
                    if (fs != null)
                        fs.Dispose();
                }
            }
            catch (Exception e)
            {
                // Failures are only logged and never rethrown.
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
            }
        }
    }
}
