/*
 * Restores a trend control's settings and pen list from a JSON file on disk. The text is parsed
 * into a JsonObject, and top-level keys are applied first: duration, cursor, pen area, cursor
 * colour, multi-scale mode, tooltip and Y-axis lock. Then every existing pen is removed and
 * rebuilt from the "Pens" array, each new pen being added, scaled, subscribed to the engine and
 * given its SPC pens. Order matters: Duration is read before the cursor, whose interval is derived
 * from it, and MultiScale is read before the pens, because it decides whether their Min/Max feed
 * one shared Y range. Failures are logged, not thrown, and the method reports success as a bool.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using ScottPlot;
using WPFHelpers.Controls;
using System.Text.Json;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl
    {
        /// <summary>
        /// Returns true only when the file exists, parses to a non-null object and every step
        /// finishes without an exception. scbFontColor is used only to colour the left axis when a
        /// shared Y range is set; null falls back to black.
        /// </summary>
        public bool LoadConfig(string path, SolidColorBrush scbFontColor)
        {
            // Stays false for a missing file, a literal JSON null document or any exception.
            bool blnReturn = false;

            try
            {
                if (File.Exists(path))
                {
                    // The reader is disposed in the inner finally, so it is released even when
                    // parsing or applying settings throws.
                    var json = new StreamReader(path);

                    try
                    {
                        // The whole file is read at once; malformed JSON makes Deserialize throw,
                        // which reaches the outer catch and is logged.
                        var parsedObject = JsonSerializer.Deserialize<JsonObject>(json.ReadToEnd());
                   
                        if (parsedObject != null)
                        {
                            if (parsedObject.ContainsKey("Duration"))
                            {
                                TimeSpan ts;

                                // TryParse uses the current culture, and an unparsable value
                                // leaves Duration as it was; for example "00:15:00" gives 15
                                // minutes.
                                if (TimeSpan.TryParse(parsedObject["Duration"].ToString(), out ts))
                                {
                                    Duration = ts;
                                }
                            }

                            if (parsedObject.ContainsKey("ShowCursor"))
                            {
                                // Booleans are compared as lower-cased text, so a JSON true and a
                                // string "True" both count as true; any other value removes the
                                // cursor.
                                if (parsedObject["ShowCursor"].ToString().ToLower() == "true")
                                {
                                    TimeSpan ts = Duration;

                                    // The cursor interval is one ninetieth of the duration, e.g.
                                    // 15 minutes gives 10 seconds.
                                    SetCursor(ts.Divide(90d));
                                }
                                else
                                {
                                    RemoveCursor();
                                }
                            }

                            if (parsedObject.ContainsKey("ShowPenArea"))
                            {
                                // The pen grid is collapsed rather than hidden, so it also gives
                                // up its layout space when the pen area is off.
                                ShowPenArea = parsedObject["ShowPenArea"].ToString().ToLower() == "true";

                                gridPens.Visibility = ShowPenArea ? Visibility.Visible : Visibility.Collapsed;
                            }

                            if (parsedObject.ContainsKey("CursorColor"))
                            {
                                // Name is filled through the out argument below, and MatchesName
                                // then compares CursorColors entries against it.
                                var cursorColorLookup = new CursorColorLookup();

                                var colors = parsedObject["CursorColor"].ToString();

                                // The colour text is normalised to an alias key with a leading
                                // alpha byte, e.g. "#00FF00" becomes "00FF00" and then "FF00FF00".
                                if (colors.StartsWith("#"))
                                {
                                    colors = colors.Substring(1);
                                }

                                colors = "FF" + colors;

                                // A key missing from colorAliases, or a name with no matching
                                // entry in CursorColors, leaves CursorColorIndex unchanged.
                                if (colorAliases.TryGetValue(colors, out cursorColorLookup.Name))
                                {
                                    PropertyInfo pfoTmpCursorColors = CursorColors.FirstOrDefault(cursorColorLookup.MatchesName);

                                    if (pfoTmpCursorColors != null)
                                    {
                                        CursorColorIndex = CursorColors.IndexOf(pfoTmpCursorColors);
                                    }
                                }
                            }

                            if (parsedObject.ContainsKey("MultiScale"))
                            {
                                // The previous mode is kept so that a switch from multi-scale to
                                // single scale can be detected.
                                bool blnOldMultiScale = isMultiScale;
                                isMultiScale = parsedObject["MultiScale"].ToString() == "true";


                                if ((blnOldMultiScale))
                                {
                                    // Only on that switch are the current pens re-bound to axes,
                                    // with the first pen (index 0) getting true and the others
                                    // false.
                                    if (!isMultiScale && pens != null)
                                    {
                                        for (int penIndex = 0; penIndex < pens.Count; penIndex++)
                                        {
                                            ApplyPenAxis(pens[penIndex], penIndex == 0);
                                        }
                                    }
                                }
                            }

                            if (parsedObject.ContainsKey("ShowTooltipInfo"))
                            {
                                ShowTooltipInfo = parsedObject["ShowTooltipInfo"].ToString().ToLower() == "true";
                                // The change is raised by name so bindings on ShowTooltipInfo
                                // refresh.
                                RaisePropertyChanged("ShowTooltipInfo");
                            }

                            if (parsedObject.ContainsKey("IsYAxisUnlocked"))
                            {
                                IsYAxisUnlocked = parsedObject["IsYAxisUnlocked"].ToString().ToLower() == "true";
                            }

                            // Pens are cleared even when the file has no "Pens" key, so such a
                            // file leaves the trend with no pens.
                            RemoveAllPens();

                            // The indexer yields null for a missing key, and the cast yields null
                            // for a non-array value; both skip pen loading.
                            var pensArray = parsedObject["Pens"] as JsonArray;

                            if ((pensArray != null))
                            {
                                // In single-scale mode these collect the smallest Min and largest
                                // Max over all pens, e.g. pens 0..100 and -20..50 give -20..100.
                                double? minValue = null;
                                double? maxValue = null;

                                var enumerator = pensArray.GetEnumerator();
                                try
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        // Entries that are not JSON objects are skipped without
                                        // stopping the loop.
                                        var pensAsJson = enumerator.Current as JsonObject;

                                        if (pensAsJson == null)
                                        {
                                            continue;
                                        }

                                        // Each pen inherits the control's current
                                        // NumberOfDecimals.
                                        var tempPen = new Pena(null)
                                        {
                                            NumberOfDecimals = NumberOfDecimals
                                        };

                                        if (pensAsJson.ContainsKey("Tag"))
                                        {
                                            tempPen.Tag = pensAsJson["Tag"]?.ToString();
                                        }

                                        if (pensAsJson.ContainsKey("Description"))
                                        {
                                            tempPen.Description = pensAsJson["Description"]?.ToString();
                                        }

                                        // No ContainsKey check is needed here, because a missing
                                        // key reads as null and the colour is simply not set.
                                        object colour = pensAsJson["PenColor"];
                                        if (colour != null)
                                        {
                                            tempPen.PenColor = tempPen.ConvertStringToSolidColorBrush(colour.ToString());
                                        }

                                        if (pensAsJson.ContainsKey("LineStyle"))
                                        {
                                            object penLinestyleResult = pensAsJson["LineStyle"];

                                            if ((penLinestyleResult != null))
                                            {
                                                int penLinestyle;

                                                // Integer fields parse with the current culture; a
                                                // non-numeric value keeps the pen's default line
                                                // style.
                                                if (int.TryParse(penLinestyleResult.ToString(), out penLinestyle))
                                                {
                                                    tempPen.IndexLineStyle = penLinestyle;
                                                }
                                            }
                                        }

                                        object thickness = pensAsJson["Thickness"];
                                        if (thickness != null)
                                        {
                                            // Doubles are parsed with the invariant culture, so
                                            // "1.5" reads the same under any system locale.
                                            if (double.TryParse(thickness.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double doubleThickness))
                                            {
                                                tempPen.Thickness = doubleThickness;
                                            }
                                        }

                                        object isInterpol = pensAsJson["IsInterpol"];
                                        if (isInterpol != null)
                                        {
                                            tempPen.IsInterpol = isInterpol.ToString().ToLower() == "true";
                                        }

                                        if (pensAsJson.ContainsKey("ShowLegend"))
                                        {
                                            tempPen.ShowInLegend = pensAsJson["ShowLegend"]?.ToString().ToLower() == "true";
                                        }

                                        if (pensAsJson.ContainsKey("Marker"))
                                        {
                                            object tmpIndexMarkerType = pensAsJson["Marker"];
                                            if (tmpIndexMarkerType != null)
                                            {
                                                int indexMarkerType;

                                                if (int.TryParse(tmpIndexMarkerType.ToString(), out indexMarkerType))
                                                {
                                                    tempPen.IndexMarkerType = indexMarkerType;
                                                }
                                            }
                                        }

                                        if (pensAsJson.ContainsKey("Min"))
                                        {
                                            object tmpMinValue = pensAsJson["Min"];
                                            if (tmpMinValue != null)
                                            {
                                                double doubleMin;
                                                if (double.TryParse(tmpMinValue.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out doubleMin))
                                                {
                                                    tempPen.Min = doubleMin;

                                                    // In multi-scale mode each pen keeps its own Min,
                                                    // and the shared accumulator stays empty.
                                                    if (!isMultiScale)
                                                    {
                                                        if (!minValue.HasValue || minValue > tempPen.Min)
                                                        {
                                                            minValue = tempPen.Min;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (pensAsJson.ContainsKey("Max"))
                                        {
                                            object tmpMaxValue = pensAsJson["Max"];
                                            if (tmpMaxValue != null)
                                            {
                                                double doubleMax;
                                                if (double.TryParse(tmpMaxValue.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out doubleMax))
                                                {
                                                    tempPen.Max = doubleMax;

                                                    if (!isMultiScale)
                                                    {
                                                        // A pen whose Max fails to parse does not take part,
                                                        // so the shared range can come from different pens'
                                                        // Min and Max.
                                                        if (!maxValue.HasValue || maxValue < tempPen.Max)
                                                        {
                                                            maxValue = tempPen.Max;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The SPC flags use the same lower-cased "true" test, and
                                        // a null value reads as false.
                                        if (pensAsJson.ContainsKey("SPC_Min"))
                                        {
                                            tempPen.SPC_Min = pensAsJson["SPC_Min"]?.ToString().ToLower() == "true";
                                        }

                                        if (pensAsJson.ContainsKey("SPC_Max"))
                                        {
                                            tempPen.SPC_Max = pensAsJson["SPC_Max"]?.ToString().ToLower() == "true";
                                        }

                                        if (pensAsJson.ContainsKey("SPC_Average"))
                                        {
                                            tempPen.SPC_Average = pensAsJson["SPC_Average"]?.ToString().ToLower() == "true";
                                        }

                                        if (pensAsJson.ContainsKey("SPC_StandardDeviation"))
                                        {
                                            tempPen.SPC_StandardDeviation = pensAsJson["SPC_StandardDeviation"]?.ToString().ToLower() == "true";
                                        }

                                        if (pensAsJson.ContainsKey("Spc_StandardDeviationSigmaIndex"))
                                        {
                                            object tmpSigma = pensAsJson["Spc_StandardDeviationSigmaIndex"];
                                            if (tmpSigma != null)
                                            {
                                                int doubleSigma;

                                                // A sigma index that is not an integer keeps the
                                                // pen's existing value.
                                                if (int.TryParse(tmpSigma.ToString(), out doubleSigma))
                                                {
                                                    tempPen.Spc_StandardDeviationSigmaIndex = doubleSigma;
                                                }
                                            }
                                        }

                                        // The pen is added, scaled, subscribed to the engine and
                                        // given its SPC pens in that order, and IsHide is applied
                                        // only afterwards.
                                        AddPen(tempPen);

                                        UpdateScaleAddedPen(tempPen);

                                        tempPen.Subscribe(engine, true);

                                        InitializeSpcPens(tempPen);

                                        if (pensAsJson.ContainsKey("IsHide"))
                                        {
                                            tempPen.IsHide = pensAsJson["IsHide"]?.ToString().ToLower() == "true";
                                        }
                                    }
                                }
                                finally
                                {
                                    // The enumerator is disposed by hand, so it is released even
                                    // if building a pen throws.
                                    if (enumerator != null)
                                    {
                                        enumerator.Dispose();
                                    }
                                }

                                // A shared Y range is set only when at least one pen gave a Min
                                // and at least one gave a Max; in multi-scale mode this never
                                // happens.
                                if (minValue.HasValue && maxValue.HasValue)
                                {
                                    SetLimitsY(minValue.Value, maxValue.Value, null);

                                    if (scbFontColor == null)
                                    {
                                        scbFontColor = Brushes.Black;
                                    }

                                    // The WPF brush colour is copied channel by channel, alpha
                                    // included, into ScottPlot's colour type.
                                    ScottPlot.Color axisColor = new ScottPlot.Color(scbFontColor.Color.R, scbFontColor.Color.G, scbFontColor.Color.B, scbFontColor.Color.A);

                                    // The left axis gets an empty label and the chosen font
                                    // colour.
                                    StyleLeftAxis("", axisColor);
                                }
                            }

                            if (parsedObject.ContainsKey("IsPaused"))
                            {
                                var value = parsedObject["IsPaused"];

                                // Any value other than "true", including null, resumes the trend
                                // through Play.
                                if (value != null && value.ToString().ToLower() == "true")
                                {
                                    Pause();
                                }
                                else
                                {
                                    Play();
                                }
                            }

                            // X limits are refreshed after every successful parse, whichever keys
                            // were present.
                            RefreshXLimits();

                            blnReturn = true;
                        }
                    }
                    finally
                    {
                        if (json != null)
                        {
                            json.Dispose();
                        }
                    }

                }
                else
                {
                    // A missing file is logged at Typical severity, and the method returns false.
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Typical, Kernel.Messages.RuntimeSource.Runtime, StringTable.Trend_LoadConfig_NoFile);
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, pen building or plotting ends up here; settings
                // applied before the failure stay in effect, and false is returned.
                string strMessage = string.Format(StringTable.Trend_LoadConfig_Exception, ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Typical, Kernel.Messages.RuntimeSource.Runtime, strMessage);

            }

            return blnReturn;
        }
    }

}
