/*
 * Reacts to viewer events on the WPF list box. Event 0 applies the configured selection, event 1
 * refreshes one item's displayed value from its tag, and event 2 rebuilds the list. Events 1 and 2
 * then put back the selection index that was read on entry.
 */
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.Linq;
using System.Windows.Controls;

namespace Graphics.Objects
{
    partial class GListBox
    {
        #region IEventHandler members

        public void ProcessEvent(IEvent ev)
        {
            // Every branch works on the underlying control, so events that arrive before it exists
            // are dropped.
            if(m_oListBox == null) return;

            // Captured before any branch runs and reassigned after the non-selection branches, so a rebuild or a
            // content change leaves the selection index unchanged.
            int iSelectedIndex = m_oListBox.SelectedIndex;

            if(ev.Id == 0)
            {
                // A non-empty selected-index expression takes priority over selected text. Any
                // negative number is stored as -1, which clears the selection, so "-5" gives -1
                // and "2" selects the third item.
                if(!string.IsNullOrEmpty(SelectedIndex.Expression))
                    if(Convert.ToInt32(m_exprSelectedIndex.Expression) >= 0)
                        m_oListBox.SelectedIndex = Convert.ToInt32(m_exprSelectedIndex.Expression);
                    else
                        m_oListBox.SelectedIndex = -1;
                else if(!string.IsNullOrEmpty(SelectedText.Expression)) SetSelectedText();
            }
            else if(ev.Id == 1)
            {
                var itemss = m_oListBox.Items;
                bool lockTaken = false;

                try
                {
                    // The lockTaken flag lets the finally block release the items collection only
                    // if it was actually entered.
                    System.Threading.Monitor.Enter(itemss, ref lockTaken);

                    var matcher = new TagItemMatcher2();
                    matcher.cbTagItem = ev.Info as GListBoxTagItem;

                    var i = matcher.cbTagItem;
                    if(i != null)
                    {
                        GListBoxRuntimeItem rti = new GListBoxRuntimeItem();
                        rti.TagName = i.Property;
                        rti.Index = i.TagIndex;

                        // Only tags registered as dynamic, keyed by property name and tag index,
                        // are refreshed. Events for other tags change nothing.
                        if(m_deDynamicEvents.ContainsKey(rti))
                        {
                            // The first list item whose tag the matcher accepts receives the new
                            // value.
                            var lbItemType = m_oListBox.Items.Cast<ListBoxItem>().FirstOrDefault(matcher.MatchesItemTag);
                            if(lbItemType != null)
                            {
                                ITagProperty tp = ViewerTagManager.GetTagProperty(i.Property, true);
                                if(tp != null)
                                {
                                    object value = tp.ValueString;

                                    // Float tags are converted to a double using NumberOfDecimals
                                    // and the current culture. Other types are shown as the raw
                                    // value string.
                                    if(tp.Type == EnumTagType.Float)
                                    {
                                        var c = new WPFHelpers.Converters.ExponentialToDoubleConverter();
                                        value = c.Convert(tp.ValueString, typeof(double),
                                                                 NumberOfDecimals.Value, System.Globalization.CultureInfo.CurrentCulture);
                                    }

                                    lbItemType.Content = value;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if(lockTaken) System.Threading.Monitor.Exit(itemss);
                }
            }
            else if(ev.Id == 2)
            {
                UpdateGListBox();
            }

            if(ev.Id != 0) m_oListBox.SelectedIndex = iSelectedIndex;
        }

        #endregion
    }
}
