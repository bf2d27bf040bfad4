/*
 * Resolves the pen's tag string to an engine tag and keeps the pen subscribed to that tag's value
 * as the screen tags behind it change. ResolveTag first tries Tag as a direct tag path. Failing
 * that, it treats Tag as a screen tag whose "._Name" value holds the real path, and registers the
 * pen's changing/changed handlers on CompiledObject. Subscribe either tears the subscription down
 * or subscribes and seeds the plot or point list with the current value. The two screen-tag
 * handlers drop the subscription before a reassignment, then reload limits, resubscribe and notify
 * listeners through OnDataSourceChanged afterwards.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using System;
using System.Collections.Generic;
using WPFHelpers.Converters;
using System.Linq;

namespace Graphics.Objects.Trend
{
    public partial class Pena : IPena
    {
        #region METODI

        /// <summary>
        /// When VariableProperty is false, a path read from the screen tag overwrites Tag, so later
        /// calls take the direct branch; returns null when neither route finds a tag.
        /// </summary>
        private ITag ResolveTag(bool VariableProperty)
        {
            ITag tag = null;
            TagEnumerator tagEnumerator2 = new TagEnumerator("@" + Tag);
            // Only an invalid direct entry or a missing CompiledObject clears IsValidPena; an
            // empty enumeration leaves it true.
            IsValidPena = true;

            if (tagEnumerator2.MoveNext())
            {
                if (tagEnumerator2.Current.IsValid)
                {
                    // A second enumerator over the same string looks up the tag described by the
                    // first one's current entry, and is disposed right after.
                    GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + Tag);
                    tag = tagEnumerator.FindTag(tagEnumerator2.Current) as ITag;
                    tagEnumerator.Dispose();
                    IsValidPena = true;
                }
                else
                {
                    IsValidPena = false;
                }
            }

            if (tag == null)
            {
                // Example: Tag "Scr.Pen" becomes "#Scr.Pen._Name"; a Tag already ending in
                // "._Name" only gets the '#' prefix if it lacks one.
                string pathToResolve = Tag.EndsWith("._Name") ? Tag : Tag + "._Name";
                if (pathToResolve[0] != '#')
                {
                    pathToResolve = "#" + pathToResolve;
                }

                if (CompiledObject == null)
                {
                    IsValidPena = false;
                }
                else
                {
                    // These handlers make the pen react before and after the screen tag it
                    // resolved through is reassigned.
                    CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(OnScreenTagChanged));
                    CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(OnScreenTagChanging));

                    // Removing "_Name" turns "#Scr.Pen._Name" into "#Scr.Pen."; the "._Name" value
                    // is read only if that screen tag exists, otherwise token2 stays empty.
                    ScriptTagWrapper screenTag = CompiledObject.getScreenTag(pathToResolve.Replace("_Name", ""));
                    string token2 = "";
                    if (screenTag != null)
                    {
                        token2 = CompiledObject.getScreenTagValue(pathToResolve)?.ToString() ?? "";
                    }

                    if (!VariableProperty && !string.IsNullOrEmpty(token2))
                    {
                        Tag = token2;
                    }

                    // With an empty token2 the enumerator runs on "@" alone.
                    GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + token2);
                    if (tagEnumerator.MoveNext())
                    {
                        KeyValuePair<EnumTagStringErrors, string> error = tagEnumerator.Current.ErrorCode;
                        if (error.Key == EnumTagStringErrors.NoError)
                        {
                            tag = tagEnumerator.FindTag(tagEnumerator.Current) as ITag;
                            IsValidPena = true;
                            isConnected = true;
                            // Only the part after the first '/' is shown, e.g. "Plc1/Temp" gives
                            // "Temp" and "A/B/C" gives "B".
                            displayTag = tag.Name.ValueString;
                            if (displayTag.Contains("/"))
                            {
                                displayTag = tag.Name.ValueString.Split('/')[1];
                            }
                        }

                        // Only TagNotFound is logged; other error codes leave tag null silently.
                        error = tagEnumerator.Current.ErrorCode;
                        if (error.Key == EnumTagStringErrors.TagNotFound)
                        {
                            Logger.Log(LogLevel.MessageSeverity.CriticalInfo, StringTable.InvalidScreenTag);
                        }
                    }
                    tagEnumerator.Dispose();
                }
            }

            tagEnumerator2.Dispose();
            return tag;
        }

        /// <summary>
        /// With activate false it unsubscribes, drops the points and resets Initialized and the
        /// cached limits; if the pen has no tag property it returns after storing engine and
        /// isActive.
        /// </summary>
        public void Subscribe(IEngine e, bool activate)
        {
            ITagProperty tagvalue;

            string value;

            engine = e;

            isActive = activate;

            tagvalue = getPenaTagProperty();
            if (tagvalue == null)
                return;

            if (!activate)
            {
                if (eventSource != null)
                {
                    tagvalue.Subscribe(eventSource, false);
                    eventSource = null;
                }

                if (dataPoints != null)
                {
                    dataPoints.Clear();
                    dataPoints = null;
                }

                Initialized = false;
                cachedMin = null;
                cachedMax = null;
                return;
            }

            value = tagvalue.ValueString;

            // String tags go through ExponentialToDoubleConverter with NumberOfDecimals, so
            // TagValue holds the converted text rather than the raw string.
            if (tagvalue.Type == EnumTagType.String)
            {
                ExponentialToDoubleConverter converter = new ExponentialToDoubleConverter();
                value = converter.Convert(value, tagvalue.GetType(), NumberOfDecimals, System.Globalization.CultureInfo.CurrentCulture).ToString();
            }

            TagValue = value;

            SubscribeToTag(tagvalue, e);

            // With a plot attached, the current real value is added at the OLE Automation date of
            // now and dataPoints is left untouched.
            if (plotValue != null)
            {
                ScottPlotValue veredd = plotValue;
                DateTime tr = DateTime.Now;

                veredd.AddRealPoint(tr.ToOADate(), tagvalue.ValueReal);
                return;
            }

            // An existing list is kept; only a new list gets one seed point.
            if (dataPoints == null)
            {
                dataPoints = new List<ITimedDataPoint>();
                dataPoints.Add(new DatePoint() { Value = tagvalue.ValueReal, Timestamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Annulla la sottoscrizione al tag prima che il tag di schermo associato cambi.
        /// </summary>
        /// <param name="a"></param>
        private void OnScreenTagChanging(string a)
        {
            // Only an exact match of the caption without '#' counts here, unlike
            // OnScreenTagChanged, which also accepts child paths.
            if (caption.Replace("#", "") != a) return;

            if (eventSource == null) return;

            ITagProperty CompiledObjectData = getPenaTagProperty();
            if (CompiledObjectData != null)
            {
                CompiledObjectData.Subscribe(eventSource, false);
                isActive = false;
                eventSource = null;
            }
        }

        /// <summary>
        /// Aggiorna limiti, sottoscrizione e dati dopo il cambio del tag di schermo associato.
        /// </summary>
        /// <param name="a"></param>
        private void OnScreenTagChanged(string a)
        {
            ITagProperty value = null;
            DataSourceChangedArgs changedArgs = null;

            ITagProperty min;
            double mn;
            ITagProperty max;
            double mx;

            string cleanClean = caption.Replace("#", "");

            // Example: caption "#Scr.Pen.Value" reacts to a = "Scr.Pen" through the "Scr.Pen."
            // prefix, but not to "Scr.Pe".
            if ((cleanClean != a) && (!cleanClean.StartsWith(a + "."))) return;

            // The subscription is dropped and the limits reloaded only when tagText differs from
            // the changed screen tag.
            if (!tagText.Equals(a))
            {
                value = getPenaTagProperty();

                if (value != null)
                {
                    if (eventSource != null)
                    {
                        value.Subscribe(eventSource, false);
                        isActive = false;
                        eventSource = null;
                    }

                    // Bool pens get a fixed range slightly wider than 0..1, so both states are
                    // visible.
                    if (value.Type == EnumTagType.Bool)
                    {
                        InitialMin = -0.2;
                        InitialMax = 1.2;
                    }
                    else if ((value.Type == EnumTagType.Analog) || (value.Type == EnumTagType.String))
                    {
                        // Values from GetTagProperty with 9 and 10 become the initial limits only
                        // if they parse as doubles; otherwise the old limits remain.
                        min = Kernel.Tag.ViewerTagManager.GetTagProperty(CompiledTagName, 9);
                        if ((min != null) && (double.TryParse(min.Value.ToString(), out mn)))
                            InitialMin = mn;

                        max = Kernel.Tag.ViewerTagManager.GetTagProperty(CompiledTagName, 10);
                        if ((max != null) && (double.TryParse(max.Value.ToString(), out mx)))
                            InitialMax = mx;
                    }
                }
            }

            // The same args object is raised with isStarting true before resubscribing and false
            // after; if the pen has no tag property, only the starting notification fires.
            changedArgs = new DataSourceChangedArgs();
            changedArgs.graph = null;
            changedArgs.pen = this;
            changedArgs.isStarting = true;
            OnDataSourceChanged(changedArgs);

            value = getPenaTagProperty();
            if (value == null) return;

            SubscribeToTag(value, engine);

            if (dataPoints == null)
                dataPoints = new List<ITimedDataPoint>();

            changedArgs.isStarting = false;

            OnDataSourceChanged(changedArgs);

            // A fresh sample is added only when a plot is attached.
            if (plotValue == null) return;

            ScottPlotValue veredd = plotValue;
            DateTime tr = DateTime.Now;

            veredd.AddRealPoint(tr.ToOADate(), value.ValueReal);
        }

        #endregion METODI
    }

}
