/*
 * Builds the tray icon's context menu and works out the scaling size. RebuildGraphicsMenu fills a
 * graphics submenu from the "*.gra" files under the graphics path when connected, then hands it to
 * BuildTrayMenu. BuildTrayMenu disposes the items it made last time and builds a new
 * ContextMenuStrip from status, open-viewer, graphics, resolution, language and close entries. The
 * menuItems field is the state shared between calls.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Viewer
{
    public partial class MainWindow : Window
    {
        private void BuildTrayMenu(System.Windows.Forms.ToolStripMenuItem graphicsItem, bool connected = false)
        {
            // Items from the previous build, including the graphics item passed in last time, are
            // disposed here, so each call needs a newly created graphicsItem.
            if (menuItems != null)
            {
                foreach (System.Windows.Forms.ToolStripItem oldItem in menuItems)
                {
                    oldItem.Dispose();
                }
                menuItems.Clear();
                menuItems = null;
            }
            menuItems = new List<System.Windows.Forms.ToolStripItem>();
            // The first entry shows the connection state, with the IP address and port filled in
            // when connected.
            menuItems.Add(new System.Windows.Forms.ToolStripMenuItem(connected ? string.Format(StringTable.Viewer_Connected, IPAddress, Port) : StringTable.Viewer_Disconnected));
            menuItems.Add(new System.Windows.Forms.ToolStripSeparator());
            if (!isViewerOpen)
            {
                System.Windows.Forms.ToolStripMenuItem openItem = new System.Windows.Forms.ToolStripMenuItem(StringTable.Runtime_ContextMenu_OpenViewer);
                openItem.Click += OnOpenViewerClick;
                menuItems.Add(openItem);
            }
            if (graphicsItem != null)
            {
                // The graphics submenu is always listed but can only be opened when screens may be
                // shown in the tray.
                graphicsItem.Enabled = ProjectSettingsHandler.ShowScreensInTrayIcon;
                menuItems.Add(graphicsItem);
                if (ProjectSettingsHandler.ShowScreensInTrayIcon)
                {
                    // Either builder may return null, and then its submenu is left out.
                    System.Windows.Forms.ToolStripMenuItem resolutionItem = BuildResolutionMenu();
                    if (resolutionItem != null)
                    {
                        menuItems.Add(resolutionItem);
                    }
                }
                if (ProjectSettingsHandler.ShowLanguagesInTrayIcon)
                {
                    System.Windows.Forms.ToolStripMenuItem languageItem = BuildLanguageMenu();
                    if (languageItem != null)
                    {
                        menuItems.Add(languageItem);
                    }
                }
            }
            else
            {
                // With no graphics item, for example when disconnected, a disabled label takes its
                // place.
                List<System.Windows.Forms.ToolStripItem> items = menuItems;
                System.Windows.Forms.ToolStripMenuItem labelItem = new System.Windows.Forms.ToolStripMenuItem(StringTable.Main_Graphics_Label);
                labelItem.Enabled = false;
                items.Add(labelItem);
            }
            menuItems.Add(new System.Windows.Forms.ToolStripSeparator());
            System.Windows.Forms.ToolStripMenuItem closeItem = new System.Windows.Forms.ToolStripMenuItem(StringTable.Runtime_Close);
            // The close handler awaits the shutdown, so it runs asynchronously after the click
            // returns.
            closeItem.Click += async delegate
            {
                await ShutdownAsync();
            };
            menuItems.Add(closeItem);
            System.Windows.Forms.ContextMenuStrip contextMenu = new System.Windows.Forms.ContextMenuStrip();
            contextMenu.Items.AddRange(menuItems.ToArray());
            trayIcon.ContextMenuStrip = contextMenu;
        }

        private void RebuildGraphicsMenu(bool connected)
        {
            System.Windows.Forms.ToolStripMenuItem graphicsItem = null;
            // Files are only collected while connected and when a project setting is loaded;
            // otherwise a null item is passed on.
            if (connected && ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                graphicsItem = new System.Windows.Forms.ToolStripMenuItem(StringTable.Main_Graphics_Label);
                bool showScreens = ProjectSettingsHandler.ShowScreensInTrayIcon;
                List<string> graphicsFiles = new List<string>();
                // Graphics files are searched in the graphics path and its subfolders.
                Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, graphicsFiles, "*.gra", "");
                foreach (string graphicsFile in graphicsFiles)
                {
                    if (showScreens)
                    {
                        AddPathMenuItems(graphicsItem, graphicsFile);
                    }
                }
            }
            BuildTrayMenu(graphicsItem, connected);
        }

        private static double ResolveScalingWidth()
        {
            // A value of -1.0 means use the screen itself: with -1.0 and a primary screen width of
            // 1920, the result is 1920.
            return (ProjectSettingsHandler.ScalingModifierWidth == -1.0) ? Math.Round(SystemParameters.PrimaryScreenWidth) : ProjectSettingsHandler.ScalingModifierWidth;
        }

        private static double ResolveScalingHeight()
        {
            // Same rule for height: -1.0 falls back to the rounded primary screen height.
            return (ProjectSettingsHandler.ScalingModifierHeight == -1.0) ? Math.Round(SystemParameters.PrimaryScreenHeight) : ProjectSettingsHandler.ScalingModifierHeight;
        }
    }
}
