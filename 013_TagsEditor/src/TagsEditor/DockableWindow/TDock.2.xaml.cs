using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using AvalonDock;
using Editors;
using Kernel.Messages;
using Kernel.Tag;
using TagsEditor.Controls.TagsList;

namespace TagsEditor.DockableWindow;


public partial class TDock : DockableContent, IView, ISelectable
{
    #region Members

    private TView? view;

    #endregion Members

    /// <summary>
    /// Initializes a new instance of the <see cref="TDock"/> class.
    /// </summary>
    public TDock()
    {
        InitializeComponent();
    }

    #region Implementation of IView

    /// <summary>
    /// Gets the tags view.
    /// </summary>
    /// <value>The tags view.</value>
    public TView TViewGrid => view;

    /// <summary>
    /// Creates the view.
    /// </summary>
    /// <param name="oDocument">The document.</param>
    /// <returns>
    /// The create view.
    /// </returns>
    public IView CreateView(TDocument oDocument)
    {
        // Every other member reaches the grid through this field and checks it for null, so until
        // this method runs they return defaults (-1, 0, true or null) or do nothing.
        this.view = new TView(oDocument);

        // Handlers left from an earlier view are cleared first, so a later document fill reaches
        // only the grid created here and not a disposed one.
        oDocument.zeraEventoFillView();

        // The document keeps a delegate to this grid's FillView, and Dispose unregisters that same
        // method before it disposes the grid.
        oDocument.RegisterFillViewEvent(new TDocument.FillView(view.FillView));

        view.FillView();

        // Filling the grid can mark the document as changed, so the flag is reset after the fill
        // to leave a freshly opened document clean.
        oDocument.IsDirty = false;

        view.SelectDocPropertiesEvent += SelectDocPropertiesHandler;

        gridTags.Children.Add(view);

        return this;
    }

    /// <summary>
    /// Updates the tag types.
    /// </summary>
    public void UpdateTagTypes()
    {
        if (view != null)
        {
            this.view.UpdateTagTypes();
        }
    }

    /// <summary>
    /// Updates the tag comm groups.
    /// </summary>
    public void UpdateTagCommGroups()
    {
        if (view != null)
        {
            this.view.UpdateTagCommGroups();
        }
    }

    private void SelectDocPropertiesHandler()
    {
        // Setting the index to -1 means the next OnSelected call cannot match the current
        // selection, so it always sends the document properties on.
        this.view.LastSelectedItemIndex = -1;

        this.OnSelected();
    }

    /// <summary>
    /// Determines whether this instance [can save data type] the specified datatype.
    /// </summary>
    /// <param name="datatype">The datatype.</param>
    /// <returns>
    /// 	<c>true</c> if this instance [can save data type] the specified datatype; otherwise, <c>false</c>.
    /// </returns>
    public bool CanSaveDataType(string datatype)
    {
        // With no grid there is nothing to conflict with the type, so the save is allowed.
        if (this.view == null)
        {
            return true;
        }
        else
        {
            return this.view.CanSaveDataType(datatype);
        }
    }

    /// <summary>
    /// Updates the tag wrapper objects.
    /// </summary>
    public void UpdateTagWrapperObjects(Dictionary<string, string> dChangedTypes,
        bool applyToAllMembers, Dictionary<string, string>? changedTags = null)
    {
        this.view?.UpdateTagWrapperObjects(dChangedTypes, applyToAllMembers, changedTags);
    }

    /// <summary>
    /// Fills the view.
    /// </summary>
    /// <param name="tm">The tm.</param>
    public void FillView(TagManager tm)
    {
        if (this.view is null)
            return;
        
        this.view.FillView(tm, false);
    }

    public int GetSelectedIndex()
    {
        if (this.view != null)
        {
            return this.view.GetSelectedIndex();
        }
        else
        {
            return -1;
        }
    }

    public void SetSelectedIndex(int newIndex)
    {
        this.view?.SetSelectedIndex(newIndex);
    }

    private void RealizarBusca(object obj, System.Windows.Input.KeyEventArgs args)
    {
    }


    /// <summary>
    /// Gets the container.
    /// </summary>
    /// <value>The container.</value>
    public FrameworkElement Container => this;

