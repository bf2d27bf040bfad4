/*
 * Refreshes the edit actions of the hosting TabControl and tears GTab down on disposal. The
 * refresh queues an EditActionUpdater on the control's dispatcher, so it runs later on the UI
 * thread. Dispose detaches ProcessPropertyChanged and ProcessPropertyChanging from each property
 * object the tab holds, disposes most of them and clears their fields. It then disposes the
 * runtime views inside the tab items and unhooks the control's events. A disposed flag, set only
 * after base.Dispose returns, makes repeated calls do nothing.
 */
namespace Graphics.Objects
{
    using System;
    using System.Runtime.Versioning;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Kernel;
    using ConfigSuite.AttributeHelper;
    using Editors;

    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        public override void UpdateEditDoActionComponents()
        {
            EditActionUpdater _Updater = new EditActionUpdater();
            base.UpdateEditDoActionComponents();
            // The as cast yields null when _component is not a TabControl, and in that case
            // nothing is queued.
            _Updater.OwnerTabControl = _component as TabControl;
            if (_Updater.OwnerTabControl != null)
            {
                // BeginInvoke only queues UpdateEditActions on the control's dispatcher thread, so
                // this method returns before the updater runs. The updater already has its owner
                // set when it is queued.
                _Updater.OwnerTabControl.Dispatcher.BeginInvoke(new Action(_Updater.UpdateEditActions));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A second call returns here without touching any field, because disposed is set at
            // the end of the first call.
            if (disposed)
            {
                return;
            }
            // With disposing false, only base.Dispose runs and the flag is set; the fields are
            // left as they are.
            if (disposing)
            {
                // tabSizes and tabLocations are only dropped, not disposed.
                if (tabSizes != null)
                {
                    tabSizes = null;
                }
                if (tabLocations != null)
                {
                    tabLocations = null;
                }

                if (foregroundBrush != null)
                {
                    // Both handlers are removed from the brush, and from its expression if it has
                    // one, before the brush is disposed, so neither delegate keeps a reference to
                    // this object. The two brush blocks below follow the same pattern.
                    foregroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    foregroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (foregroundBrush.Expression != null)
                    {
                        foregroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        foregroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    foregroundBrush.Dispose();
                    foregroundBrush = null;
                }

                if (backgroundBrush != null)
                {
                    backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (backgroundBrush.Expression != null)
                    {
                        backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        backgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    backgroundBrush.Dispose();
                    backgroundBrush = null;
                }

                if (backgroundHeaderBrush != null)
                {
                    backgroundHeaderBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundHeaderBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (backgroundHeaderBrush.Expression != null)
                    {
                        backgroundHeaderBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        backgroundHeaderBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    backgroundHeaderBrush.Dispose();
                    backgroundHeaderBrush = null;
                }

                if (tabConfig != null)
                {
                    // The OnTabsChanged subscription lives on the ColumnsFields collection rather
                    // than on the config itself, so it is removed separately, and only when that
                    // collection exists.
                    if (tabConfig.ColumnsFields != null)
                    {
                        tabConfig.ColumnsFields.UnregisterOnCollectionChanged(OnTabsChanged);
                    }
                    tabConfig.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    tabConfig.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    tabConfig.Dispose();
                    tabConfig = null;
                }

                if (orientationCombo != null)
                {
                    orientationCombo.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    orientationCombo.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    orientationCombo.Dispose();
                    orientationCombo = null;
                }

                // The two scroll settings are unsubscribed and nulled, but unlike the other
                // property objects they are not disposed.
                if (m_bHorizontalScroll != null)
                {
                    m_bHorizontalScroll.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_bHorizontalScroll.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_bHorizontalScroll = null;
                }

                if (m_bVerticalScroll != null)
                {
                    m_bVerticalScroll.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_bVerticalScroll.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_bVerticalScroll = null;
                }

                if (tabOption2 != null)
                {
                    tabOption2.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    tabOption2.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    tabOption2.Dispose();
                    tabOption2 = null;
                }

                if (Spacing2 != null)
                {
                    Spacing2.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    Spacing2.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    Spacing2.Dispose();
                    Spacing2 = null;
                }

                if (tabOption1 != null)
                {
                    tabOption1.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    tabOption1.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    tabOption1.Dispose();
                    tabOption1 = null;
                }

                // The name list is emptied before the reference is dropped.
                if (childNames != null)
                {
                    childNames.Clear();
                    childNames = null;
                }

                if (cacheProp != null)
                {
                    // Change notifications are switched off first, then the handlers are removed
                    // and the cache is disposed.
                    cacheProp.SetNotificationChanges(false);
                    cacheProp.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    cacheProp.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    cacheProp.Dispose();
                    cacheProp = null;
                }

                // The Loaded handler is removed whether or not any tab items exist.
                if (m_oTab != null)
                {
                    m_oTab.Loaded -= new RoutedEventHandler(OnTabLoaded);
                    if (tabItems != null)
                    {
                        try
                        {
                            // Each tab item is expected to hold a ScrollViewer wrapping a
                            // GTabRuntimeView. Items of any other shape are skipped, and for a
                            // matching view its document is disposed before the view itself.
                            foreach (TabItem _TabView in tabItems)
                            {
                                if (_TabView.Content is not ScrollViewer _ScrollTemp)
                                    continue;
                                if (_ScrollTemp.Content is not GTabRuntimeView _MemTab)
                                    continue;
                                if (_MemTab.Document is not null)
                                    _MemTab.Document.Dispose();
                                _MemTab.Dispose();
                            }
                            tabItems.Clear();
                            tabItems = null;
                            // SelectionChanged is unhooked only after every item has been
                            // processed, so an exception in the loop skips this line.
                            m_oTab.SelectionChanged -= OnSelectionChanged;
                            m_oTab = null;
                        }
                        catch
                        {
                            // If anything in the loop throws, this path tries to queue
                            // DetachTabEvents on the control's dispatcher. It does so only when
                            // that dispatcher thread is alive and reports the Running state; the
                            // fields are cleared in either case.
                            Dispatcher _Dispatcher = m_oTab.Dispatcher;
                            if (_Dispatcher.Thread.IsAlive == true)
                            {
                                if (_Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
                                {
                                    _Dispatcher.BeginInvoke(new Action(DetachTabEvents));
                                }
                            }
                            tabItems = null;
                            m_oTab = null;
                        }
                    }
                    else
                    {
                        // With no tab items there is nothing to dispose, so only the selection
                        // handler is removed.
                        m_oTab.SelectionChanged -= OnSelectionChanged;
                        m_oTab = null;
                    }
                }
            }
            // Base disposal runs on both the disposing and the non-disposing path, before the flag
            // marks this object as disposed.
            base.Dispose(disposing);
            disposed = true;
        }
    }
}
