using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Configuration;
using Editors;
using Editors.Dialogs;
using Graphics;
using Graphics.Objects;
using XceedPropertyGrid = Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid;

namespace Suite.Controls.GridProperty
{
    /// <summary>
    /// The property grid's state and the members the studio window calls (written from the pieces' uses and
    /// Main's calls): the object shown (Properties), the toolkit grid that lists its properties, the
    /// pending focus requests and the expression dialog's write-back. The view has no XAML: InitializeComponent
    /// builds it (the toolkit grid with the configuration controls as its editors, PropertyGrid.Editors.cs).
    /// </summary>
    public partial class PropertyGrid
    {
        private XceedPropertyGrid ToolkitGrid;
        private IPropertyContainer properties;
        private IPropertyContainer sourceObject;
        private object lastObject;
        private bool hasChanged;
        private PropertyChangedEventHandler propertyChangedHandler;
        private string focusTagName;
        private string focusPropertyName;
        private PropertyDescriptor focusDescriptor;
        private string focusCategory;
        private Guid focusId;
        private string focusScope;
        private ItemsControl dragTarget;
        private GExpr cachedExpression;
        private string editingCellValue;
        private int currentRowIndex;
        private bool contentLoaded;

        public PropertyGrid()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChangedHandler += value; }
            remove { propertyChangedHandler -= value; }
        }

        /// <summary>The object whose properties are shown; setting it refreshes the grid.</summary>
        public IPropertyContainer Properties
        {
            get { return properties; }
            set
            {
                properties = value;
                sourceObject = value;
                RefreshSelection();
            }
        }

        /// <summary>The toolkit grid (Main reselects a document's properties through it).</summary>
        public XceedPropertyGrid pgr
        {
            get { return ToolkitGrid; }
        }

        /// <summary>Shows the empty object (no selection).</summary>
        public void selectDummy()
        {
            Properties = new DummyObject();
        }

        /// <summary>Brings the row of a tag member into view once the object is shown.</summary>
        public void FocusTagMember(string tagName)
        {
            focusTagName = tagName;
            RefreshSelection();
        }

        /// <summary>Brings the property of a graphic object that a reference names into view once the object is shown.</summary>
        public void FocusProperty(string objectName, PropertyDescriptor property, string tagName, Guid itemId, string functionName)
        {
            focusPropertyName = objectName;
            focusDescriptor = property;
            focusCategory = tagName;
            focusId = itemId;
            focusScope = functionName;
            RefreshSelection();
        }

        /// <summary>The tags the expression boxes complete: the screen tags of the shown object's screen.</summary>
        private void UpdateAutoCompleteScreenTags()
        {
            AbstractGObject o = sourceObject as AbstractGObject;
            GDocument document = o != null ? o.ParentDocument : null;
            if (document != null && document.ScreenTags != null && document.ScreenTags.Dic != null)
                ConfigHelper.AutoCompleteScreenTags = document.ScreenTags.Dic;
            else
                ConfigHelper.AutoCompleteScreenTags = new Dictionary<string, string>();
        }

        /// <summary>The expression dialog was closed: its code goes into the expression it was opened on, unless cancelled.</summary>
        private void LogicDlg_Closed(object sender, EventArgs e)
        {
            LogicDlg dlg = sender as LogicDlg;
            if (dlg != null)
                dlg.Closed -= LogicDlg_Closed;
            if (dlg != null && dlg.m_bDialogResult && cachedExpression != null)
                cachedExpression.Expression = dlg.SourceCode;
            cachedExpression = null;
        }

        private void OnLogicDlgClosed(object sender, EventArgs e)
        {
            if (sender is LogicDlg dlg)
                dlg.Closed -= OnLogicDlgClosed;
            LogicDlg_Closed(sender, e);
        }

        public void InitializeComponent()
        {
            if (contentLoaded)
                return;
            contentLoaded = true;
            ToolkitGrid = new XceedPropertyGrid();
            AddEditorDefinitions();
            Content = ToolkitGrid;
        }

        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            contentLoaded = true;
        }

        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
        }
    }
}
