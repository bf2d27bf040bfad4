using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Commands;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DynamicExpresso;
using Graphics.Objects.Properties;
using Graphics.PageObjects.Charts;
using Graphics.PageObjects.Gauges;
using Graphics.PageObjects.Netsens;
using Graphics.PageObjects.Reports;
using ImagesEditor;
using Kernel;
using Kernel.Collections;
using Kernel.DataDictionary;
using Kernel.DataDictionary.DataTypes;
using Kernel.Helpers;
using Kernel.Messages;
using ScottPlot;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        #region Methods

        /// <summary>
        /// Restituisce tutti gli script di tipo di testa degli oggetti inserito nelle pagine passate per parametro
        /// </summary>
        /// <param name="webPath"></param>
        public void GenHeadScript(string webPath)
        {
            var docRoot = ParentDocument;     // singletone quindi uno è uguale all'altro
            List<string> docs = null;

            GDocument.CopyAllImages();        // copio tutte le immagini utilizzate nei documenti sulla cartella images del server
            docs = GDocument.FillTemplateWebList();

            foreach (string doc in childNames)
            {
                GDocument child = null;

                if (File.Exists(string.Concat(Paths.GraphicsPath, doc, ".gra")))
                {
                    // A child saved on disk is read from its file rather than from the open
                    // documents, so the export uses the stored version and not the state of the
                    // running parent document.
                    child = new GDocument(false).Open(string.Concat(Paths.GraphicsPath, doc, ".gra")) as GDocument; // devo aprire il documento, leggendolo da file, perchè mi serve la versione docs, altrimenti va in pari col padre che attualmente è in esecuzione
                    if (child != null)
                    {
                        child.Editor = new GEditor(); // crea stesso tipo di documento
                    }
                }
                else
                {
                    child = docRoot.Editor.CreateDocument(doc) as GDocument;
                }

                // A child that could not be opened, or whose file does not exist yet, is logged as
                // an error and skipped, so one bad page does not stop the export of the others.
                if (child is null || !File.Exists(child.Path))
                {
                    var message = new MessageData(string.Format(StringTable.GTab_ChildSaveHTMLError, doc),
                                                  ParentDocument.FullNameDocument, GetEditorReference());

                    Logger.Log(LogLevel.MessageSeverity.Error, message);
                    continue;
                }

                foreach (var item in child.Items)
                {
                    var tmp = item as AbstractGObject;
                    // The tab's tooltip is only handed down when the tab has one and the element
                    // has none; an element's own tooltip is never overwritten.
                    if (tmp is null || !string.IsNullOrEmpty(tmp.Tooltip.Expression) || string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        continue;
                    }

                    // Each element gets its own clone, so later changes to one element's tooltip
                    // do not touch the tab or its other elements.
                    tmp.Tooltip = Tooltip.Clone() as GExpr;
                    tmp.Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                }

                child.SaveHTML(webPath, this, docInHtml: docs);
                // Head scripts are appended per child, so the result grows in the order of
                // childNames and repeats if this runs again without clearing it.
                headObjectsConstructors += child.headObjectsConstructors;
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Contiene il codice di testa degli oggetti nei documenti da caricare per il lato web
        /// </summary>
        [Browsable(false)]
        public string HeadObjectsConstructorsFromDocs { get => headObjectsConstructors; }

        /// <summary>
        /// Contiene il codice per il caricamento degli oggetti nei documenti caricati da gestire per il lato web
        /// </summary>
        [Browsable(false)]
        public string HeadObjectsToLoadFromDocs { get => headObjectsToLoad; }

        /// <summary>
        /// Oggetti utilizzati nel documento associati ai campi da aggiornare via websocket
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, string> UsedItems
        {
            // With no map assigned, callers get a fresh empty dictionary each time; entries added
            // to it are not kept.
            get => resourceMap ?? new Dictionary<string, string>();
            set => resourceMap = value;
        }

        #endregion Properties
    }
}
