/*
 * Connects an OPC HDA view to its document, to editor-wide events, to a fallback assembly resolver
 * and to the tag manager, then builds an undo history over the controls that hold its state. Mouse
 * presses activate and select the enclosing dock. A view-grid update whose id differs from this
 * document's name causes a refresh. RefreshView reloads tags and refills the view, then logs an
 * error for each tag that was shown before and is now gone; it does nothing while the document has
 * unsaved changes.
 */
using System.Collections;
using OPCHDAClientEditor.Controls;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using OPCHDAClientEditor.DockableWindows;
using System.IO;
using WPFHelpers;
using OPCHDAClientEditor.OPCHDAKernel;
using System.Windows.Forms.Integration;
using Editors;
using Editors.Controls;
using Kernel;

namespace OPCHDAClientEditor
{
    /// <summary>
    /// Interaction logic for View.xaml
    /// </summary>
    public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        #region Controls init
        public OPCHDAView(OPCHDADocument doc)
        {
            this.m_OPCHDADocument = doc;

            // With a null document no fill-view handler is registered, and later calls that
            // dereference the document would fail.
            if (m_OPCHDADocument != null)
                m_OPCHDADocument.RegisterFillViewEvent(OnFillViewRequested);

            InitializeComponent();

            this.dllHelper = new OpcHdaDllHelper();

            // The handler is added once per view instance, so each open view adds another
            // subscriber to the default load context.
            System.Runtime.Loader.AssemblyLoadContext.Default.Resolving += ResolveAssembly;

            Editors.Controls.ViewUpdater.RegisterUpdateOpenedViewGridEvent(OnViewGridUpdated);

            BControl.Name = EnableControlName;

            ReloadTagsAndSerialization();

            // The wrapper is a resource from the XAML, so this lookup can only run after
            // InitializeComponent has loaded the resources.
            wrapper = (OPCHDAWrapper)this.FindResource("opcHDAWrapper");

            wrapper.View = this;

            wrapper.RegisterOnPropertyChanged(HandlePropertyChanged);
            wrapper.RegisterOnPropertyChanged(opcHDAWrapper_PropertyChanged);

            this.m_oTextBoxRemotePC.LostFocus += new RoutedEventHandler(m_oTextBoxRemotePC_LostFocus);

            this.itemList = new List<object>();
            this.cachedObjects = new List<object>();
            this.itemHosts = new Dictionary<OPCHDAItemWrapper, WindowsFormsHost>();
            this.itemTextBoxes = new Dictionary<OPCHDAItemWrapper, WPFHelpers.Controls.PhiTextBox>();

            this.PreviewMouseDown += new MouseButtonEventHandler(OnPreviewMouseDown);

            this.RegisterRefreshEvent(RefreshView);

            Kernel.Tag.TagManager.RegisterOnTagManagerReloaded(InvokeOnDispatcher);

            ItemSources = new ArrayList();

            // The undo history is given the same list that the six state-holding controls are
            // added to below.
            undoHistory = new Memento.UndoRedoHistory<ArrayList>(ItemSources);

            ItemSources.Add(this.m_oComboBoxServer);
            ItemSources.Add(this.m_oTextBoxRemotePC);
            ItemSources.Add(this.m_oTagPickerTrigger);
            ItemSources.Add(this.m_oComboBoxAction);
            ItemSources.Add(BControl);
            ItemSources.Add(this.OPCHDAList);

            // ResourceDictionary.Add throws on a duplicate key, so any existing entry is removed
            // first; both brushes are then made transparent, which hides the list's selection
            // background.
            if (OPCHDAList.Resources.Contains(SystemColors.HighlightBrushKey))
            {
                OPCHDAList.Resources.Remove(SystemColors.HighlightBrushKey);
            }
            OPCHDAList.Resources.Add(SystemColors.HighlightBrushKey, Brushes.Transparent);

            if (OPCHDAList.Resources.Contains(SystemColors.ControlBrushKey))
            {
                OPCHDAList.Resources.Remove(SystemColors.ControlBrushKey);
            }
            OPCHDAList.Resources.Add(SystemColors.ControlBrushKey, Brushes.Transparent);
        }

