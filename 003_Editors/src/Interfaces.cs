namespace Editors
{
    /// <summary>
    /// A document of the studio: a file an editor opens, edits and saves.
    /// </summary>
    public interface IDocument
    {
    }

    /// <summary>
    /// An editor of the studio: makes documents and their views.
    /// </summary>
    public interface IEditor
    {
    }

    /// <summary>
    /// A view that shows a document.
    /// </summary>
    public interface IView
    {
    }

    /// <summary>
    /// The window that holds the views.
    /// </summary>
    public interface IViewContainer
    {
    }

    /// <summary>
    /// Makes the documents of an editor.
    /// </summary>
    public interface IDocumentFactory
    {
    }

    /// <summary>
    /// Makes the views of an editor.
    /// </summary>
    public interface IViewFactory
    {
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
    }
}
