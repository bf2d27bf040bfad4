/*
 * Builds dock views for function library documents through the editor view factory interface, and
 * keeps a static, untyped slot for a shared factory.
 */
using System;

namespace FunctionLibraryEditors
{
    internal class FunctionLibraryViewFactory : Editors.IViewFactory
    {
        internal static object Instance;

        public Editors.IView Create(ref Editors.IDocument b)
        {
            FunctionLibrary.DockableWindows.FunctionLibraryDock l = new FunctionLibrary.DockableWindows.FunctionLibraryDock();
            // The "as" cast hands CreateView null when the document is not a
            // FunctionLibraryDocument.
            l.CreateView(b as FunctionLibrary.FunctionLibraryDocument);
            return l;
        }

        public Type ViewType
        {
            get
            {
                return typeof(FunctionLibrary.DockableWindows.FunctionLibraryDock);
            }
        }

        public FunctionLibraryViewFactory()
        {
        }

        internal static bool IsInstanceNull()
        {
            return Instance == null;
        }

        internal static FunctionLibraryViewFactory GetInstance()
        {
            // Returns null when Instance is unset, and throws if Instance holds any other type.
            return (FunctionLibraryViewFactory)Instance;
        }
    }
}
