/*
 * Builds alarm views by creating a fresh AlarmsDock for each request and having it make a view
 * over the document cast to ADocument.
 */
using System;
using Editors;

namespace AlarmsEditor.ViewFactories
{
    internal class AlarmViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(ref IDocument doc)
        {
            var dock = new DockableWindows.AlarmsDock();
            return dock.CreateView(doc as ADocument);
        }


        public Type ViewType
        {
            get { return typeof(DockableWindows.AlarmsDock); }
        }
        #endregion
    }
}
