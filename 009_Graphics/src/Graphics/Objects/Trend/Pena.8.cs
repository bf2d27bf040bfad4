/*
 * Resolves the tag behind a trend pen and keeps the pen's live subscription to it. ResolveTag
 * first tries Tag as a direct tag name. If that fails, it treats Tag as a screen tag on
 * CompiledObject, whose current value names the real tag, and hooks that screen tag's change
 * handlers. Subscribe attaches or detaches the pen's tag property and seeds the plot or point list
 * with the current reading. The changing and changed handlers drop the subscription before a
 * screen tag switches and rebuild it afterwards, raising OnDataSourceChanged before and after the
 * switch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using WPFHelpers.Converters;

namespace Graphics.Objects.Trend;

public partial class Pena
{
    /// <summary>
    /// Returns the resolved tag or null and updates IsValidPena along the way. When getTag is
    /// false, a non-empty screen tag value replaces Tag.
    /// </summary>
    private ITag ResolveTag(bool getTag)
    {
        var tagEnumerator = new TagEnumerator(string.Concat("@", Tag), null);
        ITag tagObject = null;
        IsValidPena = true;
        if (tagEnumerator.MoveNext())
        {
            if (tagEnumerator.Current.IsValid)
            {
                var tagEnumerator1 = new GeneralTagEnumerator(string.Concat("@", Tag), null);
                tagObject = tagEnumerator1.FindTag(tagEnumerator.Current) as ITag;
                tagEnumerator1.Dispose();
                IsValidPena = true;
            }
            else
            {
                IsValidPena = false;
            }
        }

        // Fallback path: for example, Tag "Speed" becomes the screen tag name "#Speed._Name", and
        // a Tag already ending in "._Name" is kept.
        if (tagObject == null)
        {
            string screenTag = Tag.EndsWith("._Name") ? Tag : string.Concat(Tag, "._Name");
            if (screenTag[0] != '#')
                screenTag = string.Concat("#", screenTag);

            if (CompiledObject != null)
            {
                CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(OnScreenTagChanged));
                CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(OnScreenTagChanging));

                var screenTagWrapper = CompiledObject.getScreenTag(screenTag.Replace("_Name", ""));
                string screenTagValue = "";
                // Without a matching wrapper the value stays empty, so the lookup below uses just
                // "@".
                if (screenTagWrapper != null)
                    screenTagValue = CompiledObject.getScreenTagValue(screenTag)?.ToString() ?? "";

                // When getTag is false, Tag is overwritten with the screen tag's value, so later
                // resolutions find the tag directly; an empty value keeps Tag.
                if (!getTag && !string.IsNullOrEmpty(screenTagValue))
                    Tag = screenTagValue;

                var generalEnumerator = new GeneralTagEnumerator(string.Concat("@", screenTagValue), null);
                if (generalEnumerator.MoveNext())
                {
                    if (generalEnumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                    {
                        tagObject = generalEnumerator.FindTag(generalEnumerator.Current) as ITag;
                        IsValidPena = true;
                        isResolved = true;
                        name = tagObject.Name.ValueString;
                        // Keeps the segment after the first '/', so "Area/Temp" gives "Temp" and
                        // "A/B/C" gives "B".
                        if (name.Contains("/"))
                            name = tagObject.Name.ValueString.Split('/')[1];
                    }

                    // An invalid screen tag value is only logged, and tagObject stays null.
                    if (generalEnumerator.Current.ErrorCode.Key == EnumTagStringErrors.InvalidTag)
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, StringTable.InvalidScreenTag);
                }

                generalEnumerator.Dispose();
            }
            else
            {
                IsValidPena = false;
            }
        }

        tagEnumerator.Dispose();

        return tagObject;
    }

    /// <summary>
    /// The engine and flag are stored before the early return, so OnScreenTagChanged can
    /// resubscribe later with this engine even when no tag property exists yet.
    /// </summary>
    public void Subscribe(IEngine e, bool activate)
    {
        engine = e;
        isSubscribed = activate;

        var pTag = getPenaTagProperty();

        if (pTag == null)
            return;

        if (activate)
        {
            var strval = pTag.ValueString;

            // Only Float values are reformatted to NumberOfDecimals through the converter; other
            // types show ValueString unchanged.
            switch (pTag.Type)
            {
                case EnumTagType.Float:
                    strval = new ExponentialToDoubleConverter().Convert(strval, pTag.GetType(), NumberOfDecimals, CultureInfo.CurrentCulture).ToString();
                    break;
            }

            TagValue = strval;

            SubscribeToTag(pTag, e);

            // When a plot exists, the current value is appended at the present OLE Automation
            // date. Otherwise dataPoints is seeded with one point, and only if it is still null.
            if (plotValue != null)
            {
                plotValue.AddRealPoint(DateTime.Now.ToOADate(), pTag.ValueReal);
                return;
            }

            if (dataPoints == null)
            {
                dataPoints = new List<ITimedDataPoint>();
                dataPoints.Add(new DatePoint { Value = pTag.ValueReal, Timestamp = DateTime.Now });
            }
            return;
        }

        // Deactivation passes the stored handler back with false flags and clears it, so a
        // repeated call skips this step.
        if (tagEvent != null)
        {
            pTag.Subscribe(tagEvent, false, false);
            tagEvent = null;
        }

        if (dataPoints != null)
        {
            dataPoints.Clear();
            dataPoints = null;
        }

        // Clearing these lets the next activation work out the range again.
        Initialized = false;
        minValue = null;
        cachedMax = null;
    }

    private void OnScreenTagChanging(string obj)
    {
        // Only the screen tag this pen's caption names, with '#' removed, triggers unsubscription.
        if (caption.Replace("#", "") != obj) return;

        if (tagEvent != null)
        {
            var pTag = getPenaTagProperty();
            if (pTag != null)
            {
                pTag.Subscribe(tagEvent, false, false);
                isSubscribed = false;
                tagEvent = null;
            }
        }
    }

    private void OnScreenTagChanged(string obj)
    {
        var screenTag = caption.Replace("#", "");

        // Matches the screen tag itself or one of its members, so obj "Motor" accepts the caption
        // "#Motor.Speed".
        if (screenTag != obj && !screenTag.StartsWith(obj + "."))
        {
            return;
        }

        if (!tagName.Equals(obj))
        {
            var p = getPenaTagProperty();

            if (p != null)
            {
                if (tagEvent != null)
                {
                    p.Subscribe(tagEvent, false, false);
                    isSubscribed = false;
                    tagEvent = null;
                }

                // Boolean pens get a padded range of -0.2 to 1.2, so values 0 and 1 sit inside the
                // edges.
                if (p.Type == EnumTagType.Boolean)
                {
                    InitialMin = -0.2;
                    InitialMax = 1.2;
                }
                else if (p.Type == EnumTagType.Integer || p.Type == EnumTagType.Float)
                {
                    // Each bound comes from viewer tag properties 9 and 10. A missing or
                    // unparsable value keeps the current bound.
                    var pt = Kernel.Tag.ViewerTagManager.GetTagProperty(CompiledTagName, 9, false);

                    if (pt != null && double.TryParse(pt.Value.ToString(), out double i))
                    {
                        InitialMin = i;
                    }

                    var pt2 = Kernel.Tag.ViewerTagManager.GetTagProperty(CompiledTagName, 10, false);

                    if (pt2 != null && double.TryParse(pt2.Value.ToString(), out double i2))
                    {
                        InitialMax = i2;
                    }
                }
            }
        }

        DataSourceChangedArgs dcArgs = new DataSourceChangedArgs();
        dcArgs.graph = null;
        dcArgs.pen = this;

        // Listeners get isStarting true before resubscription and false after it. If no tag
        // property exists, only the starting notification is sent.
        dcArgs.isStarting = true;
        OnDataSourceChanged(dcArgs);

        var pTag = getPenaTagProperty();
        if (pTag == null)
            return;

        SubscribeToTag(pTag, engine);

        if (dataPoints == null)
            dataPoints = new List<ITimedDataPoint>();

        dcArgs.isStarting = false;
        OnDataSourceChanged(dcArgs);

        // Adds the new tag's current value at once so the plot continues without waiting for a
        // change event.
        if (plotValue != null)
            plotValue.AddRealPoint(DateTime.Now.ToOADate(), pTag.ValueReal);
    }
}
