using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Graphics;
using System.IO;

namespace Suite.Controls
{
    public partial class StudioTreeNode : TreeViewItem, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
#if false // repeat of StudioTreeNode.Core.cs
        public bool IsDriversSubFolder
        {
            get
            {
                if (IsFolder)
                {
                    if (driverNames == null)
                    {
                        driverNames = new List<string>
                        {
                            "OPC DA Client",
                            "OPC UA Client",
                            "Database"
                        };

                        // Built on first read and reused on later reads. Each driver JSON file
                        // adds its file name without extension to the three built-in names.
                        foreach (var driverPath in JsonHelper.GetAllDriversJson())
                            driverNames.Add(System.IO.Path.GetFileNameWithoutExtension(driverPath));
                    }

                    // This matches on the node name, not the path, so any folder with one of these
                    // names counts wherever it sits.
                    if (driverNames.Contains(NodeName))
                        return true;
                }
                return false;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsDriveViewFolder
        {
            get
            {
                if (IsFolder)
                {
                    // This is an exact, case-sensitive path match. It only works if ProjectPath
                    // ends with a separator.
                    if (Path == Paths.ProjectPath + "Driver\\OPC DA Client" ||
                        Path == Paths.ProjectPath + "Driver\\OPC UA Client" ||
                        Path == Paths.ProjectPath + "Driver\\Database" ||
                        Path == Paths.ProjectPath + "Driver\\OPC HDA Client" ||
                        Path == Paths.ProjectPath + "Driver\\PI")
                    {
                        return true;
                    }
                }
                return false;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsDriveViewDoc
        {
            get
            {
                if (!IsFolder)
                {
                    // The trailing backslash means only files inside these folders match, at any
                    // depth. The folder itself and a sibling such as "PI2" do not.
                    if (Path.Contains(Paths.ProjectPath + "Driver\\OPC DA Client\\") ||
                        Path.Contains(Paths.ProjectPath + "Driver\\OPC UA Client\\") ||
                        Path.Contains(Paths.ProjectPath + "Driver\\OPC HDA Client\\") ||
                        Path.Contains(Paths.ProjectPath + "Driver\\Database\\") ||
                        Path.Contains(Paths.ProjectPath + "Driver\\PI\\"))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
#endif

        #region events

#if false // another version of the delegates of StudioTreeNode.Delegates.cs
        public delegate void CheckOpenGraphicsBeforeRename();
#endif

        /// <summary>
        /// These events are static, so a handler outlives any single node until it is removed.
        /// </summary>
        public static event CheckOpenGraphicsBeforeRename CheckOpenGraphicsBeforeRenameEvent
        {
            add { checkOpenGraphicsBeforeRename += value; }
            remove { checkOpenGraphicsBeforeRename -= value; }
        }

#if false // another version of the delegates of StudioTreeNode.Delegates.cs
        public delegate void RenameTitleView(string oldName, string newName, bool renameFromDBManager, bool renameFromRapidCoder, string oldFilePath = null);
#endif

        public static event RenameTitleView RenameTitleViewEvent
        {
            add { renameTitleView += value; }
            remove { renameTitleView -= value; }
        }

#if false // another version of the delegates of StudioTreeNode.Delegates.cs
        public delegate void TurnName(string name);
#endif

        /// <summary>
        /// This event feeds nodeRenamedCallback, not a field named after the event.
        /// </summary>
        public static event TurnName TurnNameEvent
        {
            add { nodeRenamedCallback += value; }
            remove { nodeRenamedCallback -= value; }
        }

#if false // another version of the delegates of StudioTreeNode.Delegates.cs
        public delegate void UpdateSplash();
#endif

        public static event UpdateSplash updateSplashDelegate
        {
            add { updateSplash += value; }
            remove { updateSplash -= value; }
        }

#if false // another version of the delegates of StudioTreeNode.Delegates.cs
        public delegate void UpdateGraphicsControls(bool ShowRibbonForm);
#endif

        public static event UpdateGraphicsControls UpdateGraphicsControlsEvent
        {
            add { updateGraphicsControls += value; }
            remove { updateGraphicsControls -= value; }
        }

        #endregion

        private bool HasUserObject()
        {
            // This returns false when editor is null or not a GEditor.
            if (editor is GEditor g)
                return g.IsUserObject;

            return false;
        }
    }
}
