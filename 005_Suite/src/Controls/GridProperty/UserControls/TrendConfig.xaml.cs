/*
 * Provides the property-grid editor for a trend's configuration. It keeps the list of initial
 * pens, the list of additional pen tag names, and each pen's manual scale limits in step with the
 * bound GTrendDefinitions. Tags come from two general tag pickers: Enter key handlers and
 * validation handlers share flags and cached names, so a tag is added once, whichever of them runs
 * first. In stacked scale mode, any pen without both manual limits gets them filled from its tag's
 * range. After each change, the manual min/max editors are pushed to or refreshed from the model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Editors.Controls;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;
using WPFHelpers.Utils;
using Xceed.Wpf.Toolkit.PropertyGrid;
using ProjectSettings = ConfigSuite.ProjectSettings;
using StringTable = ConfigSuite.Internationalization.StringTable;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for TrendConfig.xaml
    /// </summary>
    public partial class TrendConfig : UserControl, IPGUserControl
    {
        #region Propriedades

        /// <summary>
        /// Builds a list of brush properties from Brushes and SystemColors for a colour picker. A
        /// property is kept only when its static value is a SolidColorBrush whose colour string is
        /// not already in the list, so the first name found for a colour wins. The result is then
        /// sorted by property name. Non-brush SystemColors members, such as Color values and
        /// resource keys, fail the cast and are skipped.
        /// </summary>
        public List<PropertyInfo> Colors
        {
            get
            {
                var colors = new List<PropertyInfo>();
                
                // cores de brushes
                foreach (var oProp in typeof (Brushes).GetProperties().ToList())
                {
                    // The properties are static, so the target passed to GetValue is ignored.
                    var br = oProp.GetValue(this, null ) as SolidColorBrush;

                    if (br != null &&
                        colors.FirstOrDefault(oProp1 => oProp1.GetValue(this, null).ToString().Equals(br.ToString())) == null)
                    {
                        colors.Add(oProp);
                    }
                }

                // cores do sistema
                foreach (var oProp in typeof(SystemColors).GetProperties())
                {
                    var br = oProp.GetValue(this, null ) as SolidColorBrush;

                    if (br != null &&
                        colors.FirstOrDefault(oProp1 => oProp1.GetValue(this, null).ToString().Equals(br.ToString())) == null)
                    {
                        colors.Add(oProp);
                    }
                }

                colors.Sort(CompareByName);
                
                return colors;
            }
        }

        public GTrendDefinitions TrendConfiguration
        {
            get { return (GTrendDefinitions) GetValue(TrendConfigurationProperty); }
            set { SetValue(TrendConfigurationProperty, value); }
        }

        /// <summary>
        /// Orders PropertyInfo lists by Name, as used by Colors.
        /// </summary>
        public static readonly IComparer<PropertyInfo> CompareByName = new PropertyNameComparer();

        #endregion

        #region Organizar

        /// <summary>
        /// Dependency-property change callback. A new TrendConfiguration fills missing manual
        /// limits for its pens and refreshes the limit editors.
        /// </summary>
        private static void OnTrendConfigurationChange(DependencyObject a, DependencyPropertyChangedEventArgs c)
        {
            //verifica se o objeto a ser tratado eh um usercontrol
            var oTrendConfig = a as TrendConfig;
            if (oTrendConfig == null)
                return;

            oTrendConfig.RefreshManualLimitsVisibility();
        }

        public static readonly DependencyProperty TrendConfigurationProperty = DependencyProperty.Register("TrendConfiguration",
            typeof(GTrendDefinitions), typeof(TrendConfig),
            new PropertyMetadata(null, OnTrendConfigurationChange));
        /// <summary>
        /// Pending pen built from the general tag picker before it is added. AddPen consumes it and
        /// resets it to null, and the add paths recreate it on demand.
        /// </summary>
        private Pena _auxPena = new Pena((GPropBrush)null);
        /// <summary>
        /// Set by KeyEvent when Enter is pressed on the general picker. It tells
        /// InitialPena_ValidateTag to add the pen right away rather than only caching the name.
        /// </summary>
        private bool _bIsInterpolated;
        /// <summary>
        /// Tag name cached by InitialPena_ValidateTag when validation ran before Enter. A later
        /// Enter with the same text adds the pen without validating again.
        /// </summary>
        private string _sCachedBindedText = "";
        /// <summary>
        /// Enter flag for the additional-pen picker, with the same role that _bIsInterpolated has
        /// for initial pens.
        /// </summary>
        private bool _bIsInitialized;
        /// <summary>
        /// Tag name cached by AditionalPena_ValidateTag when it ran before Enter on the additional
        /// picker.
        /// </summary>
        private string _sAditionalPenaName = "";

        public TrendConfig()
        {
            InitializeComponent();

            Loaded           += Config_Loaded;
            SizeChanged      += Config_SizeChanged;
            LostKeyboardFocus+= InitialPena_LostKeyboardFocus;
            lsbPenas.PreviewKeyDown += InitialPens_ListBox_PreviewKeyDown;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// garante que indicador de selecao de pena seja escondido quando o controlo for retirado da tela
        /// </summary>
        private void OnUnloaded(object a, RoutedEventArgs c)
        {
            // Clears every open inline tag picker so no pen is left in edit mode when the control
            // is shown again.
            foreach (Pena oPena in lsbPenas.Items)
                if (oPena.ShowTagPicker == Visibility.Visible)
                    oPena.ShowTagPicker = Visibility.Collapsed;
        }

        /// <summary>
        /// fecha os seletores de tag das penas quando o foco sai do editor
        /// </summary>
        private void InitialPena_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The helper decides from the new focus target and whether the mouse is over the
            // general picker. If it says the picker should stay open, nothing is closed.
            if (!RibbonInteractionHelper.ShouldCloseInlinePicker(e.NewFocus, e.OriginalSource, oTagPickerGeral.IsMouseOver, true)) return;

            // encerra indicador de selecao de pena
            foreach (Pena oPena in lsbPenas.Items)
                if (oPena.ShowTagPicker == Visibility.Visible)
                    oPena.ShowTagPicker = Visibility.Collapsed;
        }

        /// <summary>
        /// ajusta alguns atributos visuais
        /// </summary>
		private void Config_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Skips layout while the control is still collapsed or being measured, that is at
            // widths of 10 or less, and also when no pen is selected.
            if (!(ActualWidth > 10))
                return;

            if (lsbPenas.SelectedIndex <= -1)
                return;

            var oPropGrid = WPFHelper.FindVisualChild<GroupBox>( sender as Visual );

            // Only the group whose header matches the configuration header text is resized. The
            // first text box found sits in the grid whose second column is stretched.
            if (((HeaderedContentControl)oPropGrid).Header.ToString() == StringTable.TrendConfig_HeaderConfig)
            {
                var oPBs = WPFHelper.FindAllVisualChild<PhiTextBox>(oPropGrid);

                if (oPBs != null && oPBs.Count > 1)
                {
                    var oAddiGrid = WPFHelper.GetVisualParent<Grid>(oPBs[0]);
                    var oDocPanel = WPFHelper.GetVisualParent<StackPanel>(oPBs[1]);
                    var oCBs      = WPFHelper.FindAllVisualChild<ComboBox>(oPropGrid);

                    if (oAddiGrid != null && oAddiGrid.ColumnDefinitions.Count > 0 && oDocPanel != null &&
                        oCBs != null && oCBs.Count > 0)
                    {
                        // largura aditional param fixa + grid - (min do penas + padding da grid)
                        var iAditionalWidth = oPropGrid.ActualWidth - oAddiGrid.ColumnDefinitions[0].ActualWidth - 15;
                        // The column gets the remaining width with a floor of 200. Example: a
                        // group 500 wide with a first column of 150 gives 500-150-15 = 335, while
                        // a group 300 wide would give 135 and is raised to 200.
                        oAddiGrid.ColumnDefinitions[1].Width = new GridLength((iAditionalWidth < 200) ? 200 : iAditionalWidth);
                    }
                }
            }

            // Keeps the pen list 10 units narrower than the control so it never forces horizontal
            // overflow.
            lsbPenas.MaxWidth = ActualWidth - 10;

            e.Handled = true;
        }

        private void InitialPens_ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Delete inside a text box edits the text rather than removing a pen. Delete while
                // the selected pen's inline picker has focus is also left to the editor.
                case Key.Delete:
                    // remove pena da lista de penas iniciais
                    if (e.OriginalSource is TextBox) break;

                    var selectedPen = lsbPenas.SelectedItem as Pena;
                    if (selectedPen != null && selectedPen.ShowTagPicker == Visibility.Visible &&
                        e.KeyboardDevice.FocusedElement is PhiTextBox)
                        return;

                    if (selectedPen != null)
                        TrendConfiguration.InitialPens.Remove(selectedPen);
                    // Clears the general picker's tag after a removal.
                    oTagPickerGeral.TPNameTag = null;
                    break;
                case Key.F2:
                    // altera tag
                    var oPen = lsbPenas.SelectedItem as Pena;
                    if (oPen == null) break;

                    oPen.ShowTagPicker = Visibility.Visible;
                    // Gets the visual container of the selected item so its inline tag text box
                    // can be focused and fully selected for editing.
                    var oTrendPenTag = WPFHelper.FindVisualChild<PhiTextBox>(WPFHelpers.MockHelper.Mock.ContainerFromIndex(lsbPenas.ItemContainerGenerator, lsbPenas.SelectedIndex, true) as ListBoxItem);
                    if (oTrendPenTag != null)
                    {
                        oTrendPenTag.Focus();
                        oTrendPenTag.SelectAll();
                    }
                    break;
                case Key.Escape:
                    // encerra edicao
                    var oTrendPen = lsbPenas.SelectedItem as Pena;
                    if (oTrendPen != null && oTrendPen.ShowTagPicker == Visibility.Visible)
                        oTrendPen.ShowTagPicker = Visibility.Collapsed;
                    break;
            }
		}

        /// <summary>
        /// Adiciona entrada como pena 
        /// </summary>
        private void AddPen()
        {
            if (TrendConfiguration.InitialPens != null)
            {
                // Fills manual limits on the pending pen from its tag range before it joins the
                // list.
                ManualLimitsChange(_auxPena);

                // caso exista outra pena com mesmo nome
                foreach (var oPena in TrendConfiguration.InitialPens.ToList())
                {
                    if (oPena.Tag == null)
                    {
                        TrendConfiguration.InitialPens.Remove(oPena);
                        continue;
                    }

                    if (oPena.Tag.ToUpper().CompareTo(_auxPena.Tag.ToUpper()) == 0)
                        return;
                }

                // dados do modelo
                TrendConfiguration.InitialPens.Add(_auxPena);
            }

            // ajusta visualizacao
            lsbPenas.Items.Refresh();
            // Selects the new last item, which is the pen just added when InitialPens was not
            // null.
            lsbPenas.SelectedIndex = lsbPenas.Items.Count - 1;

            var oTextBox = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
            // Clears the pending pen so the next add builds a fresh one from the picker.
            _auxPena = null;

            if (oTextBox != null)
                oTextBox.Valor = "";
        }

        private void Pena_Add_Click(object sender, RoutedEventArgs e)
        {
            // The add button requires a non-empty tag that passes the type check and has no picker
            // error.
            if (string.IsNullOrEmpty(oTagPickerGeral.TPNameTag))
                return;

            if (!IsValidPenaTag(oTagPickerGeral.TPNameTag, oTagPickerGeral))
                return;

            if (oTagPickerGeral.TPHasError)
                return;

            // A pending pen set by InitialPena_LostFocus is reused. Otherwise one is created from
            // the picker's raw NameTag.
            if (_auxPena == null || _auxPena.Tag == null)
            {
                _auxPena = new Pena((GPropBrush)null);
                _auxPena.Tag = oTagPickerGeral.NameTag;
            }

            AddPen();
        }      

        private void InitialPena_LostFocus(object sender, RoutedEventArgs e)
        {
            var oTagPicker = (TagPicker)sender;

            // Does nothing while the sender has no tag. Otherwise it prepares the pending pen from
            // the general picker's tag, with every '@' removed.
            if (oTagPicker.NameTag == null || oTagPicker.NameTag.CompareTo("") == 0)
                return;

            _auxPena = new Pena((GPropBrush)null);
            _auxPena.Tag = oTagPickerGeral.NameTag.Replace('@'.ToString(), "");
        }

        private void AltPena_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the pen of its row. The pen is selected first so that
            // VisibleEvent, fired when the picker opens, reads the right selected pen.
            Pena aPena = ((Button) sender).Tag as Pena;
            if (aPena == null)
                return;

            int cachedPenaIndex = lsbPenas.Items.IndexOf(aPena);
            if (cachedPenaIndex <= -1)
                return;

            lsbPenas.SelectedIndex = cachedPenaIndex;

            var oSelectedPena = lsbPenas.SelectedItem as Pena;
            if (oSelectedPena != null)
                oSelectedPena.ShowTagPicker = Visibility.Visible;
        }

        private void InitialPena_RemoveClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button))
                return;

            var aPena = ((Button)sender).Tag as Pena;
            if (aPena == null || !lsbPenas.Items.Contains(aPena))
                return;

            // After removal the pending pen and the general picker text are cleared, so a
            // half-entered tag is not added later.
            TrendConfiguration.InitialPens.Remove(aPena);

            var oTextBox = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
            _auxPena = null;

            if (oTextBox != null)
                oTextBox.Valor = "";
        }
        
        private void AditionalPenas_RemoveClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button))
                return;

            // The button's Tag holds the additional pen's name string.
            var sPena = ((Button)sender).Tag.ToString();
            if (sPena == null || !TrendConfiguration.AdditionalPens.Contains(sPena))
                return;

            // Removal is wrapped in SetChanging/SetChanged so the definitions object reports the
            // AdditionalPens change. The list box is then refreshed so it shows the updated
            // collection.
            TrendConfiguration.SetChanging("AdditionalPens");
            TrendConfiguration.AdditionalPens.Remove(sPena);
            TrendConfiguration.SetChanged("AdditionalPens");
            lsbAdditionalPenas.Items.Refresh();
        }

        private void AditionalPena_Add_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(oTagPickerGeralAditional.TPNameTag))
                return;

            if (!IsValidPenaTag(oTagPickerGeralAditional.TPNameTag, oTagPickerGeralAditional))
                return;

            if (oTagPickerGeralAditional.TPHasError)
                return;

            // Additional pens are stored without '@'. An exact duplicate is not added, but the
            // input field is cleared either way.
            var sPena = oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), "");
            if (!TrendConfiguration.AdditionalPens.Contains(sPena))
            {
                TrendConfiguration.SetChanging("AdditionalPens");
                TrendConfiguration.AdditionalPens.Add(sPena);
                TrendConfiguration.SetChanged("AdditionalPens");
                lsbAdditionalPenas.Items.Refresh();
                lsbAdditionalPenas.SelectedIndex = lsbAdditionalPenas.Items.Count - 1;
            }

            var auxField = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeralAditional);
            if (auxField != null)
                auxField.Valor = "";
        }

        private void lsbAditionalPenas_RefreshClick(object sender, RoutedEventArgs e)
        {
            lsbAdditionalPenas.Items.Refresh();
        }

        private void Config_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshManualLimitsVisibility();
        }

        /// <summary>
        /// Any key other than Enter clears the Enter flag, so only an Enter right before validation
        /// triggers the direct add in InitialPena_ValidateTag.
        /// </summary>
        private void KeyEvent(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                _bIsInterpolated = false;
                return;
            }

            var str = oTagPickerGeral.NameTag != null ? oTagPickerGeral.NameTag.Replace('@'.ToString(), "") : "";

            // tag ja validada, adiciona a pena diretamente
            if (!string.IsNullOrEmpty(_sCachedBindedText) && (str == _sCachedBindedText))
            {
                _auxPena = new Pena((GPropBrush)null);
                _auxPena.Tag = str;
                AddPen();
                _sCachedBindedText = "";
            }

            // Set even after a direct add. The next InitialPena_ValidateTag then adds whatever tag
            // it sees and clears the flag.
            _bIsInterpolated = true;
        }

        /// <summary>
        /// Same Enter and validation handshake as KeyEvent, using _bIsInitialized and
        /// _sAditionalPenaName for the additional-pen picker.
        /// </summary>
        private void AuxPena_KeyEvent(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                _bIsInitialized = false;
                return;
            }

            var str = oTagPickerGeralAditional.NameTag != null ? oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), "") : "";

            // tag ja validada, adiciona a pena diretamente
            if (!string.IsNullOrEmpty(_sAditionalPenaName) && (str == _sAditionalPenaName))
            {
                TrendConfiguration.SetChanging("AdditionalPens");
                TrendConfiguration.AdditionalPens.Add(oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), ""));
                TrendConfiguration.SetChanged("AdditionalPens");
                lsbAdditionalPenas.Items.Refresh();
                lsbAdditionalPenas.SelectedIndex = lsbAdditionalPenas.Items.Count - 1;

                var auxField = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeralAditional);
                if (auxField != null)
                {
                    auxField.Valor = "";
                    _sAditionalPenaName = "";
                }
            }

            _bIsInitialized = true;
        }

        /// <summary>
        /// Validation handler for the general picker. A tag whose type is in the picker's
        /// TagsTypeFilter is rejected with an error and focus.
        /// </summary>
        private void InitialPena_ValidateTag()
        {
            var sNameTag = oTagPickerGeral.NameTag != null ? oTagPickerGeral.NameTag.Replace('@'.ToString(), "") : "";
            var oTag = TagManager.GetITag(sNameTag);

            if (oTag != null && oTagPickerGeral.TagsTypeFilter.Contains(oTag.StringType))
            {
                oTagPickerGeral.SetError(string.Format(StringTable.Pena_InvalidType, oTag.StringType));
                oTagPickerGeral.Focus();
                return;
            }

            // Without a preceding Enter, the name is only cached for KeyEvent to use. With Enter,
            // the pen is added here and the picker text is emptied.
            if (!_bIsInterpolated)
            {
                _sCachedBindedText = sNameTag;
                return;
            }

            if (sNameTag.CompareTo("") != 0 && IsValidPenaTag(sNameTag, oTagPickerGeral))
            {
                _auxPena = new Pena((GPropBrush)null);
                _auxPena.Tag = sNameTag;
                AddPen();
                ((TagAutoCompleteBox)WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral)).TextBox.Text = "";
            }

            _bIsInterpolated = false;
        }

        /// <summary>
        /// Validation for the additional-pen picker. Its type filter and its Enter handshake mirror
        /// InitialPena_ValidateTag, but a valid name is appended to AdditionalPens.
        /// </summary>
        private void AditionalPena_ValidateTag()
        {
            var sNameTag = oTagPickerGeralAditional.NameTag != null ? oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), "") : "";
            var oTag = TagManager.GetITag(sNameTag);

            if (oTag != null && oTagPickerGeralAditional.TagsTypeFilter.Contains(oTag.StringType))
            {
                oTagPickerGeralAditional.SetError(string.Format(StringTable.Pena_InvalidType, oTag.StringType));
                oTagPickerGeralAditional.Focus();
                return;
            }

            if (!_bIsInitialized)
            {
                _sAditionalPenaName = sNameTag;
                return;
            }

            if (sNameTag.CompareTo("") != 0 && IsValidPenaTag(sNameTag, oTagPickerGeralAditional))
            {
                TrendConfiguration.SetChanging("AdditionalPens");
                // No duplicate check is made here, unlike AditionalPena_Add_Click.
                TrendConfiguration.AdditionalPens.Add(oTagPickerGeralAditional.NameTag.Replace('@'.ToString(), ""));
                TrendConfiguration.SetChanged("AdditionalPens");
                lsbAdditionalPenas.Items.Refresh();
                lsbAdditionalPenas.SelectedIndex = lsbAdditionalPenas.Items.Count - 1;

                var auxField = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeralAditional);
                if (auxField != null)
                    auxField.Valor = "";
            }

            _bIsInitialized = false;
        }

        /// <summary>
        /// Applies the text of the selected pen's inline picker as its new tag. The edit is ignored
        /// when empty, unchanged, of an invalid type, or already used by another pen, and that last
        /// case logs a warning.
        /// </summary>
        private void PenaTag_ValidateTag()
        {
            var aPena = lsbPenas.SelectedItem as Pena;
            if (aPena == null)
                return;

            var oListBoxItem = WPFHelpers.MockHelper.Mock.ContainerFromIndex(lsbPenas.ItemContainerGenerator, lsbPenas.SelectedIndex, true) as ListBoxItem;
            // Forces layout and the template on the container so its inline TagPicker exists in
            // the visual tree before it is looked up.
            oListBoxItem.UpdateLayout();
            oListBoxItem.ApplyTemplate();

            var oTagPicker = WPFHelper.FindVisualChild<TagPicker>(oListBoxItem);
            if (oTagPicker == null || string.IsNullOrEmpty(oTagPicker.NameTag))
                return;

            if (oTagPicker.NameTag == aPena.Tag)
                return;

            if (!IsValidPenaTag(oTagPicker.NameTag, oTagPicker))
                return;

            var sNameTag = oTagPicker.NameTag;

            // caso exista outra pena com mesmo nome
            foreach (Pena oPena in lsbPenas.Items)
                if (oPena.Tag == sNameTag && aPena.Tag != sNameTag)
                {
                    Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning,
                        string.Format(StringTable.Trend_Edit_SameName, sNameTag));
                    return;
                }

            // Setting UpdatePreview before Tag marks the pen for a preview refresh. Manual limits
            // are then filled from the new tag, and the picker closes.
            aPena.UpdatePreview = true;
            aPena.Tag = oTagPicker.NameTag;
            ManualLimitsChange(aPena);
            aPena.ShowTagPicker = Visibility.Collapsed;
        }

        private void lsbPenas_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click opens the parent TabControl's second tab. It does nothing while the
            // pen's inline picker is open, or when the click came from a button.
            if (lsbPenas.SelectedItem == null ||
                ((Pena)lsbPenas.SelectedItem).ShowTagPicker != Visibility.Collapsed) return;

            if (e.OriginalSource is Button)
                return;

            var oTabControl = WPFHelper.GetVisualParent<TabControl>(sender as Visual);

            if (oTabControl == null)
                return;

            oTabControl.SelectedIndex = 1;
        }

        private void lsbPenas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Closes the inline picker of the pen that lost selection, so only the current pen can
            // be in edit mode.
            if (((ListBox)sender).SelectedIndex >= 0 && e.RemovedItems.Count > 0)
            {
                var oPena = e.RemovedItems[0] as Pena;
                if (oPena != null && oPena.ShowTagPicker == Visibility.Visible)
                    oPena.ShowTagPicker = Visibility.Collapsed;
            }

            // The limits are filled for TrendConfiguration.SelectedItem, not for the list's
            // selected pen. The limit editors are then refreshed from the model.
            ManualLimitsChange(GetComboPena());
            UpdateManualLimitsTarget();
        }

        private void cbItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ManualLimitsChange(cbItems.SelectedItem as Pena);
            UpdateManualLimitsTarget();
        }

        /// <summary>
        /// valida o tipo do tag informado para a pena
        /// </summary>
        private bool IsValidPenaTag(string sNameTag, TagPicker oTagPicker)
        {
            // The tag is resolved with a leading '@' through the picker's screen tag dictionary.
            // Only when that entry is valid is the actual ITag looked up.
            var oEnumerator = new TagEnumerator(sNameTag.StartsWith('@'.ToString()) ? sNameTag : "@" + sNameTag, oTagPicker.ScreenTagsDictionary);
            ITag oTag = null;

            if (oEnumerator.MoveNext() && oEnumerator.Current.IsValid)
            {
                var oGeneralEnumerator = new GeneralTagEnumerator("@" + sNameTag, (Dictionary<string, string>)null);
                oTag = oGeneralEnumerator.FindTag(oEnumerator.Current) as ITag;
                oGeneralEnumerator.Dispose();
            }

            // DateTime and Text tags cannot be plotted, so they set an error on the picker and
            // push its text binding. A tag that cannot be resolved passes this check and returns
            // true.
            if (oTag != null && (oTag.Type == EnumTagType.DateTime || oTag.Type == EnumTagType.Text))
            {
                oTagPicker.SetError(string.Format(StringTable.Pena_InvalidType, oTag.Type.ToString()));
                oTagPicker.GetTextObj().GetBindingExpression(PhiTextBox.ValorProperty).UpdateSource();
                oEnumerator.Dispose();
                return false;
            }

            oEnumerator.Dispose();
            return true;
        }

        /// <summary>
        /// Runs when an inline tag picker's visibility changes. It refreshes the picker's screen
        /// tag dictionary every time. On becoming visible, it also loads the selected pen's tag and
        /// focuses and selects the text.
        /// </summary>
        private void VisibleEvent(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oTagPicker = sender as TagPicker;
            if (oTagPicker == null)
                return;

            var selectedPena = lsbPenas.SelectedItem as Pena;
            if (selectedPena == null)
                return;

            var oPropertyItem = lsbPenas.DataContext as PropertyItem;
            if (oPropertyItem != null)
            {
                var oTrendDefinitions = oPropertyItem.Value as GTrendDefinitions;
                if (oTrendDefinitions != null)
                    SetScreenTagsDictionary(oTrendDefinitions, oTagPicker);
            }

            if (!(bool)e.NewValue)
                return;

            oTagPicker.NameTag = selectedPena.Tag;
            oTagPicker.UpdateLayout();
            oTagPicker.ApplyTemplate();
            oTagPicker.GetFocus();
            oTagPicker.SelectAllText();
        }

        private void DynamicColor_Click(object sender, MouseButtonEventArgs e)
        {
            var oPena = cbItems.SelectedItem as Pena;
            if (oPena == null)
                return;

            // Hides the dynamic-colour option before opening the colour configuration for the pen
            // selected in the combo.
            oPena.GPenColor.ShowDynamic = Visibility.Hidden;
            oPena.GPenColor.Config(sender, e);
        }

        #endregion

        #region PenasConfig

        #region Atualizacao de visualizacao

        private void TagPicker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var oTagPicker = sender as TagPicker;
            if (oTagPicker == null)
                return;

            // Pickers inside the property grid get their DataContext from the PropertyItem. Each
            // resize refreshes their screen tag dictionary from the edited definitions.
            var oPropertyItem = oTagPicker.DataContext as PropertyItem;
            if (oPropertyItem == null)
                return;

            var oTrendDefinitions = oPropertyItem.Value as GTrendDefinitions;
            if (oTrendDefinitions != null)
                SetScreenTagsDictionary(oTrendDefinitions, oTagPicker);
        }

        private void PenaDescription_ValorChanged(object sender)
        {
            // Toggling IsEditable lets Text be set, so the combo shows the selected pen's updated
            // ToString after its description changes.
            cbItems.Items.Refresh();
            cbItems.IsEditable = true;
            cbItems.Text = cbItems.SelectedItem.ToString();
            cbItems.IsEditable = false;
        }

        #endregion

        #region Metodos nativos Supervisorio

        /// <summary>
        /// obtem pena selecionada na combo de penas
        /// </summary>
        /// <returns></returns>
        private Pena GetComboPena()
        {
            // Null when no configuration is bound, and every caller checks for that.
            return TrendConfiguration?.SelectedItem;
        }

        #endregion

        #endregion
        
        #region Trend

		/// <summary>
		/// Selects and scrolls to the first pen whose tag matches aux, ignoring case. The id
		/// argument is unused and the method always returns null.
		/// </summary>
		public FrameworkElement FocusTag(Guid id, string aux)
		{
			lsbPenas.Focus();

			foreach(var obj in lsbPenas.Items)
				if(((Pena) obj).Tag.ToUpper() == aux.ToUpper())
				{
					lsbPenas.SelectedItem = obj;
					lsbPenas.ScrollIntoView(obj);
					break;
				}

			return null;
		}

		#endregion

        #region Controle de visibilidade

        private void SetScreenTagsDictionary(GTrendDefinitions e, TagPicker oTagPicker)
        {
            if (e == null || oTagPicker == null)
                return;

            // Uses the passed definitions' dictionary and falls back to the bound
            // TrendConfiguration's one. If neither exists, the picker keeps its current
            // dictionary.
            var timeboundDicionary = e.ScreenTagDic;
            if (timeboundDicionary == null && TrendConfiguration != null)
            {
                timeboundDicionary = TrendConfiguration.ScreenTagDic;
            }
            if (timeboundDicionary == null)
                return;
            
            oTagPicker.ScreenTagsDictionary = timeboundDicionary.Dic;
        }
        
        #endregion

        #region LimitesManuais

        /// <summary>
        /// Writes the edited limit into the combo's selected pen, then pushes both limit editors'
        /// bindings to their source.
        /// </summary>
        private void ManualLimit_ValorChanged(object sender)
        {
            var oTextBox = sender as PhiTextBox;
            if (oTextBox != null)
            {
                var oPena = GetComboPena();
                if (oPena != null)
                    SetManualLimit(oTextBox, oPena);
            }

            UpdateEditors();
        }

        /// <summary>
        /// Fixa o limite manual editado na pena
        /// </summary>
        private void SetManualLimit(PhiTextBox oTextBox, Pena aPena)
        {
            // Reads the inner TextBox text when the template has created it, and otherwise the
            // control's own Text.
            var sValor = ((TagAutoCompleteBox)oTextBox).TextBox == null
                ? ((TagAutoCompleteBox)oTextBox).Text
                : ((TagAutoCompleteBox)oTextBox).TextBox.Text;

            // Text that does not parse clears the limit to null. Example: "abc" in the min box
            // sets ManualMin to null, while "12" sets it to 12.
            double? dValor = null;
            if (TryParseDouble(sValor, out double dParsed))
                dValor = dParsed;

            if (oTextBox == ptbManualMin)
                aPena.ManualMin = dValor;
            else if (oTextBox == ptbManualMax)
                aPena.ManualMax = dValor;
        }

        /// <summary>
        /// o evento garante que tudo que estiver em edicao seja atualizado antes de salvar ou realizar alguma outra operacao
        /// </summary>
        private void UpdateEditors()
        {
            var ptbYMin = ptbManualMin;
            var ptbYMax = ptbManualMax;

            // UpdateSource commits any pending editor text to the model, the reverse of
            // UpdateManualLimitsTarget.
            ptbYMin?.GetBindingExpression(PhiTextBox.ValorProperty)?.UpdateSource();
            ptbYMax?.GetBindingExpression(PhiTextBox.ValorProperty)?.UpdateSource();
        }

        private void RefreshManualLimitsVisibility()
        {
            // Manual limits are handled only in stacked scale mode. The pending pen and every
            // initial pen get missing limits filled, and the editors are refreshed once at the
            // end.
            if (TrendConfiguration == null || !TrendConfiguration.SupportsStackedScaleMode)
                return;

            ManualLimitsChange(_auxPena);

            if (TrendConfiguration.InitialPens != null)
            {
                foreach (Pena oPena in TrendConfiguration.InitialPens)
                    ManualLimitsChange(oPena);
            }

            UpdateManualLimitsTarget();
        }

        #region Metodos de ajuda

        /// <summary>
        /// Fixa valor de escala manual para a variavel 
        /// </summary>
        private void ManualLimitsChange(Pena aPena)
        {
            if (TrendConfiguration == null || !TrendConfiguration.SupportsStackedScaleMode)
                return;

            if (aPena == null)
                return;

            // Limits already set by the user are never overwritten. The tag range is used only
            // when at least one limit is missing.
            if (aPena.ManualMin.HasValue && aPena.ManualMax.HasValue)
                return;

            if (!GetTagLimits(aPena.Tag, out double dMin, out double dMax))
                return;

            // The editors are refreshed only when EnsureManualLimits reports that it changed the
            // pen.
            if (aPena.EnsureManualLimits(dMin, dMax))
                UpdateManualLimitsTarget();
        }

        #endregion

        #region GetHelp

        /// <summary>
        /// Returns the tag's configured range when it is numeric and both bounds convert to finite
        /// values with Min &lt; Max. Example: MinValue 0 and MaxValue 100 gives 0..100, while equal
        /// bounds fail this test.
        /// </summary>
        private bool GetTagLimits(string TagName, out double Min, out double Max)
        {
            Min = 0;
            Max = 0;

            ITag tag = TagManager.GetITag(TagName);
            ITagNumeric tagNumeric = tag as ITagNumeric;

            if (tagNumeric != null &&
                FormatDoubleToObject(tagNumeric.MinValue?.Value, out Min) &&
                FormatDoubleToObject(tagNumeric.MaxValue?.Value, out Max) &&
                Min < Max)
                return true;

            // Digital tags get -0.2..1.2, so the 0 and 1 states are drawn just inside the scale.
            // Other tags report no limits, and the out values are then meaningless.
            if (tag == null || tag.Type != EnumTagType.Digital)
                return false;

            Min = -0.2;
            Max = 1.2;
            return true;
        }

        #region Ajuda classe GetHelp 

        /// <summary>
        /// Converts a boxed double, float or int directly. Any other value goes through its string
        /// form, and null fails the parse. NaN and infinite results are rejected.
        /// </summary>
        private bool FormatDoubleToObject(object oInput, out double lCheeper)
        {
            if (oInput is double oAuxi)
            {
                lCheeper = oAuxi;
            }
            else if (oInput is float fl)
            {
                lCheeper = fl;
            }
            else if (oInput is int i)
            {
                lCheeper = i;
            }
            else
            {
                // tentativa de conversao
                string sInterciarys = oInput?.ToString();

                if (!TryParseDouble(sInterciarys, out lCheeper))
                    return false;
            }

            // teste para validez do resultado
            if (double.IsNaN(lCheeper))
                return false;

            return !double.IsInfinity(lCheeper);
        }

        /// <summary>
        /// Parses with the current culture first and retries with the invariant culture, so text
        /// using either decimal separator convention can be read. Text that fails both sets Valor
        /// to 0 and returns false.
        /// </summary>
        private bool TryParseDouble(string sTexto, out double Valor)
        {
            NumberStyles tipo = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                                    NumberStyles.AllowThousands | NumberStyles.AllowExponent;

            // toma cuidado com ponto e virgula como separador de decimal
            if (!double.TryParse(sTexto, tipo, CultureInfo.CurrentCulture, out Valor))
            {
                if (!double.TryParse(sTexto, tipo, CultureInfo.InvariantCulture, out Valor))
                {
                    Valor = 0;
                    return false;
                }
            }

            // NaN and infinite values are reported as failures even though Valor already holds
            // them.
            if (double.IsNaN(Valor))
                return false;

            return !double.IsInfinity(Valor);
        }

        /// <summary>
        /// Pulls the current model values into the min and max editors after code has changed a
        /// pen's limits.
        /// </summary>
        private void UpdateManualLimitsTarget()
        {
            var ptbYMin = ptbManualMin;
            ptbYMin?.GetBindingExpression(PhiTextBox.ValorProperty)?.UpdateTarget();

            var ptbYMax = ptbManualMax;
            ptbYMax?.GetBindingExpression(PhiTextBox.ValorProperty)?.UpdateTarget();
        }

        #endregion

        #endregion 

        #endregion

        private class PropertyNameComparer : IComparer<PropertyInfo>
        {
            public int Compare(PropertyInfo a, PropertyInfo c)
            {
                // Null arguments and the same instance compare as equal. Otherwise names are
                // compared with string.CompareTo, which is culture-sensitive.
                if (a == null || c == null || a == c)
                    return 0;

                return a.Name.CompareTo(c.Name);
            }
        }
    }
}
