using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Graphics.Objects
{
    /// <summary>
    /// Defines a tab in a graphic object tabset control
    /// </summary>
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        #region Properties

        /// <summary>
        /// return a part of the head html string
        /// </summary>
        [Browsable(false)]
        public string HeadObjectsConstructorsFromDocs
        {
            // Built up by GenHeadScript, which appends each child's headObjectsConstructors in
            // childNames order.
            get { return backgroundKey; }
        }

        /// <summary>
        /// Return a part of the html string with objects to be loaded
        /// </summary>
        [Browsable(false)]
        public string HeadObjectsToLoadFromDocs
        {
            get
            {
                return foregroundKey;
            }
        }

        /// <summary>
        /// Gets or sets the list of child that use items in other childs
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, string> UsedItems
        {
            get
            {
                // A null field yields a fresh empty dictionary each time, so entries added to the
                // returned instance are not kept unless assigned back.
                return usedItems ?? new Dictionary<string, string>();
            }
            set
            {
                usedItems = value;
            }
        }

        #endregion Properties


        #region Public Methods

        /// <summary>
        /// Generates the head script.
        /// </summary>
        /// <param name="webPath">The web path.</param>
        public void GenHeadScript(string webPath)
        {
            var parentDoc = ParentDocument;
            GDocument.CopyAllImages();
            // Computed once and shared by every child's SaveHTML call.
            var mimeTypeslist = GDocument.FillTemplateWebList();
            foreach (string filecomposite in childNames)
            {
                GDocument auxitem = null;

                // A saved .gra file takes precedence; otherwise the parent editor is asked to
                // create the document.
                if (File.Exists(Paths.GraphicsPath + filecomposite + ".gra"))
                {
                    auxitem = new GDocument(false).Open(Paths.GraphicsPath + filecomposite + ".gra") as GDocument;
                    auxitem.Editor = new GEditor();
                }
                else
                {
                    if ((parentDoc.Editor.CreateDocument(filecomposite) as GDocument) is GDocument iGraphic)
                        auxitem = iGraphic;
                }
                // Even a created document is only exported if its path exists on disk; otherwise
                // an error is logged.
                if (auxitem != null && File.Exists(auxitem.Path))
                {
                    //add the tab tooltip expression to the graphic objects of the child,
                    //only if the field is set and the graphic object has no tooltip of its own.
                    foreach (IGraphicObject graphicObject in auxitem.Items)
                    {
                        AbstractGObject gObject = graphicObject as AbstractGObject;
                        if (gObject != null && string.IsNullOrEmpty(gObject.Tooltip.Expression) && !string.IsNullOrEmpty(Tooltip.Expression))
                        {
                            // Cloned rather than assigned so children do not share the tab's
                            // expression instance.
                            gObject.Tooltip = Tooltip.Clone() as GExpr;
                            gObject.Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                        }
                    }
                    auxitem.SaveHTML(webPath, this, templates: mimeTypeslist);
                    // Appends without separators, so children yielding "A" and then "B" add "AB"
                    // to whatever is already there.
                    backgroundKey += auxitem.headObjectsConstructors;
                }
                else
                {
                    string message = string.Format(StringTable.GTab_ChildSaveHTMLError, filecomposite);
                    Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(message, ParentDocument.FullNameDocument, GetEditorReference()));
                }
            }
        }

        #endregion Public Methods
    }
}
