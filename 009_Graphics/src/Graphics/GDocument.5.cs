using ConfigSuite.Security;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Graphics
{
    public partial class GDocument : Editors.AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        #region Compiler functions

        /// <summary>
        /// Add a gnetcontrol driver's source code to the compiler
        /// the source code will be then utilized to compile the netdriver
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="_compiler"></param>
        /// <returns></returns>
        public bool addSourceNetControl(IGraphicObject obj, LogicalCompilerScript _compiler)
        {
            String key_source_code = null, value_source_code = null;
            String key_interface_source_code = null, value_interface_source_code = null;

            // A subscribed document adds no source and reports false.
            if (IsSubscribed)
            {
                return false;
            }

            try
            {
                if (obj is GNetControl)
                {//first insert the interface, then the class

                    // Keys are "I"+name and "Script"+name. An existing key is overwritten, so
                    // re-adding a control replaces its source. Empty source skips that entry but
                    // still returns true.
                    if (!string.IsNullOrEmpty(((GNetControl)obj).InterfaceSourceCode))
                    {
                        value_interface_source_code = ((GNetControl)obj).InterfaceSourceCode;
                        key_interface_source_code = string.Format("I{0}", ((GNetControl)obj).Name.Text);
                        if (_compiler.NetControlsSourceCode.ContainsKey(key_interface_source_code))
                        {
                            _compiler.NetControlsSourceCode[key_interface_source_code] = value_interface_source_code;
                        }
                        else
                        {
                            _compiler.NetControlsSourceCode.Add(key_interface_source_code, value_interface_source_code);
                        }
                    }

                    if (!string.IsNullOrEmpty(((GNetControl)obj).ClassSourceCode))
                    {
                        value_source_code = ((GNetControl)obj).ClassSourceCode;
                        key_source_code = string.Format("Script{0}", ((GNetControl)obj).Name.Text);
                        if (_compiler.NetControlsSourceCode.ContainsKey(key_source_code))
                        {
                            _compiler.NetControlsSourceCode[key_source_code] = value_source_code;
                        }
                        else
                        {
                            _compiler.NetControlsSourceCode.Add(key_source_code, value_source_code);
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// modifica codice in esecuzione
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private String ReplaceRunServiceCalls(String a)
        {
            String b;

            if (String.IsNullOrEmpty(a))
                return a;

            b = a;

            if (ListOfObjectsImplants != null)
            {
                int implantsCodeStart;
                int implantCodeEnd;

                foreach (string implantKey in ListOfObjectsImplants)
                {
                    // The search ignores case and finds only the first occurrence of each key in
                    // the text.
                    implantsCodeStart = a.IndexOf(implantKey, StringComparison.InvariantCultureIgnoreCase);

                    if (implantsCodeStart < 0)
                        continue;

                    // A match must start the text or follow a space, tab or semicolon, so a key
                    // that ends a longer identifier is not rewritten.
                    if (implantsCodeStart > 0 &&
                        a[implantsCodeStart - 1] != ' ' &&
                        a[implantsCodeStart - 1] != '\t' &&
                        a[implantsCodeStart - 1] != ';')
                        continue;

                    // A key directly followed by '.' is a member access on the object and is left
                    // unchanged.
                    if (implantsCodeStart + implantKey.Length < a.Length &&
                        a[implantsCodeStart + implantKey.Length] == '.')
                        continue;

                    implantCodeEnd = implantsCodeStart + implantKey.Length;

                    // Scan to the end of the statement. If a '{' comes first, the match opens a
                    // block and is not rewritten.
                    while (implantCodeEnd < a.Length && a[implantCodeEnd] != ';' && a[implantCodeEnd] != '{')
                        implantCodeEnd++;

                    if (implantCodeEnd >= a.Length || a[implantCodeEnd] == '{')
                        continue;

                    // The key up to the ';' becomes a service call, e.g. "v = Pump1;" gives "v =
                    // Kernel.AppClient.RunServiceClientHelper.RunServiceClient(\"Pump1\");" using
                    // the key's list spelling.
                    b = String.Concat(a.Substring(0, implantsCodeStart),
                                        "Kernel.AppClient.RunServiceClientHelper.RunServiceClient(\"",
                                                                                        implantKey,
                                                                                        "\")",
                                                                                        a.Substring(implantCodeEnd));
                    a = b;
                }//foreach
            }//if (ListOfObjectsImplants != null)

            return b;
        }

        /// <summary>
        /// collega la logica al documento
        /// </summary>
        void AttachDocumentLogic(Object a)
        {
            // Anything that is not IDocumentLogic is ignored. Otherwise logic and document are
            // linked both ways.
            if (!(a is IDocumentLogic))
                return;

            DocLogic = (IDocumentLogic)a;
            ((IDocumentLogic)a).Document = this;
        }
        #endregion

        #region Object Graphical Items Handler

        /// <summary>
        /// Clear the list of graphic objects 
        /// </summary>
        public void ClearItems()
        {
            graphicObjects.Clear();
        }

#if false // repeat of GDocument.12.2.cs
        public ReadOnlyCollection<IGraphicObject> Items
        {
            get 
            { 
                // A null list yields an empty read-only view.
                return (graphicObjects ?? new List<IGraphicObject>()).AsReadOnly();
            }
        }
#endif
        /// <summary>
        /// Add a graphic object to the graphic validator
        /// </summary>
        /// <param name="graphicObject"></param>
        public void AddObjectToList(IGraphicObject graphicObject)
        {
            if (graphicObject == null)
                throw new InvalidGraphicObjectNameException();

            // An object already in the list is ignored and not registered again.
            if (!graphicObjects.Contains(graphicObject))
            {
                graphicObject.RegisterAcceptGraphicObjectNameHandler(isValidGraphicObjectName);

                graphicObject.ParentSecurity = this;

                if (!string.IsNullOrEmpty(graphicObject.Name.Text))
                {
                    // An invalid name throws after the handler and ParentSecurity are set, and the
                    // object is not added.
                    if (isValidGraphicObjectName(graphicObject.Name, graphicObject) == false)
                        throw new InvalidGraphicObjectNameException();
                }
                else if (!(graphicObject is GGrouping))
                {
                    // An empty name gets a generated one from NamePrefix. Groupings pass
                    // themselves to the generator.
                    graphicObject.Name.Text = getNewNameForGraphicObject(graphicObject.NamePrefix, null);
                }
                else
                {
                    graphicObject.Name.Text = getNewNameForGraphicObject(graphicObject.NamePrefix, (GGrouping)graphicObject);
                }

                graphicObject.RegisterOnPropertyChanged(OnSubjectPropertyChanged);

                // The view element is always placed first and kept as the document's view element.
                if (graphicObject is GViewElement)
                {
                    graphicObjects.Insert(0, graphicObject);
                    viewElement = (GViewElement)graphicObject;
                }
                else
                {
                    graphicObjects.Add(graphicObject);
                }

                // The first object under a name stays indexed. A later duplicate does not replace
                // it.
                if (!objectsByName.ContainsKey(graphicObject.Name.Text))
                {
                    objectsByName.Add(graphicObject.Name.Text, graphicObject);
                }
            }
        }
        #endregion


    }//public partial class GDocument : Editors.AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler

}//namespace Graphics
