using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel;
using Editors;
using System.IO;
using ConfigSuite.Internationalization;
using Graphics;
using System.Windows;
using FunctionLibrary;
using Kernel.Helpers;

namespace Suite.Controls
{
    public partial class StudioTreeNode : TreeViewItem, INotifyPropertyChanged,
                                  IDataErrorInfo
    {
        public delegate void UpdateSplash(string editor, string description);

        public delegate void RenameTitleView(StudioTreeNode node, string newPath);

        public delegate bool CheckOpenGraphicsBeforeRename();

        public delegate void TurnName(StudioTreeNode node, string newName);

        public delegate void UpdateGraphicsControls();

        static StudioTreeNode()
        {
            // The array is built once for the type and shared by all nodes.
            _invalidFolderChars = new char[] { ' ', '<', '>', '?', '/', '\'', '"', ';', '.', '\\', '{', '}', '(', ')', ':', '-', '+', '=', '*', '$', '@', '^', '!', '#', '%', '¨', '&', '[', ']', ':', '~', '´', '`' };
        }

        private bool CanRenameTarget(string oldName, string newName)
        {
            // A missing old or new name always refuses the rename.
            if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName))
                return false;

            RuleBasedSystemEditor.RBSEditor rbsEditor = null;
            bool flag = false;
            // A machine learning editor is validated through a new rule-based editor, and the flag
            // tells the tree that this substitution was made.
#if false // MachineLearningEditor: declared by no part, and the studio registers no machine learning editor (Main.InitializeProject.cs AddEditor), so no node has one
            if (Editor is MachineLearningEditor.MLEditor)
            {
                rbsEditor = new RuleBasedSystemEditor.RBSEditor();
                flag = true;
            }
            else
#endif
            {
                rbsEditor = Editor as RuleBasedSystemEditor.RBSEditor;
            }

            // Only rule-based and machine learning editors are checked, so every other editor may
            // always be renamed.
            if (rbsEditor == null)
                return true;

            StudioTreeNode parent;
            StudioTreeView treeView;
            //Get the parent
            DependencyObject p = Parent;
            // This walks up through nested nodes to the owning tree view. It stops at null as soon
            // as a parent is neither a node nor the tree.
            while (p != null && !(p is StudioTreeView))
            {
                //Not the tree view, but is a treenode?
                parent = p as StudioTreeNode;
                p = parent != null ? parent.Parent : null;
            }

            //Is the tree view?
            treeView = p as StudioTreeView;
            if (treeView != null)
                //Call the validation and return
                return
                    treeView.CanRenameRule(rbsEditor, oldName, newName,
                                           flag);
            // A node that is not inside a StudioTreeView has no tree to ask, so the rename is
            // allowed.
            return true;
        }

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsSystemTemplate
        {
            // Both conditions are required: a user object whose path begins with the system
            // templates folder.
            get { return HasUserObject() && Path.StartsWith(Paths.SystemTemplatesPath); }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsLocked
        {
            get
            {
                return isModified;
            }
            set
            {
                // An unchanged value raises no notification.
                if (isModified == value)
                    return;

                isModified = value;
                
                if (propertyChanged == null)
                    return;

                var eventArgs = new PropertyChangedEventArgs("IsLocked");
                propertyChanged.Invoke(this, eventArgs);
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsOpen
        {
            get
            {
                return
                    document != null &&
                    !isClosed;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsEditor
        {
            get { return isDocumentNode; }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsImages
        {
            get
            {
                return
                    editor != null && editor.IsImages;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsLanguage
        {
            get
            {
                return
                    editor != null &&
                    editor.IsLanguage;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsSymbolLibrary
        {
            get
            {
                return
                    editor != null &&
                    editor.IsSymbolLibrary;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsDriver
        {
            get
            {
                return
                    editor != null &&
                    editor.Name == StringTable.DriverEditor_Name;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsFunctionLibEditor
        {
            get
            {
                return
                    editor != null &&
                    editor is FunctionLibraryEditor;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsFunctionLibDocument
        {
            get
            {
                return
                    editor != null &&
                    editor is FunctionLibraryEditor;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsGraphicsEditor
        {
            get
            {
                // A GEditor is counted either as a graphics editor or as a user object editor,
                // never as both.
                return
                    editor != null &&
                    editor is GEditor && !((GEditor)editor).IsUserObject;
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool IsUserObjectEditor
        {
            get
            {
                return
                    editor != null &&
                    editor is GEditor && ((GEditor)editor).IsUserObject;
            }
        }
#endif

        #region INotifyPropertyChanged Members

#if false // repeat of StudioTreeNode.Core.cs
        /// <summary>
        /// Subscribe and unsubscribe use a compare-and-swap loop instead of a lock, so concurrent
        /// callers never lose each other's handlers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = propertyChanged;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler =
                        (PropertyChangedEventHandler)Delegate.Combine(
                            oldHandler, value);
                    // CompareExchange returns the value it found. If that differs from oldHandler,
                    // another thread changed the list first, so the loop retries with that newer
                    // value.
                    currentHandler = System.Threading.Interlocked.
                                     CompareExchange(
                                         ref propertyChanged, newHandler,
                                         oldHandler);
                } while (currentHandler != oldHandler);
            }
            remove
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = propertyChanged;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler =
                        (PropertyChangedEventHandler)Delegate.Remove(
                            oldHandler, value);
                    currentHandler = System.Threading.Interlocked.
                                     CompareExchange(
                                         ref propertyChanged, newHandler,
                                         oldHandler);
                } while (currentHandler != oldHandler);
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool InvalidName
        {
            get { return invalidNameFlag; }
            set
            {
                invalidNameFlag = value;

                if (propertyChanged == null)
                    return;

                var eventArgs = new PropertyChangedEventArgs("InvalidName");
                propertyChanged.Invoke(this, eventArgs);
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public bool SameName
        {
            get
            {
                return isCollapsed;
            }
            set
            {
                isCollapsed = value;

                // A duplicate name also marks the name invalid, so the indexer reports the same
                // error message for both cases.
                InvalidName = value;

                if (propertyChanged == null)
                    return;

                var eventArgs = new PropertyChangedEventArgs("SameName");
                propertyChanged.Invoke(this, eventArgs);
            }
        }
#endif

        #endregion

        #region IDataErrorInfo Members

#if false // repeat of StudioTreeNode.Core.cs
        public string Error
        {
            // Errors are only reported per property and never for the whole object.
            get { return null; }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public string this[string columnName]
        {
            get
            {
                string errorMessage = null;

                try
                {
                    // DisplayName reuses the NodeName check, so a binding on either property shows
                    // the same error.
                    if (columnName == "DisplayName")
                    {
                        errorMessage = this["NodeName"];
                        return errorMessage;
                    }

                    if ((columnName == "NodeName") && InvalidName)
                        errorMessage = StringTable.StudioTreeNode_NodeName_InvalidName;
                }
                catch (Exception ex)
                {
                    // Any exception becomes the error text, so it is shown on the binding and does
                    // not propagate out of the indexer.
                    errorMessage = ex.Message;
                }

                return errorMessage;
            }
        }
#endif

        #endregion

        bool IsOtherEditorInPath(TagsEditor.DockableWindow.TDock w)
        {
            if (w.Document.Path.StartsWith(Path))
                return true;
    
            // This is true when the window's document lies under this node's path, or when it
            // belongs to an editor with a different name.
            return w.Document.Editor.Name.CompareTo(Editor.Name) != 0;
        }
    }
}
