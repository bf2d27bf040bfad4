/*
 * Builds a database view by creating a new DatabaseDock and letting it make the view.
 */
using Editors;
using DatabaseEditor.DockableWindows;
using DatabaseEditor;
using Editors.Controls;
using System;
using System.Runtime.CompilerServices;

namespace ViewFactories {
    internal class DatabaseViewFactory : IViewFactory {

        public Editors.IView Create(ref Editors.IDocument document) {
            DatabaseDock dock = new DatabaseDock();
            // A document that is not a DBDocument is passed on as null.
            return dock.CreateView(document as DBDocument);
        }

        public Type ViewType => typeof(DatabaseEditor.DBView);
    }
}
