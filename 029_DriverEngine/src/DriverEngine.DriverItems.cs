/*
 * Builds driver-side item objects from tag communication strings and links each one to the tags it
 * serves. addItemToDriverList takes a tag or dynamic vector and splits its communication string on
 * '¨'. Leading fields are set onto properties of a DriverItem instance created by reflection from
 * the driver assembly, and the fields past the mapped property names go to StoreParameterValue,
 * which records per-tag values in previousTagValues and tagOffsets. The new item is appended to
 * the document's list in the dll's DriverItemsDic, and its tags or tag managers are registered in
 * tagsByItem and itemTagManagers. When a count field makes the item span several elements, vector
 * elements are gathered, and a dynamic vector is first grown under a named mutex.
 * SubscribeTagChanges hooks a document to tag change events, and ConnectDriver starts a
 * connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DriverEditor;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        #region Aux methods

        /// <summary>
        ///     Add an Item and its DriverItem based on the ITypeString input
        /// </summary>
        /// <param name="doc">The driver document</param>
        /// <param name="item">The ITagString instance to read the values from</param>
        /// <param name="driverDll">The Driver dll</param>
        /// <param name="driverAssembly">The dll assembly</param>
        /// <param name="propertyNames">The driver item property mapped to each value</param>
        private void addItemToDriverList(DriverDocument doc, ITypeString item, DriverExternDll driverDll, Assembly driverAssembly, List<string> propertyNames)
        {
            // read raw txt from IDriver
            string tabFile = null;
            // When the document needs its dll recompiled, UpdateOldCommunication supplies the
            // string first; a null or empty result falls back to the item's own CommUri below.
            if (doc.NeedRecompileDll)
            {
                tabFile = doc.UpdateOldCommunication(item);
            }

            if (string.IsNullOrEmpty(tabFile))
            {
                // Only ITagComm and DynamicVector items carry a CommUri here; any other item type
                // returns before a driver item is created or registered.
                if (item is ITagComm tag)
                {
                    tabFile = tag.CommUri.Item;
                }
                else if (item is DynamicVector vect) tabFile = vect.CommUri.Item;
                else return;
            }

            // Driver protocol item
            var targetItem = driverAssembly.CreateInstance("DorvaRex.DriverItem");

            // Recover the tabString property
            // Read item split by ¨
            if (tabFile.StartsWith('¨'.ToString()))
            {
                // Dropping one leading separator keeps the first split field aligned with
                // propertyNames[0]; without it field 0 would be empty and every mapping would
                // shift by one.
                tabFile = tabFile.Substring(1);
            }

            // trying to find the "mapped" variables
            var spkit = tabFile.Split('¨');

            // n is the field position: it indexes propertyNames, picks the extra-parameter slot in
            // StoreParameterValue and is compared with rnum.
            int n = 0;

            // rnum is the field position holding the element count for this document, or -1 when
            // there is none; conta stays 1 unless that field parses as an integer.
            int rnum = JsonHelper.GetMultiIndex(doc.FullName);
            int conta = 1;

            // set the values
            foreach (string l in spkit)
            {
                // found the read variable on dictionary,
                // set it to variable Item

                string varop = null;
                // Fields beyond the property names are not driver properties. Example: with three
                // names, the field at n=3 is handled as the "Div" value and the one at n=4 as the
                // "Add" offset; later fields are ignored.
                if (propertyNames.Count > n)
                {
                    varop = propertyNames[n];
                }
                else
                {
                    StoreParameterValue(l, item, propertyNames, n);
                }

                // there is a param, that is used to change the target driver property
                if (!string.IsNullOrEmpty(varop))
                {
                    // The lookup ignores case. A name with no matching public instance property
                    // sets nothing, but its position can still be the count field.
                    PropertyInfo pi = targetItem.GetType()
                        .GetProperty(varop, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                    // read file properties
                    if (pi != null)
                    {
                        // Conversion uses the property type's TypeDescriptor converter, so a field
                        // that does not fit the type throws here and the item is never added to
                        // the lists below.
                        var value = TypeDescriptor.GetConverter(pi.PropertyType).ConvertFromString(l);
                        pi.SetValue(targetItem, value, null);
                    }

                    // The count is read only inside the mapped-name branch, so rnum must point at
                    // a position that has a property name. int.TryParse sets conta to 0 on
                    // failure, hence the reset to 1.
                    if (rnum != -1 && rnum == n)
                    {
                        if (!int.TryParse(l, out conta))
                        {
                            conta = 1;
                        }
                    }
                }

                n++;
            }

            // Update the driver Dictionary
            if (driverDll.DriverItemsDic == null)
            {
                // Create a mapping to DriverDoc\List<DriverItem>
                driverDll.DriverItemsDic = new Dictionary<DriverDocument, List<object>>();

                // Create a new driver item mapping
                var newListDriverItem = new List<object>();
                // Create a new Mapping
                driverDll.DriverItemsDic.Add(doc, newListDriverItem);
            }
            else if (driverDll.DriverItemsDic.ContainsKey(doc))
            {
                // Get the current doc driver list of Item
            }
            else
            {
                // Create a new driver item mapping
                var newListDriverItem = new List<object>();
                // Create a new Mapping
                driverDll.DriverItemsDic.Add(doc, newListDriverItem);
            }

            // get the new list of driver items of this document
            var driverItems = driverDll.DriverItemsDic[doc];
            // Add the new items to the document driver list
            driverItems.Add(targetItem);

            // tags holds the ITag instances bound to the new driver item; tagMgr holds the
            // TagManager entries whose tag lists can change.
            var tags = new List<ITag>();
            var tagMgr = new List<TagManager>();

            // Only a count of exactly 1 binds a single element; every other value, including 0 or
            // a negative count, takes the ranged branch.
            if (conta == 1)
            {
                if (item is ITag itag)
                {
                    tags.Add(itag);
                }
                else if (item is DynamicVector vt)
                {
                    // ensure the size of the vector
                    if (vt.Size1.ValueInt < 1)
                    {
                        // A named mutex keyed on AtomicName serializes growth; when it was not
                        // acquired on creation, WaitOne blocks until it is. An empty vector gets
                        // one element so vt[0] exists below.
                        vt.mutex = new Mutex(true, vt.AtomicName, out var tst);
                        if (!tst)
                        {
                            tst = vt.mutex.WaitOne();
                        }

                        vt.Add(false, true);
                        vt.mutex.ReleaseMutex();
                    }

                    // In the single-count case only the first element of the vector is bound.
                    var tg = vt[0] as ITag;
                    if (tg != null)
                    {
                        tags.Add(tg);
                        if (doc.IsTagChanged)
                        {
                            // need to get the basic changed info
                            doc.SubscribeTag(tg, null, this, true, subscriptionEvents, tg.Name.ValueString, "TagChanged");
                        }
                    }
                }
                else if (item is TagManager tgm)
                {
                    // listen to the enumerator, and update de tag list
                    tagMgr.Add(tgm);
                }
            }
            else
            {
                // Values recorded for the source tag are copied below to each bound element, so
                // all elements share them.
                var dAdd = 0.0; // storage offset
                var dAdd2 = 0.0; // storage scale
                if (item is ITag tag)
                {
                    tagOffsets.TryGetValue(tag, out dAdd);
                    previousTagValues.TryGetValue(tag, out dAdd2);
                }

                // searchtag
                var index1 = -1;
                var index2 = -1;
                var index3 = -1;

                // GetTagName fills the indexes from the item; index1 is the start element and
                // stays -1 when the item names none.
                var tgStr = TagManager.GetTagName(item, ref index1, ref index2, ref index3);

                // The name is stripped and rebuilt with exactly one '@', so prefixed and bare
                // names are enumerated the same way.
                if (tgStr.StartsWith("@"))
                {
                    tgStr = tgStr.Substring(1);
                }

                var tgEnum = new GeneralTagEnumerator("@" + tgStr);
                // If the name cannot be resolved without error, nothing is gathered here and an
                // ITag item is bound to itself further down.
                if (tgEnum.MoveNext()
                    && tgEnum.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                {
                    var tag_ = tgEnum.FindTag(tgEnum.Current);
                    if (tag_ is DynamicVector)
                    {
                        var dyn = tag_ as DynamicVector;
                        // Growth only: the vector is extended to index1 + conta elements, e.g.
                        // size 2, index1 3, conta 4 adds elements 2 to 6 for a size of 7. A
                        // DynamicVector does not reach the else-if branch, so its elements are not
                        // bound here.
                        if (dyn.Size1.ValueInt < index1 + conta)
                        {
                            dyn.mutex = new Mutex(true, dyn.AtomicName, out var tst);
                            if (!tst)
                            {
                                tst = dyn.mutex.WaitOne();
                            }

                            for (int j = dyn.Size1.ValueInt; j < index1 + conta; j++)
                            {
                                dyn.Add(false, true);
                            }

                            dyn.mutex.ReleaseMutex();
                        }
                    }
                    else if (tag_ is AbstractVector vct)
                    {
                        // Example: 10 tags, index1 -1 and conta 4 give end = Min(10, 0 + 4) = 4,
                        // so elements 0 to 3 are bound.
                        List<AbstractTypeString> al = vct.GetTags();

                        // The loop stops at the smaller of the tag count and the start plus the count,
                        // so a count larger than the vector reads only the existing tags.
                        int end = Math.Min(al.Count, Math.Max(index1, 0) + conta);

                        // When the vector holds TagManagers, the document subscribes to changes
                        // for the group derived from its own path, with tabs turned into '/'.
                        if (al.Count > 0 && al[0] is TagManager tgm)
                        {
                            string fileGroup = Paths.GetParcialPath(doc.FullName);
                            if (!string.IsNullOrEmpty(fileGroup))
                            {
                                // a normalized group path
                                fileGroup = fileGroup.Replace("\t", "/");
                            }

                            // reference the partialgroup that should be used by this document
                            SubscribeTagChanges(doc, tgm, fileGroup, true, conta);
                        }

                        // A start of -1 becomes 0, matching the Math.Max used when computing end.
                        if (index1 < 0)
                            index1 = 0;

                        for (int k = index1; k < end; k++)
                        {
                            if (al[k] is ITag eg)
                            {
                                tags.Add(eg);

                                // Values are copied only when nonzero and when the element has
                                // none yet, so a value already stored for an element is kept.
                                if (dAdd != 0 && !tagOffsets.ContainsKey(eg))
                                {
                                    tagOffsets.Add(eg, dAdd);
                                }

                                if (dAdd2 != 0 && !previousTagValues.ContainsKey(eg))
                                {
                                    previousTagValues.Add(eg, dAdd2);
                                }

                                if (doc.IsTagChanged)
                                {
                                    // need to get the basic changed info
                                    doc.SubscribeTag(eg, null, this, true,
                                        subscriptionEvents, eg.Name.ValueString, "TagChanged");
                                }
                            }
                            else if (al[k] is TagManager mgr)
                            {
                                // list to the enumerator, and update de tag list

                                if (!documentTagManagers.TryGetValue(doc, out var lst))
                                {
                                    // documentTagManagers keeps each manager once per document
                                    // across calls, while tagMgr belongs to this one driver item.
                                    lst = new List<TagManager>();
                                    documentTagManagers.Add(doc, lst);
                                }

                                if (!lst.Contains(mgr))
                                {
                                    lst.Add(mgr);
                                }

                                tagMgr.Add(mgr);
                            }
                        }
                    }
                }
            }

            // add to dictionary
            if (tags.Count == 0 && item is ITag)
            {
                // need to link also on the main variable
                tags.Add(item as ITag);
            }

            // Only items with at least one tag enter tagsByItem; the first list stored for an item
            // object is kept.
            if ((tags.Count > 0) && !tagsByItem.ContainsKey(targetItem))
            {
                tagsByItem.Add(targetItem, tags);
            }

            if ((tagMgr.Count > 0) && !itemTagManagers.ContainsKey(targetItem))
            {
                itemTagManagers.Add(targetItem, tagMgr);
            }
        }

        /// <summary>
        /// Handles a field past the mapped names. At position == propertyNames.Count a nonzero
        /// number goes to previousTagValues and zero logs a warning; at Count + 1 it goes to
        /// tagOffsets. Empty values and non-ITag items are ignored, and a field that does not parse
        /// logs a warning naming "Div" or "Add".
        /// </summary>
        private void StoreParameterValue(string value, ITypeString item, List<string> propertyNames, int position)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (item is ITag tag)
                {
                    // The separator is swapped to the current culture's, so "2,5" becomes "2.5"
                    // under a '.' culture and parses as 2.5 with the culture-based double.TryParse
                    // below.
                    if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                    {
                        if (value.Contains(","))
                        {
                            value = value.Replace(",", ".");
                        }
                    }
                    else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                    {
                        if (value.Contains("."))
                        {
                            value = value.Replace(".", ",");
                        }
                    }

                    if (double.TryParse(value, out var result))
                    {
                        // The zero check keeps a divisor of 0 out of previousTagValues; an earlier
                        // stored value for the tag is then left unchanged.
                        if (propertyNames.Count == position)
                        {
                            if (result != 0d)
                            {
                                if (!previousTagValues.ContainsKey(tag))
                                {
                                    previousTagValues.Add(tag, result);
                                }
                                else
                                {
                                    previousTagValues[tag] = result;
                                }
                            }
                            else
                            {
                                // Only the last '/' segment of the tag name is shown in the
                                // warning.
                                var tagname = tag.Name.ValueString;
                                if (tag.Name.ValueString.Contains("/"))
                                {
                                    tagname = tagname.Split('/').Last();
                                }

                                // ensure ignore "div 0"
                                string msdr = string.Format(StringTable.Driver_Div_InvalidParam_0, tagname);
                                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Driver, msdr);
                            }
                        }
                        else if (propertyNames.Count + 1 == position)
                        {
                            if (!tagOffsets.ContainsKey(tag))
                            {
                                tagOffsets.Add(tag, result);
                            }
                            else
                            {
                                tagOffsets[tag] = result;
                            }
                        }

                        return;
                    }

                    // Any non-parsing position other than Count is labelled "Add", including
                    // positions past Count + 1.
                    string startag_op = (propertyNames.Count == position) ? "Div" : "Add";
                    var tag_name = tag.Name.ValueString;
                    if (tag.Name.ValueString.Contains("/"))
                    {
                        tag_name = tag_name.Split('/').Last();
                    }

                    string msg = string.Format(StringTable.Driver_Div_InvalidParam, tag_name, startag_op);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Driver, msg);
                }
            }
        }

        /// <summary>
        /// Subscribes the document to changes of one item. It returns without action on a null
        /// document or an empty group, and a null item does nothing. Items that are neither
        /// ITagComm nor DynamicVector get an empty group, so with matchGroup they never match a
        /// non-empty group. Backslashes are normalized on both sides before comparing, and count
        /// (default -1) passes straight to SubscribeTag.
        /// </summary>
        private void SubscribeTagChanges(DriverDocument doc, ITypeString item, string group, bool matchGroup, int count = -1)
        {
            if (doc == null)
                return;

            if (item != null)
            {
                if (string.IsNullOrEmpty(group))
                    return;

                string groupDoc;
                ITagComm tgcm;
                DynamicVector dynMgr;
                tgcm = item as ITagComm;
                if (tgcm != null)
                {
                    groupDoc = tgcm.CommUri.Group;
                }
                else
                {
                    dynMgr = item as DynamicVector;
                    groupDoc = dynMgr != null ? dynMgr.CommUri.Group : "";
                }

                // only the tags of the requested group are subscribed
                if (matchGroup && groupDoc.Replace("\\", "/") != group.Replace("\\", "/"))
                    return;

                int idx1 = -1;
                int idx2 = -1;
                int idx3 = -1;

                var tagName = TagManager.GetTagName(item, ref idx1, ref idx2, ref idx3);

                if (tagName.StartsWith("@"))
                {
                    tagName = tagName.Substring(1);
                }

                doc.SubscribeTag(this, matchGroup, subscriptionEvents, tagName, "TagChanged", idx1, idx2, idx3, count);
            }
        }

        #endregion

        /// <summary>
        /// Reports status 1 for the driver key before the blocked check, so a blocked key still
        /// gets the status update. A null blockedKeys blocks nothing. A change of auto-read
        /// connects synchronously; otherwise the connection is started asynchronously.
        /// </summary>
        public void ConnectDriver(DriverDocument doc, bool tryReconnect, bool isAutoReadEnabledChanged)
        {
            if (doc == null)
                return;

            UpdateDriverStatus(doc.GetDriverKey(), 1, 0, null);

            var key = doc.GetDriverKey();
            if (blockedKeys == null || !blockedKeys.Contains(key))
            {
                if (isAutoReadEnabledChanged)
                {
                    ConnectDriverSync(doc, tryReconnect, isAutoReadEnabledChanged);
                    return;
                }
                ConnectDriverAsync(doc, tryReconnect, isAutoReadEnabledChanged);
            }
        }
    }
}
