using System;
using DriverEditor;
using Editors;


namespace ViewFactories
{
    /// <summary>
    /// Фабрика представления для драйверов.
    /// </summary>
    class DriverViewFactory : IViewFactory
    {
        /// <summary>
        /// Создание представления для драйвера.
        /// </summary>
        /// <param name="document">Документ типа <see cref="DriverDocument"/></param>
        /// <returns>Возвращает представление.</returns>
        public IView Create(ref IDocument document)
        {
            // Создание документа и диалогового окна
            var window = new DriverEditor.DockableWindows.DriverDock();
            window.CreateView(document as DriverDocument);
            // Filling the view marks the document modified, so it is reset to unchanged after
            // opening.
            document.IsDirty = false;
            return window;
        }

        public Type ViewType => typeof(DriverEditor.DockableWindows.DriverDock);
    }
}