    /// <summary>
    /// Gets or sets the document.
    /// </summary>
    /// <value>The document.</value>
    public IDocument Document
    {
        get => this.view?.Document;
        // This setter throws if it is used before CreateView, while the getter returns null
        // instead.
        set => this.view!.Document = value;
    }

    /// <summary>
    /// Updates the data.
    /// </summary>
    public void UpdateData()
    {
        this.view?.UpdateData();
    }

    #endregion Implementation of IView

    #region "Controller methods"

    /// <summary>
    /// Menus the command.
    /// </summary>
    /// <param name="cmd">The CMD.</param>
    public void MenuCommand(string cmd)
    {
        switch (cmd)
        {
            case "Save":
            case "SaveAs":
                // Pending edits are committed before the grid saves, and Saved is raised only
                // after the grid's save call returns.
                this.UpdateData();
                this.view?.MenuCommand(cmd);
                this.OnSaved();
                break;
            case "Undo":
                this.Undo();
                break;
            case "Redo":
                this.Redo();
                break;
            default:
                // Any command other than save, undo or redo needs a grid that has already been
                // created.
                this.view!.MenuCommand(cmd);

                break;
        }
    }

    /// <summary>
    /// Gets the undo count.
    /// </summary>
    /// <value>The undo count.</value>
    public int UndoCount
    {
        get
        {
            if (this.view != null)
            {
                return this.view.UndoCount;
            }
            return 0;
        }
    }

    /// <summary>
    /// Gets the redo count.
    /// </summary>
    /// <value>The redo count.</value>
    public int RedoCount
    {
        get
        {
            if (this.view != null)
            {
                return this.view.RedoCount;
            }
            return 0;
        }
    }

    /// <summary>
    /// Undoes this instance.
    /// </summary>
    public void Undo()
    {
        if (this.view != null)
        {
            this.view.Undo();
        }
    }

    /// <summary>
    /// Redoes this instance.
    /// </summary>
    public void Redo()
    {
        var log = this.view;
        log?.Redo();
    }

    /// <summary>
    /// Highlights the specified reference.
    /// </summary>
    /// <param name="reference">The reference.</param>
    public void Highlight(EditorReference reference)
    {
        this.view?.Highlight(reference);
    }

    private EventHandler? _saved;

    /// <summary>
    /// Occurs when [saved].
    /// </summary>
    public event EventHandler Saved
    {
        // This is a lock-free add. If another thread changes the field between the read and the
        // compare-exchange, the loop rebuilds the combined delegate from the newer value and tries
        // again.
        add
        {
            var previous = this._saved;
            EventHandler? comparand;
            do
            {
                comparand = previous;
                var updated = (EventHandler) Delegate.Combine(comparand, value);
                previous = Interlocked.CompareExchange(ref this._saved, updated, comparand);
            } while (previous != comparand);
        }
        remove
        {
            var previous = this._saved;
            EventHandler? comparand;
            do
            {
                comparand = previous;
                var updated = (EventHandler?) Delegate.Remove(comparand, value);
                previous = Interlocked.CompareExchange(ref this._saved, updated, comparand);
            } while (previous != comparand);
        }
    }

    /// <summary>
    /// Occurs when [loaded].
    /// </summary>
    public event EventHandler Loaded
    {
        // Handlers added here are dropped and will never be called.
        add
        {
        }
        remove
        {
        }
    }

    /// <summary>
    /// Gets or sets the late highlight.
    /// </summary>
    /// <value>The late highlight.</value>
    public EditorReference LateHighlight { get; set; }


    public void OnSelected(BoolEventArgs e)
    {
        if (this.view == null)
        {
            return;
        }

        this.view.OnSelected(e);

        if (!e.ViewChanged)
        {
            // Nothing is sent if nobody has subscribed to Selected. The document properties are sent,
            // and the grid selection is cleared only when the view did not change.
            this._selected?.Invoke(this.getPropertyForDoc(), null);
            this.view.TagList.UnselectAll();
        }
    }

