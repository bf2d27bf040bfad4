/*
 * Builds the WinForms context-menu pieces for the viewer window: a resolution submenu whose
 * entries carry their target size in Tag, and nested menu entries for screen paths.
 * BuildResolutionMenu decides from the project settings which entries appear and which one is
 * checked. It records the checked entry in checkedResolutionItem and the auto-scaling entry in
 * autoScalingItem, and wires each sized or auto entry to OnResolutionItemClick. That handler
 * relies on those two fields to move the check mark and writes the chosen size to the auxiliary
 * scaling modifier settings, so the menu must be built before any click is handled.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Drawing;
using System.Windows.Forms;

namespace Viewer
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the submenu with the check mark on the entry matching the current settings; the
        /// click handler reads the two fields set here, so they must stay in step with the built
        /// menu.
        /// </summary>
        private ToolStripMenuItem BuildResolutionMenu()
        {   /* create the resolution menu */
            ToolStripMenuItem resolutionMenu;

            resolutionMenu = new ToolStripMenuItem(StringTable.Runtime_ContextMenu_ResolutionModifier
            )
            { Enabled = true, };

            /* sub items (predefined resolutions or auto sizing screen options) */
            var items = new List<ToolStripItem>();

            #region  Screen Scaling Modification (or AutoScreenScaling)
            // Auto scaling means the modifier is on with both dimensions set to -1; any other pair
            // means a fixed scaling size.
            bool autoScaling = ProjectSettingsHandler.UsingScalingModifier &&
                               ProjectSettingsHandler.ScalingModifierWidth  == -1d &&
                               ProjectSettingsHandler.ScalingModifierHeight == -1d;

            var autoScalingMenuItem =
            new ToolStripMenuItem(StringTable.Main_AutoScreenScaling)
            {
                Checked = autoScaling,
            };

            autoScalingMenuItem.Click += OnResolutionItemClick;
            #endregion

            #region Screen Resolution options

            /* project resolution */
            var projectResolutionItem = new ToolStripMenuItem($"{ProjectSettingsHandler.ResolutionWidth} x {ProjectSettingsHandler.ResolutionHeight}")
            {
                Checked = !autoScaling && !ProjectSettingsHandler.UsingScalingModifier,
            };

            System.Windows.Size projectResolution =
            new System.Windows.Size(ProjectSettingsHandler.ResolutionWidth,
                                    ProjectSettingsHandler.ResolutionHeight);

            projectResolutionItem.Click += OnResolutionItemClick;

            projectResolutionItem.Tag = projectResolution;

            /* current scaling resolution */
            var scalingWidth = ResolveScalingWidth();

            // The label and the Tag both come from the scaling resolvers, so the text shown
            // matches the size stored in Tag.
            var scalingItem = new ToolStripMenuItem($"{scalingWidth} x {ResolveScalingHeight()}")
            {
                Checked = !autoScaling && ProjectSettingsHandler.UsingScalingModifier,
            };

            System.Windows.Size scalingResolution =
            new System.Windows.Size(ResolveScalingWidth(), ResolveScalingHeight());

            scalingItem.Click += OnResolutionItemClick;

            scalingItem.Tag = scalingResolution;

            // The auto entry is listed, and stored in autoScalingItem, only when auto scaling is
            // active, so it is checked whenever it appears.
            if (autoScaling)
            {
                autoScalingItem = autoScalingMenuItem;

                items.Add(autoScalingMenuItem);
            }

            /* the project resolution is offered when the scaling modifier is off or it differs from the scaling resolution */
            if (!ProjectSettingsHandler.UsingScalingModifier ||
                (projectResolution.Width  != scalingResolution.Width ||
                 projectResolution.Height != scalingResolution.Height))
            {
                // Example: with a project size of 1920 x 1080 and the modifier on at 1920 x 1080,
                // this entry is skipped so the same size is not listed twice; with the modifier at
                // 1280 x 720, both entries appear.
                items.Add(projectResolutionItem);
            }

            // The scaling entry is added unconditionally, and it is the checked one whenever the
            // modifier is on without auto scaling.
            items.Add(scalingItem);

            /* separator between the current options and the predefined window sizes */
            items.Add(new ToolStripSeparator());

            foreach (System.Windows.Size size in WindowSizeEntries)
            {
                // Size equality compares Width and Height, so predefined sizes already shown above
                // the separator are left out.
                if (size == projectResolution || size == scalingResolution)
                    continue;

                var sizeItem = new ToolStripMenuItem($"{size.Width} x {size.Height}")
                {
                    Tag = size,
                };

                sizeItem.Click += OnResolutionItemClick;

                items.Add(sizeItem);
            }
            #endregion

            /* only add the resolution options when they are available */
            if (items.Count > 0)
            {
                // The checked flags of the auto, project and scaling entries exclude each other,
                // so at most one checked entry is found and recorded here.
                foreach (var item in items)
                {
                    if (item is ToolStripMenuItem menuItem && menuItem.Checked)
                        checkedResolutionItem = menuItem;

                    resolutionMenu.DropDownItems.Add(item);
                }

                return resolutionMenu;
            }

            return null;
        }

        /// <summary>
        /// Handles clicks from every resolution entry and moves the single check mark to the
        /// clicked one.
        /// </summary>
        private void OnResolutionItemClick
            (object  sender, 
             EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;

            if (item is null)
                return;

            // Selecting the checked entry again clears the auxiliary width and height to 0, the
            // same values the untagged auto entry stores below, and moves the check to the auto
            // entry. When no auto entry was built, nothing is left checked.
            if (item == checkedResolutionItem)
            {   /* clicking the checked option again falls back to auto scaling */
                item.Checked = false;

                ProjectSettingsHandler
                        .AuxScalingModifierHeight
                        = 0d;

                ProjectSettingsHandler
                        .AuxScalingModifierWidth
                        = 0d;

                if (autoScalingItem is null)
                    return;

                autoScalingItem.Checked = true;

                checkedResolutionItem = autoScalingItem;

                return;
            }

            // Tagged entries carry their Size; the auto entry has no Tag and takes the else
            // branch.
            if (item.Tag is System.Windows.Size s)
            {   /* store the size the user wants to go for */
                ProjectSettingsHandler.AuxScalingModifierHeight = s.Height;

                ProjectSettingsHandler.AuxScalingModifierWidth = s.Width;
            }
            else
            {
                ProjectSettingsHandler
                        .AuxScalingModifierHeight
                        = 0d;

                ProjectSettingsHandler
                        .AuxScalingModifierWidth
                        = 0d;
            }

            // The previous entry is unchecked first so that only the clicked one keeps the mark.
            if (checkedResolutionItem is not null)
                checkedResolutionItem.Checked = false;

            item.Checked = true;

            checkedResolutionItem = item;
        }

        /// <summary>
        /// Adds one path to the menu tree under parent. A fresh MenuItemContext per call holds this
        /// window and the path for its click handler. path must not be null, since Contains is
        /// called on it.
        /// </summary>
        private void AddPathMenuItems(ToolStripMenuItem parent
                                    , string path)
        {
            var context = new MenuItemContext();

            context.Owner = this;

            context.Path = path;

            if (context.Path.Contains('\\'))
            {
                // Example: "Menus\Options" yields the folder "Menus" and the leaf "Options"; each
                // folder part descends one level because parent is reassigned to that folder.
                var parts = context.Path.Split('\\');

                for (int index = 0; index < parts.Length; index++)
                {
                    if (index == parts.Length - 1)
                    {   /* the last part is the screen itself */
                        // Leaves of nested paths use OnPathItemClick and are never bolded; only
                        // single-part paths get the startup screen check.
                        var screenItem = new ToolStripMenuItem(parts[index]);

                        screenItem.Click += context.OnPathItemClick;

                        parent.DropDownItems.Add(screenItem);

                        continue;
                    }

                    /* reuse an existing folder item or create it */
                    ToolStripMenuItem folderItem = FindDropDownItem(parent, parts[index]);

                    if (folderItem is null)
                    {
                        folderItem = new ToolStripMenuItem(parts[index]);

                        parent.DropDownItems.Add(folderItem);
                    }

                    parent = folderItem;
                }

                return;
            }

            var item = new ToolStripMenuItem(context.Path);

            item.Click += context.OnScreenItemClick;

            // Both sides are compared after ToUpper, so a path "Main" matches a startup screen of
            // "MAIN" and is shown in bold.
            if (string.Equals(context.Path.ToUpper(),
                ProjectSettingsHandler.StartupScreen is not null ?
                ProjectSettingsHandler.StartupScreen.ToUpper() : ""))
            {
                item.Font =
                    new Font(item.Font,
                        System.Drawing.FontStyle.Bold);
            }

            parent.DropDownItems.Add(item);
        }
    }
}
