/*
 * Supplies language views to the editor: each Create call makes a new LanguageDock and builds its
 * view from the document, cast to LanguageDocument.
 */
using System;
using Editors;
using LanguageEditor.DockableWindows;

namespace LanguageEditor
{
    public class LanguageViewFactory : IViewFactory
    {
        public IView Create(ref IDocument document)
        {
            LanguageDock dock = new LanguageDock();
            dock.CreateView(document as LanguageDocument);
            return dock;
        }

        public Type ViewType
        {
            get { return typeof(LanguageDock); }
        }
    }
}
