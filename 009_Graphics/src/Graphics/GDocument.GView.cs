using System;
using System.Collections.Generic;
using Graphics.Objects;
using Kernel.Helpers;

namespace Graphics
{
    /// <summary>
    /// GDocument members the screen designer (GView) calls and no piece declares, written from those callers
    /// (GView's share): the list and map of the screen's objects as the designer edits them, the
    /// flags it sets while copying and opening, and the events it listens to.
    /// </summary>
    public partial class GDocument
    {
        public delegate void WindowResizeHandler();
        public delegate void UpdateSaveHTMLObjectsHandler(string documentName, string objectName);

        private WindowResizeHandler windowResizeHandler;

        /// <summary>
        /// Raised after the screen's window size changed (the document's WindowSize change): the designer
        /// brings the objects left outside the new window back into reach.
        /// </summary>
        public event WindowResizeHandler WindowResizeEvent
        {
            add
            {
                if (windowResizeHandler == null)
                    RegisterOnPropertyChanged(OnDocumentWindowSizeChanged);
                windowResizeHandler += value;
            }
            remove
            {
                windowResizeHandler -= value;
                if (windowResizeHandler == null)
                    UnregisterOnPropertyChanged(OnDocumentWindowSizeChanged);
            }
        }

        private UpdateSaveHTMLObjectsHandler updateSaveHTMLObjectsHandler;

        /// <summary>
        /// Set by the designer while its copy command runs (the objects are written to the clipboard).
        /// </summary>
        public bool CopyExecuted { get; set; }

        /// <summary>
        /// True while the screen's objects are being put on a designer's canvas; the designer clears it
        /// when it is done (also the studio, for a screen with no file yet).
        /// </summary>
        public bool IsInitializingObjects { get; set; }

        /// <summary>
        /// A screen opened from the system templates (the install's, or the project's copy): it is not
        /// saved in place, the designer saves it under another name.
        /// </summary>
        public bool IsSystemTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(Path))
                    return false;
                if (Path.StartsWith(Paths.SystemTemplatesInstallPath, StringComparison.OrdinalIgnoreCase))
                    return true;
                string projectTemplates = Paths.SystemTemplatesPath;
                return !string.IsNullOrEmpty(projectTemplates) && Path.StartsWith(projectTemplates, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// The screen's objects, and the members of its groups, by name.
        /// </summary>
        public Dictionary<string, IGraphicObject> GraphicObjectMap
        {
            get { return objectsByName; }
        }

        /// <summary>
        /// The object of the screen (or of one of its groups) with that name; null when none has it.
        /// </summary>
        public IGraphicObject getGraphicObjectByName(string name)
        {
            if (name == null || objectsByName == null)
                return null;
            objectsByName.TryGetValue(name, out IGraphicObject graphicObject);
            return graphicObject;
        }

        /// <summary>
        /// Takes an object off the screen's list (deleted, grouped, cut, or undone); with removeNames its
        /// name, and a group's members' names, leave the name map too.
        /// </summary>
        public void removeObjectFromList(IGraphicObject graphicObject, bool removeNames)
        {
            if (graphicObject == null || graphicObjects == null || !graphicObjects.Remove(graphicObject))
                return;
            if (removeNames && objectsByName != null && graphicObject.Name != null)
            {
                if (graphicObject is GGrouping)
                    RemoveChildName(graphicObject);
                RemoveNameUngrouping(graphicObject);
            }
            IsDirty = true;
        }

        /// <summary>
        /// Puts an object at the given place of the screen's list (a new group takes the place of the
        /// object it is drawn under); the place is kept inside the list.
        /// </summary>
        public void reorderObject(IGraphicObject graphicObject, int index)
        {
            if (graphicObjects == null || !graphicObjects.Remove(graphicObject))
                return;
            graphicObjects.Insert(Math.Max(0, Math.Min(index, graphicObjects.Count)), graphicObject);
        }

        /// <summary>
        /// Empties the order the runtime view lays the objects out in, before the designer writes it anew
        /// (FillObjectList).
        /// </summary>
        public void ClearObjectList()
        {
            if (RuntimeViewObjectsOrder == null)
                RuntimeViewObjectsOrder = new List<string>();
            else
                RuntimeViewObjectsOrder.Clear();
        }

        private void OnDocumentWindowSizeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WindowSize")
                windowResizeHandler?.Invoke();
        }

        /// <summary>
        /// Tells the handler (the designer's progress of a save as web page) each object the page is
        /// written for; a handler registered twice is called once.
        /// </summary>
        public void RegisterOnUpdateSaveHTMLObjects(UpdateSaveHTMLObjectsHandler handler)
        {
            UnregisterOnUpdateSaveHTMLObjects(handler);
            updateSaveHTMLObjectsHandler += handler;
        }

        public void UnregisterOnUpdateSaveHTMLObjects(UpdateSaveHTMLObjectsHandler handler)
        {
            updateSaveHTMLObjectsHandler -= handler;
        }

        /// <summary>
        /// Raises the save-as-web-page progress with the object now written.
        /// </summary>
        public void OnUpdateSaveHTMLObjects(string objectName)
        {
            updateSaveHTMLObjectsHandler?.Invoke(FullNameDocument, objectName);
        }
    }
}
