/*
 * Rebuilds the runtime combo box list when a tag asks for a refresh. It first empties the control
 * and, for each item backed by a GComboBoxTagItem, drops its entries from itemEvents, tagItems and
 * tags. It then clears old tag registrations through SparisciItems. Finally it repopulates the
 * list from comboItems and ItemSelections, inserting static text directly and subscribing
 * tag-driven entries by position. All of this runs under a lock on the control's item collection.
 */
using ConfigSuite;
using DynamicExpresso;
using Graphics.Objects.Properties;
using GraphicsEditor;
using Kernel;
using Kernel.Exceptions;
using Kernel.Extensions;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VariableEngine;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, System.ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Aggiorna la lista degli elementi del GComboBox runtime a seguito di una richiesta da parte del tag.
        /// </summary>
        public void UpdateGComboBox()
        {


            // Before the runtime control exists there is nothing to rebuild, so the method exits
            // without touching the shared collections.
            if (comboBox == null)
                return;


            System.Windows.Controls.ItemCollection syncObject = comboBox.Items;

            lock (syncObject)
            {
                //Rimuovo gli elementi presenti nel combobox runtime
                while (comboBox.Items.Count > 0)
                {
                    // Always takes index 0 because each pass removes that item, so the loop ends
                    // when the collection is empty.
                    ComboBoxItem cbi = comboBox.Items[0] as ComboBoxItem;

                    if (cbi != null && cbi.Tag is GComboBoxTagItem)
                    {
                        GComboBox.TagSelector selector = new GComboBox.TagSelector();

                        selector.TagItem = (GComboBoxTagItem)cbi.Tag;

                        ITagProperty tagsegn;

                        try
                        {
                            // A tag that no longer exists is not an error here: the lookup failure
                            // becomes null, and only the event bookkeeping is skipped.
                            tagsegn = ViewerTagManager.GetTagProperty(selector.TagItem.Property, true);
                        }
                        catch (TagPropertyNotFoundException)
                        {
                            tagsegn = null;
                        }

                        // The lookup key is built from the tag name and index so it finds the
                        // entry stored for this item in itemEvents.
                        GComboBoxRuntimeItem cbx = new GComboBoxRuntimeItem();
                        cbx.TagName = selector.TagItem.Property;
                        cbx.Index = selector.TagItem.TagIndex;

                        if (tagsegn != null && itemEvents.ContainsKey(cbx))
                        {
                            // The stored handler is passed back to the tag with both flags false
                            // before its entry is dropped from itemEvents.
                            tagsegn.Subscribe(itemEvents[cbx], false, false);

                            lock (itemEvents)
                            {
                                itemEvents.Remove(cbx);
                            }
                        }

                        if (tagItems.Contains(selector.TagItem))
                        {
                            lock (tagItems)
                            {
                                tagItems.Remove(selector.TagItem);
                            }
                        }

                        // Removes only the first entry in tags that the selector matches.
                        GComboBoxTag tagscelto = tags.FirstOrDefault(selector.MatchesTag);

                        if (tagscelto != null)
                        {
                            lock (tags)
                            {
                                tags.Remove(tagscelto);
                            }
                        }
                    }

                    comboBox.Items.Remove(cbi);
                }


                #region rimuovi vecchi tag
                // Clears registrations left from the previous list, whether they come from tags or
                // from itemEvents.
                if ((itemTagProperties != null && tags != null && tags.Count > 0) || (itemEvents != null && itemEvents.Count > 0))
                {
                    SparisciItems(itemTagProperties.Keys.ToList());
                }
                #endregion


                // n is the item's position among all sources, shared by both loops, so selection
                // entries are numbered after comboItems.
                int n = 0;

                #region text subscribe
                foreach (var item in comboItems)
                {
                    // Tag addresses and text starting with "#" are resolved at runtime, so they
                    // are subscribed by position and not inserted as text.
                    if (item.AddressTag || item.Text.Expr.StartsWith("#")) //indirizzo di tag o estensione
                    {
                        item.SubscribeQualities(_engine, true);
                        SubscribeTag(_engine, true, item.LastValidText.Expr, n, this, "");
                        RegisterItemTag(item.LastValidText.Expr, n, true, "");
                    }
                    else if (pendingObjects == null || !ContainsRuntimeItem(item))
                    {
                        // Plain text is inserted at once, unless pendingObjects exists and already
                        // holds this item.
                        InsertItem(null, item.Text.Expression, item, 0);
                    }

                    n++;
                }
                #endregion

                // Counts only the items in the control at this point, before the ItemSelections
                // pass.
                ItemCount = comboBox.Items.Count;

                #region evt subscribe
                if (ItemSelections != null)
                {
                    foreach (var item in ItemSelections)
                    {
                        if (item.Value)
                        {
                            // TagName must contain ';'. For example, "A;B" at n = 3 subscribes tag
                            // "A" at position 3 with "B" as the extra argument.
                            SubscribeTag(_engine, true, item.Key.TagName.Split(';')[0], n, this, item.Key.TagName.Split(';')[1]);
                            RegisterItemTag(item.Key.TagName.Split(';')[0], n, true, "");
                        }
                        else if (runtimeItems == null || !runtimeItems.Contains(item.Key))
                        {
                            // Non-subscribed selections are inserted with their own Index, unless
                            // runtimeItems already contains them.
                            InsertItem(null, item.Key.TagName.Split(';')[0], null, item.Key.Index);
                        }

                        n++;
                    }
                }
                #endregion
            }

            return;
        }
    }
}
