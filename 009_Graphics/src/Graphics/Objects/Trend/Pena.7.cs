/*
 * Part of the Pena class: it rebuilds state after deserialization, formats the pen for display,
 * and resolves the pen's tag to a tag property. getPenaTagProperty first tries to rewrite a
 * screen-space tag that starts with '#' into the runtime tag it points at, updating Tag,
 * CompiledTagName and name. It then asks ViewerTagManager for that tag's property. FindScreenTag
 * is the case-insensitive fallback lookup used when CompiledObject.getScreenTag finds nothing.
 */
using Graphics.Objects.Properties;
using Microsoft.Research.DynamicDataDisplay;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using System.Windows;

namespace Graphics.Objects.Trend
{
    public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, IEventHandler
    {
        /// <summary>
        /// Runs after deserialization; it rebuilds scaleRestriction and labels and copies
        /// serialized fields into their runtime counterparts, so nothing else has to run first.
        /// </summary>
        [OnDeserialized]
        private void RestoreState(StreamingContext context)
        {
            scaleRestriction = new ScaleRestriction();
            labels = new List<string> { "___", "- -", "_.", "_..", "..." };

            // A pen with no brush would break the penBrush.SelectedBrushDesc read below, so black
            // is used as the default.
            if (penBrush == null)
            {
                penBrush = new GPropBrush
                {
                    SelectedBrush = Brushes.Black,
                };
            }

            notes = tagName;
            description = descriptionText;
            indexLineStyle = indexLineStyle2;
            initialThickness = thickness;
            initialColor = penBrush.SelectedBrushDesc;
            initialInterpolate = interpolate;
            indexLineMarker2 = indexLineMarker;
            isLocked = showInLegend;
            isSelectedForEdit = spcMinEnabled;
            autoScale2 = spcMaxEnabled;
            isRecording = spcAverageEnabled;
            isRealtime = serializedSpcStandardDeviation;
            historyLength = sigmaIndex;
        }

        /// <summary>
        /// Gives text such as "Tag (Description)".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} ({1})", Tag, Description);
        }

        /// <summary>
        /// Returns null and marks the pen invalid when the tag can't be resolved; IsValidPena is
        /// only ever set to false here, never back to true.
        /// </summary>
        public ITagProperty getPenaTagProperty()
        {
            ITagProperty pr = null;
            string screenTag = null;
            string originalTag = null;
            object variable = null;
            string tagValue = null;
            ScriptTagWrapper itemWrapper = null;
            string ctag = null;
            string[] hierarchyName = null;

            // Fills CompiledTagName lazily; a resolved screen tag below overwrites it.
            if (string.IsNullOrEmpty(CompiledTagName))
            {
                CompiledTagName = ViewerTagManager.GetFullTagName(Tag);
            }

            /* SCRIPT TAGS for screenspace variables */
            if (CompiledObject != null && !string.IsNullOrEmpty(OriginalTag) && OriginalTag.Trim().StartsWith('#'))
            {
                // Keeps only the text before the first dot: "#Motor.Speed" gives "#Motor._Name".
                // The '#' check covers an OriginalTag with leading spaces, which passes the
                // trimmed test above but doesn't itself start with '#'.
                screenTag = OriginalTag.Split('.', StringSplitOptions.None)[0] + "._Name";
                if (screenTag[0] != '#')
                {
                    screenTag = "#" + screenTag;
                }

                // Builds the bare variable name, so "#Motor.Speed" becomes "Motor".
                originalTag = OriginalTag;
                if (originalTag.StartsWith('#'.ToString()))
                {
                    originalTag = originalTag.Substring(1);
                }
                if (originalTag.Contains('.'))
                {
                    originalTag = originalTag.Split('.', StringSplitOptions.None)[0];
                }

                variable = CompiledObject.getScreenTag(originalTag);
                if (variable == null)
                {
                    variable = FindScreenTag(originalTag);
                }

                if (variable != null)
                {
                    // The isResolved flag ensures the change handlers are registered once, not on
                    // every call.
                    if (!isResolved)
                    {
                        CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(OnScreenTagChanged));
                        CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(OnScreenTagChanging));
                        name = Tag;
                        isResolved = true;
                    }

                    /* SET Current Tag Value */
                    tagValue = (CompiledObject.getScreenTagValue(screenTag) ?? "").ToString();

                    // If the screen tag has no value, the runtime name is built from the wrapper's
                    // _Name instead.
                    if (string.IsNullOrEmpty(tagValue))
                    {
                        hierarchyName = new string[] { screenTag };
                        if (screenTag.Contains('.'))
                        {
                            hierarchyName = screenTag.Split('.', StringSplitOptions.None);
                        }

                        itemWrapper = CompiledObject.getScreenTag(hierarchyName[0].Replace('#'.ToString(), ""));
                        if (itemWrapper == null)
                        {
                            itemWrapper = FindScreenTag(hierarchyName[0].Replace('#'.ToString(), ""));
                        }

                        if (itemWrapper != null && itemWrapper._Name != null)
                        {
                            // Takes the last '/'-separated part of _Name and adds the other dotted
                            // parts back. For _Name "Area/Pump1" and screenTag "#Motor._Name",
                            // ctag is "Pump1._Name".
                            ctag = itemWrapper._Name.Split('/', StringSplitOptions.None).Last();
                            for (int i = 1; i < hierarchyName.Length; i++)
                            {
                                ctag = ctag + "." + hierarchyName[i];
                            }

                            tagValue = ScreenTagItem.NormalizeRuntimeCall(ctag) ?? "";
                        }
                    }

                    if (!string.IsNullOrEmpty(tagValue))
                    {
                        Tag = tagValue;
                        CompiledTagName = tagValue;

                        // Keeps the member path from the old name. With name "Motor.Speed" and
                        // tagValue "Pump1", name becomes "Pump1.Speed". A tagValue that already
                        // has a dot replaces name whole.
                        if (name.Contains('.') && !tagValue.Contains('.'))
                        {
                            name = $"{tagValue}.{string.Join(".", name.Split('.', StringSplitOptions.None).Skip(1))}";
                        }
                        else
                        {
                            name = tagValue;
                        }
                    }
                }
            }

            try
            {
                // Any exception is swallowed and treated as an unresolved tag. isEnabled is true
                // only when the property is a Bool tag.
                pr = ViewerTagManager.GetTagProperty(Tag + ";0", true);
                isEnabled = (pr != null) ? (pr.Type == EnumTagType.Bool) : false;
            }
            catch
            {
                pr = null;
                isEnabled = false;
            };

            if (pr == null)
            {
                IsValidPena = false;
            }

            return pr;
        }

        /// <summary>
        /// Finds a screen tag by name, ignoring case.
        /// </summary>
        private ScriptTagWrapper FindScreenTag(string tagKey)
        {
            // Linear scan comparing upper-cased keys. It returns the first match, or null when
            // nothing matches or ScreenTags is null.
            if (ScreenTags != null)
            {
                foreach (var item in ScreenTags.Keys)
                {
                    if (item.ToUpper().Equals(tagKey.ToUpper()))
                    {
                        return (ScriptTagWrapper)ScreenTags[item];
                    }
                }

                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
