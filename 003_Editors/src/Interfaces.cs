using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Editors
{
    /// <summary>
    /// A document of the studio: a file an editor opens, edits and saves.
    /// </summary>
    public interface IDocument : INotifyPropertyChanged
    {
        IEditor Editor { get; set; }

        string Name { get; set; }

        string Path { get; set; }

        string FullName { get; }

        bool IsDirty { get; set; }

        IDocument Open(string path);
    }

    /// <summary>
    /// An editor of the studio: makes documents and their views.
    /// </summary>
    public interface IEditor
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
    public interface IView
    {
        IDocument Document { get; }

        void MenuCommand(string command);
    }

    /// <summary>
    /// The window that holds the views.
    /// </summary>
    public interface IViewContainer
    {
        IView ActiveView { get; }

        IView IsViewOpened(string path);

        void RegisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler);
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
    }

    /// <summary>
    /// An object whose properties are shown in the property grid.
    /// </summary>
    public interface IPropertyContainer
    {
        IList<object> Items { get; }
    }

    /// <summary>
    /// An object that names its help page.
    /// </summary>
    public interface IHelpIndex
    {
    }

    /// <summary>
    /// A tag of a document's group: the tag name and its communication address.
    /// </summary>
    public interface IGroupItem : System.IDisposable
    {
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
}
