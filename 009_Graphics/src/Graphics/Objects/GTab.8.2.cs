/*
 * Keeps a tab object's live control in step with its configuration. It rewrites tab headers when
 * the language changes, records each tab's rounded position and size just before serialization,
 * and fills missing property objects with defaults after deserialization. It also manages a
 * selection-changed handler so that registering a method again first removes earlier delegates for
 * that method. Individual tabs and the whole tab control are shown or collapsed depending on
 * whether any tab stays visible. The serialization capture needs m_oTab and Component, and it
 * records nothing when m_oTab is null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using ConfigSuite.Internationalization;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, System.ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Update language in all text widget
        /// </summary>
        public override void UpdateLanguageChanged()
        {
            // When languages are disabled this returns early, so base.UpdateLanguageChanged is
            // skipped as well.
            if (!Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                return;

            for (int count = 0; count < tabConfig.ColumnsFields.Count; count++)
            {
                // Columns with no matching tab are skipped, so the loop runs over the shorter of
                // the two lists; so are columns without a PHeader.
                if (tabItems.Count <= count || tabConfig.ColumnsFields[count].PHeader == null)
                    continue;

                TabItem tabItem = tabItems[count];
                string header = LanguageHelper.GetLanguageValue(tabConfig.ColumnsFields[count].PHeader.Text);
                // A header that is itself a TabItem gets the translated text as Content, but the
                // check below still replaces Header with the plain string, because a TabItem is
                // not a TextBlock.
                if (tabItem.Header is TabItem tabItemHeader)
                    tabItemHeader.Content = header;

                var textBlock = tabItem.Header as System.Windows.Controls.TextBlock;
                if (textBlock != null)
                    textBlock.Text = header;
                else
                    tabItem.Header = header;
            }
            base.UpdateLanguageChanged();
        }

        [OnSerializing]
        private void CapturePositions(StreamingContext sc)
        {
            // reset size
            if (m_oTab == null)
                return;

            // Both lists are reused and cleared, so each serialization writes only the tabs
            // present at that moment.
            if (tabSizes == null)
                tabSizes = new List<(double Width, double Height)>();
            tabSizes.Clear();

            if (tabLocations == null)
                tabLocations = new List<(double Left, double Top)>();
            tabLocations.Clear();

            bool wrappedLine = false;
            // The foreach casts every item to TabItemSV, so an item of any other type throws
            // InvalidCastException.
            foreach (TabItemSV tabItemSv in m_oTab.Items)
            {
                // The position is taken relative to Component and rounded with Math.Round's
                // default to-even rule, so 12.6 becomes 13 and 12.5 becomes 12.
                var point = tabItemSv.TranslatePoint(new Point(0, 0), Component);
                tabLocations.Add((Left: System.Math.Round(point.X), Top: System.Math.Round(point.Y)));

                // Index 0 is the first orientation option, Top. For example, a tab at X 180 with
                // ActualWidth 20.4 and a _Width of 200 reaches 200.4, so its width is stored as
                // Round(19.4) = 19.
                if (Orientation.SelectedIndex == 0)
                    wrappedLine = point.X + tabItemSv.ActualWidth >= Size._Width;
                else
                    wrappedLine = false;

                tabSizes.Add((Width: System.Math.Round(tabItemSv.ActualWidth + (wrappedLine ? -1 : 0)), Height: System.Math.Round(tabItemSv.ActualHeight)));
            }
        }

        [OnDeserialized]
        private void InitializeProperties(StreamingContext sc)
        {
            #region Subpropriétés graphiques
            // Fields that are absent from the serialized data stay null after deserialization, so
            // each missing sub-property is created here.
            if (Spacing2 == null) Spacing2 = new GCornerRadius();
            if (cornerRadius == null) cornerRadius = new GCornerRadius();
            if (tabFont == null) tabFont = new GFont();
            if (cacheProp == null) cacheProp = new GPropCache(2);
            #endregion

            if (orientationCombo == null)
                orientationCombo = new GPropCombo();
            if (orientationCombo.Options == null || orientationCombo.Options.Count == 0)
            {
                // The option order fixes Top at index 0, which is the index CapturePositions
                // tests.
                orientationCombo.Options = new List<string>() { StringTable.DisplayName_Top, StringTable.DisplayName_Left };
            }

            if (backgroundHeaderBrush == null)
            {
                backgroundHeaderBrush = new GPropBrush();
                backgroundHeaderBrush.SelectedBrush = System.Windows.Media.Brushes.Transparent;
            }

            if (m_bHorizontalScroll == null)
                m_bHorizontalScroll = new GPropBool();
            if (m_bVerticalScroll == null)
                m_bVerticalScroll = new GPropBool();

            // A missing foreground takes the live control's brush, or Black if there is none. An
            // existing ImageBrush is also replaced by Black, and the image choice is hidden in
            // every case.
            if (foregroundBrush == null)
            {
                foregroundBrush = new GPropBrush();
                if (m_oTab != null)
                    foregroundBrush.SelectedBrush = m_oTab.Foreground;
                else
                    foregroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
            }
            else if (foregroundBrush.SelectedBrush is ImageBrush)
                foregroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
            foregroundBrush.ShowImage = Visibility.Collapsed;

            // Unlike the foreground, an existing background ImageBrush is kept.
            if (backgroundBrush == null)
            {
                backgroundBrush = new GPropBrush();
                if (m_oTab != null)
                    backgroundBrush.SelectedBrush = m_oTab.Background;
                else
                    backgroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// Is SelectionChanged event is register
        /// </summary>
        /// <returns>true if event is register</returns>
        public bool IsSelectionChangedRegistered()
        {
            return selectionChangedHandler != null;
        }

        /// <summary>
        /// Register event for SelectionChanged
        /// </summary>
        /// <param name="handler">Delegate</param>
        public void RegisterGTabSelectionChanged(System.Windows.Controls.SelectionChangedEventHandler handler)
        {
            // On a repeat registration, every delegate whose Method equals the handler's is
            // removed from both events. The new handler is then added only to SelectionChanged,
            // not to m_oTab.SelectionChanged.
            if (selectionChangedHandler != null)
            {
                var delegates = selectionChangedHandler.GetInvocationList();
                for (int count = 0; count < delegates.Length; count++)
                {
                    System.Delegate d = delegates[count];
                    // Only Method is compared, not Target, so a delegate bound to another instance
                    // with the same method is removed too.
                    if (d.Method == handler.Method)
                    {
                        SelectionChanged -= (System.Windows.Controls.SelectionChangedEventHandler)d;
                        m_oTab.SelectionChanged -= (System.Windows.Controls.SelectionChangedEventHandler)d;
                    }
                }

                SelectionChanged += handler;
                return;
            }

            // The first registration attaches the handler to both the object's event and the
            // control's event.
            SelectionChanged += handler;
            m_oTab.SelectionChanged += handler;
        }
        #endregion

        public void setVisibility(int index, bool isVisible)
        {
            if (index >= m_oTab.Items.Count)
                return;

            TabItem tabItem = m_oTab.Items[index] as TabItem;
            if (tabItem != null)
            {
                if (isVisible)
                {
                    // The assignment is made only when the value would change.
                    if (tabItem.Visibility != Visibility.Visible)
                        tabItem.Visibility = Visibility.Visible;
                }
                else
                {
                    tabItem.Visibility = Visibility.Collapsed;
                    // If the hidden tab is the selected one, CheckBoundaries is called with the
                    // last selected index.
                    if (m_oTab.SelectedIndex == index)
                        CheckBoundaries(m_iLastSelectedIndex);
                }
            }
        }

        /// <summary>
        /// Scans for the first visible tab. If the control was collapsed, it is shown again and
        /// that tab is selected, so hiding tabs 0 and 1 and then making tab 2 visible selects index
        /// 2. If no tab is visible, the control is collapsed.
        /// </summary>
        public void SetTabControlVisibility()
        {
            bool visible = false;
            for (int i = 0; i < m_oTab.Items.Count; i++)
            {
                TabItem tabItem = m_oTab.Items[i] as TabItem;

                if (tabItem != null)
                {
                    if (tabItem.Visibility == Visibility.Visible)
                    {
                        visible = true;

                        if (m_oTab.Visibility == Visibility.Visible)
                            break;
                        else
                        {
                            m_oTab.Visibility = Visibility.Visible;
                            ChangeSelectedIndex(i);
                            break;
                        }
                    }
                }
            }

            if (!visible && m_oTab.Visibility == Visibility.Visible)
            {
                m_oTab.Visibility = Visibility.Collapsed;
            }
        }
    }
}
