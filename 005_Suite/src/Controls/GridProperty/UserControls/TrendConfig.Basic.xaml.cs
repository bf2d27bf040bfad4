/*
 * Edits a trend definition bound through TrendConfiguration: a list of initial pens (Pena objects
 * in InitialPens, shown in lsbPenas) and a list of additional pen tag names (strings in
 * AdditionalPens, shown in lsbAdditionalPenas). Tags come from two tag pickers and are added
 * either by a plus button or by pressing Enter. For Enter, the key handler and the picker's
 * validate event cooperate through the pressedEnter and lastValidatedTag flags, so whichever of
 * the two fires second performs the add. Each pen row can open an inline tag picker through
 * ShowTagPicker, which the focus, key, selection and unload handlers collapse again. IsValid
 * resolves a tag and rejects two tag types before any pen is stored.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors.Controls;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Tag;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using MockHelper = WPFHelpers.MockHelper;
using SVGraphicsBrushes = System.Windows.Media.Brushes;
using ColorNames = System.Windows.SystemColors;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Lógica interna para TrendConfig.xaml
    /// </summary>
    public partial class TrendConfig : UserControl, IPGUserControl
    {
        /// <summary>
        /// Orders the Colors list alphabetically by property name.
        /// </summary>
        public static readonly IComparer<PropertyInfo> CompareByName = new PropertyNameComparer();
        #region Variáveis
        /// <summary>
        /// Pen waiting to be added from the general picker. The lost-focus and plus-button handlers
        /// fill it, and TestAndAdd consumes it and sets it to null after a successful add.
        /// </summary>
        private Pena _TmpPena = new(null);
        /// <summary>
        /// Set by an Enter key in the general picker, so the next validate event adds the tag
        /// instead of only recording it.
        /// </summary>
        private bool pressedEnter;
        /// <summary>
        /// Tag that the general picker last validated without Enter. A later Enter with the same
        /// text adds it; an empty value means nothing is pending.
        /// </summary>
        private string lastValidatedTag = "";
        /// <summary>
        /// Same role as pressedEnter, for the additional-pens picker.
        /// </summary>
        private bool pressedEnter_AD;
        /// <summary>
        /// Same role as lastValidatedTag, for the additional-pens picker.
        /// </summary>
        private string lastValidatedTag_AD = "";
        #endregion
        #region Propriedades de dependência
        #region TrendDefinitions

        /// <summary>
        /// Holds the trend definition whose InitialPens and AdditionalPens collections every
        /// handler here reads and changes.
        /// </summary>
        public static readonly DependencyProperty TrendConfigurationProperty = DependencyProperty.Register("TrendConfiguration", typeof(GTrendDefinitions), typeof(TrendConfig), new PropertyMetadata());

        /// <summary>
        /// Builds the color choices from the static brush properties of Brushes and SystemColors.
        /// Each call rebuilds the list from scratch.
        /// </summary>
        public List<PropertyInfo> Colors
        {
            get
            {
                List<PropertyInfo> ls = new();
                foreach (PropertyInfo item in typeof(SVGraphicsBrushes).GetProperties().ToList())
                {
                    // The properties are static, so the target passed to GetValue is ignored.
                    // SystemColors also exposes Color and resource-key properties, and this type
                    // test skips them.
                    if (item.GetValue(this) is SolidColorBrush scb)
                    {
                        // Two names with the same color give the same brush text, so only the
                        // first name enumerated for that color is kept. Brushes are scanned before
                        // SystemColors, so a system color that matches a named brush is dropped.
                        var tmp = ls.FirstOrDefault(oProp => (oProp.GetValue(this)?.ToString() ?? "").Equals(scb.ToString()));
                        if (tmp == null)
                            ls.Add(item);
                    }
                }
                // Adds SystemColors brushes whose color is not already in the list, using the same
                // duplicate test as the loop above.
                foreach (PropertyInfo item in typeof(ColorNames).GetProperties())
                {
                    if (item.GetValue(this) is SolidColorBrush scb)
                    {
                        var tmp = ls.FirstOrDefault(oProp => (oProp.GetValue(this)?.ToString() ?? "").Equals(scb.ToString()));
                        if (tmp == null)
                            ls.Add(item);
                    }
                }
                // Sorting happens after both passes, so the order of the final list does not
                // depend on the order of reflection.
                ls.Sort(CompareByName);
                return ls;
            }
        }

        public GTrendDefinitions TrendConfiguration
        {
            get => (GTrendDefinitions)GetValue(TrendConfigurationProperty);
            set => SetValue(TrendConfigurationProperty, value);
        }
        #endregion
        #endregion
        #region Construtor
        public TrendConfig()
        {
            InitializeComponent();
            lsbPenas.PreviewKeyDown += new KeyEventHandler(LsbPenas_PreviewKeyDown);
            Unloaded += new RoutedEventHandler(UserControl_Unloaded);
            LostKeyboardFocus += new KeyboardFocusChangedEventHandler(TrendConfig_LostKeyboardFocus);
            SizeChanged += new SizeChangedEventHandler(TrendConfig_SizeChanged);
        }
        #endregion
        #region Métodos de eventos da classe
        /// <summary>
        /// Runs only when the control is wider than 10 and a pen is selected. It stretches the
        /// second column of the configuration grid and limits the pen list to the control's width.
        /// </summary>
        private void TrendConfig_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ActualWidth > 10 && lsbPenas.SelectedIndex > -1)
            {
                GroupBox overFlow = WPFHelper.FindVisualChild<GroupBox>(sender as Visual);
                // Only the group box whose header is the configuration header is resized. Any
                // other first group box leaves the grid alone.
                if (overFlow.Header.ToString() == StringTable.TrendConfig_HeaderConfig)
                {
                    List<PhiTextBox> tmp = WPFHelper.FindAllVisualChild<PhiTextBox>(overFlow);
                    if (tmp != null && tmp.Count > 1)
                    {
                        Grid gUP = WPFHelper.GetVisualParent<Grid>(tmp[0]);
                        StackPanel stTime = WPFHelper.GetVisualParent<StackPanel>(tmp[1]);
                        List<ComboBox> tmpCb = WPFHelper.FindAllVisualChild<ComboBox>(overFlow);
                        if (gUP != null && gUP.ColumnDefinitions.Count > 0 && stTime != null && tmpCb != null && tmpCb.Count > 0)
                        {
                            // Gives column 1 the group box width minus column 0 and a 15 margin,
                            // with a floor of 200. Example: 600 − 150 − 15 = 435; with a width of
                            // 300 the result is 135, so 200 is used.
                            double tmpSize = overFlow.ActualWidth - gUP.ColumnDefinitions[0].ActualWidth - 15;
                            gUP.ColumnDefinitions[1].Width = new GridLength(tmpSize < 200 ? 200 : tmpSize);
                        }
                    }
                }
                // Keeps the pen list 10 narrower than the control. The event is then marked
                // handled.
                lsbPenas.MaxWidth = ActualWidth - 10;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Closes every open inline tag picker when focus moves to a ribbon button, the "+" button,
        /// a toggle button, a button or text box while the mouse is over the general picker, or a
        /// scroll viewer reached from a list item or text box. Focus moving anywhere else leaves
        /// the pickers open.
        /// </summary>
        private void TrendConfig_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus != null)
            {
                if (e.NewFocus is RibbonButton ||
                    (e.NewFocus is Button &&
                    ((Button)e.NewFocus).Content.ToString() == "+") ||
                    (e.NewFocus is Button && oTagPickerGeral.IsMouseOver) ||
                    (e.NewFocus is TextBox && oTagPickerGeral.IsMouseOver) ||
                    e.NewFocus is ToggleButton ||
                    (e.NewFocus is ScrollViewer &&
                    (e.OriginalSource is ListBoxItem ||
                    e.OriginalSource is TextBox)))
                {
                    foreach (Pena pena in lsbPenas.Items)
                    {
                        if (pena.ShowTagPicker == Visibility.Visible)
                            pena.ShowTagPicker = Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Collapses all inline pickers when the control unloads, so no row is still in edit mode
        /// when it is shown again.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            foreach (Pena pena in lsbPenas.Items)
            {
                if (pena.ShowTagPicker == Visibility.Visible)
                    pena.ShowTagPicker = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Keyboard handling for the pen list. Delete removes the selected pen, F2 opens its inline
        /// tag picker, and Escape closes it.
        /// </summary>
        private void LsbPenas_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A Delete that starts in a TextBox is left for text editing.
            if (e.Key == Key.Delete && !(e.OriginalSource is TextBox))
            {
                Pena tmpSel = lsbPenas.SelectedItem as Pena;
                // While the row's inline picker is open and its text box has focus, Delete edits
                // that text and does not remove the pen.
                if (tmpSel != null && tmpSel.ShowTagPicker == Visibility.Visible && Keyboard.FocusedElement is PhiTextBox)
                    return;
                if (tmpSel != null)
                    TrendConfiguration.InitialPens.Remove(tmpSel);
                // Removing a pen also clears the general picker's tag.
                oTagPickerGeral.TPNameTag = null;
            }
            else
            {
                if (e.Key == Key.F2)
                {
                    Pena tmpSel = lsbPenas.SelectedItem as Pena;
                    if (tmpSel != null)
                    {
                        tmpSel.ShowTagPicker = Visibility.Visible;
                        // Gets the row container for the selected index, so the inline PhiTextBox
                        // can be found, focused and fully selected.
                        ListBoxItem item = MockHelper.Mock.ContainerFromIndex(lsbPenas.ItemContainerGenerator, lsbPenas.SelectedIndex, true) as ListBoxItem;
                        PhiTextBox tpName = WPFHelper.FindVisualChild<PhiTextBox>(item);
                        if (tpName != null)
                        {
                            tpName.Focus();
                            tpName.SelectAll();
                        }
                    }
                }
                else
                {
                    if (e.Key == Key.Escape)
                    {
                        Pena tmpSel = lsbPenas.SelectedItem as Pena;
                        if (tmpSel != null && tmpSel.ShowTagPicker == Visibility.Visible)
                            tmpSel.ShowTagPicker = Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Adds the general picker's tag as an initial pen. It needs non-empty text that passes
        /// IsValid and a picker without an error.
        /// </summary>
        private void BtPlusGeral_Click(object sender, RoutedEventArgs e)
        {
            if (oTagPickerGeral.TPNameTag != null && oTagPickerGeral.TPNameTag.Length > 0 && IsValid(oTagPickerGeral.TPNameTag, oTagPickerGeral) && oTagPickerGeral.TPHasError == false)
            {
                // Reuses the pen prepared by OTagPickerGeral_LostFocus, which has '@' stripped. A
                // new pen is built from NameTag only when none is pending.
                if (_TmpPena == null || _TmpPena.Tag == null)
                {
                    _TmpPena = new Pena(null);
                    _TmpPena.Tag = oTagPickerGeral.NameTag;
                }
                TestAndAdd();
            }
        }

        /// <summary>
        /// Adds the additional picker's tag, with '@' removed, to AdditionalPens. The picker text
        /// is cleared whether or not the name was already present.
        /// </summary>
        private void BtPlus_Click(object sender, RoutedEventArgs e)
        {
            if (oTagPickerGeralAditional.TPNameTag != null && oTagPickerGeralAditional.TPNameTag.Length > 0 && IsValid(oTagPickerGeralAditional.TPNameTag, oTagPickerGeralAditional) && oTagPickerGeralAditional.TPHasError == false)
            {
                if (!TrendConfiguration.AdditionalPens.Contains(oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), "")))
                {
                    // Changes to AdditionalPens are wrapped in SetChanging/SetChanged. The list
                    // box is refreshed afterwards and the last item selected.
                    TrendConfiguration.SetChanging(nameof(TrendConfiguration.AdditionalPens));
                    TrendConfiguration.AdditionalPens.Add(oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), ""));
                    TrendConfiguration.SetChanged(nameof(TrendConfiguration.AdditionalPens));
                    lsbAdditionalPenas.Items.Refresh();
                    lsbAdditionalPenas.SelectedIndex = lsbAdditionalPenas.Items.Count - 1;
                }
                PhiTextBox oPBox = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeralAditional);
                if (oPBox != null)
                    oPBox.Valor = "";
            }
        }

        /// <summary>
        /// The remove button's Tag carries its Pena. Only a pen still shown in the list is removed,
        /// and removing it also discards the pending pen and clears the general picker text.
        /// </summary>
        private void BtRemove_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Pena pena = (sender as Button).Tag as Pena;
                if (pena != null && lsbPenas.Items.Contains(pena))
                {
                    TrendConfiguration.InitialPens.Remove(pena);
                    PhiTextBox oPBox = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
                    _TmpPena = null;
                    if (oPBox != null)
                        oPBox.Valor = "";
                }
            }
        }

        /// <summary>
        /// Here the button's Tag is the additional pen's name string. It is removed inside the same
        /// SetChanging/SetChanged pair used when adding.
        /// </summary>
        private void BtRemove_AD_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                string pena = (sender as Button).Tag.ToString();
                if (pena != null && TrendConfiguration.AdditionalPens.Contains(pena))
                {
                    TrendConfiguration.SetChanging(nameof(TrendConfiguration.AdditionalPens));
                    TrendConfiguration.AdditionalPens.Remove(pena);
                    TrendConfiguration.SetChanged(nameof(TrendConfiguration.AdditionalPens));
                    lsbAdditionalPenas.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Refreshes the additional pens so their item templates re-read the start-cursor setting.
        /// </summary>
        private void cbStartCursor_Checked(object sender, RoutedEventArgs e)
        {
            lsbAdditionalPenas.Items.Refresh();
        }

        /// <summary>
        /// Opens the color editor for the pen selected in cbItems, after setting its ShowDynamic to
        /// Hidden.
        /// </summary>
        private void WP_Editor_cbCor_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Pena sel = cbItems.SelectedItem as Pena;
            if (sel != null)
            {
                sel.GPenColor.ShowDynamic = Visibility.Hidden;
                sel.GPenColor.Config(sender, e);
            }
        }

        /// <summary>
        /// Stores a pending pen with '@' stripped whenever the general picker loses focus with a
        /// non-empty tag. BtPlusGeral_Click then adds this pen.
        /// </summary>
        private void OTagPickerGeral_LostFocus(object sender, RoutedEventArgs e)
        {
            if (((TagPicker)sender).NameTag != null && ((TagPicker)sender).NameTag.CompareTo("") != 0)
            {
                _TmpPena = new Pena(null);
                _TmpPena.Tag = oTagPickerGeral.NameTag.Replace('@'.ToString(), "");
            }
        }

        /// <summary>
        /// Passes the screen tag dictionary of the trend definition in the picker's PropertyItem
        /// data context to that picker.
        /// </summary>
        private void WP_Edit_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TagPicker tp = sender as TagPicker;
            if (tp != null)
            {
                PropertyItem p = tp.DataContext as PropertyItem;
                if (p != null && p.Value is GTrendDefinitions def)
                {
                    AddScreenTagDictionary(def, tp);
                }
            }
        }

        /// <summary>
        /// Uses the given definition's ScreenTagDic and falls back to TrendConfiguration's
        /// dictionary when that one is null. If neither exists, the picker keeps its current
        /// dictionary.
        /// </summary>
        private void AddScreenTagDictionary(GTrendDefinitions def, TagPicker tp)
        {
            if (def != null && tp != null)
            {
                DictionaryOfScreenTags scTags = def.ScreenTagDic;
                if (scTags == null && TrendConfiguration != null)
                    scTags = TrendConfiguration.ScreenTagDic;
                if (scTags != null)
                    tp.ScreenTagsDictionary = scTags.Dic;
            }
        }
        #endregion
        #region Métodos de funções da classe
        /// <summary>
        /// Needs _TmpPena with a non-null Tag. Pens with a null tag are removed while scanning.
        /// </summary>
        private void TestAndAdd()
        {
            if (TrendConfiguration.InitialPens != null)
            {
                // Iterates over a copy, so removing null-tag pens during the loop does not disturb
                // the enumeration.
                foreach (Pena pena in TrendConfiguration.InitialPens.Cast<Pena>().ToList())
                {
                    if (pena.Tag == null)
                        TrendConfiguration.InitialPens.Remove(pena);
                    else
                    {
                        // The duplicate test ignores case. On a match it returns early and leaves
                        // _TmpPena and the picker text unchanged, so "tag1" is not added when
                        // "TAG1" exists.
                        if (pena.Tag.ToUpper().CompareTo(_TmpPena.Tag.ToUpper()) == 0)
                            return;
                    }
                }
                TrendConfiguration.InitialPens.Add(_TmpPena);
            }
            // Even when InitialPens is null, the list is refreshed, the last row selected and the
            // picker cleared.
            lsbPenas.Items.Refresh();
            lsbPenas.SelectedIndex = lsbPenas.Items.Count - 1;
            PhiTextBox oPBox = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
            _TmpPena = null;
            if (oPBox != null)
                oPBox.Valor = "";
        }

        /// <summary>
        /// Closes the inline picker of the row that lost the selection, so only the current row can
        /// be in edit mode.
        /// </summary>
        private void LsbPenas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox)sender).SelectedIndex >= 0 && e.RemovedItems.Count > 0)
            {
                Pena atual = e.RemovedItems[0] as Pena;
                if (atual != null && atual.ShowTagPicker == Visibility.Visible)
                    atual.ShowTagPicker = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns false only when the tag resolves to one of the two rejected types. In that case
        /// it sets the picker error and pushes the text binding to its source. Unresolved tags
        /// return true.
        /// </summary>
        private bool IsValid(string tag, TagPicker tagPicker)
        {
            // The enumerator expects the '@' prefix, so it is added when missing.
            TagEnumerator tEnum = new(tag.StartsWith('@'.ToString()) ? tag : "@" + tag, tagPicker.ScreenTagsDictionary);
            ITag oTag = null;
            if (tEnum.MoveNext() && tEnum.Current.IsValid)
            {
                GeneralTagEnumerator gEnum = new("@" + tag, null);
                oTag = gEnum.FindTag(tEnum.Current) as ITag;
                gEnum.Dispose();
            }
            // && binds tighter than ||, so this reads as (found and first type) or (found and
            // second type).
            if (oTag != null && oTag.Type == EnumTagType.UnsignedByteTrioInt64 || oTag != null && oTag.Type == EnumTagType.LiteralFormatedReference)
            {
                tagPicker.SetError(string.Format(StringTable.Pena_InvalidType, oTag != null ? oTag.Type.ToString() : ""));
                (tagPicker.GetTextObj().GetBindingExpression(PhiTextBox.ValorProperty)).UpdateSource();
                tEnum.Dispose();
                tEnum = null;
                return false;
            }
            tEnum.Dispose();
            tEnum = null;
            return true;
        }

        /// <summary>
        /// Double-clicking a pen that is not being edited, when the click did not come from a
        /// button, switches the enclosing TabControl to its second tab.
        /// </summary>
        private void LsbPenas_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lsbPenas.SelectedItem != null && ((Pena)lsbPenas.SelectedItem).ShowTagPicker == Visibility.Collapsed && !(e.OriginalSource is Button))
            {
                TabControl parent = WPFHelper.GetVisualParent<TabControl>(sender as Visual);
                if (parent != null)
                {
                    parent.SelectedIndex = 1;
                }
            }
        }

        /// <summary>
        /// When an inline picker becomes visible, it receives the screen tag dictionary and the
        /// selected pen's tag, then focus with all text selected.
        /// </summary>
        private void WP_Edit_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TagPicker tp = sender as TagPicker;
            if (tp != null)
            {
                Pena pena = lsbPenas.SelectedItem as Pena;
                if (pena != null)
                {
                    PropertyItem p = lsbPenas.DataContext as PropertyItem;
                    if (p != null && p.Value is GTrendDefinitions def)
                    {
                        AddScreenTagDictionary(def, tp);
                    }
                    if ((bool)e.NewValue)
                    {
                        tp.NameTag = pena.Tag;
                        // Layout and template are applied first, so the picker's inner text box
                        // exists before GetFocus and SelectAllText run.
                        tp.UpdateLayout();
                        tp.ApplyTemplate();
                        tp.GetFocus();
                        tp.SelectAllText();
                    }
                }
            }
        }

        private void OnClickShowPickerTag(object sender, RoutedEventArgs e)
        {
            // Procura em que linha do ListBox tem esse TagPicker
            // Seleciona a linha e mostra o TagPicker.
            Pena value = (sender as Button).Tag as Pena;
            if (value != null)
            {
                // Pens not in the list give -1 and are ignored.
                int index = lsbPenas.Items.IndexOf(value);
                if (index > -1)
                {
                    lsbPenas.SelectedIndex = index;
                    Pena selected = lsbPenas.SelectedItem as Pena;
                    if (selected != null)
                        selected.ShowTagPicker = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Commits the inline picker's text as the selected pen's new tag. It only does so when the
        /// text changed, passes IsValid, and no other pen already uses that exact name.
        /// </summary>
        private void TagPickerPena_OnValidateTagEvent()
        {
            Pena tmp = lsbPenas.SelectedItem as Pena;
            if (tmp != null)
            {
                // Gets the selected row's container and applies its template, so FindVisualChild
                // can reach the inline TagPicker.
                ListBoxItem item = MockHelper.Mock.ContainerFromIndex(lsbPenas.ItemContainerGenerator, lsbPenas.SelectedIndex, true) as ListBoxItem;
                item.UpdateLayout();
                item.ApplyTemplate();
                TagPicker oTagPicker = WPFHelper.FindVisualChild<TagPicker>(item);
                if (oTagPicker != null && !string.IsNullOrEmpty(oTagPicker.NameTag) && oTagPicker.NameTag != tmp.Tag)
                {
                    if (IsValid(oTagPicker.NameTag, oTagPicker))
                    {
                        string tagName = oTagPicker.NameTag;
                        foreach (Pena pena in lsbPenas.Items)
                        {
                            // This duplicate test compares exact strings, unlike the
                            // case-insensitive one in TestAndAdd. A clash logs a warning and keeps
                            // the picker open.
                            if (pena.Tag == tagName && tmp.Tag != tagName)
                            {
                                Logger.Log(LogLevel.MessageSeverity.Warning, string.Format(StringTable.Trend_Edit_SameName, tagName));
                                return;
                            }
                        }
                        if (string.IsNullOrEmpty(oTagPicker.NameTag))
                            TrendConfiguration.InitialPens.Remove((Pena)lsbPenas.SelectedItem);
                        else
                        {
                            // UpdatePreview is set before Tag is assigned. The picker is then
                            // collapsed to end the edit.
                            tmp.UpdatePreview = true;
                            tmp.Tag = oTagPicker.NameTag;
                        }
                        tmp.ShowTagPicker = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the pen combo and briefly makes it editable, so its displayed text is reset to
        /// the selected item's ToString.
        /// </summary>
        private void cbItems_ValorChangedEvent(object sender)
        {
            cbItems.Items.Refresh();
            cbItems.IsEditable = true;
            cbItems.Text = cbItems.SelectedItem.ToString();
            cbItems.IsEditable = false;
        }

        /// <summary>
        /// With Enter, adds the tag right away if the validate event already recorded that same
        /// tag. In every Enter case it sets pressedEnter, so a validate event arriving later
        /// performs the add. Other keys clear the flag.
        /// </summary>
        private void OTagPickerGeral_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                string tag = oTagPickerGeral.NameTag != null ? oTagPickerGeral.NameTag.Replace('@'.ToString(), "") : "";
                if (!string.IsNullOrEmpty(lastValidatedTag) && tag == lastValidatedTag)
                {
                    _TmpPena = new Pena(null);
                    _TmpPena.Tag = tag;
                    TestAndAdd();
                    lastValidatedTag = "";
                }
                pressedEnter = true;
                return;
            }
            pressedEnter = false;
        }

        /// <summary>
        /// Enter handshake for the additional picker. The add here skips both IsValid and the
        /// duplicate check that BtPlus_Click does.
        /// </summary>
        private void OTagPickerAdGeral_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                string tag = oTagPickerGeralAditional.NameTag != null ? oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), "") : "";
                if (!string.IsNullOrEmpty(lastValidatedTag_AD) && tag == lastValidatedTag_AD)
                {
                    TrendConfiguration.SetChanging(nameof(TrendConfiguration.AdditionalPens));
                    TrendConfiguration.AdditionalPens.Add(oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), ""));
                    TrendConfiguration.SetChanged(nameof(TrendConfiguration.AdditionalPens));
                    lsbAdditionalPenas.Items.Refresh();
                    lsbAdditionalPenas.SelectedIndex = lsbAdditionalPenas.Items.Count - 1;
                    PhiTextBox oPBox = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeralAditional);
                    if (oPBox != null)
                        oPBox.Valor = "";
                    lastValidatedTag_AD = "";
                }
                pressedEnter_AD = true;
                return;
            }
            pressedEnter_AD = false;
        }

        /// <summary>
        /// Rejects tags whose StringType appears in the picker's TagsTypeFilter, then adds or
        /// records the tag depending on whether Enter came first.
        /// </summary>
        private void OTagPickerGeral_OnValidateTagEvent()
        {
            string tag = oTagPickerGeral.NameTag != null ? oTagPickerGeral.NameTag.Replace('@'.ToString(), "") : "";
            ITag oTag = TagManager.GetITag(tag);
            if (oTag != null && oTagPickerGeral.TagsTypeFilter.Contains(oTag.StringType))
            {
                string err = string.Format(StringTable.Pena_InvalidType, oTag.StringType);
                oTagPickerGeral.SetError(err);
                oTagPickerGeral.Focus();
                return;
            }
            // Enter was pressed before validation, so the tag is checked and added now. The flag
            // is cleared either way.
            if (pressedEnter)
            {
                if (tag.CompareTo("") != 0 && IsValid(tag, oTagPickerGeral))
                {
                    _TmpPena = new Pena(null);
                    _TmpPena.Tag = tag;
                    TestAndAdd();
                    (WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral)).TextBox.Text = "";
                }
                pressedEnter = false;
                return;
            }
            // Without Enter the tag is only recorded. A following Enter with the same text adds
            // it.
            lastValidatedTag = tag;
        }

        /// <summary>
        /// Same type filter and Enter handshake for the additional-pens picker. It adds straight to
        /// AdditionalPens inside SetChanging/SetChanged.
        /// </summary>
        private void OTagPickerGeralAditional_OnValidateTagEvent()
        {
            string tag = oTagPickerGeralAditional.NameTag != null ? oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), "") : "";
            ITag oTag = TagManager.GetITag(tag);
            if (oTag != null && oTagPickerGeralAditional.TagsTypeFilter.Contains(oTag.StringType))
            {
                string err = string.Format(StringTable.Pena_InvalidType, oTag.StringType);
                oTagPickerGeralAditional.SetError(err);
                oTagPickerGeralAditional.Focus();
                return;
            }
            if (pressedEnter_AD)
            {
                if (tag.CompareTo("") != 0 && IsValid(tag, oTagPickerGeralAditional))
                {
                    TrendConfiguration.SetChanging(nameof(TrendConfiguration.AdditionalPens));
                    TrendConfiguration.AdditionalPens.Add(oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), ""));
                    TrendConfiguration.SetChanged(nameof(TrendConfiguration.AdditionalPens));
                    lsbAdditionalPenas.Items.Refresh();
                    lsbAdditionalPenas.SelectedIndex = lsbAdditionalPenas.Items.Count - 1;
                    PhiTextBox oPBox = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeralAditional);
                    if (oPBox != null)
                        oPBox.Valor = "";
                }
                pressedEnter_AD = false;
                return;
            }
            lastValidatedTag_AD = tag;
        }
        #endregion
        #region IPGUserControl Members
        /// <summary>
        /// Focuses the pen list and selects and scrolls to the first pen whose tag equals aux,
        /// ignoring case. It always returns null.
        /// </summary>
        public FrameworkElement FocusTag(Guid id, string aux)
        {
            lsbPenas.Focus();
            foreach (Pena pena in lsbPenas.Items)
            {
                if (pena.Tag.ToUpper() == aux.ToUpper())
                {
                    lsbPenas.SelectedItem = pena;
                    lsbPenas.ScrollIntoView(pena);
                    break;
                }
            }
            return null;
        }
        #endregion
        #region Classes auxiliares
        /// <summary>
        /// Compares properties by name with string.CompareTo, which is culture-sensitive. A null on
        /// either side counts as equal.
        /// </summary>
        private class PropertyNameComparer : IComparer<PropertyInfo>
        {
            public int Compare(PropertyInfo x, PropertyInfo y)
            {
                if (x == null || y == null)
                    return 0;
                if (x == y)
                    return 0;
                return x.Name.CompareTo(y.Name);
            }
        }
        #endregion
    }
}
