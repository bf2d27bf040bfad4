/*
 * Reacts to property-change notifications from the tab control's configuration objects and turns
 * each one into an update of the WPF TabControl and its items. The handler compares the sender by
 * reference against each owned setting (tab configuration, scroll flags, orientation, corner
 * radius, spacing, format, brushes and their expressions, per-item expressions, cache). Depending
 * on the sender it rebuilds all tabs, patches brushes or visibility in place, or queues GIF
 * background work on the dispatcher. It then records the change by name through SetChanged.
 * Senders it does not recognise go to the base class handler.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;


namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        /// <summary>
        /// Each branch returns after handling its sender, so only one branch runs per notification
        /// and the order of the checks decides which one wins.
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The updater holds this control and the sender so that the delegates passed to the
            // dispatcher and to Find can reach both later.
            var updater = new GifBackgroundUpdater();
            updater.Owner = this;
            updater.ExpectedValue = sender;

            // Until the component exists there is nothing to update, so every notification is
            // dropped.
            if (_component == null)
                return;

            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            // These property names are ignored for every sender, before any identity check.
            if (e.PropertyName == "AllowColumnConfig" || e.PropertyName == "GroupBoxVisibility")
                return;

            // property change notification
            // transverse object tree to element handler
            if (ReferenceEquals(sender, tabConfig))
            {
                // Column data is reloaded even when the same notification later returns early on
                // the selection check.
                if (e.PropertyName == "ColumnsFields" && !IsSubscribed)
                {
                    LoadTabItemsData();
                }

                // Selection changes neither rebuild the tabs nor mark the configuration as
                // changed.
                if (e.PropertyName == "SelectedItem" || e.PropertyName == "SelectedIndex")
                    return;

                // When not subscribed, the whole tab set is rebuilt and the configuration is
                // marked changed; when subscribed, only tab visibility is refreshed.
                if (!IsSubscribed)
                {
                    RebuildTabs();
                    SetChanged("TabConfig");
                    return;
                }

                UpdateTabVisibility();
                return;
            }

            if (ReferenceEquals(sender, m_bHorizontalScroll))
            {
                SetChanged("HorizontalScroll");
                return;
            }
            else if (ReferenceEquals(sender, m_bVerticalScroll))
            {
                SetChanged("VerticalScroll");
                return;
            }

            else if (ReferenceEquals(sender, orientationCombo))
            {
                RebuildTabs();
                SetChanged("Orientation");
                return;
            }

            else if (ReferenceEquals(sender, cornerRadius))
            {
                RebuildTabs();
                SetChanged("CornerRadius");
                return;
            }

            else if (ReferenceEquals(sender, Spacing2))
            {
                RebuildTabs();
                SetChanged("Spacing");
                return;
            }

            else if (ReferenceEquals(sender, format))
            {
                // The font family is applied to the tab control before the rebuild, so rebuilt
                // tabs start from the new font.
                m_oTab.FontFamily = format.GetFontFamily();
                RebuildTabs();
                SetChanged("Format");
                return;
            }

            else if (ReferenceEquals(sender, foregroundBrush))
            {
                // At runtime the brush goes only onto headers that are TextBlocks; otherwise it is
                // set on the whole tab control.
                if (RuntimeConfiguration.Program.IsRuntime)
                {
                    foreach (TabItem item in tabItems)
                    {
                        if (item.Header is TextBlock)
                            ((TextBlock)item.Header).Foreground = foregroundBrush.SelectedBrush;
                    }
                }
                else
                {
                    m_oTab.Foreground = foregroundBrush.SelectedBrush;
                }

                RebuildTabs();
                SetChanged("Foreground");
                return;
            }

            else if (ReferenceEquals(sender, foregroundBrush.Expression))
            {
                // Expression results are applied only while subscribed and dynamic, and
                // DynamicChanged is set only when conversion yields a brush; SetChanged runs in
                // every case.
                if (IsSubscribed && foregroundBrush.IsDynamic)
                {
                    var converted = foregroundBrush.ConvertToBrush(true);
                    if (converted != null)
                    {
                        foreach (TabItem item in tabItems)
                        {
                            if (item.Header is TextBlock)
                                ((TextBlock)item.Header).Foreground = converted;
                        }
                        foregroundBrush.DynamicChanged = true;
                    }
                }

                SetChanged("Foreground.Expression");
                return;
            }

            else if (ReferenceEquals(sender, backgroundBrush))
            {
                m_oTab.Background = backgroundBrush.SelectedBrush;
                Dispatcher? dispatcher = this.DispatcherObject;
                // InvokeAsync queues the GIF update, so it runs after this handler, including the
                // rebuild below, has finished; with no dispatcher it is skipped.
                dispatcher?.InvokeAsync(updater.ApplyGifBackgroundToOwner);
                RebuildTabs();
                SetChanged("Background");
                return;
            }

            else if (ReferenceEquals(sender, backgroundBrush.Expression))
            {
                if (backgroundBrush.IsDynamic)
                {
                    var converted = backgroundBrush.ConvertToBrush(true);
                    if (converted != null)
                    {
                        m_oTab.Background = converted;
                        Dispatcher? dispatcher = this.DispatcherObject;
                        dispatcher?.InvokeAsync(updater.RefreshGifBackground);

                        foreach (TabItem i in m_oTab.Items)
                        {
                            // Items take the selected brush, except that an ImageBrush is replaced
                            // by white on each item.
                            i.Background = backgroundBrush.SelectedBrush is ImageBrush ? System.Windows.Media.Brushes.White : backgroundBrush.SelectedBrush;
                        }
                        backgroundBrush.DynamicChanged = true;
                    }
                }

                SetChanged("Background.Expression");
                return;
            }

            else if (ReferenceEquals(sender, backgroundHeaderBrush))
            {
                RebuildTabs();
                SetChanged("BackgroundHeader");
                return;
            }

            else if (ReferenceEquals(sender, backgroundHeaderBrush.Expression))
            {
                // Header expression changes do not rebuild; only TabItemSV items get the new
                // header background, and other items keep theirs.
                if (backgroundHeaderBrush.IsDynamic)
                {
                    foreach (TabItem item in tabItems)
                    {
                        if (item as TabItemSV != null)
                        {
                            TabItemSV tabitemSV = (TabItemSV)item;
                            tabitemSV.TabItemHeaderBackground = backgroundHeaderBrush.SelectedBrush;
                        }
                    }
                    backgroundHeaderBrush.DynamicChanged = true;
                }

                SetChanged("BackgroundHeader.Expression");
                return;
            }

            // Any other expression except Tooltip is looked up among the tab items; unmatched ones
            // return without reaching the base handler.
            if (sender is GExpr && !ReferenceEquals(sender, Tooltip))
            {
                GTabItem tabItem = TabConfig.ColumnsFields.Find(updater.IsTabItemUsable);
                if (tabItem != null)
                {
                    if (IsSubscribed)
                    {
                        // The tab is located by the item's Path used as its tag, and that index is
                        // passed to the setters.
                        int index = FindTabByTag(tabItem.Path);
                        // A matched expression that is not the item's IsVisible is treated as its
                        // IsEnabled.
                        if (ReferenceEquals(tabItem.IsVisible, sender))
                            setVisibility(index, tabItem.IsVisible.ExpressionBool);
                        else
                            setIsEnabled(index, tabItem.IsEnabled.ExpressionBool);
                    }

                    SetChanged("TItemExpression");
                }

                // Only this control's own IsVisible and IsEnabled expressions are also forwarded
                // to the base handler.
                if (ReferenceEquals(sender, IsVisible) || ReferenceEquals(sender, IsEnabled))
                    base.ProcessPropertyChanged(sender, e);

                return;
            }

            // Tooltip and any sender not matched above, apart from the cache property, reach the
            // base handler after this check.
            if (ReferenceEquals(sender, cacheProp))
            {
                SetChanged("Cache");
                return;
            }

            // direct property change notification
            base.ProcessPropertyChanged(sender, e);
        }
    }
}
