/*
 * Resolves screen tags, which hold the name of another tag in a "#X._Name" value on the compiled
 * object, into that tag's name or tag object. It also keeps one tag subscription per combo item in
 * tagProperties and itemEvents, keyed by the tag name plus the item index. When GetScreenTagName
 * or GetScreenTag is asked to hook events, the compiled object's screen-tag events are routed to
 * HandleScreenTagChanging and HandleScreenTagChanged. The changing handler uses
 * FindMatchingIndices to drop the subscriptions of items bound to the outgoing target. The changed
 * handler rebuilds the combo box and keeps the selected position.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        private void SubscribeItemTag(string sTemp, int itemIndex, bool subscribe, string relatedTagName = "")
        {
            string hashTableKey;
            GComboBoxRuntimeItem key;
            // A name containing '#' is a screen tag, so it is replaced by the name it currently
            // holds, and its change events are hooked on the way.
            if (sTemp.Contains('#'))
            {
                sTemp = GetScreenTagName(sTemp, true);
            }
            // Upper-casing makes the dictionary key independent of the caller's casing.
            sTemp = sTemp.ToUpper();
            if (tagProperties == null)
            {
                tagProperties = new Dictionary<GComboBoxRuntimeItem, ITagProperty>();
            }
            if (itemEvents == null)
            {
                itemEvents = new Dictionary<GComboBoxRuntimeItem, IEvent>();
            }
            // The key joins the name and the related tag, e.g. "tank1" with "" gives "TANK1;".
            // FindMatchingIndices splits on ';' to get the first part back.
            hashTableKey = String.Format("{0};{1}", sTemp, relatedTagName).ToUpper();
            key = new GComboBoxRuntimeItem() { TagName = hashTableKey, Index = itemIndex };
            // Any existing entry for this key is dropped first, so a repeated call re-subscribes
            // instead of making the later Add throw on a duplicate key.
            if (tagProperties.ContainsKey(key))
            {
                // unsubcribe and remove from hash table
                if (itemEvents.ContainsKey(key))
                {
                    // Unsubscribing passes the same event object that was stored when the
                    // subscription was made.
                    tagProperties[key].Subscribe(itemEvents[key], false, false);
                    // itemEvents is only changed under its own lock, so keep any new Add or Remove
                    // inside one.
                    lock (itemEvents)
                    {
                        itemEvents.Remove(key);
                    }
                }
                tagProperties.Remove(key);
            }
            if (subscribe)
            {
                ITagProperty temp;
                // Add to hash table
                temp = ViewerTagManager.GetDynamicVectorSize(sTemp);
                if (temp != null)
                {
                    tagProperties.Add(key, temp);

                    // The event carries the tag property as Info and this control as Handler.
                    IEvent tempEvent = _engine.CreateEvent(EngEventType.Simple, TagEventType.Asynchronous);
                    tempEvent.Id = 2;
                    tempEvent.Info = tagProperties[key];
                    tempEvent.Handler = this;
                    // The event is stored before Subscribe runs, so a later unsubscribe for the
                    // same key can find it.
                    lock (itemEvents)
                    {
                        itemEvents.Add(key, tempEvent);
                    }
                    tagProperties[key].Subscribe(tempEvent, subscribe, false);
                }
            }
        }

        private void HandleScreenTagChanging(string sTemp)
        {
            string tagName = "";
            // All '#' characters are removed and a single one is put in front, e.g. "S1#" becomes
            // "#S1". This matches the form that items store in Text.Expr.
            sTemp = "#" + sTemp.Replace("#", "");
            tagName = GetScreenTagName(sTemp, true);
            // The name is resolved while the screen tag still points at its old target, so these
            // calls remove that target's subscriptions. An empty result or "?????" does nothing.
            if (!String.IsNullOrEmpty(tagName) && !tagName.Equals("?????"))
            {
                foreach (var itemIndex in FindMatchingIndices(sTemp))
                {
                    SubscribeItemTag(tagName, itemIndex, false, "");
                    SubscribeTag(_engine, false, tagName, itemIndex, this, "");
                }
            }
        }

        private void HandleScreenTagChanged(string a)
        {
            // The parent document is told first. The selected index is read before UpdateGComboBox
            // and written back after it, so the selection position is kept across the rebuild.
            ParentDocument.CompiledObject_ScreenTagChangedDelegate(a);
            var selectedIndex = comboBox.SelectedIndex;
            UpdateGComboBox();
            comboBox.SelectedIndex = selectedIndex;
        }

        List<int> FindMatchingIndices(string relatedTagName)
        {
            List<int> results = new List<int>();
            // The counter runs on across both loops, so enabledByItem entries are numbered after
            // the combo items. With 3 combo items, the first enabledByItem entry gets index 3.
            int index = 0; // index of item in the collection
            foreach (var item in this.comboItems)
            {
                // Check whether the item has the same tagname
                if (item.AddressTag && item.Text.Expr.Equals(relatedTagName))
                {
                    results.Add(index);
                }
                index++;
            }
            foreach (var item in enabledByItem)
            {
                // This comparison ignores case and uses only the part of the key before ';'.
                if (item.Key.TagName.Split(';')[0].ToUpper().Equals(relatedTagName.ToUpper()))
                {
                    results.Add(index);
                }
                index++;
            }
            return results;
        }

        /// <summary>
        /// Get the tag whose name is held by the given screen tag
        /// </summary>
        /// <param name="sTemp">Name of the tag to be found</param>
        /// <param name="needHookEvent">Whether to hook the screen tag change events</param>
        /// <returns>Tag found</returns>
        public ITypeString GetScreenTag(string sTemp, bool needHookEvent)
        {
            ITypeString retVal = null;

            // With no compiled object, the result is null.
            if (CompiledObject != null)
            {
                string tempStr;
                if (needHookEvent)
                {
                    // Reflection picks a registration method if there is one, and otherwise the
                    // event. Changed and changing are hooked independently of each other.
                    if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanged") != null)
                    {
                        CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(HandleScreenTagChanged));
                    }
                    else if (CompiledObject.GetType().GetEvent("ScreenTagChanged") != null)
                    {
                        CompiledObject.ScreenTagChanged += new ScreenTagChangedHandler(HandleScreenTagChanged);
                    }
                    if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanging") != null)
                    {
                        CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(HandleScreenTagChanging));
                    }
                    else if (CompiledObject.GetType().GetEvent("ScreenTagChanging") != null)
                    {
                        CompiledObject.ScreenTagChanging += new ScreenTagChangingHandler(HandleScreenTagChanging);
                    }
                }
                // The name is normalised to "#X._Name", e.g. "S1" becomes "#S1._Name", and a name
                // already in that form is left unchanged.
                if (sTemp.EndsWith("._Name"))
                {
                    tempStr = sTemp;
                }
                else
                {
                    tempStr = sTemp + "._Name";
                }

                // check whether there is "#"
                if (!tempStr.StartsWith("#"))
                {

                    tempStr = "#" + tempStr;
                }
                var screenTagValue = CompiledObject.getScreenTagValue(tempStr);

                var searchString = (screenTagValue != null ? screenTagValue.ToString() : "");
                // The held value, prefixed with '@', is enumerated against the document's screen
                // tag dictionary. A null value gives a search for "@" alone.
                var entries = new GeneralTagEnumerator("@" + searchString, ParentDocument.ScreenTags.Dic);
                TagEnumerator te = entries;
                // Only the first enumerated entry is looked at, and a tag is returned only when
                // its error code is NoError.
                if (te.MoveNext())
                {
                    KeyValuePair<EnumTagStringErrors, string> errorEntry = te.Current.ErrorCode;

                    if (errorEntry.Key == EnumTagStringErrors.NoError)
                    {
                        var foundTag = entries.FindTag(te.Current);
                        if (foundTag != null)
                        {
                            retVal = foundTag;
                        }
                    }
                }
                // The enumerator is disposed whether or not a tag was found.
                te.Dispose();
                entries = null;
            }

            return retVal;
        }

        /// <summary>
        /// Get the tag name held by the given screen tag
        /// </summary>
        /// <param name="sTemp">Name of the tag to be found</param>
        /// <param name="needHookEvent">Whether to hook the screen tag change events</param>
        /// <returns>Name of the tag found if any, otherwise empty string </returns>
        public string GetScreenTagName(string sTemp, bool needHookEvent)
        {
            // The result stays "" when there is no compiled object or when the screen tag's value
            // is null.
            string retVal = "";

            if (CompiledObject != null)
            {
                // The hooking here is the same as in GetScreenTag: the register method is
                // preferred, with the event as fallback.
                if (needHookEvent)
                {
                    if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanged") != null)
                    {
                        CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(HandleScreenTagChanged));
                    }
                    else if (CompiledObject.GetType().GetEvent("ScreenTagChanged") != null)
                    {
                        CompiledObject.ScreenTagChanged += new ScreenTagChangedHandler(HandleScreenTagChanged);
                    }
                    if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanging") != null)
                    {
                        CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(HandleScreenTagChanging));
                    }
                    else if (CompiledObject.GetType().GetEvent("ScreenTagChanging") != null)
                    {
                        CompiledObject.ScreenTagChanging += new ScreenTagChangingHandler(HandleScreenTagChanging);
                    }
                }
                string tempStr;

                // The same normalisation as in GetScreenTag is applied, so "S1" and "#S1._Name"
                // read the same value.
                if (sTemp.EndsWith("._Name"))
                {
                    tempStr = sTemp;
                }
                else
                {
                    tempStr = sTemp + "._Name";
                }
                // check whether there is "#"
                if (!tempStr.StartsWith("#"))
                {

                    tempStr = "#" + tempStr;
                }
                var tempValue = CompiledObject.getScreenTagValue(tempStr);

                retVal = (tempValue != null ? tempValue.ToString() : "");
            }


            return retVal;
        }
    }
}
