/*
 * Builds views for VXL documents: each Create call makes a new VXLDock and asks it for a view of
 * the given document.
 */
using System;

using Editors;
using VXLEditor.DockableWindows;

namespace VxlEditorViews
{
    /// <summary>
    /// Creates the views for VXL documents.
    /// </summary>
    internal class VxlViewFactory : IViewFactory
    {
        public IView Create(ref IDocument document) {
            VXLDock dock = new VXLDock();
            // The as cast yields null for a document that is not a VXLDocument, and that null is
            // passed on to CreateView.
            return dock.CreateView(document as VXLEditor.VXLDocument);
        }

        public Type ViewType => Type.GetTypeFromHandle(MetadataAccess.TokenResolver.ResolveTypeHandle(33554436));
    }
}
