/*
 * Internal contract over an AvalonDock workspace: callers attach and detach handlers for layout
 * and content-activation changes, query open views and documents by channel name or path, and
 * show, dock, anchor, activate, auto-hide or close content.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using AvalonDock;

using Editors;

using HistoryEditor;

using ImagesEditor;

using ReportEditor;


using Suite;



namespace EditorDocking
{
    internal interface IDockWorkspace
    {
        void AttachLayoutChanged(EventHandler value);
        void DetachLayoutChanged(EventHandler value);
        ManagedContent ActiveContent();
        DockableContent[] DockedContents();
        int ContentCount();
        List<IView> GetChannelDriversOpened(string channelName);
        List<IDocument> GetOpenDocuments(string channelName);
        /// <summary>
        /// Despite the yes-or-no sounding name, this returns an IView looked up by channel path
        /// rather than true or false.
        /// </summary>
        IView IsViewOpened(string channelPath);
        void SubscribeViewEvent(IView view, RoutedEventHandler action);
        void ShowContent (DockableContent doc);
        void AttachContentActivated(EventHandler value);
        void NotifyDockStateChanged(DockableContent.DockStateChanged value);
        void DetachContentActivated(EventHandler value);
        void BindViewProperty (IView view, System.Windows.Data.BindingBase versionsList);
        void CloseDocument(string Recipe);
        bool CanCloseDocument(string path);
        void ActivateDocument(string URL);
        void SetAutoHide(bool value);
        void SetContentAnchor(DockableContent dockableDocument2, AnchorStyle left);
        void DockContent(DockableContent dockableDocument2);
        /// <summary>
        /// Overload taking an AnchorStyle, which in AvalonDock names the side the content docks
        /// against.
        /// </summary>
        void DockContent(DockableContent dockableDocument2, AnchorStyle style);
    }
}
