/*
 * Shuts down a tags-group view, builds that view for a document, and registers the editor that
 * ties them together. Dispose unhooks the grid's event handlers and each tag item's callbacks,
 * then clears or disposes the undo history, editable items, property container and document. The
 * view factory makes the view by creating a TagsGroupDock and handing it the document.
 * TGroupEditor passes a document factory and this view factory to its base class and supplies the
 * editor's name, icons, file extension and document folder.
 */
using Editors;
using Kernel;
using Kernel.Helpers;
using Memento;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TagsGroupEditor;
using TagsGroupEditor.DockableWindows;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

namespace TagsGroupEditor
{
    public partial class TagsGroupView : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Standard dispose pattern; disposing is true for an explicit dispose, and only then are
        /// managed handlers and objects released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls do nothing.
            if (!isDisposed)
            {
                if (disposing)
                {
                    // New delegates can remove the handlers because delegate equality compares
                    // target and method, not instance.
                    dgTags.BeginningEdit -= new EventHandler<DataGridBeginningEditEventArgs>(HandleBeginningEdit);
                    dgTags.CellEditEnding -= new EventHandler<DataGridCellEditEndingEventArgs>(OnCellEditEnding);
                    dgTags.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(GridView_SelectedCellsChanged);
                    dgTags.PreviewKeyDown -= new KeyEventHandler(HandleGridKeyDown);
                    // Each item holds delegates to this view's methods, so all four callbacks are
                    // removed to stop items from reaching the view.
                    IEnumerator<TagsGroupItem> enumerator = GroupTags.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            TagsGroupItem item = enumerator.Current;
                            item.UnregisterValidateTagName(IsTagNameUnique);
                            item.UnregisterOnPropertyChanged(OnTagItemPropertyChanged);
                            item.UnregisterOnPropertyChanging(OnTagItemPropertyChanging);
                            item.UnregisterRemoveItem(OnRemoveTagItem);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                    // Each field is cleared or disposed first, then set to null, so the view no
                    // longer references it.
                    if (undoHistory != null)
                    {
                        undoHistory.Clear();
                        undoHistory = null;
                    }
                    if (editableItems != null)
                    {
                        editableItems.Clear();
                        editableItems = null;
                    }
                    if (propertyContainer != null)
                    {
                        propertyContainer.Dispose();
                        propertyContainer = null;
                    }
                    if (document != null)
                    {
                        document.Dispose();
                        document = null;
                    }
                }
                // Set even when disposing is false, so a later dispose call skips all cleanup.
                isDisposed = true;
            }
        }
    }
}

namespace ViewFactories
{
    internal class TagsGroupViewFactory : IViewFactory
    {
        public IView Create(ref IDocument e)
        {
            TagsGroupDock tagsGroupDock = new TagsGroupDock();
            // The as-cast gives null for a document that isn't a TagsGroupDocument; the ref
            // parameter is never reassigned.
            return tagsGroupDock.CreateView(e as TagsGroupDocument);
        }

        /// <summary>
        /// Reports the dock type that Create instantiates, not the type of the returned view.
        /// </summary>
        public Type ViewType => typeof(TagsGroupDock);
    }
}

namespace TagsGroupEditor
{
    public class TGroupEditor : AbstractEditor
    {
        /// <summary>
        /// Fixes this editor to the tags-group document factory and view factory.
        /// </summary>
        public TGroupEditor() : base(new DocumentFactories.TagsGroupDocumentFactory(), new ViewFactories.TagsGroupViewFactory())
        {
        }

        /// <summary>
        /// Icons load from the TagsGroupEditor assembly's packed resources; the Uri properties
        /// below point to the same two images.
        /// </summary>
        public override System.Windows.Media.Imaging.BitmapImage DocumentIcon => WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\Document.png", "TagsGroupEditor");

        public override System.Windows.Media.Imaging.BitmapImage EditorIcon => WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\Editor.png", "TagsGroupEditor");

        public override string Name => "Tags Group";

        /// <summary>
        /// The extension is given without a leading dot.
        /// </summary>
        public override string Extention => "tgr";

        public override string DocDirectory => "Tags\\Tags Group";

        public override Uri DocumentIconUri => WPFHelpers.Res.GetBmpPackedImageUri("\\Icons\\Document.png", "TagsGroupEditor");

        public override Uri EditorIconUri => WPFHelpers.Res.GetBmpPackedImageUri("\\Icons\\Editor.png", "TagsGroupEditor");

        public override bool IncludeInLogicalTree => true;

        public override ELogicalTreeOrder getLogicalTreeOrder => ELogicalTreeOrder.OTHERS;

        public override bool IncludeDocsInLogicalTree => true;
    }
}
