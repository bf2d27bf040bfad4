/*
 * Edits the pens of a trend configuration inside a WPF user control. The pens live in the Pens
 * collection of the bound TrendConfiguration and are shown in lsbPenas. A tag typed into the
 * general picker oTagPickerGeral is validated against the project's tags (it must be a Real tag)
 * and added as a pen. An existing pen can be retagged through an inline picker that each pen shows
 * while its ShowTagPicker is Visible. F2 and Button_Click open that inline picker. Escape,
 * selection changes, focus loss and unload close it again. The isTagValid and lastTagName fields
 * carry state between ValidateGeneralTag and the Enter handler of the general picker.
 */
using Editors.Controls;
using Editors.PropertyObjects;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for TrendReportConfig.xaml
    /// </summary>
    public partial class TrendReportConfig : UserControl
    {

        /// <summary>
        /// Set to true when a found tag's type passes the picker's filter or when Enter is pressed
        /// in the general picker, and set to false on any other key there.
        /// </summary>
        private bool isTagValid;
        /// <summary>
        /// Holds the name, without '@', of the last pen added through ValidateGeneralTag. An Enter
        /// whose picker name equals it calls AddPen again, which replaces the same-named pen, and
        /// then the field is cleared so this happens only once.
        /// </summary>
        private string lastTagName = "";

        #region Dependency Properties

        /// <summary>
        /// The configuration being edited. The handlers add to and remove from its Pens collection
        /// directly.
        /// </summary>
        public PropPensConfig TrendConfiguration
        {
            get { return (PropPensConfig)GetValue(TrendConfigurationProperty); }
            set { SetValue(TrendConfigurationProperty, value); }
        }

        /// <summary>
        /// Registered with empty metadata, so there is no default value and no change callback.
        /// </summary>
        public static readonly DependencyProperty TrendConfigurationProperty =
            DependencyProperty.Register("TrendConfiguration", typeof(PropPensConfig), typeof(TrendReportConfig), new PropertyMetadata());



        #endregion

        #region Constructors



        /// <summary>
        /// Focus loss and unload both collapse any open inline picker, and size changes re-fit the
        /// configuration group's text column.
        /// </summary>
        public TrendReportConfig()
        {
            InitializeComponent();
            this.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(TrendReportConfig_LostKeyboardFocus);
            this.SizeChanged += new SizeChangedEventHandler(TrendReportConfig_SizeChanged);
            this.Unloaded += new RoutedEventHandler(TrendReportConfig_Unloaded);
        }

        void TrendReportConfig_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs only when the control has real width and a pen is selected.
            if (this.ActualWidth > 10 && this.lsbPenas.SelectedIndex > -1)
            {
                GroupBox g = WPFHelpers.WPFHelper.FindVisualChild<GroupBox>(sender as System.Windows.Media.Visual);
                // The header text picks out the configuration group. Every check below must pass
                // before the grid column is touched.
                if (g != null && g.Header.ToString() == ConfigSuite.Internationalization.StringTable.TrendConfig_HeaderConfig)
                {
                    List<PhiTextBox> myList = WPFHelpers.WPFHelper.FindAllVisualChild<PhiTextBox>(g);
                    if (myList != null && myList.Count > 1)
                    {
                        Grid myGrid = WPFHelpers.WPFHelper.GetVisualParent<Grid>(myList[0]);
                        StackPanel myStackPanel = WPFHelpers.WPFHelper.GetVisualParent<StackPanel>(myList[1]);
                        List<ComboBox> myListW = WPFHelpers.WPFHelper.FindAllVisualChild<ComboBox>(g);

                        if (myGrid != null && myGrid.ColumnDefinitions.Count > 1 && myStackPanel != null && myListW != null && myListW.Count > 0)
                        {
                            // Column 1 gets the rest of the group width, with a floor of 200. For
                            // example, a group 500 wide with column 0 at 120 gives 365, while a
                            // group 300 wide gives 165, which is raised to 200.
                            double widthTextBox = (g.ActualWidth - myGrid.ColumnDefinitions[0].ActualWidth - 15);
                            myGrid.ColumnDefinitions[1].Width = new GridLength(widthTextBox < 200 ? 200 : widthTextBox);
                        }
                    }
                }

                // Keeps the list 10 units narrower than the control.
                this.lsbPenas.MaxWidth = this.ActualWidth-10;
                e.Handled = true;
            }
        }

        void TrendReportConfig_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The helper decides from the new focus, the event source and whether the mouse is
            // over the general picker whether inline editors should close.
            if (WPFHelpers.Utils.RibbonInteractionHelper.ShouldCloseInlinePicker(e.NewFocus, e.OriginalSource, oTagPickerGeral.IsMouseOver, allowOriginalSourceFallback: true))
            {
                foreach (PropPenConfig trend in lsbPenas.Items)//desliga todas as notações de tag
                {
                    if (trend.ShowTagPicker == System.Windows.Visibility.Visible)
                        trend.ShowTagPicker = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private void TrendReportConfig_Unloaded(object sender, RoutedEventArgs e)
        {
            // Collapsing here keeps a pen from still showing its inline picker once the control is
            // reloaded.
            foreach (PropPenConfig trend in lsbPenas.Items)
                if (trend.ShowTagPicker == System.Windows.Visibility.Visible)
                    trend.ShowTagPicker = System.Windows.Visibility.Collapsed;
        }
        #endregion

        #region Methods

        void Button_Click(object sender, RoutedEventArgs e)
        {

            // A button whose Tag carries a pen only selects that pen, and only when it is in the
            // list. Any other button opens the inline picker of the pen already selected.
            Button m = sender as Button;
            PropPenConfig name1 = m == null ? null : m.Tag as PropPenConfig;
            if (name1 != null)
            {
                int i = lsbPenas.Items.IndexOf(name1);
                if (i > -1)
                    lsbPenas.SelectedIndex = i;
            }
            else
            {
                PropPenConfig name = lsbPenas.SelectedItem as PropPenConfig;
                if (name != null)
                {
                    name.ShowTagPicker = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Evento responsavel por gerar uma nova pena
        /// </summary> 
        void btAdicionar_Click(object sender, RoutedEventArgs e)
        {
            // Requires a non-empty TPNameTag, a Real tag and a picker with no pending error. Note
            // that the pen is built from NameTag, not from TPNameTag.
            if (oTagPickerGeral.TPNameTag != null)
            {
                if (oTagPickerGeral.TPNameTag.Length > 0)
                {
                    if (IsValidTag(oTagPickerGeral.TPNameTag, oTagPickerGeral) && !oTagPickerGeral.TPHasError)
                    {
                        PropPenConfig trend = new PropPenConfig(oTagPickerGeral.NameTag);
                        AddPen(trend);
                    }
                }
            }
        }

        /// <summary>
        /// Método responsável por validar se tag existe no projeto.
        /// </summary>
        /// <param name="name">nome da tag</param>
        /// <param name="picker">objeto tag picker</param>
        /// <returns></returns>
        bool IsValidTag(string name, TagPicker picker)
        {
            // Looks the name up among the picker's screen tags with an '@' prefix. The result is
            // true only for a tag of type Real. On failure, the error is set on the picker and the
            // picker's text value is pushed to its binding source.
            TagEnumerator myTagE;
            ITag tag;
            string tagName;

            if (name.StartsWith("@".ToString()))
                tagName = name;
            else
                tagName = "@" + name;

            myTagE = new TagEnumerator(tagName, picker.ScreenTagsDictionary);
            tag = null;

            // Each valid element overwrites tag with its own lookup. The result therefore comes
            // from the last valid element, and a failing lookup there leaves tag null.
            while (myTagE.MoveNext())
            {
                if (myTagE.Current.IsValid)
                {
                    GeneralTagEnumerator gen = new GeneralTagEnumerator("@" + name, null);
                    tag = gen.FindTag(myTagE.Current) as ITag;
                    gen.Dispose();
                }
            }

            if (tag != null && tag.Type == EnumTagType.Real)
            {
                myTagE.Dispose();
                myTagE = null;
                return true;
            }
            else
            {
                // When no tag was found, null is passed as the type to the message format.
                picker.SetError(string.Format(StringTable.Pena_InvalidType, tag != null ? tag.Type.ToString() : null));
                picker.GetTextObj().GetBindingExpression(PhiTextBox.ValorProperty).UpdateSource();
                myTagE.Dispose();
                myTagE = null;
                return false;
            }
        }

        /// <summary>
        /// Metodo que gera uma nova pena com base na tag fornecida
        /// </summary>
        void ValidateGeneralTag()
        {
            // All '@' characters are stripped, so "@Pump1" becomes "Pump1". A null NameTag becomes
            // an empty name.
            string tagNameTag;
            if (oTagPickerGeral.NameTag != null)
            {
                string valor = oTagPickerGeral.NameTag;
                const char arobaseSymbolDef = '@';
                tagNameTag = valor.Replace(arobaseSymbolDef.ToString(), "");
            }
            else
                tagNameTag = "";

            ITag tag =  TagManager.GetITag(tagNameTag);

            // A tag known to TagManager only updates isTagValid and clears the picker text, and no
            // pen is added on this path. Only names TagManager cannot resolve go through
            // IsValidTag and may become pens.
            if (tag != null)
            {
                if (!oTagPickerGeral.TagsTypeFilter.Contains(tag.StringType))
                {
                    oTagPickerGeral.SetError(string.Format(StringTable.Pena_InvalidType,tag.StringType));
                    isTagValid = false;
                }
                else
                    isTagValid = true;

                if (string.IsNullOrEmpty(tagNameTag))
                    lastTagName = "";
                else if (tagNameTag.CompareTo("") != 0)
                {
                    PhiTextBox myText = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
                    if (myText != null && myText.TextBox != null)
                        myText.TextBox.Text = "";
                }
            }
            else
            {
                if (IsValidTag(tagNameTag, oTagPickerGeral))
                {
                    PropPenConfig trend = new PropPenConfig(tagNameTag);
                    AddPen(trend);
                    // Remembered so that a following Enter with the same name in
                    // oTagPickerGeral_PreviewKeyDown re-adds this pen once.
                    lastTagName = tagNameTag;

                }
                else
                {
                    PhiTextBox myText = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
                    if (myText != null)
                    {
                        myText.Valor = "";
                    }
                    // On rejection, the text is cleared and focus returns to the picker so the
                    // user can type again.
                    oTagPickerGeral.Focus();
                }
            }
        }

        /// <summary>
        /// Metodo responsável por adicionar uma nova pena na Tendência.
        /// </summary>
        void AddPen(PropPenConfig pen)
        {
            if (pen != null)
            {
                // Clears the general picker's text before the pen is inserted.
                PhiTextBox myText = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
                if (myText != null)
                    myText.Valor = "";

                foreach (PropPenConfig item in this.TrendConfiguration.Pens)
                {
                    // Removes the first pen with no tag or with the same tag ignoring case. For
                    // example, adding "TEMP1" replaces an existing "Temp1". The break stops after
                    // one removal, which also ends the enumeration before the collection changes
                    // again.
                    if (item.Tag == null || item.Tag.ToUpper().CompareTo(pen.Tag.ToUpper()) == 0)
                    {
                        TrendConfiguration.Pens.Remove(item);
                        break;
                    }
                }
            }
            if (this.TrendConfiguration.Pens != null)
            {
                this.TrendConfiguration.Pens.Add(pen);
                ((System.Windows.Data.CollectionView)this.lsbPenas.Items).Refresh();
                this.lsbPenas.SelectedIndex = this.lsbPenas.Items.Count - 1;
            }
        }

        private void lsbPenas_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PropPenConfig selected = lsbPenas.SelectedItem as PropPenConfig;
            // Acts only on a selected pen that is not being edited inline, and ignores
            // double-clicks that originate on a button.
            if (selected != null && selected.ShowTagPicker == System.Windows.Visibility.Collapsed && (e.OriginalSource as System.Windows.Controls.Button) == null)//para conseguir clicar dentro da PACK
            {
                TabControl name = WPFHelpers.WPFHelper.GetVisualParent<TabControl>(sender as System.Windows.Media.Visual);
                // Moves the enclosing tab control to its second tab.
                if (name != null)
                    name.SelectedIndex = 1;
            }
        }

        #endregion

        private void lsbPenas_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                PropPenConfig trend = lsbPenas.SelectedItem as PropPenConfig;
                // While the inline picker is open and a text box has focus, Delete is left for
                // text editing and no pen is removed.
                if (trend != null && trend.ShowTagPicker == System.Windows.Visibility.Visible && e.KeyboardDevice.FocusedElement is PhiTextBox)
                    return;
                if (trend != null)
                {
                    TrendConfiguration.Pens.Remove(trend);
                }
                // After a deletion, the general picker's name is cleared.
                oTagPickerGeral.TPNameTag = null;
            }
            else if (e.Key == Key.F2)
            {
                PropPenConfig trendConf = lsbPenas.SelectedItem as PropPenConfig;
                if (trendConf != null)
                {
                    trendConf.ShowTagPicker = System.Windows.Visibility.Visible;

                    // Gets the container of the selected item so its inline text box can be found,
                    // focused and fully selected for typing.
                    PhiTextBox a = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(WPFHelpers.MockHelper.Mock.ContainerFromIndex(this.lsbPenas.ItemContainerGenerator, this.lsbPenas.SelectedIndex, true) as ListBoxItem);
                    if (a != null)
                    {
                        a.Focus();
                        a.SelectAll();
                    }
                }
            }
            else if (e.Key == Key.Escape)
            {
                PropPenConfig pen = lsbPenas.SelectedItem as PropPenConfig;
                if (pen != null && pen.ShowTagPicker == System.Windows.Visibility.Visible)
                {
                    pen.ShowTagPicker = System.Windows.Visibility.Collapsed;
                    // Escape cancels the inline edit and also clears the general picker's name.
                    oTagPickerGeral.TPNameTag = null;
                }
            }

        }

        private void oTagPickerGeral_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The name is compared without '@', in the same form that ValidateGeneralTag
                // stores in lastTagName.
                string tagName = oTagPickerGeral.NameTag != null ? oTagPickerGeral.NameTag.Replace('@'.ToString(), "") : "";
                if (!string.IsNullOrEmpty(lastTagName) && tagName == lastTagName)
                {
                    AddPen(new PropPenConfig(tagName));
                    lastTagName = "";
                }
                isTagValid = true;
            }
            else
                isTagValid = false;
        }

        void lsbPenas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When selection moves to another pen, the previously selected pen leaves inline
            // editing. Clearing the selection leaves it as it was.
            if (((ListBox)sender).SelectedIndex >= 0 && e.RemovedItems.Count > 0)
            {
                PropPenConfig trend = e.RemovedItems[0] as PropPenConfig;
                if (trend != null && trend.ShowTagPicker == System.Windows.Visibility.Visible)
                    trend.ShowTagPicker = System.Windows.Visibility.Collapsed;
            }
        }

        private void TagPicker_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            TagPicker name1 = sender as TagPicker;
            if (name1 != null)
            {
                PropPenConfig name = (lsbPenas.SelectedItem as PropPenConfig);
                // The template is applied first so that the picker's parts exist before NameTag is
                // loaded with the selected pen's tag.
                name1.ApplyTemplate();
                if (name != null)
                {
                    name1.NameTag = name.Tag;
                }

                // Only on becoming visible does the picker select its text, take focus and refresh
                // its layout.
                if ((bool)e.NewValue == true)
                {
                    name1.SelectAllText();
                    name1.GetFocus();
                    name1.UpdateLayout();
                }
            }
        }

        void RemovePen_Click(object sender, System.Windows.RoutedEventArgs e)
        {
           
            Button name1 = sender as Button;
            PropPenConfig name = name1 == null ? null : name1.Tag as PropPenConfig;

            // A button whose pen is no longer in the list does nothing.
            if (!this.lsbPenas.Items.Contains(name))
                return;

            if (name != null)
            {
                TrendConfiguration.Pens.Remove(name);
                PhiTextBox myText = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
                if (myText != null)
                    myText.Valor = "";
            }
        }

        void ValidatePenTag()
        {
            PropPenConfig selected = lsbPenas.SelectedItem as PropPenConfig;
            if (selected == null)
                return;

            // Generates the container for the selected index, then updates its layout and applies
            // its template so the inline TagPicker can be found inside it.
            ListBoxItem container = WPFHelpers.MockHelper.Mock.ContainerFromIndex(this.lsbPenas.ItemContainerGenerator, this.lsbPenas.SelectedIndex, true) as ListBoxItem;
            container.UpdateLayout();
            container.ApplyTemplate();
            TagPicker picker = WPFHelpers.WPFHelper.FindVisualChild<TagPicker>(container);

            // Nothing happens when there is no picker, the name is empty, or the name equals the
            // pen's current tag.
            if (picker == null || string.IsNullOrEmpty(picker.NameTag) || picker.NameTag == selected.Tag)
                return;

            if (!IsValidTag(picker.NameTag, picker))
                return;

            string newTag = picker.NameTag;
            // Duplicates are detected with an exact, case-sensitive compare, whereas AddPen
            // ignores case. A match logs a warning and keeps the old tag.
            foreach (PropPenConfig item in lsbPenas.Items)
            {
                if (item.Tag == newTag)
                {
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(StringTable.Trend_Edit_SameName, newTag));
                    return;
                }
            }

            // The pen takes the new tag and leaves inline editing.
            selected.Tag = picker.NameTag;
            selected.ShowTagPicker = System.Windows.Visibility.Collapsed;
        }

        void PhiTextBox_ValorChanged(object sender)
        {
            ((System.Windows.Data.CollectionView)this.cbItems.Items).Refresh();
            // The combo box's text is set to the selected item's string, or to empty, while
            // editing is allowed, and then it is made non-editable again.
            cbItems.IsEditable = true;
            cbItems.Text = cbItems.SelectedItem != null ? cbItems.SelectedItem.ToString() : "";
            cbItems.IsEditable = false;
        }

        public FrameworkElement FocusTag(Guid id, string aux)
        {
            // Focuses the list and selects the first pen whose tag matches aux ignoring case,
            // scrolling it into view. The method always returns null.
            lsbPenas.Focus();
            foreach (PropPenConfig pen in lsbPenas.Items)
            {
                if (pen.Tag.ToUpper() == aux.ToUpper())
                {
                    lsbPenas.SelectedItem = pen;
                    lsbPenas.ScrollIntoView(pen);
                    break;
                }
            }
            return null;
        }
    }
}