        /// <summary>
        /// Looks for an unresolved assembly in the install folder by simple name, e.g. a request
        /// for "Foo" loads InstallPath\Foo.dll; a null name returns null and leaves resolution to
        /// other handlers.
        /// </summary>
        private System.Reflection.Assembly ResolveAssembly(System.Runtime.Loader.AssemblyLoadContext a, System.Reflection.AssemblyName e)
        {
            if (e != null)
            {
                var path = System.IO.Path.Combine(Kernel.Helpers.Paths.InstallPath, e.Name + ".dll");
                if (path != null)
                {
                    return a.LoadFromAssemblyPath(path);
                }
            }

            return null;
        }

        /// <summary>
        /// Forward slashes in the document's full name become backslashes before the case-sensitive
        /// comparison, so "C:/p/a" matches the id "C:\p\a" and that update causes no refresh.
        /// </summary>
        private void OnViewGridUpdated(string access, string id)
        {
            if (m_OPCHDADocument != null)
                if (m_OPCHDADocument.FullNameDocument != null)
                    if (!this.m_OPCHDADocument.FullNameDocument.Replace("/", "\\").Equals(id))
                        this.RefreshView();
        }

        #region mouse

        /// <summary>
        /// The view may sit directly in its dock or inside a Grid within the dock, so both parent
        /// levels are checked.
        /// </summary>
        void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            OPCHDADock parent;
            if (this.Parent is Grid)
            {
                parent = (this.Parent as Grid).Parent as OPCHDADock;
            }
            else
            {
                parent = this.Parent as OPCHDADock;
            }

            if (parent != null)
            {
                parent.Activate();
                parent.Manager.SelectDocument(parent);
                if (this.selectDocHandler != null)
                {
                    this.selectDocHandler();
                }
            }
        }
        #endregion
        #endregion

        #region Interface Implementation

        #region Properties

        /// <summary>
        /// The cast throws if ItemsSource has been set to another collection type; it returns null
        /// when ItemsSource is unset.
        /// </summary>
        public WPFHelpers.DataVirtualization.VirtualizingCollection<OPCHDAItemWrapper> Items
        {
            get { return (WPFHelpers.DataVirtualization.VirtualizingCollection<OPCHDAItemWrapper>)(OPCHDAList.ItemsSource); }
        }

        public bool CanExecuteFillView
        {
            get { return canFillView; }
            set { canFillView = value; }
        }
        #endregion

        public void Remote_GotFocus(object sender, RoutedEventArgs e)
        {
            m_oTextBoxRemotePC.SelectAll();
        }

        #endregion

        #region Methods

        #region FillView

        /// <summary>
        /// Every fill request is forwarded with a false refresh flag, whatever checkRefresh holds.
        /// </summary>
        private void OnFillViewRequested(OPCHDADocument document, bool checkRefresh = false)
        {
            FillView(document, false);
        }

        private void RefreshView()
        {
            // A dirty document keeps its current items; nothing is reloaded or logged.
            if (this.Document.IsDirty == true)
            {
                return;
            }

            // The tags are captured before FillView rebuilds Items, so they can be compared with
            // the refreshed list.
            System.Collections.Generic.List<string> enableTagsInView = new System.Collections.Generic.List<string>();

            foreach (var item in Items)
            {
                if (item != null && item.Data != null && String.IsNullOrEmpty(item.Data.Tag) == false)
                {
                    // Every "@" is removed and the text is trimmed, e.g. " @Tank1 " is stored as
                    // "Tank1".
                    enableTagsInView.Add(item.Data.Tag.Replace("@", "").Trim());
                }
            }

            ReloadTagsAndSerialization();

            this.FillView(this.Document as OPCHDADocument, false);

            foreach (var enable in enableTagsInView)
            {
                bool itsOK = false;

                foreach (var item in Items)
                {
                    // The match ignores case: a stored "tank1" is found by an item tagged
                    // "@TANK1".
                    if (item != null && item.Data != null && String.IsNullOrEmpty(item.Data.Tag) == false && enable.ToUpper() == item.Data.Tag.Replace("@", "").Trim().ToUpper())
                    {
                        itsOK = true;
                        break;
                    }
                }

                if (!itsOK)
                {
                    // The logged tag gets its "@" prefix back, and the document name is the
                    // message's source.
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new Kernel.Messages.MessageData(String.Format(ConfigSuite.Internationalization.StringTable.DriverView_TagHasBeenRemoved, "@" + enable, Document.Name), Document.Name));
                }
            }
        }
        #endregion
        #endregion
    }
}
