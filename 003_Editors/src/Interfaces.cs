using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;

namespace Editors
{
    /// <summary>
    /// A document of the studio: a file an editor opens, edits and saves.
    /// </summary>
    public partial interface IDocument : INotifyPropertyChanged
    {
        IEditor Editor { get; set; }

        string Name { get; set; }

        string Path { get; set; }

        string FullName { get; }

        bool IsDirty { get; set; }

        IDocument Open(string path);

        /// <summary>
        /// Raised after Name changes the document's path (AbstractDocument's Name setter).
        /// </summary>
        event EventHandler Renamed;
    }

    /// <summary>
    /// An editor of the studio: makes documents and their views.
    /// </summary>
    public partial interface IEditor
    {
        string Name { get; }

        string Path { get; }

        string Extention { get; }

        string ComboName { get; }

        IList<string> Groups { get; }

        IViewContainer Container { get; set; }
    }

    /// <summary>
    /// A view that shows a document.
    /// </summary>
    public partial interface IView
    {
        IDocument Document { get; }

        EditorReference LateHighlight { get; set; }

        void MenuCommand(string command);
    }

    /// <summary>
    /// The window that holds the views.
    /// </summary>
    public partial interface IViewContainer
    {
        IView ActiveView { get; }

        IView IsViewOpened(string path);

        void RegisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void UpdateNumberOfTags();
    }

    /// <summary>
    /// Makes the documents of an editor.
    /// </summary>
    public interface IDocumentFactory
    {
        IDocument Create();

        Type DocumentType { get; }
    }

    /// <summary>
    /// Makes the views of an editor.
    /// </summary>
    public interface IViewFactory
    {
        IView Create(ref IDocument document);

        Type ViewType { get; }
    }

    /// <summary>
    /// An object that can be selected and show its properties.
    /// </summary>
    public interface ISelectable
    {
        event MouseButtonEventHandler Selected;
    }

    /// <summary>
    /// An object whose properties are shown in the property grid.
    /// </summary>
    public partial interface IPropertyContainer
    {
        IList<object> Items { get; }

        bool IsSubscribed { get; }

        void Config(object sender, RoutedEventArgs e);

        void Subscribe(IEngine e, bool activate);

        void AddUnit(ILogicalUnit unit);

        void RemoveUnit(ILogicalUnit unit);

        void AddExpr(ILogicalExpr expr);

        void RemoveExpr(ILogicalExpr expr);

        void GetLogics(IList<ILogicalUnit> units);

        void Handler(int id);
    }

    /// <summary>
    /// An object that names its help page.
    /// </summary>
    public interface IHelpIndex
    {
        string getIndex();
    }

    /// <summary>
    /// A tag of a document's group: the tag name and its communication address.
    /// </summary>
    public interface IGroupItem : System.IDisposable
    {
        ICommURI CommUri { get; set; }

        string TagName { get; set; }

        ITag Tag { get; }
    }

    /// <summary>
    /// A property whose text may hold screen tags.
    /// </summary>
    public interface IScreenTagProperty
    {
        string GetScreenTag(string sTemp, bool needHookEvent);
    }

    /// <summary>
    /// An item that the multi-tag views show.
    /// </summary>
    public interface IMtvItem
    {
    }

    /// <summary>
    /// An editor of communication documents (drivers, OPC clients) that can make a device document.
    /// </summary>
    public interface ICommunicationEditor : IEditor
    {
        void CreateDeviceDocument(string path, object info = null);
    }

    /// <summary>
    /// A view of a communication document.
    /// </summary>
    public interface ICommunicationView : IView
    {
    }

    /// <summary>
    /// A dock that holds a tags grid.
    /// </summary>
    public interface ITagsGridDock
    {
        void RenameOpenedTagsGrid();
    }
}
