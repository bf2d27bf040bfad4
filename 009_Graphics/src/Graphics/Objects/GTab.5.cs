/*
 * Builds and styles the WPF tab pages of the tab container from its tab configuration, and routes
 * property-change handling through the control's dispatcher at runtime. CreateAndDisplay sets the
 * strip placement, then either re-evaluates the visibility and enabled expressions of the existing
 * pages or rebuilds the whole item list through AddTab. In the rebuild path it selects the initial
 * tab, gives each item a style from BuildTabStyle plus header formatting, and only then binds the
 * items and the control style to m_oTab. ProcessPropertyChanged delegates to
 * HandlePropertyChanged, queued on the dispatcher at runtime and called directly otherwise.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// Implements the Container that displays Tabs inside.
    /// </summary>
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        #region Private Methods
        /// <summary>
        /// Creates and display the tabpages.
        /// </summary>
        private void CreateAndDisplay()
        {
            if (m_oTab != null)
            {
                // Any entry after the first in the orientation combo puts the strip on the left; a
                // missing combo, index 0 or index -1 keeps it on top.
                if (orientationCombo != null && orientationCombo.SelectedIndex > 0)
                {
                    m_oTab.TabStripPlacement = Dock.Left;
                }
                else
                {
                    m_oTab.TabStripPlacement = Dock.Top;
                }
            }

            // When subscribed outside runtime, existing pages are only updated in place and the
            // method returns before tabItems is replaced or restyled.
            if (IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                foreach (GTabItem tabpage in tabConfig.ColumnsFields)
                {
                    // IndexOf returns the first match, so an item listed twice gets the first
                    // index on both passes.
                    int index = tabConfig.ColumnsFields.IndexOf(tabpage);

                    if (tabpage.IsVisible.LogicalExpr != null)
                    {
                        setVisibility(index, tabpage.IsVisible.ExpressionBool);
                    }

                    if (tabpage.IsEnabled.LogicalExpr != null)
                    {
                        setIsEnabled(index, tabpage.IsEnabled.ExpressionBool);
                    }
                }

                SetTabControlVisibility();
                return;
            }

            // A new collection is created on every rebuild, so earlier TabItem objects are
            // discarded.
            tabItems = new ObservableCollection<TabItem>();

            if (tabConfig != null && m_oTab != null)
            {
                // With no configured pages, one enabled, visible sample tab is added, using the
                // localized sample title both as header and as the path argument.
                if (tabConfig.ColumnsFields.Count == 0)
                {
                    AddTab(ConfigSuite.Internationalization.StringTable.GTab_SampleTabTitle, ConfigSuite.Internationalization.StringTable.GTab_SampleTabTitle, true, Visibility.Visible);
                }
                else
                {
                    foreach (GTabItem tabpage in tabConfig.ColumnsFields)
                    {
                        bool tabVisibility = true;
                        bool tabEnabled = true;

                        if (tabpage.IsEnabled != null && !string.IsNullOrEmpty(tabpage.IsEnabled.Expression))
                        {
                            // TryParse sets the out value to false on failure, so it is reset
                            // here: "False" gives false, but unparsable text such as "abc" gives
                            // true.
                            if (!bool.TryParse(tabpage.IsEnabled.Expression, out tabEnabled))
                            {
                                tabEnabled = true;
                            }
                        }

                        if (tabpage.IsVisible != null && !string.IsNullOrEmpty(tabpage.IsVisible.Expression))
                        {
                            if (!bool.TryParse(tabpage.IsVisible.Expression, out tabVisibility))
                            {
                                tabVisibility = true;
                            }
                        }

                        // A hidden page is Collapsed rather than Hidden, so it takes no room in
                        // the strip.
                        AddTab(tabpage.PHeader.Text, tabpage.Path, tabEnabled, tabVisibility ? Visibility.Visible : Visibility.Collapsed);
                    }
                }
            }

            // If no item matches IsInitialTab, nothing is selected here.
            TabItem firstTab = tabItems.FirstOrDefault(IsInitialTab);

            if (firstTab != null)
            {
                firstTab.IsSelected = true;
            }

            for (int i = 0; i < tabItems.Count; i++)
            {
                TabItem tabPage = tabItems[i];
                tabPage.Style = BuildTabStyle(false);

                // At runtime the header text is wrapped in a TextBlock colored with the selected
                // foreground brush; at design time the font and format are applied to the TabItem
                // itself.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    TextBlock header = new TextBlock
                    {
                        Text = tabPage.Header.ToString(),
                        Foreground = foregroundBrush.SelectedBrush
                    };
                    format.Load(header);
                    tabPage.Header = header;
                }
                else
                {
                    tabPage.FontFamily = format.GetFontFamily();
                    format.Load(tabPage);
                }
            }

            if (m_oTab != null)
            {
                double radius = cornerRadius.CornerRadius;
                // Only the top-left corner stays square; a radius of 4 gives (0, 4, 4, 4).
                m_oTab.TabCornerRadius = new CornerRadius(0, radius, radius, radius);
                // Items are assigned after they have been styled and formatted.
                m_oTab.ItemsSource = tabItems;
                m_oTab.Style = BuildTabStyle(true);
            }
        }

        /// <summary>
        /// Builds the style for the tab control or for a tab item.
        /// </summary>
        /// <param name="roleStatus">True for the tab control style, False for a tab item style.</param>
        /// <returns>A style representing current state.</returns>
        private Style BuildTabStyle(bool roleStatus)
        {
            Style returnStyle;
            string styleName;

            // Uses the same index rule as the strip placement but reads the Orientation property
            // rather than orientationCombo.
            if (Orientation.SelectedIndex > 0)
            {
                styleName = "LeftStyle";
            }
            else
            {
                styleName = "TopStyle";
            }

            if (roleStatus)
            {
                // For example, a left orientation yields "TabControlLeftStyle" for the control and
                // "TabItemLeftStyle" for an item, each used as the BasedOn style.
                styleName = "TabControl" + styleName;
                returnStyle = new Style(typeof(TabControl), GetObjectStyle(styleName));
                return returnStyle;
            }

            styleName = "TabItem" + styleName;

            // A dynamic brush is converted to a concrete brush; otherwise the selected brush is
            // used as is.
            Brush backgroundBrush = backgroundHeaderBrush.IsDynamic ? backgroundHeaderBrush.ConvertToBrush(true) : backgroundHeaderBrush.SelectedBrush;

            returnStyle = new Style(typeof(TabItem), GetObjectStyle(styleName));

            for (int i = 0; i < returnStyle.Setters.Count; i++)
            {
                // A color brush's text form is #AARRGGBB, so a leading "#00" means zero alpha; a
                // null or fully transparent brush adds no background setter.
                if (backgroundBrush != null && !backgroundBrush.ToString().StartsWith("#00"))
                {
                    // The setter is added to the template's first trigger and targets the template
                    // element named "Border".
                    Setter setter = (Setter)returnStyle.Setters[i];

                    // Reset Background due to tab headers:
                    if (setter.Property.Name == "Template" && setter.Value is ControlTemplate template)
                    {
                        ((Trigger)template.Triggers[0]).Setters.Add(new Setter(Control.BackgroundProperty, backgroundBrush, "Border"));
                    }
                }
            }
            return returnStyle;
        }
        #endregion

        #region Overrided Methods

        /// <summary>
        /// Overrided event handler for property changes of this element.
        /// </summary>
        /// <param name="obj">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // At runtime the handler is queued asynchronously on the control's dispatcher; if no
            // dispatcher is available, the change is not handled.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // Update control within current dispatcher.
                Dispatcher dispatcher = DispatcherObject;

                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        HandlePropertyChanged(obj, e);
                    }));
                }
            }
            else
            {
                HandlePropertyChanged(obj, e);
            }
        }
        #endregion
    }
}
