/*
 * Builds the brush that fills a graphic to a level taken from tag data at runtime. Outside
 * runtime, both GenerateDynamicFill overloads return a fixed preview. The document-aware overload
 * turns the configured fill, minimum and maximum texts into numbers or tag names via
 * ResolveTagValue, GetTagName and GetScreenTagName. It then queries ViewerTagManager through
 * ResolveFillTagProperties and passes the result to SelectFillBrush. The simpler overload reads
 * Value, MinValue and MaxValue of one tag and calls CreateLinearFillBrush.
 */
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Strips one leading "#" or "@" from the fill tag and formats the name. Tag limits are
        /// used only when Value, MinValue and MaxValue all resolve. An empty tag, or unresolved
        /// properties with text that is not a number, yields an empty LinearGradientBrush.
        /// </summary>
        public Brush GenerateDynamicFill()
        {
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return CreateDefaultFill();

            var tag = dynamicFillTag;

            if (string.IsNullOrEmpty(tag))
                return new LinearGradientBrush();
            else if (tag.StartsWith("#"))
                tag = tag.Substring(1);
            else if (tag.StartsWith("@"))
                tag = tag.Substring(1);

            tag = ServiceCommonTypes.Tags.TagKey.FormatTagName(tag);

            var currentValue = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(tag + ".Value"), false);

            var minValue = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(tag + ".MinValue"), false);
            var maxValue = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(tag + ".MaxValue"), false);

            double dynamicFillCurrentValue = 0;

            if (minValue != null && maxValue != null && currentValue != null)
                return CreateLinearFillBrush(minValue.ValueReal, maxValue.ValueReal, currentValue.ValueReal, dynamicFillOrientation, dynamicFillFlip);

            // Parses the original field text, not the stripped name, so "40" gives 40 for minimum,
            // maximum and current alike, while "#40" does not parse.
            if (double.TryParse(dynamicFillTag.Trim(), out dynamicFillCurrentValue))
                return CreateLinearFillBrush(dynamicFillCurrentValue, dynamicFillCurrentValue, dynamicFillCurrentValue, dynamicFillOrientation, dynamicFillFlip);

            return new LinearGradientBrush();
        }

        /// <summary>
        /// Returns an empty brush only when the fill tag and both limit fields are all empty. Tag
        /// properties found by ResolveFillTagProperties override the values resolved from text,
        /// with defaults 0 for current and minimum and 100 for maximum.
        /// </summary>
        public Brush GenerateDynamicFill(GDocument gDocument, IDocumentLogic compiledObject)
        {
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return CreateDefaultFill();

            string tagName = dynamicFillTag ?? string.Empty;
            string minValueName = dynamicFillMinValue;
            string maxValueName = dynamicFillMaxValue;

            if (string.IsNullOrEmpty(tagName) && string.IsNullOrEmpty(minValueName) && string.IsNullOrEmpty(maxValueName))
                return new LinearGradientBrush();

            // Resolved from the raw text before GetTagName rewrites it, so a literal such as "25"
            // already gives 25 as the current value.
            double current = ResolveTagValue(tagName, gDocument, compiledObject, 0);

            tagName = GetTagName(tagName, gDocument, compiledObject);

            ResolveFillTagProperties(tagName, gDocument, compiledObject, out ITagProperty currentValue, out ITagProperty minValue, out ITagProperty maxValue);

            if (currentValue != null)
                current = currentValue.ValueReal;

            double minimum;
            if (minValue != null)
                minimum = minValue.ValueReal;
            else
                minimum = ResolveTagValue(minValueName, gDocument, compiledObject, 0);

            double maximum;
            if (maxValue != null)
                maximum = maxValue.ValueReal;
            else
                maximum = ResolveTagValue(maxValueName, gDocument, compiledObject, 100);

            return SelectFillBrush(minimum, maximum, current, dynamicFillOrientation, dynamicFillFlip);
        }


        /// <summary>
        /// Has two modes. Without tag limits, the minimum and maximum come from the template
        /// fields, each resolved to a name and queried separately, and an empty dictionary is
        /// returned. With tag limits, one query fetches Value, MinValue and MaxValue of the fill
        /// tag, and that dictionary is returned. Any missing key leaves its out value null.
        /// </summary>
        private Dictionary<int, ITagProperty> ResolveFillTagProperties(string sTag, GDocument gDocument, IDocumentLogic compiledObject,
            // текущее значение тэга
            out ITagProperty currentValue,
            // минимальное значение
            out ITagProperty minValue,
            // максимальное значение
            out ITagProperty maxValue)
        {
            // Value is always queried; MinValue and MaxValue are added only in the tag-limits
            // branch.
            var propertiesToQuery = new List<byte> { (byte)PropArrayNames.Value };

            if (dynamicFillUseTagLimits == false) // используются значения из шаблона
            {
                // получаем минимальное и максимальное значение из шаблона
                string minValueTemplate = GetTagName(dynamicFillMinValue, gDocument, compiledObject); // запрашиваем их из шаблона
                string maxValueTemplate = GetTagName(dynamicFillMaxValue, gDocument, compiledObject);

                // тэг заливки. достаем из него текущее значение
                currentValue = GetCachedTagProperty(sTag, PropArrayNames.Value);

                // The template name is passed by ref, so it may be rewritten before the lookup
                // below uses it.
                PropArrayNames arrayName = SplitPropArrayName(ref minValueTemplate);
                PropArrayNames arrayName2 = SplitPropArrayName(ref maxValueTemplate);

                minValue = GetCachedTagProperty(minValueTemplate, arrayName);
                maxValue = GetCachedTagProperty(maxValueTemplate, arrayName2);
                return new Dictionary<int, ITagProperty>();
            }
            else // запрашиваем из тагов этих полей
            {
                propertiesToQuery.AddRange(new[] { (byte)PropArrayNames.MinValue, (byte)PropArrayNames.MaxValue });
                // A null query result becomes an empty dictionary, so the key checks yield null
                // instead of throwing.
                var limits = ViewerTagManager.GetTagProperties(sTag, propertiesToQuery) ?? new Dictionary<int, ITagProperty>();

                currentValue = limits.ContainsKey((int)PropArrayNames.Value) ? limits[(int)PropArrayNames.Value] : null;
                minValue = limits.ContainsKey((int)PropArrayNames.MinValue) ? limits[(int)PropArrayNames.MinValue] : null;
                maxValue = limits.ContainsKey((int)PropArrayNames.MaxValue) ? limits[(int)PropArrayNames.MaxValue] : null;

                return limits;
            }
        }

        /// <summary>
        /// Queries a single property array of the named tag and returns null when the query gives
        /// null or lacks that key.
        /// </summary>
        private ITagProperty GetCachedTagProperty(string sName, PropArrayNames pArrayName)
        {
            Dictionary<int, ITagProperty> minValueTag = ViewerTagManager.GetTagProperties(sName, new List<byte> { (byte)pArrayName });

            if (minValueTag == null)
                minValueTag = new Dictionary<int, ITagProperty>();

            if (minValueTag.ContainsKey((int)pArrayName))
                return minValueTag[(int)pArrayName];

            return null;
        }

        /// <summary>
        /// Tries, in order, a numeric literal, then a direct Value read for an "@" name. Last it
        /// tries the name rewritten by GetTagName, which for a "#" screen tag may be a number
        /// string, e.g. "42". Otherwise it returns defaultValue.
        /// </summary>
        private double ResolveTagValue(string name, GDocument gDocument, IDocumentLogic compiledObject, double defaultValue)
        {
            double numberValue;

            if (double.TryParse(name, out numberValue))
                return numberValue;

            if (name.StartsWith("@"))
            {
                Kernel.Tag.ITagProperty tag = ViewerTagManager.GetTagProperty(name, (int)PropArrayNames.Value, false);

                if (tag != null)
                    return tag.ValueReal;
            }

            name = GetTagName(name, gDocument, compiledObject);

            if (double.TryParse(name, out numberValue))
                return numberValue;

            return defaultValue;
        }

        public string GetTagName(string tagName, GDocument gDocument, IDocumentLogic compiledObject)
        {
            if (tagName.StartsWith("@"))
                tagName = tagName.Substring(1);
            else if (tagName.StartsWith("#"))
                return ServiceCommonTypes.Tags.TagKey.FormatTagName(GetScreenTagName(tagName, gDocument, compiledObject));

            return ServiceCommonTypes.Tags.TagKey.FormatTagName(tagName);
        }

        #region System
        /// <summary>
        /// Resolves a "#" screen-tag reference through the compiled document logic. For
        /// "#Pump[2].Level", the index "2" is removed, giving "#Pump.Level". The name queried is
        /// "#Pump.Level._Name". A value of "Tank.Level" becomes "Tank[2].Level". The result is ""
        /// when not subscribed, when CompiledObject is null, when the value is null, or when any
        /// exception occurs.
        /// </summary>
        public string GetScreenTagName(string sTemp, GDocument ParentDocument, IDocumentLogic CompiledObject)
        {
            string sRes = "";
            string sIndex = "";
            int iIndex = -1;
            string sPath = sTemp;
            try
            {
                // An index is handled only when the first "[" comes before the first ".", i.e. it
                // belongs to the leading name segment.
                if (sTemp.Contains("[") && (!sTemp.Contains(".") || sTemp.IndexOf("[") < sTemp.IndexOf(".")))
                {
                    var bracketStart = sTemp.IndexOf("[");
                    var bracketEnd = sTemp.IndexOf("]");
                    sIndex = sTemp.Substring(bracketStart + 1, bracketEnd - bracketStart - 1);
                    // When the index text is not numeric, TryParse sets iIndex to 0, so the raw
                    // index text is still re-inserted below.
                    int.TryParse(sIndex, out iIndex);
                    sTemp = sTemp.Substring(0, bracketStart) + sTemp.Substring(bracketEnd + 1, sTemp.Length - bracketEnd - 1);
                }

                // Appends "._Name" unless already present and ensures a leading "#", the form
                // getScreenTagValue is queried with.
                string sName = sTemp.EndsWith("._Name") ? sTemp : sTemp + "._Name";

                if (sName[0] != '#')
                    sName = "#" + sName;

                string sTempPath = NormalizeTagPath(sPath);

                if (sTempPath.Contains("["))
                {
                    if (!sTempPath.Contains(".") || sTempPath.IndexOf("[") < sTempPath.IndexOf("."))
                    {
                        int iStartInd = sTempPath.IndexOf("[");
                        int iStopInd = sTempPath.IndexOf("]");
                        sTempPath = sTempPath.Substring(0, iStartInd) + sTempPath.Substring(iStopInd + 1, sTempPath.Length - iStopInd - 1);
                    }
                }
                if (ParentDocument != null)
                {
                    if (ParentDocument.ScreenTags.Dic.ContainsKey(sTempPath))
                    {
                        _ = ParentDocument.ScreenTags.Dic[sTempPath];
                    }
                }
                if (IsSubscribed && CompiledObject != null)
                {
                    object value = CompiledObject.getScreenTagValue(sName);

                    if (value != null)
                    {
                        // Removes quotes around an integer, e.g. "\"-5\"" becomes "-5", so
                        // ResolveTagValue can parse it.
                        sRes = System.Text.RegularExpressions.Regex.Replace(value.ToString(), @"^""(-?\d+)""$", "$1");

                        // The index is re-inserted before the first "." of the resolved name, or
                        // appended when there is no dot. This is skipped when the value equals
                        // "?????".
                        if (iIndex >= 0 && sRes != "?????")
                        {
                            if (sRes.Contains("."))
                                sRes = sRes.Insert(sRes.IndexOf("."), $"[{sIndex}]");
                            else
                                sRes += $"[{sIndex}]";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return sRes;
        }
        /// <summary>
        /// Keeps the text before the first "." and drops one leading "#": "#Pump[2].Level" becomes
        /// "Pump[2]".
        /// </summary>
        private static string NormalizeTagPath(object path)
        {
            while (((string)path).Contains('.'))
                path = ((string)path).Substring(0, ((string)path).IndexOf('.'));

            if (((string)path).StartsWith('#') == true)
                path = ((string)path).Remove(0, 1);
            return (string)path;
        }
        #endregion System

        /// <summary>
        /// A fixed design-time preview at 60 within 0 to 100, honouring the configured orientation
        /// and flip.
        /// </summary>
        private Brush CreateDefaultFill()
        {
            return SelectFillBrush(0, 100, 60, dynamicFillOrientation, dynamicFillFlip);
        }
    }
}
