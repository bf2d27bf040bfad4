/*
 * Tears down a GTab by detaching its change handlers from each owned property object, disposing
 * those objects and dropping the references. It also dismantles the runtime tab views built for
 * each tab item, then passes control to the base class. The disposed flag makes repeated calls
 * return at once, so cleanup runs at most once per instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Graphics.Display;
using Graphics.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConfigSuite;
using static Graphics.Objects.GColumnsFields;
using Graphics.Events.Engine;
using System.Collections.Specialized;

namespace Graphics.Objects
{
	public partial class GTab : AbstractGObjectWithoutAction, ICloneable
	{
		protected override void Dispose(bool disposing)
		{
			// A second call returns here, which keeps the teardown below from running against
			// fields that are already null.
			if (disposed)
				return;

			// Managed members are released only when disposing is true. With false, only the base
			// class cleanup runs and the flag is set.
			if (disposing)
			{
				#region Un register on change
				// The tab size and location holders are only dropped here. No handlers are
				// detached from them.
				if (tabSizes != null)
					tabSizes = null;

				if (tabLocations != null)
					tabLocations = null;

				// For each brush, handlers come off both the brush and its Expression before the
				// brush is disposed. The Expression can only be reached through the brush while
				// the reference still exists.
				if (foregroundBrush != null)
				{
					foregroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					foregroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					if (foregroundBrush.Expression != null)
					{
						foregroundBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
						foregroundBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					}
					foregroundBrush.Dispose();
					foregroundBrush = null;
				}

				if (backgroundBrush != null)
				{
					backgroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					backgroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					if (backgroundBrush.Expression != null)
					{
						backgroundBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
						backgroundBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					}
					backgroundBrush.Dispose();
					backgroundBrush = null;
				}

				if (backgroundHeaderBrush != null)
				{
					backgroundHeaderBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					backgroundHeaderBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					if (backgroundHeaderBrush.Expression != null)
					{
						backgroundHeaderBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
						backgroundHeaderBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					}
					backgroundHeaderBrush.Dispose();
					backgroundHeaderBrush = null;
				}

				// The handler on the ColumnsFields collection is removed before tabConfig is
				// disposed and nulled, because the collection is reached through tabConfig.
				if (tabConfig != null)
				{
					if (tabConfig.ColumnsFields != null)
						tabConfig.ColumnsFields.UnregisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(OnTabsChanged));
					tabConfig.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					tabConfig.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					tabConfig.Dispose();
					tabConfig = null;
				}

				if (orientationCombo != null)
				{
					orientationCombo.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					orientationCombo.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					orientationCombo.Dispose();
					orientationCombo = null;
				}

				// The scroll flags lose their handlers and are nulled but are not disposed here.
				if (m_bHorizontalScroll != null)
				{
					m_bHorizontalScroll.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					m_bHorizontalScroll.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					m_bHorizontalScroll = null;
				}

				if (m_bVerticalScroll != null)
				{
					m_bVerticalScroll.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					m_bVerticalScroll.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					m_bVerticalScroll = null;
				}

				if (cornerRadius != null)
				{
					cornerRadius.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					cornerRadius.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					cornerRadius.Dispose();
					cornerRadius = null;
				}

				if (spacing != null)
				{
					spacing.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					spacing.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					spacing.Dispose();
					spacing = null;
				}

				if (format != null)
				{
					format.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					format.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					format.Dispose();
					format = null;
				}

				// The name list is emptied before the reference is dropped.
				if (childNames != null)
				{
					childNames.Clear();
					childNames = null;
				}

				// Change notification on the cache is switched off first, and then its handlers
				// are detached and the cache is disposed.
				if (cache != null)
				{
					cache.SetNotificationChanges(false);
					cache.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
					cache.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
					cache.Dispose();
					cache = null;
				}

				// The Loaded handler is removed before any tab content is taken apart.
				if (m_oTab != null)
				{
					m_oTab.Loaded -= OnTabViewLoaded;
					if (tabItems != null)
					{
						try
						{
							// Only items whose content is a ScrollViewer that wraps a
							// GTabRuntimeView are torn down. For each one the view's Document is
							// disposed before the view itself, and items with any other content
							// are skipped.
							foreach (TabItem item in tabItems)
							{
								ScrollViewer oScrollViewer = item.Content as ScrollViewer;
								if (oScrollViewer != null)
								{
									GTabRuntimeView view = oScrollViewer.Content as GTabRuntimeView;
									if (view != null)
									{
										if (view.Document != null)
											view.Document.Dispose();

										view.Dispose();
									}
								}
							}

							// After every view is disposed, the item list is cleared and
							// SelectionChanged is detached from the control, reached through its
							// Selector base.
							tabItems.Clear();
							tabItems = null;
							(m_oTab as Selector).SelectionChanged -= OnSelectionChanged;
							m_oTab = null;
						}
						catch
						{
							// If walking or disposing the items throws, ResetTabs is queued on the
							// control's dispatcher, but only when that thread is alive and
							// running. The references are dropped either way.
							if (m_oTab.Dispatcher.Thread.IsAlive && m_oTab.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
								m_oTab.Dispatcher.BeginInvoke(new Action(ResetTabs));

							tabItems = null;
							m_oTab = null;
						}
					}
					else
					{
						(m_oTab as Selector).SelectionChanged -= OnSelectionChanged;
						m_oTab = null;
					}
				}

				#endregion
			}

			// The base cleanup runs whether or not disposing is true. The flag is set only after
			// it returns, so an exception thrown by the base leaves the object not marked as
			// disposed.
			base.Dispose(disposing);
			disposed = true;
		}
	}
}
