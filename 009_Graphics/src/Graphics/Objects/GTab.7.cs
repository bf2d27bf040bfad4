/*
 * Keeps a tab container graphic object consistent across serialization and at runtime. Before
 * saving, it snapshots each tab header's position and rounded size relative to the component.
 * After loading, it recreates any missing property objects with defaults, so incomplete saved data
 * still yields working editors. At runtime it attaches one selection-changed handler per method to
 * both the object's event and the inner tab control, and it shows or hides single tabs or the
 * whole control, moving the selection when needed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Currency;
using ConfigSuite;
using Graphics;
using Graphics.Dialogs;
using Graphics.Enums;
using Graphics.Objects.Properties;
using Graphics.Registry;
using SYROZA.SymbolFactory.API;
using static SYROZA.SymbolFactory.API.Enum;
using System.Runtime.Serialization;
using Graphics.Services;
using ConfigSuite.Internationalization;

namespace Graphics.Objects
{
    // +---------------------------------------------------------------------------
    // |
    // |  Class 	:	GTab
    // |  Function	:	Tab class containing children objects.
    // |
    // +---------------------------------------------------------------------------

    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        /// <summary>
        /// Rebuilds tabLocations and tabSizes from the live control so the saved lists match the
        /// current layout; when m_oTab is null both lists keep whatever they held before.
        /// </summary>
        [OnSerializing]
        void ResetCollectionsOnSerializing(StreamingContext a)
        {
            if (m_oTab != null)
            {
                if (tabSizes != null)
                    tabSizes.Clear();
                else
                    tabSizes = new List<(double X, double Y)>();

                if (tabLocations != null)
                    tabLocations.Clear();
                else
                    tabLocations = new List<(double X, double Y)>();

                foreach (TabItemSV child in m_oTab.Items)
                {
                    // Top-left corner of the header in Component's coordinates; X and Y are stored
                    // rounded to whole units.
                    Point location = child.TranslatePoint(new Point(0, 0), Component);
                    tabLocations.Add((
                        Math.Round(location.X),
                        Math.Round(location.Y)
                        ));

                    bool hasHorizontalScrollBar;
                    // Only for orientation index 0 (Top, per the options list below) does a header
                    // reaching the right edge count as overflowing, and then its stored width is
                    // one less. Example: X=180, width 20, Size._Width 200 gives 200>=200, so the
                    // stored width is 19.
                    if (Orientation.SelectedIndex == 0)
                        hasHorizontalScrollBar = (location.X + child.ActualWidth) >= Size._Width;
                    else
                        hasHorizontalScrollBar = false;

                    tabSizes.Add((Math.Round((child.ActualWidth) + ((hasHorizontalScrollBar ? -1 : 0))), Math.Round(child.ActualHeight)));
                }
            }
        }

        /// <summary>
        /// Fills in every property left null by the saved data with a default, so editors and
        /// rendering never meet a null property.
        /// </summary>
        [OnDeserialized]
        void RestoreControlsOnDeserialized(StreamingContext a)
        {
            if (orientationCombo == null)
                orientationCombo = new GPropCombo();

            if (orientationCombo.Options == null || orientationCombo.Options.Count == 0)
            {
                // Order matters: index 0 is Top and index 1 is Left, which the SelectedIndex == 0
                // check in the serializing callback relies on.
                orientationCombo.Options = new List<string>
                {
                    ConfigSuite.Internationalization.StringTable.DisplayName_Top,
                    ConfigSuite.Internationalization.StringTable.DisplayName_Left
                };
            }

            if (m_bHorizontalScroll == null)
                m_bHorizontalScroll = new GPropBool();

            if (m_bVerticalScroll == null)
                m_bVerticalScroll = new GPropBool();

            // A new foreground copies the live control's foreground when it exists, otherwise
            // black.
            if (foregroundBrush == null)
            {
                foregroundBrush = new GPropBrush();
                if (m_oTab != null)
                    foregroundBrush.SelectedBrush = m_oTab.Foreground;
                else
                    foregroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
            }
            else if (foregroundBrush.SelectedBrush is System.Windows.Media.ImageBrush)
            {
                foregroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
            }
            foregroundBrush.ShowImage = Visibility.Collapsed;

            if (backgroundBrush == null)
            {
                backgroundBrush = new GPropBrush();
                if (m_oTab != null)
                    backgroundBrush.SelectedBrush = m_oTab.Background;
                else
                    backgroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
            }

            // Header background defaults to transparent, unlike the black fallback for the body
            // background.
            if (backgroundHeaderBrush == null)
            {
                backgroundHeaderBrush = new GPropBrush();
                backgroundHeaderBrush.SelectedBrush = System.Windows.Media.Brushes.Transparent;
            }

            if (cornerRadius == null)
                cornerRadius = new GCornerRadius();

            if (spacing == null)
                spacing = new GCornerRadius();

            if (format == null)
                format = new GFont();

            if (cache == null)
                cache = new GPropCache(2);
        }

        public bool IsSelectionChangedRegistered()
        {
            return SelectionChanged != null;
        }

        /// <summary>
        /// Any existing handler whose Method equals the new one is detached from both this event
        /// and m_oTab before the new handler is attached once to each. Registering the same method
        /// twice therefore leaves one subscription on each. Because only Method is compared, a
        /// handler for the same method on a different target is replaced too.
        /// </summary>
        public void RegisterGTabSelectionChanged(SelectionChangedEventHandler handler)
        {
            #region Only register once

            if (SelectionChanged != null)
            {
                Delegate[] invocationList = SelectionChanged.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate existingHandler = invocationList[i];
                    if (existingHandler.Method == handler.Method)
                    {
                        SelectionChanged -= (SelectionChangedEventHandler)existingHandler;
                        m_oTab.SelectionChanged -= (SelectionChangedEventHandler)existingHandler;
                    }
                }

                SelectionChanged += handler;
            }
            else
            {
                SelectionChanged += handler;
            }
            #endregion

            m_oTab.SelectionChanged += handler;
        }

        /// <summary>
        /// An index past the end, or an item that is not a TabItem, is ignored.
        /// </summary>
        public void setVisibility(int index, bool isVisible)
        {

            TabItem currentChild = null;
            if (m_oTab.Items.Count > index)
                currentChild = m_oTab.Items[index] as TabItem;
            else
                return;
            if (currentChild == null)
                return;
            if (isVisible)
            {
                if (currentChild.Visibility != Visibility.Visible)
                {
                    currentChild.Visibility = Visibility.Visible;
                }
            }
            else
            {
                currentChild.Visibility = Visibility.Collapsed;

                // Hiding the selected tab moves the selection back to m_iLastSelectedIndex through
                // changeTabIndex.
                if (m_oTab.SelectedIndex == index)
                {
                    if (m_oTab.Items != null)
                        changeTabIndex(m_iLastSelectedIndex);
                }
            }
        }

        /// <summary>
        /// Shows the tab control while at least one TabItem is visible and collapses it otherwise.
        /// </summary>
        public void SetTabControlVisibility()
        {
            bool anyIsVisible = false;
            int firstVisibleIndex = -1;
            for (int i = 0; i < m_oTab.Items.Count; i++)
            {
                TabItem currentChild = m_oTab.Items[i] as TabItem;
                if (currentChild == null)
                    continue;
                if (currentChild.Visibility == Visibility.Visible)
                {
                    anyIsVisible = true;
                    firstVisibleIndex = i;
                    break;
                }
            }

            // The selection moves to the first visible tab only when the control goes from hidden
            // to visible. A control that is already shown keeps its current selection.
            if (anyIsVisible)
            {
                if (m_oTab.Visibility != Visibility.Visible)
                {
                    m_oTab.Visibility = Visibility.Visible;

                    ChangeSelectedIndex(firstVisibleIndex);
                }
            }
            else
            {
                if (m_oTab.Visibility == Visibility.Visible)
                {
                    m_oTab.Visibility = Visibility.Collapsed;

                }
            }

        }
    } // End Class
} //End Namespace
