/*
 * Manages the tag data behind a multi-tag grid viewer that is bound to a dynamic vector. It
 * derives a short display name from that vector and, in remote mode, swaps in the vector from the
 * shared cache or looks it up by name. It refreshes rows and subscribes them to the engine, then
 * reloads them on the dispatcher, and rebinds the grid to the row list. It also resolves a
 * screen-tag reference either through the compiled object at runtime or through the document's
 * screen-tag table.
 */
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using ConfigSuite;
using WPFHelpers.Controls;
using System.Windows.Threading;


namespace Graphics.Objects
{
    #region MultiTagViewer

    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region privates

        /// <summary>
        /// Strips any path and index from the sample's name, e.g. "Area/Line1/Speed[3]": the last
        /// '/' is at 10, so firstIndex is 11; '[' is at 16, so the length is 5, giving "Speed".
        /// With no vector, or a sample that is neither kind, the result is "".
        /// </summary>
        private string GetTagName()
        {
            if (dynamicVector == null)
                return "";
            String name = "";
            if (dynamicVector.getSample() is ITag)
                name = ((ITag)dynamicVector.getSample()).Name.ValueString;
            else if (dynamicVector.getSample() is TagManager)
                name = ((TagManager)dynamicVector.getSample()).Name;

            int firstIndex = 0;
            if (name.LastIndexOf('/') > 0)
                firstIndex = name.LastIndexOf('/') + 1;
            int lastIndex = name.Length - firstIndex;
            if (name.IndexOf('[') > 0)
                lastIndex = name.IndexOf('[') - firstIndex;

            name = name.Substring(firstIndex, lastIndex);
            return name;
        }

        private void LoadVector(ref DynamicVector vec)
        {
            // Only remote programs replace the vector; otherwise vec and dynamicVector stay as
            // they are.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRemote)
            {
                string nam = TagManager.GetVectorFullName(dynamicVector);
                GeneralTagEnumerator gen;
                // The cache is keyed by the upper-cased full name, so lookups must upper-case too.
                if (TagManager.m_dDynVectors.ContainsKey(nam.ToUpper()))
                    vec = dynamicVector = TagManager.m_dDynVectors[nam.ToUpper()];
                else
                {
                    if (!nam.StartsWith('@'.ToString())) nam = '@' + nam;
                    gen = new GeneralTagEnumerator(nam, null);
                    // Only the first enumerated result is used, and only if it has no error; the
                    // "as" cast leaves both vec and the field null when the tag found is not a
                    // DynamicVector.
                    if (gen.MoveNext() && gen.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                        vec = dynamicVector = gen.FindTag(gen.Current) as DynamicVector;
                    gen.Dispose();
                }
            }
        }

        private void RefreshRows()
        {
            try
            {
                // Rows are resubscribed only when the refresh reports a change; any exception is
                // swallowed, so a failed refresh leaves the rows as they were.
                if (RefreshTagRows(isDirty, true, true))
                {
                    lock (rows)
                    {
                        foreach (MultiTagViewerRow row in rows)
                            row.subscribe(_engine, true);
                    }
                }
            }
            catch
            {
            }
        }

        private void ResetView()
        {
            // A disposed viewer or a missing row list leaves the grid untouched.
            if (base.Disposed) return;
            if (rows == null)
                return;
            // Columns are rebuilt before the rows are rebound, and row handlers are registered
            // after binding.
            RefreshAllColumns();
            dataGrid.ItemsSource = rows;
            RegisterRowHandlers();
            if (adornedControl != null)
                adornedControl.IsAdornerVisible = false;
        }

        #endregion privates

        #region Private Methods ____________________________________________________

        private void ScheduleRefresh(string values)
        {
            RefreshRows();

            // Invoke blocks until ReloadRows has run on the dispatcher thread, and Send is the
            // highest priority, so the reload runs ahead of other queued work.
            dispatcher.Invoke(new Action(ReloadRows), priority: DispatcherPriority.Send);
        }

        private ITypeString ResolveTagReference(string s1, ref object c)
        {
            ITypeString retTag = null;
            GDocument doc;
            string s = null;
            GeneralTagEnumerator gen;
            KeyValuePair<EnumTagStringErrors, string> kvp;
            ITypeString vcn;
            string s2 = null;
            ScreenTagEnumerator e;
            string sValue;

            try
            {
                // Normalises the reference to "#<name>._Name", e.g. "Motor" becomes "#Motor._Name"
                // and "#Motor._Name" is left unchanged.
                if (s1.EndsWith("._Name"))
                    sValue = s1;
                else sValue = s1 + "._Name";

                if (sValue[0] != '#')
                    sValue = "#" + sValue;
                s2 = "";

                doc = ParentDocument;
                s = config.DataSource;
                // The screen-tag key is the data source without its leading '#' and without
                // anything from the first '.', e.g. "#Motor.Speed" gives "Motor".
                if (s.StartsWith('#'.ToString()))
                    s = s.Remove(0, 1);
                if (s.Contains('.'))
                    s = s.Substring(0, s.IndexOf('.'));
                if ((doc != null) && (doc.ScreenTags.Dic.ContainsKey(s)))
                    s2 = doc.ScreenTags.Dic[s];

                // When subscribed, the tag is resolved through the current runtime value of the
                // screen tag and the handlers for later screen-tag changes are registered.
                if (IsSubscribed && CompiledObject != null)
                {
                    CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(RefreshRowForTag));
                    CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(UnhookRowsForTag));
                    string tagValue = CompiledObject.getScreenTagValue(sValue).ToString();
                    gen = new GeneralTagEnumerator("@" + tagValue, ParentDocument.ScreenTags.Dic);
                    if (gen.MoveNext())
                    {
                        kvp = gen.Current.ErrorCode;
                        if (kvp.Key == EnumTagStringErrors.NoError)
                        {
                            vcn = gen.FindTag(gen.Current);
                            if (vcn != null)
                            {
                                // A caller-supplied c is kept; it is only filled from the tag map,
                                // keyed by the upper-cased main tag, when it is null.
                                if (c == null && !string.IsNullOrEmpty(gen.Current.MainTag.ToString()))
                                    c = TagManager.TagsMap[gen.Current.MainTag.ToUpper()];
                                retTag = vcn;
                            }
                        }
                    }
                    gen.Dispose();
                }
                else
                {
                    // Otherwise the reference is checked against the document's screen tags, and c
                    // becomes the member found for the key.
                    e = new ScreenTagEnumerator(sValue, s2, false);
                    if (e.MoveNext() && e.Current.IsValid(doc.ScreenTags.Dic))
                    {
                        c = ScreenTagEnumerator.GetMember(s, doc.ScreenTags.Dic);
                        retTag = c as ITypeString;
                    }
                    e.Dispose();
                }
            }
            catch
            {
            }
            // Stays null if resolution fails at any step, including when an exception is
            // swallowed.
            return retTag;
        }

        #endregion Private Methods _________________________________________________
    }

    #endregion
}
