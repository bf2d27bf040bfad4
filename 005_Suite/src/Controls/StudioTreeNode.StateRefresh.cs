using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ConfigSuite.Configuration;
using Editors;
using Kernel.Helpers;
using RuleBasedSystemEditor;
using WPFHelpers;
using WPFHelpers.Controls;

namespace Suite.Controls
{
    public partial class StudioTreeNode : TreeViewItem, INotifyPropertyChanged, IDataErrorInfo
    {
#if false // repeat of StudioTreeNode.Core.cs
        /// <summary>
        /// The editor must be non-null because its icon is read at once. A document node with its
        /// own icon keeps it. Any other non-RBS node gets the folder icon.
        /// </summary>
        public StudioTreeNode(string name, IEditor editor, bool isEditor)
        {
            nodeLabel = "";
            this.editor = editor;
            m_name = name;
            icon = editor.EditorIcon;
            isDocumentNode = isEditor;
            isClosed = true;
            if (isDocumentNode && icon != null)
            {
                return;
            }
            var rbEditor = this.editor as RBSEditor;
            if (rbEditor == null)
            {
                icon = Res.LoadBmpPackedImage("/Icons/Folder.ico", null);
                return;
            }
            icon = Res.LoadBmpPackedImage("/images/RbsIconBlue.png", "RuleBasedSystemEditor");
            if (!isEditor)
            {
                // Looks for <RuleBasedSystemPath>/name/name.rbs. For example, "Pump" gives
                // <RuleBasedSystemPath>/Pump/Pump.rbs.
                var path2 = System.IO.Path.Combine(System.IO.Path.Combine(Paths.RuleBasedSystemPath, name), name + ".rbs");
                if (File.Exists(path2))
                {
                    // A document that is not an RBSDocument gets no icon change and no companion
                    // files.
                    var doc = this.editor.CreateDocument(path2) as RBSDocument;
                    if (doc != null)
                    {
                        if (doc.IsAdvancedRuleSet)
                        {
                            icon = Res.LoadBmpPackedImage("/images/AddAdvancedRuleSets.png", "RuleBasedSystemEditor");
                            isCreatingDocument = true;
                            rbsRulesetDataType = doc.RuleSetDataType;
                            if (doc.RuleSetDataType == 1)
                            {
                                // Assertions.rbs is only created for advanced rule sets whose data
                                // type is 1. An existing file is never overwritten.
                                var assertionsPath = System.IO.Path.Combine(doc.Folder, "Assertions.rbs");
                                if (!File.Exists(assertionsPath))
                                {
                                    rbEditor.CreateRbsDocument(assertionsPath, 3, 7, 1, true, 1);
                                }
                            }
                        }
                        // This check does not depend on IsAdvancedRuleSet, so a plain rule set
                        // with data type 0 also gets Fact.rbs when that file is absent.
                        if (doc.RuleSetDataType == 0)
                        {
                            var factsPath = System.IO.Path.Combine(doc.Folder, "Fact.rbs");
                            if (!File.Exists(factsPath))
                            {
                                rbEditor.CreateRbsDocument(factsPath, 2, 1, 1, false, 0);
                            }
                        }
                    }
                }
            }
            // Reached only for rule-based-system editors. Document nodes that already have an
            // icon, and all non-RBS editors, return earlier and leave isDocumentMissing unset.
            isDocumentMissing = true;
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public StudioTreeNode(string name, BitmapImage icon, IEditor editor)
        {
            nodeLabel = "";
            m_name = name;
            this.icon = icon;
            this.editor = editor;
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public IEditor Editor
        {
            get
            {
                return editor;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public string ParentPath
        {
            get
            {
                // A top-level node, or one whose parent is not a StudioTreeNode, reports an empty
                // parent path.
                if (Parent is StudioTreeNode)
                {
                    return ((StudioTreeNode)Parent).Path;
                }
                return "";
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        /// <summary>
        /// Returns the first child whose name and folder flag both match. The default comparison is
        /// ordinal and case-sensitive. Every item must be a StudioTreeNode, or the cast throws.
        /// </summary>
        public StudioTreeNode FindChildByName(string name, bool isFolder, bool ignoreCase = false)
        {
            if (!ignoreCase)
            {
                var enumerator = ((System.Collections.IEnumerable)Items).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var current = (StudioTreeNode)enumerator.Current;
                        if (current.IsFolder != isFolder || !string.Equals(current.NodeName, name))
                        {
                            continue;
                        }
                        var foundNode = current;
                        return foundNode;
                    }
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
            }
            else
            {
                var enumerator = ((System.Collections.IEnumerable)Items).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var current = (StudioTreeNode)enumerator.Current;
                        if (!string.Equals(current.NodeName, name, StringComparison.OrdinalIgnoreCase) || current.IsFolder != isFolder)
                        {
                            continue;
                        }
                        var foundNode = current;
                        return foundNode;
                    }
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
            }
            return null;
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        /// <summary>
        /// Compares directories ordinally and case-sensitively. Every child needs a non-null
        /// Editor.
        /// </summary>
        public StudioTreeNode FindChildByDocDirectory(string dir)
        {
            var enumerator = ((System.Collections.IEnumerable)Items).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var current = (StudioTreeNode)enumerator.Current;
                    if (!string.Equals(current.Editor.DocDirectory, dir))
                    {
                        continue;
                    }
                    var foundNode = current;
                    return foundNode;
                }
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }
            return null;
        }
#endif

        /// <summary>
        /// Drops the cached document and view.
        /// </summary>
        private void ResetDocumentViews(object sender, EventArgs e)
        {
            document = null;
            view = null;
        }

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsRenaming
        {
            get
            {
                return activeNode == this;
            }
            set
            {
                // Blocked requests return silently and raise no notification.
                if (isDocumentNode || isModified)
                {
                    return;
                }
                if (IsFolder && Editor != null && !Editor.CanRenameFolder(m_name, ParentPath))
                {
                    return;
                }
                var renamingItem = activeNode;
                activeNode = value ? this : null;
                // Raises IsRenaming only when activeNode actually changes, so repeating the same
                // value sends no event.
                if (activeNode == renamingItem)
                {
                    return;
                }
                propertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsRenaming"));
            }
        }
#endif

        public bool IsDeprecated
        {
            get
            {
                return Editor?.IsDeprecated ?? false;
            }
        }

#if false // repeat of StudioTreeNode.Core.cs
        public bool HasPIInstalled
        {
            get
            {
                return ConfigHelper.HasPIInstalled;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool HasAscommInstalled
        {
            get
            {
                // Checks the file system on every read. The result is not cached.
                return File.Exists(Paths.AppendInstallPath("AutomatedSolutions.ASComm.dll"));
            }
        }
#endif

        /// <summary>
        /// Refreshes the bindings that depend on the node's state. If there are no subscribers,
        /// nothing happens.
        /// </summary>
        private void RaiseNodeStateChanged(object sender, RoutedEventArgs e)
        {
            if (propertyChanged == null)
            {
                return;
            }
            propertyChanged.Invoke(this, new PropertyChangedEventArgs("CanDeleteDocument"));
            propertyChanged.Invoke(this, new PropertyChangedEventArgs("CanCreateDocument"));
            propertyChanged.Invoke(this, new PropertyChangedEventArgs("IsFolder"));
        }

#if false // repeat of StudioTreeNode.Core.cs
        public bool CanCreateDocument
        {
            get
            {
                return editor.CanCreateDocument;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool CanDeleteDocument
        {
            get
            {
                return editor.CanDeleteDocument;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool CanCreateFolderDoc
        {
            get
            {
                if (editor == null)
                {
                    return false;
                }
                return editor.CanCreateFolderDoc;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public BitmapImage Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }
#endif

        private void RaiseNamePropertiesChanged()
        {
            if (propertyChanged == null)
            {
                return;
            }
            propertyChanged.Invoke(this, new PropertyChangedEventArgs("NodeName"));
            propertyChanged.Invoke(this, new PropertyChangedEventArgs("DisplayName"));
            propertyChanged.Invoke(this, new PropertyChangedEventArgs("IsRenaming"));
        }

        /// <summary>
        /// A null text box is ignored.
        /// </summary>
        private static void SetKeepOldName(PhiTextBox tbox, bool enable)
        {
            if (tbox == null)
            {
                return;
            }
            tbox.KeepOldName = enable;
        }
    }
}
