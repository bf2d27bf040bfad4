/*
 * Restores a trend control's display settings and pen list from a JSON file. The whole file is
 * read and parsed into a JsonObject, and each optional top-level key is applied in a fixed order;
 * keys that are missing leave the current value in place. RemoveAllPens is called next, and the
 * control's pens are rebuilt from the "Pens" array. The play or pause state is applied after that,
 * and the time window is scrolled last. A missing file or any exception is logged through
 * RuntimeLogger, and both cases return false.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConfigSuite;
using Kernel.Helpers;
using WPFHelpers;
using TimeSpan = System.TimeSpan;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns true only when the file exists, parses to a non-null object and every step runs
        /// without throwing. Duration is read before ShowCursor, so the cursor offset uses the
        /// newly loaded duration.
        /// </summary>
        public bool LoadConfig(string path)
        {
            if (!File.Exists(path))
            {
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Drawings,
                    Internationalization.StringTable.Trend_LoadConfig_NoFile);
                return false;
            }

            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    var json = sr.ReadToEnd();
                    // A file whose content is the JSON literal null deserializes to null and
                    // returns false without a log entry. Malformed JSON throws instead, and the
                    // catch below logs it.
                    JsonObject jObject = JsonSerializer.Deserialize<JsonObject>(json);
                    if (jObject == null)
                    {
                        return false;
                    }

                    if (jObject.ContainsKey("Duration"))
                    {
                        TimeSpan duration;

                        // The node is turned back into text and parsed as a TimeSpan. For example,
                        // "00:10:00" gives ten minutes. An unparsable value is ignored silently,
                        // and the previous Duration stays.
                        if (TimeSpan.TryParse(jObject["Duration"].ToString(), out duration))
                        {
                            Duration = duration;
                        }
                    }

                    if (jObject.ContainsKey("ShowCursor"))
                    {
                        // Lowercasing makes "True", "TRUE" and a JSON boolean true all count. Any
                        // other value removes the cursor rather than leaving it unchanged.
                        if (jObject["ShowCursor"].ToString().ToLower() == "true")
                        {
                            // Passes one ninetieth of the duration. With a 600 s duration, the
                            // argument is about 6.67 s.
                            SetCursor(Duration.Divide(90));
                        }
                        else
                        {
                            RemoveCursor();
                        }
                    }

                    if (jObject.ContainsKey("ShowPenArea"))
                    {
                        ShowPenArea = jObject["ShowPenArea"].ToString().ToLower() == "true";
                        // The pen grid is collapsed rather than hidden, so it takes no layout
                        // space when the pen area is off.
                        gridPens.Visibility = ShowPenArea ? Visibility.Visible : Visibility.Collapsed;
                    }

                    if (jObject.ContainsKey("CursorColor"))
                    {
                        var colorString = jObject["CursorColor"].ToString();
                        //WPF Farben MÜSSEN in RGB (nicht in ARGB) angegeben werden, das Format ist aber ARGB
                        if (colorString.StartsWith("#"))
                        {
                            colorString = colorString.Substring(1);
                        }

                        // The alpha prefix turns "#112233" into "FF112233", which is the key
                        // looked up in colorNamesByArgb. If that key or its color name is not
                        // found, CursorColorIndex keeps its current value.
                        colorString = "FF" + colorString;
                        if (colorNamesByArgb.TryGetValue(colorString, out var colorName))
                        {
                            // Matches the color name exactly and case-sensitively, then stores the
                            // entry's position in CursorColors as the selected index.
                            var selection = CursorColors.FirstOrDefault(x => x.Name.Equals(colorName));
                            if (selection != null)
                            {
                                CursorColorIndex = CursorColors.IndexOf(selection);
                            }
                        }
                    }

                    if (jObject.ContainsKey("MultiScale"))
                    {
                        var wasScaleEnabled = IsScaleEnabled;
                        // Unlike the other flags, this value is not lowercased, so only the exact
                        // text "true" enables multi-scale.
                        IsScaleEnabled = jObject["MultiScale"].ToString() == "true";
                        // Pen axes are reset only when multi-scale goes from on to off. The first
                        // pen is passed true and the rest false. The reset acts on the pens that
                        // exist before RemoveAllPens runs further down.
                        if (wasScaleEnabled && !IsScaleEnabled && pens != null)
                        {
                            for (int i = 0; i < pens.Count; i++)
                            {
                                ResetPenAxis(pens[i], i == 0);
                            }
                        }
                    }

                    if (jObject.ContainsKey("ShowTooltipInfo"))
                    {
                        ShowTooltipInfo = jObject["ShowTooltipInfo"].ToString().ToLower() == "true";
                        // The change notification is raised explicitly here, so bindings on
                        // ShowTooltipInfo refresh after loading.
                        RaisePropertyChanged("ShowTooltipInfo");
                    }

                    if (jObject.ContainsKey("IsYAxisUnlocked"))
                    {
                        IsYAxisUnlocked = jObject["IsYAxisUnlocked"].ToString().ToLower() == "true";
                    }

                    // RemoveAllPens runs before the "Pens" key is checked, so a config without
                    // pens leaves the trend with none. A "Pens" value that is not an array has the
                    // same result.
                    RemoveAllPens();
                    if (jObject.ContainsKey("Pens"))
                    {
                        var ja = jObject["Pens"] as JsonArray;
                        if (ja != null)
                        {
                            using (var pe = ja.GetEnumerator())
                            {
                                JsonObject penObject = null;
                                while (pe.MoveNext())
                                {
                                    penObject = pe.Current as JsonObject;
                                    if (penObject != null)
                                    {
                                        // Each new pen takes the control's current
                                        // NumberOfDecimals as its starting value.
                                        var pena = new Pena(null)
                                        {
                                            NumberOfDecimals = NumberOfDecimals
                                        };
                                        // A pen entry without a Tag is skipped before AddPen, so
                                        // it never reaches the plot. Array items that are not
                                        // objects are skipped as well.
                                        if (!penObject.ContainsKey("Tag"))
                                        {
                                            continue;
                                        }

                                        pena.Tag = penObject["Tag"].ToString();

                                        if (penObject.ContainsKey("Description"))
                                        {
                                            pena.Description = penObject["Description"].ToString();
                                        }

                                        if (penObject.ContainsKey("LineStyle"))
                                        {
                                            // Numeric pen fields use TryParse, so an invalid value
                                            // keeps the Pena default instead of failing the load.
                                            if (int.TryParse(penObject["LineStyle"].ToString(), out int lineStyleIndex))
                                                pena.IndexLineStyle = lineStyleIndex;
                                        }

                                        if (penObject.ContainsKey("Thickness"))
                                        {
                                            if (double.TryParse(penObject["Thickness"].ToString(),
                                                    out double thicknessIndex))
                                                pena.Thickness = thicknessIndex;
                                        }

                                        if (penObject.ContainsKey("PenColor"))
                                        {
                                            var colorString = penObject["PenColor"].ToString();
                                            pena.PenColor = pena.ConvertStringToSolidColorBrush(colorString);
                                        }

                                        if (penObject.ContainsKey("IsInterpol"))
                                        {
                                            pena.IsInterpol = penObject["IsInterpol"].ToString().ToLower() == "true";
                                        }

                                        if (penObject.ContainsKey("Min"))
                                        {
                                            // Min and Max are parsed as integers, so a stored
                                            // "12.5" fails to parse and the default stays.
                                            if (int.TryParse(penObject["Min"].ToString(), out int minIndex))
                                                pena.Min = minIndex;
                                        }

                                        if (penObject.ContainsKey("Max"))
                                        {
                                            if (int.TryParse(penObject["Max"].ToString(), out int maxIndex))
                                                pena.Max = maxIndex;
                                        }

                                        if (penObject.ContainsKey("Marker"))
                                        {
                                            if (int.TryParse(penObject["Marker"].ToString(), out int markerTypeIndex))
                                                pena.IndexMarkerType = markerTypeIndex;
                                        }

                                        if (penObject.ContainsKey("SPC_Min"))
                                        {
                                            pena.SPC_Min = penObject["SPC_Min"].ToString().ToLower() == "true";
                                        }

                                        if (penObject.ContainsKey("SPC_Max"))
                                        {
                                            pena.SPC_Max = penObject["SPC_Max"].ToString().ToLower() == "true";
                                        }

                                        if (penObject.ContainsKey("SPC_Average"))
                                        {
                                            pena.SPC_Average = penObject["SPC_Average"].ToString().ToLower() == "true";
                                        }

                                        if (penObject.ContainsKey("SPC_StandardDeviation"))
                                        {
                                            pena.SPC_StandardDeviation =
                                                penObject["SPC_StandardDeviation"].ToString().ToLower() == "true";
                                        }

                                        if (penObject.ContainsKey("Spc_StandardDeviationSigmaIndex"))
                                        {
                                            // The sigma index is read as a plain integer and
                                            // stored without a range check.
                                            if (int.TryParse(penObject["Spc_StandardDeviationSigmaIndex"].ToString(),
                                                    out var sigmaIndex)) pena.Spc_StandardDeviationSigmaIndex = sigmaIndex;
                                        }

                                        if (penObject.ContainsKey("ShowLegend"))
                                        {
                                            pena.ShowInLegend = penObject["ShowLegend"].ToString().ToLower() == "true";
                                        }

                                        // The pen is added, its scale is updated, it is subscribed
                                        // to the engine and its SPC pens are initialized, in that
                                        // order. All properties above are set before this point,
                                        // so scaling and SPC setup see the loaded values.
                                        AddPen(pena);
                                        UpdateScaleAddedPen(pena);
                                        pena.Subscribe(engine, true);
                                        InitializeSpcPens(pena);

                                        // IsHide is applied only after the pen is subscribed and
                                        // its SPC pens exist, so hiding covers the fully set-up
                                        // pen.
                                        if (penObject.ContainsKey("IsHide"))
                                        {
                                            pena.IsHide = penObject["IsHide"].ToString().ToLower() == "true";
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // If this key is absent, the current play or pause state is kept.
                    if (jObject.ContainsKey("IsPaused"))
                    {
                        if (jObject["IsPaused"].ToString().ToLower() == "true")
                        {
                            Pause();
                        }
                        else
                        {
                            Play();
                        }
                    }

                    // Runs after the duration and pens are loaded, so the visible window matches
                    // the new settings.
                    ScrollTimeWindow();
                }
            }
            catch (Exception ex)
            {
                // The logged text embeds only the exception message, formatted into the localized
                // template. Settings applied before the failure stay in effect.
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Drawings,
                    String.Format(Internationalization.StringTable.Trend_LoadConfig_Exception, ex.Message));
                return false;
            }

            return true;
        }
    }
}
