/*
 * RecipeView is a WPF scroll view that edits one RecipeDocument. The constructor subscribes to
 * property-changing and property-changed notifications on both the document and its SmartConfig,
 * and registers handlers keyed by the document's full name. It builds an undo/redo history over a
 * fixed list of controls plus the document, and wires events on the tag grid and the smart rich
 * text box. It recolours anchors when the recipe file's write time differs from the stored date,
 * and logs an error when a Recipe-type recipe file is missing. rtbLoad raises the doc-properties
 * or the smart-properties selection event, and BeginUndo opens a compound undo step.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls ;
using System.Windows.Input;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls;
using RecipeEditor.Mementos;
using RecipeEditor.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers.Utils;
using WPFHelpers.Controls;

namespace RecipeEditor
{
	public partial class RecipeView : ScrollViewer, IView, ISelectable, IDisposable, INotifyPropertyChanged
	{
        #region Fields
        /// <summary>
        /// Undo/redo history over referencedElements, created in the constructor; BeginUndo checks
        /// it for null before use.
        /// </summary>
        private RecipeUndoRedoHistory<ArrayList> history;
        ArrayList referencedElements;
        private bool isRecipeModified;
        public delegate void SelectDocPropertiesHandler();
        public delegate void SelectSmartPropertiesHandler(SmartConfig config);
        public event SelectDocPropertiesHandler SelectDocPropertiesEvent;
        public event SelectSmartPropertiesHandler SelectSmartPropertiesEvent;
        private char[] sep;
        /// <summary>
        /// Filled at field initialisation, while sep is only assigned late in the constructor from
        /// GetSmartRecipeSepTokens.
        /// </summary>
        private char[] recipeSepTokens = ConfigHelper.SmartRecipeTokens;
        public delegate void UpdateRecipeDatagrid();
        /// <summary>
        /// Static, so this delegate is shared by every RecipeView instance rather than held per
        /// view.
        /// </summary>
        static UpdateRecipeDatagrid updateItemDatagrid;
        public bool isDocProps = true;
        private RecipeDocument settings;
        private string strPathRelative;
        private RcpItem lastSelectedRecipeItem;
        private RcpItem lastSelectedRecipeItemCell;
        public delegate void HighlightSmartItem(EditorReference reference);
        /// <summary>
        /// Static like updateItemDatagrid, and the same holds for SelectSmartItemEvent below.
        /// </summary>
        static HighlightSmartItem HighlightSmartItemToColor;
        public delegate void SelectSmartItem(int index);
        static SelectSmartItem SelectSmartItemEvent;
        private EventHandler SearchEditor;
        private EditorReference editorRefIC = null;
        /// <summary>
        /// Propietats del document
        /// </summary>
        private RecipeDocProperty _docProps;
        private MouseButtonEventHandler DisplayCopySelectedCellEvent;
        private PropertyChangedEventHandler PropertyChangedEventHandler;
        private bool isUndoRedoFromSearch = false;
        #endregion

        #region Properties
        public IDocument Document { get; set; }
        public RecipeDocument Settings
        {
            get { return settings; }
        }
        public DataGridFix dgTagsObject
        {
            get { return dgTags; }
        }
        public RichTextBox rtbSmartEditorObject
        {
            get { return rtbSmartEditor; }
        }
        #endregion
        #region Constructors
        public RecipeView(RecipeDocument doc)
        {
            Document = doc;
            settings = doc;
            settings.RegisterFillViewEvent(new RecipeDocument.FillView(FillView));
            // InitializeComponent must run before anything touches dgTags, ptbPath or
            // rtbSmartEditor.
            InitializeComponent();
            // Document properties are initialised only for the Recipe type, not for DocProperties
            // documents.
            if (doc.TypeIndex ==
                (int)RecipeDocument.TypeRecipe.Recipe)
            {
                InitDocProp(false);
            }
            //Unload subscription
            settings.RegisterOnPropertyChanging(
                new PropertyChangingEventHandler(ProcessPropertyChanging));
            //Load subscription
            settings.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            // Notifications are enabled on SmartConfig before this view registers its own changing
            // and changed handlers on it.
            Settings.SmartConfig.SetNotficationChanges();
            settings.SmartConfig.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            settings.SmartConfig.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            // The order of this list matters, because the history receives Document's position in
            // it; with Document last, that index is 7.
            referencedElements = new ArrayList() { ptbPath, cBoxSaveMode, RecipeItems, tpTriggerSave, tpTriggerLoad, m_oRelative, cbType, Document };
            history = new RecipeUndoRedoHistory<ArrayList>(referencedElements, referencedElements.IndexOf(Document));

            GeneralUndo(doc);
            dgTags.SizeChanged += new SizeChangedEventHandler(dgTags_SizeChanged);
            dgTags.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(dgTags_BeginningEdit);
            dgTags.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(dgTags_CellEditEnding);
            dgTags.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dgTags_SelectedCellsChanged);
            dgTags.PreviewKeyDown += new KeyEventHandler(dgTags_PreviewKeyDown);
            HookControlEvents();
            // Keeps a blank row at the end of the grid for new entries. If the last item has a tag
            // name, an empty RcpItem is appended. If its tag name is empty, nothing changes, and
            // an empty collection gets no row.
            if (RecipeItems.Count > 0)
            {
                if (!string.IsNullOrEmpty(RecipeItems[RecipeItems.Count - 1].TagName)) RecipeItems.Add(new RcpItem());
            }
            PreviewMouseDown += new MouseButtonEventHandler(MOUSDOWN);
            rtbSmartEditor.GotFocus += new RoutedEventHandler(rtbLoad);
            rtbSmartEditor.ContextMenuOpening += new ContextMenuEventHandler(UpdateAnchors);
            // One handler serves the preview and the bubbling mouse down and up events of the
            // editor.
            rtbSmartEditor.MouseDown += new MouseButtonEventHandler(rtbSmartEditor_MouseButton);
            rtbSmartEditor.MouseUp += new MouseButtonEventHandler(rtbSmartEditor_MouseButton);
            rtbSmartEditor.PreviewMouseDown += new MouseButtonEventHandler(rtbSmartEditor_MouseButton);
            rtbSmartEditor.PreviewMouseUp += new MouseButtonEventHandler(rtbSmartEditor_MouseButton);
            // Each of these four registrations uses Document.FullName as its key, which ties the
            // handlers to this document.
            Events.RegisterSetAnchorValueEvent(new Events.SetAnchorValue(GetRecipeSmartClicked), Document.FullName);
            Events.RegisterAnchorItemEvent(new Events.AnchorItem(SmartConfigManagement), Document.FullName);
            Events.RegisterGViewBeginCompoundDo(new Events.GViewBeginCompoundDoHandler(BeginUndo), Document.FullName);
            Events.RegisterGViewEndCompoundDo(new Events.GViewEndCompoundDoHandler(EndUndo), Document.FullName);
            this.sep = ConfigHelper.GetSmartRecipeSepTokens();

            // A relative RecipePath is resolved against the document's Folder, and an absolute one
            // is used as stored.
            string pathFile = settings.RecipePath;
            if (settings.IsRelativePath)
            {
                //Càlcul final del path
                //relatiu al workspace
                pathFile = Paths.GetPathAbsolutFromProjectPath(
                    settings.RecipePath, settings.Folder);
            }
            if (!string.IsNullOrEmpty(pathFile))
            {
                if (Paths.Exists(pathFile))
                {
                    //Si el fitxer esta modificat
                    if (File.GetLastWriteTime(pathFile) !=
                        settings.SmartConfig.ModifiedDate)
                    {
                        this.settings.ColorAnchors(false, rtbSmartEditor, null, "");
                    }
                }
            }

            // Brush events are hooked only for items that exist now; SmartItemsChanged receives
            // later changes to the collection.
            foreach (SmartItem item in Settings.SmartConfig.SmartItems)
            {
                item.RegisterBrushEditorEvent(new SmartItem.BrushEditor(AnchorBrushChanged));
            }
            Settings.SmartConfig.SmartItems.RegisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(SmartItemsChanged));
            // rtbLoad is also attached to GotFocus above, so it runs on load and again on each
            // focus.
            rtbSmartEditor.Loaded += new RoutedEventHandler(rtbLoad);

            if (Settings.TypeIndex == (int)RecipeDocument.TypeRecipe.Recipe)
            {
                string recipeFile;
                if (Settings.IsRelativePath)
                {
                    // Standard Uri resolution applies: an absolute ptbPath value ignores the base,
                    // and a base without a trailing separator loses its last segment. For example,
                    // base C:\p\r with a.rcp gives C:\p\a.rcp.
                    recipeFile = new Uri(new Uri(Settings.Folder), this.ptbPath.Valor).LocalPath;
                }
                else
                {
                    recipeFile = new Uri(new Uri(Paths.ProjectPath), this.ptbPath.Valor).LocalPath;
                }
                // A missing recipe file is only logged, and construction still completes.
                if (!File.Exists(recipeFile))
                {
                    Logger.Log(LogLevel.MessageSeverity.Error, StringTable.Recipe_PathFile);
                }
            }
        }
        #endregion
        /// <summary>
        /// Al cargarse el RichTextBox, lanza el evento de propiedades del documento
        /// o el de la configuración smart según el tipo de receta.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void rtbLoad(object sender, RoutedEventArgs e)
        {
            // Any TypeIndex other than DocProperties takes the smart branch, which passes the
            // document's SmartConfig.
            if (((RecipeDocument)Document).TypeIndex == (int)RecipeDocument.TypeRecipe.DocProperties)
            {
                // Each event is raised only when it has subscribers, so loading with no listener
                // does nothing.
                if (SelectDocPropertiesEvent != null)
                {
                    SelectDocPropertiesEvent();
                }
            }
            else if (SelectSmartPropertiesEvent != null)
            {
                SelectSmartPropertiesEvent(((RecipeDocument)Document).SmartConfig);
            }
        }

        /// <summary>
        /// Registered in the constructor as this document's compound-do begin handler; later
        /// changes are grouped until the matching end handler runs.
        /// </summary>
        public void BeginUndo(bool canStopCompoundDo)
        {
            if (history != null)
            {
                history.BeginCompoundDo();
                
            }
        }
    }
}
