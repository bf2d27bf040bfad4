/*
 * A WPF property-grid editor that keeps a list of Tag/ScreenTag pairs in a DataGrid, with a blank
 * last row for entering new pairs. Selecting a grid row stores the grid in _dg, keeps a snapshot
 * of the row in _lastBtnSelected and a separate working copy in _lbtnSelected. The combo box and
 * the TagPicker then edit that working copy. UpdateScreenTags merges the copy into a clone of
 * ScreenTagsDictionary, swaps it in and restores the blank row. The edit handlers return early
 * until a selection change has set _dg, so that event has to come first.
 */
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Editors.Controls;
using Graphics;
using Graphics.Objects;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for ScreenTagsPicker.xaml
    /// </summary>
    public partial class ScreenTagsPicker
    {

        #region Dependencies

        /// <summary>
        /// The change callback inverts the _enabled field behind the CLR Enabled wrapper and does
        /// not copy the new value into it, so the wrapper and this dependency value are kept in
        /// separate storage. Coercion turns null into true.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(ScreenTagsPicker), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (a, c) => { (a as ScreenTagsPicker).Enabled = !(a as ScreenTagsPicker).Enabled; },
                (a, c) => (c != null) ? c : true));

        /// <summary>
        /// When a collection with no items is assigned, the change callback adds one blank pair, so
        /// the grid still has a row for entry. The default collection in the metadata is a single
        /// instance, and every picker that never sets this property uses that same instance.
        /// </summary>
        public static readonly DependencyProperty ScreenTagsDictionaryProperty =
            DependencyProperty.Register("ScreenTagsDictionary", typeof(PHIObservableCollectionWpf<PairTagScreenTag>), typeof(ScreenTagsPicker),
                new FrameworkPropertyMetadata(new PHIObservableCollectionWpf<PairTagScreenTag>(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (a, c) => { if ((a as ScreenTagsPicker) != null && (a as ScreenTagsPicker).ScreenTagsDictionary.Count == 0) (a as ScreenTagsPicker).ScreenTagsDictionary.Add(new PairTagScreenTag()); },
                    (a, c) => (c != null) ? c : new PHIObservableCollectionWpf<PairTagScreenTag>()));

        /// <summary>
        /// Names are copied from every item except the last one. For example, 3 items give 2 names
        /// and set ScreenTagsIsEnabled to true, while a single item gives no names and sets it to
        /// false.
        /// </summary>
        public static readonly DependencyProperty ScreenTagsProperty =
            DependencyProperty.Register("ScreenTags", typeof(PHIObservableCollectionWpf<ScreenTagItem>), typeof(ScreenTagsPicker),
                new FrameworkPropertyMetadata(new PHIObservableCollectionWpf<ScreenTagItem>(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (a, c) =>
                    {
                        (a as ScreenTagsPicker).ScreenTagsNames.Clear();
                        for (var i = 0; i < (a as ScreenTagsPicker).ScreenTags.Count - 1; i++)
                            (a as ScreenTagsPicker).ScreenTagsNames.Add((a as ScreenTagsPicker).ScreenTags[i].Name);
                        if ((a as ScreenTagsPicker).ScreenTags.Count > 1)
                            (a as ScreenTagsPicker).ScreenTagsIsEnabled = true;
                        else (a as ScreenTagsPicker).ScreenTagsIsEnabled = false;
                    },
                    (a, c) => c != null ? c : new PHIObservableCollectionWpf<ScreenTagItem>()));

        /// <summary>
        /// A new Target resets the pair list to one blank row. SetCollection is called on the
        /// existing instance, so whatever is bound to that instance sees the reset.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(string), typeof(ScreenTagsPicker), new FrameworkPropertyMetadata("",
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (a, c) =>
                {
                    var sTagPicker = (a as ScreenTagsPicker);
                    // A clone is taken only to get a collection of the same type; it is cleared
                    // right away.
                    var dictClean = (PHIObservableCollectionWpf<PairTagScreenTag>) sTagPicker.ScreenTagsDictionary.Clone();
                    dictClean.Clear();
                    dictClean.Add(new PairTagScreenTag());
                    sTagPicker.ScreenTagsDictionary.SetCollection(dictClean);
                    sTagPicker.STPConfig.SetNotificationChanges(false);
                },
                (a, c) => (c != null) ? c : ""));

        /// <summary>
        /// The change callback does nothing. Coercion replaces null with a new GScreenTagsPicker,
        /// so the STPConfig calls in the other callbacks have an object to use.
        /// </summary>
        public static readonly DependencyProperty STPConfigProperty =
            DependencyProperty.Register("STPConfig", typeof(GScreenTagsPicker), typeof(ScreenTagsPicker), new FrameworkPropertyMetadata(new GScreenTagsPicker(),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (a, c) => { },
                (a, c) => c != null ? c : new GScreenTagsPicker()));

        #endregion

        #region Attributes & Properties

        private ItemsControl _itemsCtrl;
        private GEditor _ge;
        private bool _screenTagsIsEnabled;
        private bool _enabled;
        private bool _isGridKeyboardResult;

        /// <summary>
        /// _lbtnSelected is the working copy of the row being edited. _lastBtnSelected is the row's
        /// value at selection time, and UpdateScreenTags uses it to find the row to replace. When
        /// it is null, the edited pair is added as a new row.
        /// </summary>
        private PairTagScreenTag _lbtnSelected;
        private PairTagScreenTag _lastBtnSelected;

        /// <summary>
        /// _dg is the grid that last raised selection or Enter handling. Every edit path checks it
        /// and returns if it is null.
        /// </summary>
        private DataGrid _dg;

        /// <summary>
        /// _lastDictionary holds the clone that EnsureEmptyLastRow builds before copying it back.
        /// </summary>
        private PHIObservableCollectionWpf<PairTagScreenTag> _lastDictionary;

        private List<string> _screenTagsNames;

        public PHIObservableCollectionWpf<ScreenTagItem> ScreenTags
        {
            get { return (PHIObservableCollectionWpf<ScreenTagItem>) GetValue(ScreenTagsProperty) ?? STPConfig.ScreenTags; }
            set { SetValue(ScreenTagsProperty, value); }
        }

        /// <summary>
        /// UpdateScreenTags replaces this collection with a new instance through the setter.
        /// EnsureEmptyLastRow and the Target callback instead refill the existing instance through
        /// SetCollection.
        /// </summary>
        public PHIObservableCollectionWpf<PairTagScreenTag> ScreenTagsDictionary
        {
            get
            {
                return (PHIObservableCollectionWpf<PairTagScreenTag>) GetValue(ScreenTagsDictionaryProperty) ??
                       STPConfig.ScreenTagsDictionary;
            }
            set { SetValue(ScreenTagsDictionaryProperty, value); }
        }

        public GScreenTagsPicker STPConfig
        {
            get { return (GScreenTagsPicker) GetValue(STPConfigProperty); }
            set { SetValue(STPConfigProperty, value); }
        }

        public string Target
        {
            get { return (string) GetValue(TargetProperty) ?? STPConfig.Target; }
            set { SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// This is a plain field, not a dependency property. Its value comes from the ScreenTags
        /// change callback.
        /// </summary>
        public bool ScreenTagsIsEnabled
        {
            get { return _screenTagsIsEnabled; }
            set
            {
                if (_screenTagsIsEnabled == value) return;
                _screenTagsIsEnabled = value;
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
            }
        }

        public List<string> ScreenTagsNames
        {
            get { return _screenTagsNames; }
            set { _screenTagsNames = value; }
        }

        #endregion

        /// <summary>
        /// The working objects are created before InitializeComponent, so any handler wired in the
        /// XAML that fires during loading finds _lbtnSelected non-null.
        /// </summary>
        public ScreenTagsPicker()
        {
            _itemsCtrl = new ItemsControl();
            _ge = new GEditor();
            _screenTagsNames = new List<string>();
            _screenTagsIsEnabled = true;

            _lbtnSelected = new PairTagScreenTag();
            _lastBtnSelected = new PairTagScreenTag();
            _lastDictionary = new PHIObservableCollectionWpf<PairTagScreenTag>();
            InitializeComponent();
        }


        /// <summary>
        /// Click in remove button
        /// </summary>
        private void ToogleComboBoxClick(object sender, RoutedEventArgs e)
        {
            // The grid is found through the visual tree from the button, not through _dg, so this
            // works even before any row was selected.
            var dg = WPFHelper.GetVisualParent<DataGrid>(sender as Visual);
            if (dg == null) return;
            var dict = dg.ItemsSource as PHIObservableCollectionWpf<PairTagScreenTag>;
            var listBaseDictionary = dict.ToList();

            // If there are several rows and a real row other than the last is selected, that row
            // is removed. For example, in [A, B, blank] with index 0 selected, only A is removed.
            // An index of -1 (no selection) falls through to the later checks.
            if (listBaseDictionary.Count > 1 && dg.SelectedIndex >= 0 && dg.SelectedIndex != listBaseDictionary.Count - 1)
            {
                dict.Remove(listBaseDictionary[dg.SelectedIndex]);
                return;
            }

            //validate if is first item
            if (listBaseDictionary.Count == 1 && !listBaseDictionary.First().ScreenTag.Equals(""))
            {
                // With a single filled row, a blank row is added first and then row 0 is removed,
                // which leaves [blank].
                dict.Add(new PairTagScreenTag());
                dg.SelectedItem = dg.Items[0];
                dict.Remove((PairTagScreenTag) dg.SelectedItem);
                return;
            }

            if (dict.Count == 0)
            {
                dict.Add(new PairTagScreenTag());
                return;
            }

            //validate like last object in List
            if (dg.SelectedIndex != listBaseDictionary.Count - 1 || dg.SelectedIndex == 0)
                return;
            if (listBaseDictionary[dg.SelectedIndex].ScreenTag.Equals(""))
                return;

            // The selected last row is filled and is not the first row, so a blank row is added
            // and the filled row is removed. For example, [A, B] with index 1 selected becomes [A,
            // blank].
            dict.Add(new PairTagScreenTag());
            dict.Remove((PairTagScreenTag) dg.SelectedItem);
        }

        /// <summary>
        /// Event loses Focus
        /// </summary>
        private void ChangeComboBoxValueAndUpdateDictionary(object sender, KeyboardFocusChangedEventArgs e)
        {
            // This runs when the TagPicker loses focus. It is skipped while the picker reports
            // IsValidating.
            var tb = sender as TagPicker;
            if (tb == null || _dg == null || _dg.SelectedItem == null || tb.IsValidating)
                return;

            _lbtnSelected.Tag = tb.GetText();

            // The typed text is compared with the grid row, and so is any ScreenTag the combo
            // already put in the working copy. If neither differs, or both fields of the copy are
            // empty, nothing is committed.
            var a = _lbtnSelected.Tag != (_dg.SelectedItem as PairTagScreenTag).Tag;
            var b = _lbtnSelected.ScreenTag != (_dg.SelectedItem as PairTagScreenTag).ScreenTag;

            if (!a && !b)
                return;
            if (string.IsNullOrEmpty(_lbtnSelected.Tag) && string.IsNullOrEmpty(_lbtnSelected.ScreenTag))
                return;

            UpdateScreenTags();
        }

        /// <summary>
        /// Event Selection
        /// </summary>
        private void DataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every other handler uses the grid stored here.
            _dg = sender as DataGrid;
            if (_dg.SelectedItem == null)
                return;

            var selected = (PairTagScreenTag) _dg.SelectedItem;
            // Selecting a blank row clears the snapshot, so a pair entered there is added as a
            // new row.
            if (!string.IsNullOrEmpty(selected.Tag) || !string.IsNullOrEmpty(selected.ScreenTag))
                _lastBtnSelected = (PairTagScreenTag) selected.Clone();
            else
                _lastBtnSelected = null;

            // The row is cloned into the working copy only when its values differ from the copy.
            // Edits then go to the clone, not to the row object in the grid.
            if (_lbtnSelected.ScreenTag != selected.ScreenTag || _lbtnSelected.Tag != selected.Tag)
                _lbtnSelected = (PairTagScreenTag) selected.Clone();
        }

        /// <summary>
        /// Event Selection
        /// </summary>
        private void CboListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbo = sender as ComboBox;
            if (cbo == null || cbo.SelectedItem == null || _dg == null || _dg.SelectedItem == null)
                return;

            // This records the combo choice before the duplicate check, so the working copy holds
            // it even when the choice is rejected.
            _lbtnSelected.ScreenTag = cbo.SelectedItem.ToString();

            foreach (PairTagScreenTag pair in ScreenTagsDictionary)
                if (pair.ScreenTag == _lbtnSelected.ScreenTag && pair.Tag != "")
                {
                    string warningMessage = string.Format(
                        StringTable.Button_Action_ScreenTagsPicker_ScreenTagAlreadyUsed, pair.ScreenTag);

                    CustomMessageBox.Show(warningMessage,
                        StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, warningMessage);

                    // Clearing the combo raises this handler again with SelectedItem null, and
                    // that call returns at the first guard.
                    cbo.SelectedValue = null;
                    var collection = _dg.Items;
                    if (collection != null)
                        collection.Refresh();
                    _dg.SelectedItem = null;
                    return;
                }

            // The update runs only if the working copy holds a value in at least one field.
            if (!string.IsNullOrEmpty(_lbtnSelected.ScreenTag) || !string.IsNullOrEmpty(_lbtnSelected.Tag))
                UpdateScreenTags();
        }

        /// <summary>
        /// Update collection in property view
        /// </summary>
        private void UpdateScreenTags()
        {
            if (_dg == null)
                return;

            // All merging is done on a clone, and the result is assigned back only at the end.
            var dict1 = (PHIObservableCollectionWpf<PairTagScreenTag>) ScreenTagsDictionary.Clone();

            var b = false;
            for (var i = 0; i < dict1.Count; i++)
            {
                if (_lastBtnSelected == null)
                    break;

                // Matching on both fields finds the row that was selected. For example, with
                // [A/s1, blank], selecting row 0 and typing X replaces row 0 with X/s1. Clearing
                // the snapshot and setting b marks the edit as already placed.
                if (_lastBtnSelected.ScreenTag == dict1[i].ScreenTag && _lastBtnSelected.Tag == dict1[i].Tag)
                {
                    dict1[i] = _lbtnSelected;
                    _lastBtnSelected = null;
                    b = true;
                    break;
                }
            }

            // Only the first other row that uses the same non-empty ScreenTag is removed, so each
            // screen tag appears in at most one row after this step.
            for (var i = 0; i < dict1.Count; i++)
            {
                if (string.IsNullOrEmpty(dict1[i].ScreenTag) || dict1[i].Equals(_lbtnSelected))
                    continue;
                if (!dict1[i].ScreenTag.Equals(_lbtnSelected.ScreenTag)) continue;
                dict1.Remove(dict1[i]);
                break;
            }

            // A pair that did not replace a row goes just before the blank last row if one exists,
            // and otherwise at the end.
            if (!b)
            {
                if (string.IsNullOrEmpty(dict1[dict1.Count - 1].ScreenTag) &&
                    string.IsNullOrEmpty(dict1[dict1.Count - 1].Tag))
                    dict1.Insert(dict1.Count - 1, _lbtnSelected);
                else
                    dict1.Add(_lbtnSelected);
            }

            // The setter assigns a new instance. After that, the selection is cleared, the working
            // copy is reset and the keyboard flag is cleared, so the next edit starts from a fresh
            // selection.
            ScreenTagsDictionary = dict1;
            STPConfig.SetNotificationChanges(false);
            EnsureEmptyLastRow();
            _dg.Items.Refresh();
            _dg.SelectedItem = null;
            _lbtnSelected = new PairTagScreenTag();
            _isGridKeyboardResult = false;
        }

        /// <summary>
        /// Keep an empty row at the end of the collection
        /// </summary>
        private void EnsureEmptyLastRow()
        {
            // An empty collection is left empty here. The blank row for that case comes from the
            // ScreenTagsDictionary change callback.
            if (ScreenTagsDictionary.Count <= 0)
                return;

            var lastPair = ScreenTagsDictionary[ScreenTagsDictionary.Count - 1];
            if (string.IsNullOrEmpty(lastPair.ScreenTag) && string.IsNullOrEmpty(lastPair.Tag))
                return;

            // The new blank row is added to a clone, and SetCollection then refills the current
            // collection in place.
            _lastDictionary = (PHIObservableCollectionWpf<PairTagScreenTag>) ScreenTagsDictionary.Clone();
            _lastDictionary.Add(new PairTagScreenTag());
            ScreenTagsDictionary.SetCollection(_lastDictionary);
        }

        #region Events

        private void DataGrid_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (!(sender is DataGrid)) return;
            var dg = (DataGrid) sender;
            if (e.Key != Key.Enter) return;
            // Enter only moves focus back to the grid after a combo in the grid has lost focus,
            // which sets the flag. The flag is cleared again by UpdateScreenTags.
            if (!_isGridKeyboardResult) return;
            _dg = dg;
            _dg.Focus();
        }

        private void DataGridCboLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // This flag gates the Enter handling in DataGrid_OnPreviewKeyUp.
            _isGridKeyboardResult = true;
        }

        /// <summary>
        /// On each size change, if the edited property belongs to a GButton whose parent document
        /// has a screen-tag dictionary, that dictionary is passed to the TagPicker that raised the
        /// event. Every missing link in the chain DataContext, PropertyItem, GButton,
        /// ParentDocument, ScreenTags, Dic ends the handler without change.
        /// </summary>
        private void MSEKTagEditor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext == null)
                return;

            PropertyItem pi = DataContext as PropertyItem;
            if (pi == null)
                return;
            if (!(pi.ParentInstance is GButton))
                return;

            GButton be = pi.ParentInstance as GButton;
            if (be.ParentDocument == null)
                return;
            if (be.ParentDocument.ScreenTags == null)
                return;
            if (be.ParentDocument.ScreenTags.Dic == null)
                return;

            GDocument gd = be.ParentDocument;
            ((TagPicker) sender).ScreenTagsDictionary = gd.ScreenTags.Dic;
        }

        #endregion
    }
}
