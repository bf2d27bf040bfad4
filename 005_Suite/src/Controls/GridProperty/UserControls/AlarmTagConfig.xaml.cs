/*
 * Edits the alarm tag list of a GAlarmTagEdit shown in a property grid. The object being edited
 * comes from the TagsConfiguration dependency property or, when that is unset, from the Value of
 * the PropertyItem used as DataContext. The edit handlers check CanEditItems against that object
 * before changing anything. Picking a tag in the general tag picker builds or reuses currentItem
 * and applies it, while a row's confirm button removes the matching item from a cloned list and
 * passes that clone to UpdateItems. Losing focus or unloading collapses any row tag picker still
 * shown.
 */
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.PropertyGrid;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers;
using WPFHelpers.Utils;
using WPFHelpers.InterfacesWpf;
using Editors.Controls;



namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmTagConfig.xaml
    /// </summary>
    public partial class AlarmTagConfig : UserControl, IPGUserControl
    {
        #region Variables Declaration
        public delegate void GetScreenTagsHandler();
        private event GetScreenTagsHandler screenTagsHandler;

        /// <summary>
        /// Registered without metadata, so its default is null, and GetSelectedTagEdit then falls
        /// back to the DataContext.
        /// </summary>
        public static readonly DependencyProperty TagsConfigurationProperty = DependencyProperty.Register("TagsConfiguration", typeof(GAlarmTagEdit), typeof(AlarmTagConfig));
        /// <summary>
        /// Starts as an empty item and is replaced in OnTagNameChanged2 while its Tag is null.
        /// After OnConfirmClick sets it to null, that branch no longer runs.
        /// </summary>
        GAlarmItem currentItem = new GAlarmItem();
        bool isInitialized2 = true;
        bool isLoadingTags = false;

        private CheckBox HeaderHi;
        private CheckBox HeaderHiHi;
        private CheckBox HeaderLo;
        private CheckBox HeaderLoLo;
        private CheckBox HeaderDeviation;
        private CheckBox HeaderWatchDog;
        private CheckBox HeaderFreeze;
        private CheckBox HeaderTrue;
        private CheckBox HeaderFalse;
        bool isEditing;
        bool isPickerOpen;
        string groupFilter = "";
        #endregion
        #region Listeners

        /// <summary>
        /// When nothing is attached yet, UnregisterOnGetScreenTag returns at once, so the handler
        /// is simply added.
        /// </summary>
        public void RegisterOnGetScreenTag(GetScreenTagsHandler handler)
        {
            if (this.screenTagsHandler == null)
                UnregisterOnGetScreenTag(handler);

            this.screenTagsHandler += handler;
        }

        public void UnregisterOnGetScreenTag(GetScreenTagsHandler handler)
        {
            if (this.screenTagsHandler == null)
                return;

            // The loop compares only the Method of each entry. For every match it removes the
            // given handler once, so a method registered twice is removed twice.
            Delegate[] handlers = this.screenTagsHandler.GetInvocationList();

            for (int i = 0; i < handlers.Length; i++)
            {
                if (handlers[i].Method == handler.Method)
                    this.screenTagsHandler -= handler;
            }
        }

        /// <summary>
        /// Gets or sets the alarm tags configuration.
        /// </summary>
        public GAlarmTagEdit TagsConfiguration
        {
            get { return (GAlarmTagEdit)GetValue(TagsConfigurationProperty); }
            set { SetValue(TagsConfigurationProperty, value); }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmTagConfig"/> class.
        /// </summary>
        public AlarmTagConfig()
        {
            InitializeComponent();

            this.LostKeyboardFocus += OnLostKeyboardFocus;
            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);
        }

        /// <summary>
        /// The explicitly set property wins. Otherwise the value comes from the Xceed PropertyItem,
        /// and the result is null when the DataContext is not a PropertyItem.
        /// </summary>
        private GAlarmTagEdit GetSelectedTagEdit()
        {
            if (this.TagsConfiguration == null)
            {
                PropertyItem pi = base.DataContext as PropertyItem;

                if (pi == null)
                    return null;

                return pi.Value as GAlarmTagEdit;
            }
            return this.TagsConfiguration;
        }

        /// <summary>
        /// With no configuration found, editing is allowed by default.
        /// </summary>
        private bool CanEditItems()
        {
            GAlarmTagEdit tec = GetSelectedTagEdit();

            if (tec != null)
                return tec.CanEditItems;

            return true;
        }

        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // At a width of 300 the list gets a MaxWidth of 290. Widths of 10 or less are skipped
            // so MaxWidth never becomes zero or negative.
            if (this.ActualWidth > 10)
            this.lsbItems.MaxWidth = this.ActualWidth - 10;
        }

        void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (RibbonInteractionHelper.ShouldCloseInlinePicker(
                    e.NewFocus,
                    e.OriginalSource,
                    this.oTagPickerGeral.IsMouseOver,
                    false))
            {
                // Only pickers currently Visible are collapsed. Others keep their state.
                foreach (GAlarmItem gai in this.lsbItems.Items)
                {
                    if (gai.ShowTagPicker != System.Windows.Visibility.Visible)
                        continue;

                    gai.ShowTagPicker = System.Windows.Visibility.Collapsed;
                }
            }
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            foreach (GAlarmItem gai in this.lsbItems.Items)
            {
                if (gai.ShowTagPicker != System.Windows.Visibility.Visible)
                    continue;

                gai.ShowTagPicker = System.Windows.Visibility.Collapsed;
            }
        }

        private void OnTagNameChanged2(object sender, RoutedEventArgs e)
        {
            if (!CanEditItems())
                return;

            // Empty names, missing names and names the picker flags as errors are ignored.
            if (this.oTagPickerGeral.TPNameTag == null)
                return;

            if (this.oTagPickerGeral.TPNameTag.Length <= 0)
                return;

            if (this.oTagPickerGeral.TPHasError)
                return;

            // An item without a Tag is rebuilt from the picker's name before the changes are
            // applied.
            if (this.currentItem != null && this.currentItem.Tag == null)
            {
                this.currentItem = new GAlarmItem();
                this.currentItem.TagName = this.oTagPickerGeral.TPNameTag;
            }

            ApplyItemChanges(true);

            PhiTextBox ptbTag = WPFHelper.FindVisualChild<PhiTextBox>(this.oTagPickerGeral);

            if (ptbTag == null)
                return;

            // Clearing the text leaves the picker empty for the next entry.
            ptbTag.TextBox.Text = "";
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            if (!CanEditItems())
                return;

            if (!(sender is Button))
                return;

            GAlarmItem item = (sender as Button).Tag as GAlarmItem;

            if (item == null)
                return;

            // Buttons whose item is not in lsbItems are ignored.
            if (!this.lsbItems.Items.Contains(item))
                return;

            GAlarmTagEdit tagsConfiguration = GetSelectedTagEdit();

            if (tagsConfiguration == null)
                return;

            // The removal is done on the result of Clone, which is then handed whole to
            // UpdateItems.
            WPFHelpers.Collections.PHIObservableCollectionWpf<GAlarmItem> items = tagsConfiguration.Items.Clone() as WPFHelpers.Collections.PHIObservableCollectionWpf<GAlarmItem>;

            foreach (GAlarmItem gAlarmItemEx in items)
            {
                // Names match without regard to case, so "tank1" removes "TANK1". Only the first
                // match is removed, and the loop stops right after Remove so enumeration does not
                // go on over the changed collection.
                if (gAlarmItemEx.TagName.ToUpper().CompareTo(item.TagName.ToUpper()) == 0)
                {
                    items.Remove(gAlarmItemEx);
                    break;
                }
            }

            tagsConfiguration.UpdateItems(items);

            PhiTextBox ptbTag = WPFHelper.FindVisualChild<PhiTextBox>(this.oTagPickerGeral);

            // Clearing currentItem and the picker text keeps the removed tag from being applied
            // again.
            this.currentItem = null;

            if (ptbTag != null)
                ptbTag.Valor = "";

            // UpdateTags(true) runs at most once, and only when lvItems holds an item with the
            // same Name as the removed one.
            foreach (GAlarmItem i in this.lvItems.ItemsSource)
            {
                if (!i.Name.Equals(item.Name))
                {
                    continue;
                }
                else
                {
                    tagsConfiguration.UpdateTags(true);
                    break;
                }
            }
        }
        #endregion
    }


}
