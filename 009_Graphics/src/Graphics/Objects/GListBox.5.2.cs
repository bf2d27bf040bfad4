/*
 * Keeps a WPF list box in step with tag-driven events, dispatching on the event id. Id 0 applies
 * the selection from the selected-index or selected-text expressions. Id 2 rebuilds the list, and
 * id 1 writes one tag's current value into its matching item. After every id except 0, the
 * selection index captured on entry is set again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.GlobalStyles;
using Graphics.Helper;
using Graphics.Objects.Properties;
using Graphics.UndoRedo;
using Graphics.UndoRedo.DataContainer;
using Kernel.Tag;
using WPFHelpers.Converters;

namespace Graphics.Objects
{
    [System.Runtime.Serialization.DataContract(Name = @"GListBox", Namespace = "Graphics.Objects")]
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        public void ProcessEvent(IEvent ev)
        {
            // With no control there is nothing to read or update, so the method leaves before
            // capturing the selection.
            if (m_oListBox == null)
            {
                return;
            }
            // Saved before any branch runs so the selection from before the event is put back at
            // the end of a rebuild or a content change.
            int iCurrentSelectedIndex = ((Selector)m_oListBox).SelectedIndex;
            int iType = ev.Id;
            if (iType == 0)
            {
                // An empty index expression lets the text expression choose the selection; with
                // both empty, nothing changes.
                if (string.IsNullOrEmpty(SelectedIndex.Expression))
                {
                    if (!string.IsNullOrEmpty(SelectedText.Expression))
                    {
                        SetSelectedText();
                    }
                }
                else if (Convert.ToInt32(m_exprSelectedIndex.Expression) < 0 && !string.IsNullOrEmpty(SelectedText.Expression))
                {
                    // A negative index such as -1 defers to the text expression when one exists;
                    // otherwise the else branch sets -1 and clears the selection.
                    SetSelectedText();
                }
                else
                {
                    ((Selector)m_oListBox).SelectedIndex = Convert.ToInt32(m_exprSelectedIndex.Expression) < 0 ? -1 : Convert.ToInt32(m_exprSelectedIndex.Expression);
                }
            }
            else if (iType == 2)
            {
                UpdateGListBox();
            }
            else if (iType == 1)
            {
                System.Windows.Controls.ItemCollection oItems = ((ItemsControl)m_oListBox).Items;
                lock (oItems)
                {
                    // The matcher holds the tag item so its MatchesItemTag predicate can compare
                    // it against each list entry.
                    ListItemTagItemMatcher oAnonymousClass = new ListItemTagItemMatcher();
                    // If Info is not a GListBoxTagItem, nothing is updated.
                    oAnonymousClass.cbTagItem = ev.Info as GListBoxTagItem;
                    if (oAnonymousClass.cbTagItem != null)
                    {
                        GListBoxRuntimeItem oItem = new GListBoxRuntimeItem();
                        oItem.TagName = oAnonymousClass.cbTagItem.Property;
                        oItem.Index = oAnonymousClass.cbTagItem.TagIndex;
                        // Only a tag name and index pair stored as a key in m_deDynamicEvents has
                        // its item refreshed.
                        if (m_deDynamicEvents.ContainsKey(oItem))
                        {
                            // Cast assumes every entry is a ListBoxItem and throws
                            // InvalidCastException otherwise.
                            ListBoxItem oListBoxItem = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Cast<ListBoxItem>(((ItemsControl)m_oListBox).Items), oAnonymousClass.MatchesItemTag);
                            if (oListBoxItem != null)
                            {
                                ITagProperty oTag = ViewerTagManager.GetTagProperty(oAnonymousClass.cbTagItem.Property, true);
                                if (oTag != null)
                                {
                                    object oValue = oTag.ValueString;
                                    // Double tags are formatted through the converter using
                                    // NumberOfDecimals; other types show ValueString unchanged.
                                    if (oTag.Type == EnumTagType.DOUBLE)
                                    {
                                        ExponentialToDoubleConverter oConverter = new ExponentialToDoubleConverter();

                                        oValue = oConverter.Convert(oTag.ValueString, typeof(double),
                                            NumberOfDecimals.Value, System.Globalization.CultureInfo.CurrentCulture);
                                    }
                                    oListBoxItem.Content = oValue;
                                }
                            }
                        }
                    }
                }
            }
            // Id 0 is skipped because it has just set the selection itself; after a rebuild, a
            // previous index of 3 is set back to 3.
            if (iType != 0)
            {
                ((Selector)m_oListBox).SelectedIndex = iCurrentSelectedIndex;
            }
        }
    }
}
