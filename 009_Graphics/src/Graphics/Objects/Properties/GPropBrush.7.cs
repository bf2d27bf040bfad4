using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics;
using Graphics.Utils;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using Utils;
using KernelUtilsHelpers = Kernel.Utils.Helpers;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
#if false // repeat of GPropBrush.7.2.cs
        public Brush GenerateDynamicFill(GDocument gDocument, IDocumentLogic compiledObject)
        {
            if (!Program.IsRuntime)
            {
                return CreateDefaultFill();
            }

            string fillTag = dynamicFillTag;
            string minValueTagNameOrVal = dynamicFillMinValue;
            string maxValueTagNameOrVal = dynamicFillMaxValue;

            // Set a fallback linear gradient when nothing is configured
            if (string.IsNullOrEmpty(fillTag) && string.IsNullOrEmpty(minValueTagNameOrVal) && string.IsNullOrEmpty(maxValueTagNameOrVal))
            {
                return new LinearGradientBrush();
            }

            // Resolve the value while the name still carries its '@' or '#' prefix. The next line
            // strips or replaces that prefix, so swapping these two steps would change how the
            // value is read.
            double fillTagValue = ResolveTagValue(fillTag, gDocument, compiledObject, 0.0);

            fillTag = GetTagName(fillTag, gDocument, compiledObject);

            ITagProperty fillTagProperty;
            ITagProperty minValueTagProperty;
            ITagProperty maxValueTagProperty;
            ResolveFillTags(fillTag, gDocument, compiledObject, out fillTagProperty, out minValueTagProperty, out maxValueTagProperty);

            // A value read from the tag overrides the number parsed above. The parsed number is
            // used only when the tag lookup finds nothing.
            fillTagValue = fillTagProperty is null ? fillTagValue : fillTagProperty.ValueReal;
            double minValue = minValueTagProperty is null ? ResolveTagValue(minValueTagNameOrVal, gDocument, compiledObject, 0.0) : minValueTagProperty.ValueReal;
            // An unresolved limit falls back to 0 below and 100 above, so a bare fill tag is
            // scaled against 0..100.
            double maxValue = maxValueTagProperty is null ? ResolveTagValue(maxValueTagNameOrVal, gDocument, compiledObject, 100.0) : maxValueTagProperty.ValueReal;

            return CreateFillBrush(minValue, maxValue, fillTagValue, dynamicFillOrientation, dynamicFillFlip);
        }
#endif

        /// <summary>
        /// With tag limits off, the limits come from this property's own min and max entries and
        /// the returned map is empty. With tag limits on, they come from the fill tag's own lower
        /// and upper limit arrays.
        /// </summary>
        private Dictionary<int, ITagProperty> ResolveFillTags(string fillTag, GDocument gDocument, IDocumentLogic compiledObject, out ITagProperty fillTagProperty, out ITagProperty minValueTagProperty, out ITagProperty maxValueTagProperty)
        {
            List<byte> requiredProperties = new List<byte>() { (byte)Kernel.Tag.PropArrayNames.Value };

            if (dynamicFillUseTagLimits == false)
            {
                string minValueTagNameOrVal = GetTagName(dynamicFillMinValue, gDocument, compiledObject);
                string maxValueTagNameOrVal = GetTagName(dynamicFillMaxValue, gDocument, compiledObject);

                fillTagProperty = GetTagProperty(fillTag, Kernel.Tag.PropArrayNames.Value);

                // The name is passed by ref, so the lookup below uses the name as left by this
                // call.
                Kernel.Tag.PropArrayNames minValueArrayName = ExtractPropArrayName(ref minValueTagNameOrVal);
                Kernel.Tag.PropArrayNames maxValueArrayName = ExtractPropArrayName(ref maxValueTagNameOrVal);

                minValueTagProperty = GetTagProperty(minValueTagNameOrVal, minValueArrayName);
                maxValueTagProperty = GetTagProperty(maxValueTagNameOrVal, maxValueArrayName);

                return new Dictionary<int, ITagProperty>();
            }
            else
            {
                requiredProperties.Add((byte)Kernel.Tag.PropArrayNames.DynLimInf);
                requiredProperties.Add((byte)Kernel.Tag.PropArrayNames.DynLimSup);
                Dictionary<int, ITagProperty> xr = ViewerTagManager.GetTagProperties(fillTag, requiredProperties) ?? new Dictionary<int, ITagProperty>();

                fillTagProperty = xr.ContainsKey((int)Kernel.Tag.PropArrayNames.Value) ? xr[(int)Kernel.Tag.PropArrayNames.Value] : null;
                minValueTagProperty = xr.ContainsKey((int)Kernel.Tag.PropArrayNames.DynLimInf) ? xr[(int)Kernel.Tag.PropArrayNames.DynLimInf] : null;
                maxValueTagProperty = xr.ContainsKey((int)Kernel.Tag.PropArrayNames.DynLimSup) ? xr[(int)Kernel.Tag.PropArrayNames.DynLimSup] : null;

                return xr;
            }
        }

        private ITagProperty GetTagProperty(string tagName, PropArrayNames properties)
        {
            Dictionary<int, ITagProperty> dictionary = ViewerTagManager.GetTagProperties(tagName, new List<byte> { (byte)properties });
            if (dictionary == null)
            {
                dictionary = new Dictionary<int, ITagProperty>();
            }
            if (!dictionary.ContainsKey((int)properties))
            {
                return null;
            }

            return dictionary[(int)properties];
        }

