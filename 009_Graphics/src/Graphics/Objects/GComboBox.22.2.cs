using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Tag;
using Xceed.Wpf.Toolkit;



namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Methods
        
        private void RegisterItemTag(string name, int index, bool subscribe,
            string textValue = "")
        {
            // A name containing '#' is indirect and is swapped for the tag name the screen tag
            // currently holds; asking with true also hooks this element to the screen tag change
            // events.
            if (name.Contains('#')) name = GetScreenTagName(name, true);
            name = name.ToUpper();

            if (itemTagProperties == null) itemTagProperties = new Dictionary<GComboBoxRuntimeItem, ITagProperty>();
            if (itemEvents == null) itemEvents = new Dictionary<GComboBoxRuntimeItem, IEvent>();
          
            // The key is name plus text value, upper-cased, so "#T" resolving to "Pump1" with text
            // "on" becomes "PUMP1;ON"; the same tag with two texts gives two separate entries.
            var sTemp = $"{name};{textValue}".ToUpper();
            GComboBoxRuntimeItem tempComboBoxObservedTag = new GComboBoxRuntimeItem
            {
                TagName = sTemp,
                Index = index
            };
            // Any earlier registration under the same key is always undone first, so calling again
            // never stacks a second subscription and a call with subscribe false acts as a plain
            // unsubscribe.
            if (itemTagProperties.ContainsKey(tempComboBoxObservedTag))
            {
                if (itemEvents.ContainsKey(tempComboBoxObservedTag))
                {
                    // Passing false here withdraws the stored event from the tag before both
                    // dictionary entries are dropped.
                    itemTagProperties[tempComboBoxObservedTag].Subscribe(itemEvents[tempComboBoxObservedTag], false, false);

                    lock (itemEvents)
                    {
                        itemEvents.Remove(tempComboBoxObservedTag);
                    }
                }

                itemTagProperties.Remove(tempComboBoxObservedTag);
            }

            if (!subscribe) return;

            var temp = ViewerTagManager.GetDynamicVectorSize(name);
            // A tag the manager cannot resolve is left unregistered; the old entry has already
            // been removed by this point.
            if (temp is null) return;
            itemTagProperties.Add(tempComboBoxObservedTag, temp);

            var ev = _engine.CreateEvent(EngEventType.Simple, TagEventType.Asynchronous);
            // Id 2 is what this element's event handler sees for these item events.
            ev.Id = 2;
            ev.Info = itemTagProperties[tempComboBoxObservedTag];
            ev.Handler = this;

            lock (itemEvents)
            {
                itemEvents.Add(tempComboBoxObservedTag, ev);
            }
            itemTagProperties[tempComboBoxObservedTag].Subscribe(ev, subscribe, false);

        }

        /// <summary>
        /// Runs before the screen tag takes its new value, so the tag name resolved here is still
        /// the old one and its subscriptions can be released.
        /// </summary>
        private void OnScreenTagChanging(string name)
        {
            name = "#" + name.Replace("#", "");
            var screenTagName = GetScreenTagName(name, true);
            if (string.IsNullOrEmpty(screenTagName)) return;
            // A resolved name of "?????" is skipped like an empty one, so nothing is unsubscribed
            // for it.
            if (screenTagName.Equals("?????")) return;

            var vects = FindItemIndices(name);
            foreach (var vect in vects)
            {
                RegisterItemTag(screenTagName, vect, false);
                SubscribeTag(_engine, false, screenTagName, vect, this, "");
            }
        }

        private void OnScreenTagChanged(string name)
        {
            ParentDocument.CompiledObject_ScreenTagChangedDelegate(name);
            // Rebuilding the list resets the selection, so the index is saved first and put back
            // afterwards.
            var selectedIndex = comboBox.SelectedIndex;
            UpdateGComboBox();
            comboBox.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Indices run across comboItems first and then ItemSelections in one count, so the second
        /// list starts right after the last comboItems position. Only comboItems flagged as address
        /// tags are matched, and that match is case-sensitive, while ItemSelections keys are
        /// compared without case on the part before ';'.
        /// </summary>
        private List<int> FindItemIndices(String a)
        {
            var myResults = new List<int>();
            int index = 0;
            foreach (var itemName in comboItems)
            {
                if (itemName.AddressTag)
                {
                    if (itemName.Text.Expr.Equals(a)) 
                        myResults.Add(index);
                }

                index += 1;
            }

            foreach (var itemName in ItemSelections)
            {
                if (itemName.Key.TagName.Split(';')[0].ToUpper().Equals(a.ToUpper()))
                    myResults.Add(index);

                index += 1;
            }

            return myResults;

        }

#if false // repeat of GComboBox.21.cs
        public ITypeString GetScreenTag(string sTemp, bool needHookEvent)
        {
            ITypeString staticName = null;
            // The lookup always uses the form "#name._Name", whether or not the caller passed the
            // prefix or suffix.
            var sName = sTemp.EndsWith("._Name") ? sTemp : sTemp + "._Name";

            if (!sName.StartsWith("#")) sName = "#" + sName;

            if (CompiledObject == null) return staticName;

            // The compiled object is probed by reflection for either a register method or an
            // event, and the method is preferred; every call with true hooks the handlers again.
            if (needHookEvent)
            {
                if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanged") != null)
                    CompiledObject.RegisterOnScreenTagChanged(OnScreenTagChanged);
                else
                    if (CompiledObject.GetType().GetEvent("ScreenTagChanged") != null)
                    {
                        CompiledObject.ScreenTagChanged += OnScreenTagChanged;
                    }

                if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanging") != null)
                {
                    CompiledObject.RegisterOnScreenTagChanging(OnScreenTagChanging);
                }
                else
                {
                    if (CompiledObject.GetType().GetEvent("ScreenTagChanging") != null) CompiledObject.ScreenTagChanging += OnScreenTagChanging;
                }
            }

            var sValue = CompiledObject.getScreenTagValue(sName) ?? "";

            var rEnum = new GeneralTagEnumerator("@" + sValue.ToString(), ParentDocument.ScreenTags.Dic);
            if (rEnum.MoveNext())
            {
                var res = rEnum.Current.ErrorCode;
                // Only a zero error code counts as a found tag; any other result returns null.
                if (res.Key == 0)
                {
                    var foundTag = rEnum.FindTag(rEnum.Current);
                    if (foundTag != null) staticName = foundTag;
                }
            }

            rEnum.Dispose();
            rEnum = null;

            return staticName;
        }

        public string GetScreenTagName(string sTemp, bool needHookEvent)
        {
            var sName = sTemp.EndsWith("._Name") ? sTemp : sTemp + "._Name";

            if (!sName.StartsWith("#")) sName = "#" + sName;

            if (CompiledObject == null) return "";

            if (needHookEvent)
            {
                if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanged") != null)
                    CompiledObject.RegisterOnScreenTagChanged(OnScreenTagChanged);
                else
                    if (CompiledObject.GetType().GetEvent("ScreenTagChanged") != null) CompiledObject.ScreenTagChanged += OnScreenTagChanged;

                if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanging") != null)
                    CompiledObject.RegisterOnScreenTagChanging(OnScreenTagChanging);
                else
                    if (CompiledObject.GetType().GetEvent("ScreenTagChanging") != null) CompiledObject.ScreenTagChanging += OnScreenTagChanging;
            }

            var screenTagValue = CompiledObject.getScreenTagValue(sName) ?? "";

            var result = screenTagValue.ToString();

            return result;
        }
#endif

        #endregion Methods
    }
}
