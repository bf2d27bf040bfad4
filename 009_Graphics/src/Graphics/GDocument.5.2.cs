using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Replaces a declared name that stands as a whole statement (ending in ';') with a service
        /// client call; a name followed by '.' or '{' is left alone.
        /// </summary>
        private string RewriteServiceCalls(string script)
        {
            if (string.IsNullOrEmpty(script))
                return script;

            string scriptReplaced = script;

            if (serviceNames != null)
            {
                // Each name is searched in the script as rewritten for the names before it, so
                // every name that matches is replaced.
                foreach (string use in serviceNames)
                {
                    // Only the first occurrence of each name is considered, matched without regard
                    // to case.
                    int idx = script.IndexOf(use, StringComparison.InvariantCultureIgnoreCase);

                    if (idx < 0)
                        continue;

                    // The name must start the script or follow a space, tab or ';', so it is not
                    // matched inside a longer identifier.
                    if (idx > 0 && script[idx - 1] != ' ' && script[idx - 1] != '\t' && script[idx - 1] != ';')
                        continue;

                    int idx2 = idx + use.Length;

                    if (idx2 >= script.Length || script[idx2] == '.')
                        continue;

                    // Scans to the end of the statement; the text from the name up to the ';' is
                    // dropped, and the ';' itself is kept.
                    while (idx2 < script.Length && script[idx2] != ';' && script[idx2] != '{')
                        idx2++;

                    // No terminating ';' before the end, or a block opens first: not a plain
                    // statement, so no rewrite.
                    if (idx2 >= script.Length || script[idx2] == '{')
                        continue;

                    scriptReplaced = script.Substring(0, idx) + string.Format("Kernel.AppClient.RunServiceClientHelper.RunServiceClient(\"{0}\")", use) + script.Substring(idx2);
                    script = scriptReplaced;
                }
            }

            return scriptReplaced;
        }

        private void SetDocumentLogic(object _ig)
        {
            if (_ig is IDocumentLogic)
                DocLogic = (IDocumentLogic)_ig;
            else
                return;

            ((IDocumentLogic)_ig).Document = this;
        }

#if false // repeat of GDocument.12.2.cs, GDocument.5.cs
        public void ClearItems()
        {
            graphicObjects.Clear();
        }

        public ReadOnlyCollection<IGraphicObject> Items => (graphicObjects ?? new List<IGraphicObject>()).AsReadOnly();

        public void AddObjectToList(IGraphicObject graphicObject)
        {
            if (graphicObject != null)
            {
                // Adding an object already in the list is a no-op, so handlers are not registered
                // twice.
                if (graphicObjects.Contains(graphicObject)) return;

                graphicObject.RegisterAcceptGraphicObjectNameHandler(isValidGraphicObjectName);
                ((IObjectSecurity)graphicObject).ParentSecurity = this;

                // Unnamed objects get a generated name; a named one that the tracking check
                // rejects is refused with an exception.
                if (string.IsNullOrEmpty(graphicObject.Name.Text))
                {
                    if (graphicObject is GGrouping)
                        graphicObject.Name.Text = getNewNameForGraphicObject(graphicObject.NamePrefix, (GGrouping)graphicObject);
                    else
                        graphicObject.Name.Text = getNewNameForGraphicObject(graphicObject.NamePrefix, (string)null);
                }
                else if (!isValidGraphicObjectName(graphicObject.Name, graphicObject))
                {
                    throw new InvalidGraphicObjectNameException();
                }

                graphicObject.RegisterOnPropertyChanged(OnSubjectPropertyChanged);

                // A view element always goes first in the list and becomes the document's view
                // element.
                if (graphicObject is GViewElement)
                {
                    graphicObjects.Insert(0, graphicObject);
                    viewElement = (GViewElement)graphicObject;
                }
                else
                    graphicObjects.Add(graphicObject);

                // An existing name entry is kept, so the first object added under a name stays the
                // one found by name.
                if (objectsByName.ContainsKey(graphicObject.Name.Text))
                    return;

                objectsByName.Add(graphicObject.Name.Text, graphicObject);
            }
        }
#endif

        public void InsertObjectToList(int index, IGraphicObject graphicObject)
        {
            if (graphicObject != null)
            {
                if (graphicObjects.Contains(graphicObject)) return;

                graphicObject.RegisterAcceptGraphicObjectNameHandler(isValidGraphicObjectName);
                graphicObject.ParentSecurity = this;

                if (string.IsNullOrEmpty(graphicObject.Name.Text))
                {
                    graphicObject.Name.Text = getNewNameForGraphicObject(graphicObject.NamePrefix, null);
                }
                else if (validateNames)
                {
                    graphicObject.Name.Text = getNewNameForGraphicObject(graphicObject.NamePrefix, null);
                }
                else if (!isValidGraphicObjectName(graphicObject.Name, graphicObject))
                {
                    throw new InvalidGraphicObjectNameException();
                }

                graphicObject.RegisterOnPropertyChanged(OnSubjectPropertyChanged);

                // An index past the end is clamped so the object is appended instead of failing.
                if (index > graphicObjects.Count)
                    index = graphicObjects.Count;

                graphicObjects.Insert(index, graphicObject);

                if (!objectsByName.ContainsKey(graphicObject.Name.Text))
                    objectsByName.Add(graphicObject.Name.Text, graphicObject);
            }
        }
    }
}