    /// <summary>
    /// Called when [saved].
    /// </summary>
    public void OnSaved()
    {
        this._saved?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Gets the property for document.
    /// </summary>
    /// <returns>
    /// The get property for document.
    /// </returns>
    public IPropertyContainer getPropertyForDoc()
    {
        if (this.view == null)
        {
            return null;
        }
        return this.view.getPropertyForDoc();
    }

    /// <summary>
    /// Called when [selected].
    /// </summary>
    public void OnSelected()
    {
        if (this.view == null)
        {
            return;
        }

        var tag = this.view.SelectedTag();
        if (tag != null)
        {
            // A wrapper with no name is rebuilt from the manager's tag at the grid's selected
            // index. This assumes the grid rows follow the order of Manager.Tags.
            if (tag.Name == null && this.view.TagList.SelectedIndex >= 0 && this.view.Document != null)
            {
                tag = new TagWrapper(this.view, ((TDocument)this.view.Document).Manager.Tags[this.view.TagList.SelectedIndex]);
            }

            this.view.SetSelectedProperty(tag, true);

            // Selecting the same single row again does not update the remembered index. The
            // properties were still refreshed just above.
            if (this.view.TagList.SelectedIndex == this.view.LastSelectedItemIndex)
            {
                return;
            }

            // When the selected items compare as equal to one item, the index is reset to -1 so
            // that the next selection is always treated as new.
            if (this.view.TagList.CompareSelectedItemsWithOne(false, true, false))
            {
                this.view.LastSelectedItemIndex = -1;
            }
            else
            {
                this.view.LastSelectedItemIndex = this.view.TagList.SelectedIndex;
            }
        }
        else if (this._selected != null)
        {
            this.view.LastSelectedItemIndex = -1;
            this._selected(this.getPropertyForDoc(), null);
        }
    }

    public void RefreshOnDocumentDeleting(bool clearOriginalTags = true)
    {
        // These calls throw if no grid has been created.
        this.view.RefreshOnDocumentDeleting(clearOriginalTags);
    }

    public void RefreshOnDocumentDeleted()
    {
        this.view.RefreshOnDocumentDeleted();
    }

    #endregion "Controller methods"

    #region "Implementation of ISelectable"

    private MouseButtonEventHandler? _selected;

    /// <summary>
    /// Occurs when [selected].
    /// </summary>
    public event MouseButtonEventHandler Selected
    {
        add
        {
            var previous = this._selected;
            MouseButtonEventHandler? comparand;
            do
            {
                comparand = previous;
                var updated = (MouseButtonEventHandler) Delegate.Combine(comparand, value);
                previous = Interlocked.CompareExchange(ref this._selected, updated, comparand);
            } while (previous != comparand);
        }
        remove
        {
            var previous = this._selected;
            MouseButtonEventHandler? comparand;
            do
            {
                comparand = previous;
                var updated = (MouseButtonEventHandler?) Delegate.Remove(comparand, value);
                previous = Interlocked.CompareExchange(ref this._selected, updated, comparand);
            } while (previous != comparand);
        }
    }

    /// <summary>
    /// Called when [selected].
    /// </summary>
    public void OnSelected(object obj)
    {
        if (this._selected != null)
        {
            this._selected(obj, null);
        }
    }

    #endregion "Implementation of ISelectable"

    #region "Implementation of IDisposable"

    private bool isDisposed;

    protected override void Dispose(bool disposing)
    {
        if (this.isDisposed)
        {
            return;
        }

        if (disposing)
        {
            // The public Dispose below calls Dispose(true), so the isDisposed flag is what keeps
            // this path from running twice.
            base.Dispose();
        }

        base.Dispose(disposing);

        this.isDisposed = true;
    }

    public override void Dispose()
    {
        // The order matters: the fill handler and the selection handler are detached before the
        // grid is disposed, and the field is nulled so later calls become no-ops. The Document
        // cast assumes the grid still holds its TDocument at this point.
        if (this.view != null)
        {
            ((TDocument)this.view.Document).UnregisterFillViewEvent(this.view.FillView);
            this.view.SelectDocPropertiesEvent -= SelectDocPropertiesHandler;
            this.view.Dispose();
            this.view = null;
        }

        base.Dispose(true);
    }

    #endregion "Implementation of IDisposable"
}
