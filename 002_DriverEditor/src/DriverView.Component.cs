/*
 * Loads the driver view's compiled markup once and hooks its named elements and event handlers
 * into this class as WPF's loader reports them. InitializeComponent sets _contentLoaded before
 * loading, so a later call returns at once. LoadComponent then calls Connect once per connection
 * id. Connect stores each element in its field and, for the filter box, one grid and the tags
 * grid, attaches the handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors.Controls;
using WPFHelpers.Controls;

namespace DriverEditor
{
    /// <summary>
    /// The loading of the view DriverView.xaml (compiled to driverview.baml): the elements it names are the fields of
    /// View.xaml.cs, so the code the markup compiler would generate for it (those fields again) is left out of the
    /// build and its two members stand here; the connection ids are the markup's, in document order.
    /// </summary>
    public partial class DriverView
    {
        /// <summary>
        /// Set before LoadComponent runs, so a repeated or re-entrant InitializeComponent returns
        /// early instead of loading the markup twice.
        /// </summary>
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/DriverEditor;component/driverview.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Explicit IComponentConnector implementation, called by the loader through the interface.
        /// Each id must match the markup's order, or the cast to the field's type throws
        /// InvalidCastException.
        /// </summary>
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1: gridDriver = (Grid)target; return;
                case 2: BControl = (BoolControl)target; return;
                case 3: btnHelp = (Button)target; return;
                case 4: tbStatus = (TextBlock)target; return;
                case 5: tpStatus = (TagPicker)target; return;
                case 6: tbStatusRead = (TextBlock)target; return;
                case 7: tpStatusRead = (TagPicker)target; return;
                case 8: tbStatusWrite = (TextBlock)target; return;
                case 9: tpStatusWrite = (TagPicker)target; return;
                case 10: gbInfo = (GroupBox)target; return;
                case 11: tbIp = (TextBlock)target; return;
                case 12: gInfo = (StackPanel)target; return;
                case 13: gbInfoWorkshet = (GroupBox)target; return;
                case 14: gInfoWorksheet = (StackPanel)target; return;
                case 15: gbRead = (GroupBox)target; return;
                case 16: gridRead = (Grid)target; return;
                case 17: TagPickerTriggerRead = (TagPicker)target; return;
                case 18: ckbRefreshTime = (CheckBox)target; return;
                case 19: ckbDelayTime = (CheckBox)target; return;
                case 20: ckReadOnlyOnScreen = (CheckBox)target; return;
                case 21: gbWrite = (GroupBox)target; return;
                case 22: TagPickerTriggerWrite = (TagPicker)target; return;
                case 23: ckbTagChanged = (CheckBox)target; return;
                case 24: spStructureTagChanged = (StackPanel)target; return;
                case 25: gbGrid = (GroupBox)target; return;
                case 26:
                    tbFilter = (TextBox)target;
                    tbFilter.TextChanged += OnFilterTextChanged;
                    tbFilter.PreviewKeyDown += OnFilterPreviewKeyDown;
                    return;
                case 27:
                    ((Grid)target).SizeChanged += ResizeTagsGrid;
                    return;
                case 28:
                    gridTags = (DataGridFix)target;
                    gridTags.Sorting += OnTagsGridSorting;
                    gridTags.PreviewKeyDown += OnGridKeyDown;
                    gridTags.GotKeyboardFocus += DataGridEvent;
                    gridTags.SelectionChanged += OnGridSelectionChanged;
                    // ScrollChanged is a routed event raised by the ScrollViewer inside the data
                    // grid. It is therefore caught with AddHandler on the grid, because the grid
                    // has no plain event for it.
                    gridTags.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(HandleScrollChanged));
                    return;
            }
            _contentLoaded = true;
        }
    }
}
