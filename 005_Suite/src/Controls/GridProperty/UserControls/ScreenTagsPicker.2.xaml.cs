/*
 * Lets the user edit a list of tag to screen tag pairs in a DataGrid, choosing each screen tag
 * from a combo box filled with the available screen tag names. Dependency properties hold the pair
 * list, the available screen tags, the target and a config object, and their callbacks rebuild the
 * name list or reset the pairs. Selecting a row stores a snapshot in _oldPairValue and a working
 * copy in _pair. Losing picker focus or choosing a combo item writes into _pair and calls
 * CoreLostFocusChanged, which overwrites or inserts the pair in a cloned list and drops another
 * pair that uses the same screen tag. UpdateCollection then keeps a blank row at the end for
 * entering new pairs.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for ScreenTagsPicker.xaml
    /// </summary>
    public partial class ScreenTagsPicker
    {
        #region Fields

        private ItemsControl _itemsControl;
        private GEditor _geditor;
        private bool _screenTagsIsEnabled = true;
        private bool _enabled;
        /// <summary>
        /// Set when a TagPicker is about to get keyboard focus and cleared after each commit;
        /// DataGrid_PreviewKeyUp reacts to Enter only while it is set.
        /// </summary>
        private bool isFocusChanged;
        private List<string> _screenTagsNames = new List<string>();
        /// <summary>
        /// Working copy of the row being edited: DataGrid_SelectionChanged replaces it with a clone
        /// of the selected row, the picker and combo handlers write into it, and
        /// CoreLostFocusChanged commits it and resets it to a blank pair.
        /// </summary>
        private PairTagScreenTag _pair;
        /// <summary>
        /// Snapshot of the selected row taken before editing, which CoreLostFocusChanged uses to
        /// find the row to overwrite; null when the selected row was blank, so the edit is inserted
        /// as a new pair instead.
        /// </summary>
        private PairTagScreenTag _oldPairValue;
        /// <summary>
        /// Grid whose selection changed last; the commit path does nothing until a grid has been
        /// recorded here.
        /// </summary>
        private DataGrid _curPickerDataGrid;
        /// <summary>
        /// Scratch list that UpdateCollection rebuilds before copying its contents into
        /// ScreenTagsDictionary.
        /// </summary>
        private PHIObservableCollectionWpf<PairTagScreenTag> _screenTagsCollection;

        #endregion

        // -- PROPERTIES ---------------------------------------------------

        #region PROPERTIES

        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof (bool), typeof (ScreenTagsPicker), new FrameworkPropertyMetadata(true,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEnabledPropertyChanged, EnabledCoerceValueCallback));

        /// <summary>
        /// Two-way bound pair list; its coerce callback turns null into an empty list.
        /// </summary>
        public static readonly DependencyProperty ScreenTagsDictionaryProperty =
            DependencyProperty.Register("ScreenTagsDictionary", typeof (PHIObservableCollectionWpf<PairTagScreenTag>), typeof (ScreenTagsPicker),
                new FrameworkPropertyMetadata(new PHIObservableCollectionWpf<PairTagScreenTag>(),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnScreenTagsDictionaryPropertyChanged, ScreenTagsDictionaryCoerceValueCallback));

        public static readonly DependencyProperty ScreenTagsProperty =
            DependencyProperty.Register("ScreenTags", typeof (PHIObservableCollectionWpf<ScreenTagItem>), typeof (ScreenTagsPicker),
                new FrameworkPropertyMetadata(new PHIObservableCollectionWpf<ScreenTagItem>(),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnScreenTagsPropertyChanged, ScreenTagsCoerceValueCallback));

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof (string), typeof (ScreenTagsPicker),
                new FrameworkPropertyMetadata("",
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTargetPropertyChanged, TargetCoerceValueCallback));

        public static readonly DependencyProperty STPConfigProperty =
            DependencyProperty.Register("STPConfig", typeof (GScreenTagsPicker), typeof (ScreenTagsPicker),
                new FrameworkPropertyMetadata(new GScreenTagsPicker(),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSTPConfigPropertyChanged, STPConfigCoerceValueCallback));

        /// <summary>
        /// These getters fall back to the matching STPConfig value when the stored value is null.
        /// </summary>
        public PHIObservableCollectionWpf<ScreenTagItem> ScreenTags
        {
            get { return (PHIObservableCollectionWpf<ScreenTagItem>)GetValue(ScreenTagsProperty) ?? STPConfig.ScreenTags; }
            set { SetValue(ScreenTagsProperty, value); }
        }

        public PHIObservableCollectionWpf<PairTagScreenTag> ScreenTagsDictionary
        {
            get { return (PHIObservableCollectionWpf<PairTagScreenTag>)GetValue(ScreenTagsDictionaryProperty) ?? STPConfig.ScreenTagsDictionary; }
            set { SetValue(ScreenTagsDictionaryProperty, value); }
        }

        public GScreenTagsPicker STPConfig
        {
            get { return (GScreenTagsPicker)GetValue(STPConfigProperty); }
            set { SetValue(STPConfigProperty, value); }
        }

        public string Target
        {
            get { return (string)GetValue(TargetProperty) ?? STPConfig.Target; }
            set { SetValue(TargetProperty, value); }
        }

        #endregion

        #region Constructors

        public ScreenTagsPicker()
        {
            // Inizializzazione variabili
            _itemsControl = new ItemsControl();
            _geditor = new GEditor();
            _screenTagsNames = new List<string>();
            _screenTagsIsEnabled = true;
            _pair = new PairTagScreenTag();
            _screenTagsCollection = new PHIObservableCollectionWpf<PairTagScreenTag>();

            // Fields are set before InitializeComponent, so handlers attached in XAML find a
            // non-null _pair and collection if they fire while loading.
            InitializeComponent();
        }

        #endregion

        // -- PROPERTY METHODS ---------------------------------------------

        #region PROPERTY METHODS

        #region ScreenTags methods

        private static void OnScreenTagsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScreenTagsPicker stp = d as ScreenTagsPicker;

            // Se esiste la proprietà nell'editor la si svuota per fare il refresh
            // nella combobox dello screentag picker
            if(stp.ScreenTagsNames.Count > 0)
                stp.ScreenTagsNames.Clear();

            // Creazione di una lista di stringhe dove saranno salvati i valori
            // di ScreenTags: aventi come propertyName di "Name" si aggiunge
            // alla lista il ScreenTag
            for (int i = 0; i < stp.ScreenTags.Count-1; i++)
            {
                // The bound Count-1 leaves out the last screen tag item: with items A, B and C,
                // only A and B become names.
                stp.ScreenTagsNames.Add(stp.ScreenTags[i].Name);
            }

            // Se è presente soltanto la stringa vuota, la combobox si disabilita
            // diversamente si abilita
            if (stp.ScreenTags.Count <= 1)
            {
                // One item, or none, yields no names and disables the combo; two items yield one
                // name and enable it.
                stp.ScreenTagsIsEnabled = false;   
            }
            else
            {
                stp.ScreenTagsIsEnabled = true;
            }
        }

        private static object ScreenTagsCoerceValueCallback(DependencyObject d, object e)
        {
            // Null is coerced to an empty list, so the change callback works on a collection.
            return e ?? new PHIObservableCollectionWpf<ScreenTagItem>();
        }

        #endregion

        #region ScreenTagsPicker methods

        /// <summary>
        /// Indica se la DataGrid contenente la lista di dictionary pairs è visibile
        /// </summary>
        public bool ScreenTagsIsEnabled
        {
            // Plain field-backed property that raises no change notification;
            // OnScreenTagsPropertyChanged recomputes its value.
            get { return _screenTagsIsEnabled; }
            set { _screenTagsIsEnabled = value; }
        }

        /// <summary>
        /// Indica se tutto lo ScreenTagsPicker è disabilitato
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Inverts the backing field on every change of the dependency property rather than copying
        /// e.NewValue; the CLR Enabled property reads this field, not the dependency property.
        /// </summary>
        private static void OnEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ScreenTagsPicker).Enabled = !(d as ScreenTagsPicker).Enabled;
        }


        private static object EnabledCoerceValueCallback(DependencyObject d, object e)
        {
            // Null is coerced to true, the registered default.
            return e ?? true;
        }

        /// <summary>
        /// Contiene i ScreenTags di Suite rappresentati sotto forma di stringhe
        /// </summary>
        public List<string> ScreenTagsNames
        {
            get { return _screenTagsNames; }
            set { _screenTagsNames = value; }
        }

        #endregion

        #region ScreenTagsDictionary methods

        private static void OnScreenTagsDictionaryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScreenTagsPicker stp = d as ScreenTagsPicker;

            // Only an empty list is changed: [] becomes one blank pair so the grid has a row to
            // type into, and a non-empty list is left as it is.
            if (stp != null && stp.ScreenTagsDictionary.Count == 0)
                stp.ScreenTagsDictionary.Add(new PairTagScreenTag());
        }

        private static object ScreenTagsDictionaryCoerceValueCallback(DependencyObject d, object e)
        {
            return e ?? new PHIObservableCollectionWpf<PairTagScreenTag>();
        }

        #endregion

        #region STPConfi methods

        private static void OnSTPConfigPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static object STPConfigCoerceValueCallback(DependencyObject d, object e)
        {
            // A null config is coerced to a new GScreenTagsPicker, so the getters that fall back
            // on STPConfig can dereference it.
            return e ?? new GScreenTagsPicker();
        }

        #endregion

        #region Target methods

        private static void OnTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScreenTagsPicker stp = d as ScreenTagsPicker;
            // A new target discards every pair: the current list is cloned, the clone is cleared
            // and given one blank pair, and SetCollection is called on the existing list, so the
            // property itself is not reassigned.
            PHIObservableCollectionWpf<PairTagScreenTag> pairs = (PHIObservableCollectionWpf<PairTagScreenTag>)stp.ScreenTagsDictionary.Clone();
            pairs.Clear();
            pairs.Add(new PairTagScreenTag());
            stp.ScreenTagsDictionary.SetCollection(pairs);
            stp.STPConfig.SetNotificationChanges(false);
        }

        private static object TargetCoerceValueCallback(DependencyObject d, object e)
        {
            // Null target is coerced to an empty string.
            return e ?? String.Empty;
        }

        #endregion

        #endregion

        // -- USER CONTROL METHODS -----------------------------------------

        #region USER CONTROL METHODS

        #region Pulsanti add/remove

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button sits inside a row, so walking up the visual tree finds the grid
            // whose ItemsSource holds the pairs.
            DataGrid tagsPicker = (sender as Visual).GetVisualParent<DataGrid>();

            if (tagsPicker != null)
            {
                var pairs = tagsPicker.ItemsSource as PHIObservableCollectionWpf<PairTagScreenTag>;
                // The snapshot list keeps indexes stable while the live collection is changed
                // below.
                List<PairTagScreenTag> pairs_list = pairs.ToList();

                // Remove pair
                if (pairs_list.Count > 1 && tagsPicker.SelectedIndex >= 0 && tagsPicker.SelectedIndex != pairs_list.Count - 1)
                {
                    // Any selected row except the last, which is kept for entering a new pair, is
                    // removed: with 3 rows and row 1 selected, row 1 goes.
                    pairs.Remove(pairs_list[tagsPicker.SelectedIndex]);
                    return;
                }

                // Add pair si è rimasti con un solo pair
                if (pairs_list.Count == 1 && !pairs_list.First().ScreenTag.Equals(""))
                {
                    // A lone filled pair is cleared rather than dropped: a blank pair is appended,
                    // the first item (the filled one) is selected and removed, and only the blank
                    // row remains.
                    pairs.Add(new PairTagScreenTag());
                    tagsPicker.SelectedItem = tagsPicker.Items[0];
                    pairs.Remove((PairTagScreenTag)tagsPicker.SelectedItem);
                    return;
                }

                // Se l'itemscontrol è vuoto lo si reinizializza
                if (pairs.Count == 0)
                {
                    pairs.Add(new PairTagScreenTag());
                    return;
                }

                // Add pair
                if (tagsPicker.SelectedIndex == pairs_list.Count - 1 && tagsPicker.SelectedIndex != 0 && !pairs_list[tagsPicker.SelectedIndex].ScreenTag.Equals(""))
                {
                    // With the last row selected, not at index 0 and holding a screen tag, a blank
                    // pair is appended, the item at the new last index is selected, and that item
                    // is removed.
                    pairs.Add(new PairTagScreenTag());
                    tagsPicker.SelectedItem = tagsPicker.Items[pairs.Count - 1];
                    pairs.Remove((PairTagScreenTag)tagsPicker.SelectedItem);
                }
            }
        }
        #endregion

        #region Events methods

        private void TagPicker_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Editors.Controls.TagPicker tp = sender as Editors.Controls.TagPicker;

            if (tp != null)
            {
                // The picker text is committed only when a grid row is selected and the picker is
                // not validating.
                if (_curPickerDataGrid == null || _curPickerDataGrid.SelectedItem == null || tp.IsValidating)
                    return;

                _pair.Tag = tp.GetText();

                // Commits only when the tag or the screen tag differs from the selected row and at
                // least one is non-empty; leaving an unchanged picker on a row does nothing.
                if (_pair.Tag != (_curPickerDataGrid.SelectedItem as PairTagScreenTag).Tag || _pair.ScreenTag != (_curPickerDataGrid.SelectedItem as PairTagScreenTag).ScreenTag)
                {
                    if (!string.IsNullOrEmpty(_pair.Tag) || !string.IsNullOrEmpty(_pair.ScreenTag))
                    {
                        CoreLostFocusChanged();
                    }
                }
            }
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Recorded so the later focus and combo events know which grid and row they are
            // editing.
            _curPickerDataGrid = sender as DataGrid;

            if (_curPickerDataGrid.SelectedItem != null)
            {
                var point = (PairTagScreenTag)_curPickerDataGrid.SelectedItem;

                // A filled row is snapshotted so CoreLostFocusChanged can find and overwrite it; a
                // blank row leaves _oldPairValue null, so the commit inserts a new pair.
                if (!string.IsNullOrEmpty(point.Tag) || !string.IsNullOrEmpty(point.ScreenTag))
                {
                    _oldPairValue = (PairTagScreenTag)point.Clone();
                }
                else
                {
                    _oldPairValue = null;
                }

                // _pair is replaced only when its values differ, so reselecting a row that equals
                // the working pair keeps the current copy.
                if (_pair.ScreenTag != point.ScreenTag || _pair.Tag != point.Tag)
                {
                    _pair = (PairTagScreenTag)point.Clone();
                }
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combobox = sender as ComboBox;

            if (combobox == null || combobox.SelectedItem == null || _curPickerDataGrid == null || _curPickerDataGrid.SelectedItem == null)
                return;

            // The chosen screen tag goes into the working pair first, and the loop below compares
            // it with each pair in the list.
            _pair.ScreenTag = combobox.SelectedItem.ToString();
            foreach (PairTagScreenTag pair in ScreenTagsDictionary)
            {
                // A screen tag already paired with a non-empty tag is refused: the user is warned,
                // the warning is logged, and the combo, grid and selection are reset without a
                // commit.
                if (pair.ScreenTag == _pair.ScreenTag && pair.Tag != "")
                {
                    string mess = string.Format(ConfigSuite.Internationalization.StringTable.Button_Action_ScreenTagsPicker_ScreenTagAlreadyUsed,
                        _pair.ScreenTag);
                    CustomMessageBox.Show(mess,
                        ConfigSuite.Internationalization.StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, mess);
                    combobox.SelectedValue = null;
                    _curPickerDataGrid.Items?.Refresh();
                    _curPickerDataGrid.SelectedItem = null;
                    return;
                }
            }

            
            // The commit runs only when the working pair holds a screen tag or a tag.
            if(!string.IsNullOrEmpty(_pair.ScreenTag) || !string.IsNullOrEmpty(_pair.Tag))
                CoreLostFocusChanged();
        }
        #endregion

        #region DataGrid pair tags methods

        /// <summary>
        /// Commits _pair into a clone of ScreenTagsDictionary in three steps, then assigns the
        /// clone back to the property.
        /// </summary>
        private void CoreLostFocusChanged()
        {
            if (_curPickerDataGrid == null)
                return;

            PHIObservableCollectionWpf<PairTagScreenTag> pairs = (PHIObservableCollectionWpf<PairTagScreenTag>)ScreenTagsDictionary.Clone();

            bool updated = false;
            for (int i = 0; i < pairs.Count; i++)
            {
                // No snapshot means the edited row was blank, so there is no row to overwrite.
                if(_oldPairValue == null)
                    break;

                // The first pair that matches the snapshot in both tag and screen tag is
                // overwritten in place, so it keeps its position.
                if (_oldPairValue.ScreenTag == pairs[i].ScreenTag && _oldPairValue.Tag == pairs[i].Tag)
                {
                    pairs[i] = _pair;
                    _oldPairValue = null;
                    updated = true;
                    break;
                }
            }

            for (int i = 0; i < pairs.Count; i++)
            {
                // Removes the first other pair that has the same non-empty screen tag; the Equals
                // test spares the pair just written.
                if (!string.IsNullOrEmpty(pairs[i].ScreenTag) && !pairs[i].Equals(_pair) && pairs[i].ScreenTag.Equals(_pair.ScreenTag))
                {
                    pairs.Remove(pairs[i]);
                    break;
                }
            }

            if (!updated)
            {
                // Example: [A, B, blank] plus a new pair C gives [A, B, C, blank], while [A, B]
                // plus C gives [A, B, C].
                if (string.IsNullOrEmpty(pairs[pairs.Count-1].ScreenTag) && string.IsNullOrEmpty(pairs[pairs.Count-1].Tag))
                    pairs.Insert(pairs.Count-1, _pair);
                else // Se il pair è nuovo lo si aggiunge sempre prima dell'ultimo pair vuoto
                    pairs.Add(_pair);
            }

            // Replaces the bound list with the edited clone.
            ScreenTagsDictionary = pairs;
            STPConfig.SetNotificationChanges(false);

            // UpdateCollection then appends a blank row if the list no longer ends with one, as
            // after [A, B] plus C.
            UpdateCollection();

            _curPickerDataGrid.Items?.Refresh();

            // Clearing the selection and resetting _pair and isFocusChanged readies the control
            // for the next edit.
            _curPickerDataGrid.SelectedItem = null;
            _pair = new PairTagScreenTag();
            isFocusChanged = false;

        }

        private void DataGrid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (sender is DataGrid)
            {
                var dgrid = (DataGrid)sender;

                if (isFocusChanged)
                {
                    // Releasing Enter after focus entered a TagPicker moves focus to the grid
                    // itself, which takes it from the picker so that TagPicker_LostKeyboardFocus
                    // runs its commit check.
                    if (e.Key == Key.Enter)
                    {
                        _curPickerDataGrid = dgrid;
                        _curPickerDataGrid.Focus();
                    }
                }
            }
        }

        private void TagPicker_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Raised before the picker gets focus, which enables the Enter handling in
            // DataGrid_PreviewKeyUp.
            isFocusChanged = true;
        }

        #endregion

        #region UpdateCollection methods

        /// <summary>
        /// Determina se l'ultimo elemento di ScreenTagsDictionary è un elemento vuoto, se non lo è aggiunge un elemento vuojto
        /// </summary>
        private void UpdateCollection()
        {
            // An empty list is left alone; otherwise a filled last pair gets a blank pair after
            // it, so [A, B] becomes [A, B, blank].
            if (ScreenTagsDictionary.Count > 0)
            {
                if (!string.IsNullOrEmpty(ScreenTagsDictionary[ScreenTagsDictionary.Count - 1].ScreenTag) || 
                    !string.IsNullOrEmpty(ScreenTagsDictionary[ScreenTagsDictionary.Count - 1].Tag))
                {
                    // The clone with the blank pair is passed to SetCollection on the existing
                    // list rather than being assigned as a new property value.
                    _screenTagsCollection = (PHIObservableCollectionWpf<PairTagScreenTag>)ScreenTagsDictionary.Clone();

                    PairTagScreenTag pair = new PairTagScreenTag(); 
                    _screenTagsCollection.Add(pair);

                    ScreenTagsDictionary.SetCollection(_screenTagsCollection);
                }
            }
        }

        private void DataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // When the control sits in a property grid item owned by a GButton in a document, the
            // document's screen tag dictionary is pushed to the sender, which this handler casts
            // to a TagPicker.
            if (DataContext != null)
            {
                Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem pi = DataContext as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;

                if (pi != null && pi.ParentInstance != null)
                {
                    var button = pi.ParentInstance as GButton;

                    if (button != null && button.ParentDocument != null)
                    {
                        GDocument doc = button.ParentDocument;

                        if (doc != null && doc != null && doc.ScreenTags != null && doc.ScreenTags.Dic != null)
                        {
                            ((Editors.Controls.TagPicker)sender).ScreenTagsDictionary = doc.ScreenTags.Dic;
                        }
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
