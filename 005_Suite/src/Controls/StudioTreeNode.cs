using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;

using System.Windows;


using System.Windows.Media.Imaging;

using Editors;
using Microsoft.Win32;
using System.Xml.Serialization;

namespace Suite.Controls
{
    public partial class StudioTreeNode : TreeViewItem, INotifyPropertyChanged, IDataErrorInfo
    {
        private event EventHandler closeProjectHandler;
#if false // repeat of StudioTreeNode.Core.cs
        /// <summary>
        /// Raising with no subscribers does nothing. Subscribers run synchronously on the caller's
        /// thread, in the order they were added.
        /// </summary>
        public void OnCloseProject(Object sender, EventArgs e)
        {
            if (closeProjectHandler != null)
            {
                closeProjectHandler(sender, e);
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        /// <summary>
        /// Removes any earlier subscription of this handler before adding it, so registering the
        /// same handler twice still runs it only once per notification. The other three Register
        /// methods follow the same rule.
        /// </summary>
        public void RegisterOnCloseProject(EventHandler handler)
        {
            if (closeProjectHandler != null)
            {
                UnregisterOnCloseProject(handler);
            }

            closeProjectHandler += handler;
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public void UnregisterOnCloseProject(EventHandler handler)
        {
            // With no subscribers nothing is removed and the handler is not read. A null handler
            // therefore throws at GetInvocationList only when something is subscribed.
            if (closeProjectHandler != null)
            {
                Delegate[] invokeList = handler.GetInvocationList();
                // Runs once per entry in the handler's own invocation list, so a single-method
                // handler is removed once. Removing a delegate that is not subscribed leaves the
                // event unchanged.
                for (Int32 i = 0; i < invokeList.Length; i++)
                {
                    EventHandler eventHandler = (EventHandler)invokeList[i];
                    closeProjectHandler -= handler;
                }
            }
        }
#endif

        private event EventHandler initSplashHandler;
#if false // repeat of StudioTreeNode.Core.cs
        public void OnInitSplash(Object sender, EventArgs e)
        {
            if (initSplashHandler != null)
            {
                initSplashHandler(sender, e);
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public void RegisterOnInitSplash(EventHandler handler)
        {
            if (initSplashHandler != null)
            {
                UnregisterOnInitSplash(handler);
            }

            initSplashHandler += handler;
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public void UnregisterOnInitSplash(EventHandler handler)
        {
            if (initSplashHandler != null)
            {
                Delegate[] invokeList = handler.GetInvocationList();
                for (Int32 i = 0; i < invokeList.Length; i++)
                {
                    EventHandler eventHandler = (EventHandler)invokeList[i];
                    initSplashHandler -= handler;
                }
            }
        }
#endif

        private event EventHandler stopSplashHandler;
#if false // repeat of StudioTreeNode.Core.cs
        public void OnStopSplash(Object sender, EventArgs e)
        {
            if (stopSplashHandler != null)
            {
                stopSplashHandler(sender, e);
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public void RegisterOnStopSplash(EventHandler handler)
        {
            if (stopSplashHandler != null)
            {
                UnregisterOnStopSplash(handler);
            }

            stopSplashHandler += handler;
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public void UnregisterOnStopSplash(EventHandler handler)
        {
            if (stopSplashHandler != null)
            {
                Delegate[] invokeList = handler.GetInvocationList();
                for (Int32 i = 0; i < invokeList.Length; i++)
                {
                    EventHandler eventHandler = (EventHandler)invokeList[i];
                    stopSplashHandler -= handler;
                }
            }
        }
#endif

        private event EventHandler initProjectHandler;
#if false // repeat of StudioTreeNode.Core.cs
        public void OnInitProject(Object sender, EventArgs e)
        {
            if (initProjectHandler != null)
            {
                initProjectHandler(sender, e);
            }
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public void RegisterOnInitProject(EventHandler handler)
        {
            if (initProjectHandler != null)
            {
                UnregisterOnInitProject(handler);
            }

            initProjectHandler += handler;
        }
#endif

#if false // repeat of StudioTreeNode.Core.cs
        public void UnregisterOnInitProject(EventHandler handler)
        {
            if (initProjectHandler != null)
            {
                Delegate[] invokeList = handler.GetInvocationList();
                for (Int32 i = 0; i < invokeList.Length; i++)
                {
                    EventHandler eventHandler = (EventHandler)invokeList[i];
                    initProjectHandler -= handler;
                }
            }
        }
#endif

#if false // the node's state is kept in the fields of StudioTreeNode.Core.cs; StudioTreeNode.Fields.cs gives them these names
        private BitmapImage icon;
#endif
#if false // repeat of StudioTreeNode.Core.cs
        private String nodeName;
#endif
        private Boolean isDocumentNode;
        private Boolean isClosed;
        private Boolean isSelected;
        private Boolean isModified;
#if false // repeat of StudioTreeNode.Core.cs
        private Boolean isLocked;
#endif
        private Boolean isFlowchartNode;
        private Boolean isDocumentMissing;
        private Boolean isCreatingDocument;
#if false // the node's state is kept in the fields of StudioTreeNode.Core.cs; StudioTreeNode.Fields.cs gives them these names
        private Int32 rbsRulesetDataType;
#endif
        private Boolean isActive;
#if false // the node's state is kept in the fields of StudioTreeNode.Core.cs; StudioTreeNode.Fields.cs gives them these names
        private IDocument document;
#endif
#if false // repeat of StudioTreeNode.Core.cs
        private IView view;
#endif
        private List<String> driverNames;
#if false // the node's state is kept in the fields of StudioTreeNode.Core.cs; StudioTreeNode.Fields.cs gives them these names
        private IEditor editor;
#endif
        private Boolean isRetrying;
        private Boolean isRenamePending;
#if false // repeat of StudioTreeNode.Core.cs
        /// <summary>
        /// These static fields hold one value shared by every node, not a value per node.
        /// </summary>
        public static Char[] _invalidFolderChars;
#endif
        private static StudioTreeNode activeNode;
        private static CheckOpenGraphicsBeforeRename checkOpenGraphicsBeforeRename;
        private static RenameTitleView renameTitleView;
        private static TurnName nodeRenamedCallback;
        private static UpdateSplash updateSplash;
        private static UpdateGraphicsControls updateGraphicsControls;
        private Boolean isEditing;
        private String nodeLabel;
        private PropertyChangedEventHandler propertyChanged;
        private Boolean invalidNameFlag;
        private Boolean isCollapsed;
        /// <summary>
        /// Static, so every node sees the same cached node.
        /// </summary>
        private static StudioTreeNode cachedNode;
    }
}