#if false // repeat of GPropBrush.7.2.cs
        private double ResolveTagValue(string toEvaluate, GDocument gDocument, IDocumentLogic compiledObject, double defaultValue)
        {
            // An '@' name is tried as a tag first. If no tag is found, it falls through to number
            // parsing.
            if (toEvaluate.StartsWith("@"))
            {
                ITagProperty tagProp = ViewerTagManager.GetTagProperty(toEvaluate, 0, false);

                if (tagProp != null)
                {
                    return tagProp.ValueReal;
                }
            }
            if (double.TryParse(toEvaluate, out double TTTdouble))
            {
                return TTTdouble;
            }

            // A name that is neither a tag nor a number resolves to a name string. That string
            // parses as a number only if it is numeric, otherwise the default is returned.
            string tagName = GetTagName(toEvaluate, gDocument, compiledObject);

            return double.TryParse(tagName, out TTTdouble) ? TTTdouble : defaultValue;
        }

        public string GetTagName(string tagName, GDocument gDocument, IDocumentLogic compiledObject)
        {
            if (tagName.StartsWith("@"))
            {
                tagName = tagName.Substring(1);
            }
            // Se inizio con # devo prendere le prop da hmi memory
            else if (tagName.StartsWith('#'))
            {
                tagName = GetScreenTagName(tagName, gDocument, compiledObject);
            }

            return TagKey.FormatTagName(tagName);
        }

        public string GetScreenTagName(string sTemp, GDocument ParentDocument, IDocumentLogic CompiledObject)
        {
            string sResult = "";
            string indexTag = "";
            int index = -1;
            try
            {
                if (sTemp.Contains("["))
                {
                    //se vengono prima le parentesi quadre
                    if (!sTemp.Contains(".") || sTemp.IndexOf("[") < sTemp.IndexOf("."))
                    {
                        int start = sTemp.IndexOf("[");
                        int end = sTemp.IndexOf("]");
                        indexTag = sTemp.Substring(start + 1, end - start - 1);
                        // On a failed parse TryParse sets index to 0, so any bracket text, numeric
                        // or not, is reinserted below.
                        int.TryParse(indexTag, out index);
                        sTemp = sTemp.Substring(0, start) + sTemp.Substring(end + 1, sTemp.Length - end - 1);
                    }
                }

                string nomeScreen = sTemp.EndsWith("._Name") ? sTemp : sTemp + "._Name";
                if (nomeScreen[0] != '#')
                {
                    nomeScreen = "#" + nomeScreen;
                }

                // When not subscribed or without a compiled object, the result stays empty.
                if (IsSubscribed && CompiledObject != null)
                {
                    object value = CompiledObject.getScreenTagValue(nomeScreen);
                    if (value != null)
                    {
                        // Strips quotes around a bare integer, for example "\"12\"" becomes 12.
                        sResult = Regex.Replace(value.ToString(), "^\"(-?\\d+)\"$", "$1");

                        if (index >= 0 && sResult != "?????")
                        {
                            if (sResult.Contains("."))
                            {
                                // For example, "Tank.Level" with index 3 becomes "Tank[3].Level".
                                sResult = sResult.Insert(sResult.IndexOf("."), "[" + indexTag + "]");
                            }
                            else
                            {
                                sResult = sResult + "[" + indexTag + "]";
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return sResult;
        }
#endif

        /// <summary>
        /// For example, "#Scr.Val" gives "Scr".
        /// </summary>
        private static string GetBaseTagName(object tagName)
        {
            if (((string)tagName).StartsWith('#'.ToString()))
            {
                tagName = ((string)tagName).Remove(0, 1);
            }
            if (((string)tagName).Contains('.'))
            {
                tagName = ((string)tagName).Substring(0, ((string)tagName).IndexOf('.'));
            }

            return (string)tagName;
        }

#if false // repeat of GPropBrush.7.2.cs
        private Brush CreateDefaultFill()
        {
            // Preview fill shows 60 on a 0..100 scale.
            return CreateFillBrush(0.0, 100.0, 60.0, dynamicFillOrientation, dynamicFillFlip);
        }
#endif
    }
}
