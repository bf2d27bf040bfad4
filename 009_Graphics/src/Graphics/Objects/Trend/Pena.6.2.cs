using ConfigSuite.Internationalization;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace Graphics.Objects.Trend
{
    #region class Pena
    public partial class Pena : IPena
    {
#if false // repeat of Pena.6.cs
        // valid Pena?
        public bool IsValidPena
        {
            get
            {
                // Reading this property first runs ResolveTag, which can change the flag it
                // returns.
                ResolveTag(true);
                return isVisible;
            }
            set
            {
                isVisible = value;
            }
        }
#endif


        #region --------------------- ScaleTransform ------------------

#if false // repeat of Pena.6.cs
        /// <summary>
        /// Der korrekte ScaleTransform zum rescalen der Trend bzw Revision
        /// </summary>
        public ScaleTransform RescaleScaleTransform
        {
            get
            {
                // With no transform set, a new identity transform is returned on each read and is
                // not stored, so changes made to it are lost.
                return scaleTransform ?? new ScaleTransform() { ScaleX = 1, ScaleY = 1 };
            }
            set
            {
                scaleTransform = value;
                SetChanged("RescaleScaleTransform");
            }
        }
#endif
        #endregion
#if false // repeat of Pena.6.cs
        public Pena(Graphics.Objects.Properties.GPropBrush gp = null)
        {
            displayTag = "";
            caption = "";
            UpdatePreview = true;
            tagText = "";
            compiledTagName = "";
            description = "";
            isPreviewActive = true;
            cursorValueText = "";
            penBrush = new Graphics.Objects.Properties.GPropBrush();
            penColorIndex = -1;
            penColorNames = new List<String>();
            showInLegend = true;
            enabledFlag = true;
            isActive = true;

            scaleRestriction = new ScaleRestriction();
            // The order of these entries follows the marker options: none, circle, triangle.
            legendItems = new List<string>() {
                StringTable.TrendPenaDlg_MarkerNone,
                StringTable.TrendPenaDlg_MarkerCircle,
                StringTable.TrendPenaDlg_MarkerTriangle
            };
            sigmaIndex = 1;
            showTagPicker = Visibility.Hidden;
            isVisible = true;

            receivedPoints = new List<ITimedDataPoint>{ };

            Thickness = 1;

            // Without a supplied brush, the pen is drawn in black.
            if (gp != null)
            {
                this.GPenColor = gp;
            }
            else
            {
                this.PenColor = Brushes.Black;
            }
            IsInterpol = true;
            IsSpc = false;
        }
#endif


        /// <summary>
        /// Runs after deserialization. It rebuilds the non-serialized members and stores the loaded
        /// settings as initial values, so later changes can be compared against them.
        /// </summary>
        [OnDeserialized]
        private void RestoreAfterDeserialize(StreamingContext context)
        {
            scaleRestriction = new ScaleRestriction();
            labels = new List<String> { "___", "- -", "_.", "_..", "..." };
            // Older serialized data may have no brush. A black brush keeps the read of
            // SelectedBrushDesc below from failing on null.
            if (this.penBrush == null)
            {
                this.penBrush = new Graphics.Objects.Properties.GPropBrush() { SelectedBrush = Brushes.Black };
            }
            caption = tagText;
            category = description;
            initialLineStyle = indexLineStyle;
            initialThickness = thicknessValue;
            displayLabel = penBrush.SelectedBrushDesc;
            initialInterpolate = interpolate;
            initialMarker = indexLineMarker;
            initialShowLegend = showInLegend;
            initialSpcMin = spcMinEnabled;
            initialSpcMax = spcMaxEnabled;
            initialSpcAvg = spcAverageEnabled;
            initialSpcDev = spcStdDevEnabled;
            initialSpcDevSigma = sigmaIndex;
        }

        public override string ToString()
        {
            return String.Format("{0} ({1})", Tag, Description);
        }

        public ITagProperty getPenaTagProperty()
        {
            ITagProperty retVal = null;

            // The compiled name is resolved only once. After that, only the screen tag branch
            // below replaces it.
            if (string.IsNullOrEmpty(CompiledTagName))
            {
                CompiledTagName = ViewerTagManager.GetFullTagName(Tag);
            }

            if (null != CompiledObject)
            {
                if (!string.IsNullOrEmpty(OriginalTag) && OriginalTag.Trim().StartsWith('#'))
                {
                    // Builds the screen tag's name reference from the part before the first dot.
                    // Example: "#Screen1.Value" gives "#Screen1._Name", and "Screen1.Value" after
                    // trimming leading spaces gives "Screen1._Name" before the '#' is added back.
                    string sTag = OriginalTag.Split('.')[0] + "._Name";
                    if (sTag[0] != '#')
                    {
                        sTag = "#" + sTag;
                    }

                    // Strips the leading '#' and any member path, so "#Screen1.Value" is looked up
                    // as "Screen1".
                    string screenTagName = OriginalTag;
                    if (screenTagName.StartsWith("#"))
                    {
                        screenTagName = screenTagName.Substring(1);
                    }
                    if (screenTagName.Contains('.'))
                    {
                        screenTagName = screenTagName.Split('.')[0];
                    }

                    ScriptTagWrapper screenTag = CompiledObject.getScreenTag(screenTagName);
                    // The compiled object's lookup comes first; the case-insensitive search over
                    // ScreenTags is only a fallback.
                    if (screenTag == null)
                    {
                        screenTag = FindScreenTag(screenTagName);
                    }

                    if (screenTag != null)
                    {
                        #region ScreenTag Deklaration & ScreenTagUpdating/ScreenTagUpdated Registration
                        // isConnected keeps the changed and changing handlers from being
                        // registered again each time this method runs.
                        if (!isConnected)
                        {
                            this.CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(OnScreenTagChanged));
                            this.CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(OnScreenTagChanging));
                            displayTag = Tag;
                            isConnected = true;
                        }
                        #endregion

                        // A null value from the screen tag is treated as an empty name, so the
                        // path below is taken.
                        object ot1 = CompiledObject.getScreenTagValue(sTag);
                        if (null == ot1)
                        {
                            ot1 = "";
                        }

                        string TagName = ot1.ToString();

                        // When the screen tag holds no value, the name is rebuilt from the last
                        // '/' segment of its _Name plus every member after the first dot.
                        if (string.IsNullOrEmpty(TagName))
                        {
                            #region get complete tagname from Screentag
                            string[] arr = new string[] { sTag };
                            if (sTag.Contains('.'))
                            {
                                arr = sTag.Split('.');
                            }

                            ScriptTagWrapper spz = CompiledObject.getScreenTag(arr[0].Replace("#", ""));
                            if (spz == null)
                            {
                                spz = FindScreenTag(arr[0].Replace("#", ""));
                            }
                            if (spz != null && spz._Name != null)
                            {
                                #region TagName
                                // Example: _Name "Area/Line/Tank1" with arr {"#Screen1", "_Name"}
                                // gives "Tank1._Name" before it is normalized.
                                string tagname = spz._Name.Split('/').Last();
                                for (int i1 = 1; i1 < arr.Length; i1++)
                                {
                                    tagname += "." + arr[i1];
                                }
                                #endregion TagName
                                string normalized = ScreenTagItem.NormalizeRuntimeCall(tagname);
                                if (normalized == null)
                                {
                                    normalized = "";
                                }
                                TagName = normalized.ToString();
                            }
                            #endregion get complete tagname from Screentag
                        }

                        if (!string.IsNullOrEmpty(TagName))
                        {
                            Tag = TagName;
                            CompiledTagName = TagName;
                            // A display tag with a member path keeps its members when the resolved
                            // name has none. Example: displayTag "Screen1.Level" with TagName
                            // "Tank1" becomes "Tank1.Level".
                            if (displayTag.Contains('.') && !TagName.Contains('.'))
                            {
                                string rest = string.Join(".", displayTag.Split('.').Skip(1));
                                displayTag = $"{TagName}.{rest}";
                            }
                            else
                            {
                                displayTag = TagName;
                            }
                        }
                    }
                }
            }

            #region Kontrolle, ob gültiges Pena
            try
            {
                // Any lookup exception counts the same as a missing tag: no property is returned
                // and isFloat is false.
                retVal = ViewerTagManager.GetTagProperty(Tag + ";0", true);
                // isFloat is true only for tags of type VALUE, but a tag of another type still
                // returns its property.
                isFloat = retVal != null && retVal.Type == EnumTagType.Float;
            }
            catch (Exception)
            {
                retVal = null;
                isFloat = false;
            }
            #endregion

            // A missing tag clears the visibility flag that IsValidPena reports. This method never
            // sets it back to true.
            if (retVal == null)
            {
                IsValidPena = false;
            }

            return retVal;
        }



        #region in CompiledObject registrierte Tags
        /// <summary>
        /// Looks up a screen tag by name, ignoring case. Returns null if ScreenTags is null or no
        /// key matches.
        /// </summary>
        private ScriptTagWrapper FindScreenTag(string tagName)
        {
            if (ScreenTags == null)
            {
                return null;
            }

            foreach (string key in ScreenTags.Keys)
            {
                if (key.ToUpper().Equals(tagName.ToUpper()))
                {
                    return (ScriptTagWrapper)ScreenTags[key];
                }
            }

            return null;
        }
        #endregion
    }
    #endregion
}
