/*
 * Subscribes a list box to tag values and tracks the dynamic size of vector tags. SubscribeTag
 * expands a tag into its values and their states, keeps m_lSubscribedTags in step with the
 * activate flag, and hands each resulting item with its looked-up properties to AddListBoxTagItem.
 * SubscribeTagSize keeps one size property and one engine event per runtime item, in two
 * dictionaries sharing the same key. Both methods resolve '#' screen tag names through
 * GetScreenTagName before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel;
using Kernel.Engine;
using Kernel.Tag;
using Graphics.Objects.Properties;
using System.Windows.Media.Effects;
using System.Windows;
using ServiceCommonTypes.Tags;
using static Graphics.Objects.GListBox;
using System.Windows.Controls;


namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        public void SubscribeTag(IEngine e, bool activate, string tagName, int index, IEventHandler handler, string member = "")
        {
            // The member and index from the call are shared by every context built in the loop
            // below.
            MemberIndexKey rs = new MemberIndexKey();
            rs.member = member;
            rs.index = index;

            if (m_lSubscribedItems == null)
                m_lSubscribedItems = new List<GListBoxTagItem>();

            if (m_lSubscribedTags == null)
                m_lSubscribedTags = new List<GListBoxTag>();

            // '@' characters are dropped so that an '@' prefixed name and the bare name look up
            // the same tag.
            tagName = tagName.Replace("@", "");

            // modify tagname for screentag
            if (tagName.Contains('#'))
                tagName = GetScreenTagName(tagName, true);

            if (string.IsNullOrEmpty(tagName))
                return;

            var items = ViewerTagManager.GetTagValues(tagName, rs.member);

            List<GListBoxTagItem> newItems = new List<GListBoxTagItem>();
            List<string> names = new List<string>();

            foreach (var item in items)
            {
                SubscriptionContext context = new SubscriptionContext();
                context.MemberKey = rs;
                context.tag = item;

                GListBoxRuntimeItem runtimeItem = new GListBoxRuntimeItem();
                runtimeItem.TagName = context.tag;
                runtimeItem.Index = context.MemberKey.index;

                // skip removed items
                if (activate && IsItemRemoved(runtimeItem))
                    continue;

                if (_removedRuntimeItems.Contains(runtimeItem))
                    continue;

                GListBoxTag foundTag = m_lSubscribedTags.FirstOrDefault(context.MatchesTagMemberKey);

                string[] states = null;
                // For an entry such as "A;B", the states are looked up for "A", the part before
                // the first ';'.
                if (context.tag.Contains(";"))
                    states = ViewerTagManager.GetTagValues(context.tag.Split(';')[0], context.MemberKey.member);
                else
                    states = ViewerTagManager.GetTagValues(context.tag, context.MemberKey.member);

                if (foundTag == null)
                {
                    GListBoxTag newTag = new GListBoxTag();
                    newTag.TagName = context.tag;
                    newTag.MemberName = context.MemberKey.member;
                    newTag.Properties = states;
                    newTag.Index = context.MemberKey.index;

                    lock (m_lSubscribedTags)
                    {
                        m_lSubscribedTags.Add(newTag);
                    }
                }
                else
                {
                    // On deactivation the found tag still gets its states refreshed before it is
                    // dropped, and its items below are still built and passed on with activate
                    // false.
                    foundTag.Properties = states;

                    lock (m_lSubscribedTags)
                    {
                        if (!activate)
                            m_lSubscribedTags.Remove(foundTag);
                    }
                }

                foreach (var state in states)
                {
                    GListBoxTagItem newItem = new GListBoxTagItem();
                    newItem.TagName = context.tag;
                    newItem.MemberName = context.MemberKey.member;
                    newItem.Property = state;
                    newItem.TagIndex = context.MemberKey.index;
                    // IndexOf returns the first position holding that value, so for states
                    // {"Off","On"} the items get indexes 0 and 1.
                    newItem.Index = states.ToList().IndexOf(state);

                    // names gets one entry per item, so names and newItems stay the same length
                    // and line up by position.
                    names.Add(context.tag);
                    newItems.Add(newItem);
                }
            }

            var res = ViewerTagManager.GetTagsProperties(names);
            int i = 0;
            // Results are paired with newItems by enumeration order; the i bound stops any result
            // beyond the item count from being used.
            foreach (var val in res)
            {
                if (i < newItems.Count)
                {
                    var newItem = newItems[i];
                    AddListBoxTagItem(activate, val.Value, newItem, handler);
                    i++;
                }
            }
        }

        private void SubscribeTagSize(string tagName, int index, bool activate, string member = "")
        {
            if (tagName.Contains('#'))
            {
                tagName = GetScreenTagName(tagName, true);
            }
            // The tag is upper-cased so keys do not depend on the caller's letter case.
            tagName = tagName.ToUpper();

            if (m_dpDynamicSize == null)
                m_dpDynamicSize = new Dictionary<GListBoxRuntimeItem, ITagProperty>();

            if (m_deDynamicEvents == null)
                m_deDynamicEvents = new Dictionary<GListBoxRuntimeItem, IEvent>();

            // With tag "Tank", member "Level" and index 3, the key is TagName "TANK;LEVEL" with
            // Index 3.
            string tn = string.Format("{0};{1}", tagName, member).ToUpper();
            GListBoxRuntimeItem runtimeItem = new GListBoxRuntimeItem() { TagName = tn, Index = index };

            // Any existing subscription for this key is unsubscribed and removed first. This stops
            // repeat calls from stacking events, and Dictionary.Add below would throw on a key
            // that is already present.
            if (m_dpDynamicSize.ContainsKey(runtimeItem))
            {
                if (m_deDynamicEvents.ContainsKey(runtimeItem))
                {
                    m_dpDynamicSize[runtimeItem].Subscribe(m_deDynamicEvents[runtimeItem], false, false);

                    lock (m_deDynamicEvents)
                    {
                        m_deDynamicEvents.Remove(runtimeItem);
                    }
                }
                m_dpDynamicSize.Remove(runtimeItem);
            }

            // A call with activate false therefore only tears down the entry; no new property or
            // event is created.
            if (activate)
            {
                var property = ViewerTagManager.GetDynamicVectorSize(tagName);
                // When no dynamic size property exists for the tag, nothing is stored, so a later
                // call finds no key to clear.
                if (property != null)
                {
                    m_dpDynamicSize.Add(runtimeItem, property);

                    var ev = _engine.CreateEvent(EngEventType.Simple, TagEventType.Asynchronous);
                    ev.Id = 2;
                    // The event carries the size property as Info and this list box as its
                    // handler.
                    ev.Info = m_dpDynamicSize[runtimeItem];
                    ev.Handler = this;

                    lock (m_deDynamicEvents)
                    {
                        m_deDynamicEvents.Add(runtimeItem, ev);
                    }

                    m_dpDynamicSize[runtimeItem].Subscribe(ev, activate, false);
                }
            }

        }
    }
}
