/*
 * Turns the configured Series of this chart object into WPF Toolkit series that a chart control
 * can display. Each Serie is read in one of three ways: historical, where timestamps and values
 * come from the history client for one tag; live cartesian, where each data value gives Y points;
 * or pie, where each Serie gives one slice. Tag references are resolved through ViewerTagManager
 * while it runs and through TagManager otherwise. While resolving them the method rebuilds the
 * subscription and vector-index fields, so each call replaces that state. Any exception that
 * escapes the inner handlers ends the call with an empty list.
 */
#region

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors.Controls;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using WPFHelpers;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

#endregion

namespace Editors.PropertyObjects
{
	public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, System.ComponentModel.IDataErrorInfo, IScreenTagProperty
    {
        public List<DataPointSeries> GetSeries(int subType, int numberOfDecimals)
        {
			double adapterDoubleValue = 0.0;
            try
            {
				// ToLog is replaced on every call. It collects severity and message pairs, such as
				// a pie axis-length mismatch, for the caller to report, because those errors are
				// not written to RuntimeLogger here.
				ToLog = new List<object>();
                
                #region Initialization
                List<object> lXValues = new List<object>();
				List<object> yValues = new List<object>();

				// Subscribed tags are kept between calls. The to-subscribe set and the
				// vector-index maps are rebuilt from scratch each time, so only tags added during
				// this pass end up in m_dTagsToSubscribe.
				if (m_dSubscribedTags == null)
				{
					m_dSubscribedTags = new Dictionary<string, ITagProperty>();
				}
				m_dTagsToSubscribe = new Dictionary<string, ITagProperty>();
				m_dChartVectorIndexItems = new Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>>();
				m_lChartVectorIndexItemsAlreadyProcessed = new List<string>();

				// Create a Color Palette (to force Label and Point use the same Color)
				ResourceDictionaryCollection paletteCollection = new ResourceDictionaryCollection();

				List<DataPointSeries> listToReturn = new List<DataPointSeries>();
				DataPointSeries serieCart = null;

				ObservableCollection<KeyValuePair<DateTime, double>> dataSourceToShowHistorical = new ObservableCollection<KeyValuePair<DateTime, double>>();
				ObservableCollection<KeyValuePair<string, double>> dataSourceToShow = new ObservableCollection<KeyValuePair<string, double>>();
				// Only pie charts create this list, so every other chart type leaves it null. The
				// slices of all series accumulate here.
				ObservableCollection<ChartDataPoint> listPiePoints = null;
				if (ChartType.SelectedIndex == (int)Kernel.GraphicSource.GraphicTypes.Pie)
					listPiePoints = new ObservableCollection<ChartDataPoint>();

				ObservableCollection<KeyValuePair<double, double>> dataSourceToShowWattarn = new ObservableCollection<KeyValuePair<double, double>>();

				// Decided once for the whole call: when true, X values are converted with
				// ParseToDoubles and stored as numeric keys in dataSourceToShowWattarn instead of
				// string categories.
				bool isCategoryInt = IsCategoryInteger();

				// In historical mode the X values are history timestamps, so no shared category
				// list is built and the date range is resolved instead. In live mode the same
				// category collection is pushed into every Serie.
				Collection<ChartValue> commonCategory = this.m_historicalData.Value ? new Collection<ChartValue>() : this.UpdateCategories();
				DateTime start = this.m_historicalData.Value ? this.HistoricalDataDates.GetRealStartDate(this) : default(DateTime);
				DateTime end = this.m_historicalData.Value ? this.HistoricalDataDates.GetRealEndDate(this) : default(DateTime);
				// A range entered backwards is swapped so the history query always gets start <=
				// end; for example, 10:00 to 08:00 becomes 08:00 to 10:00.
				if (end < start)
				{
					DateTime temp = end;
					end = start;
					start = temp;
				}

				foreach (Serie oSerie in this.Series)
				{
					// This index is stored as the vector index in ChartVectorIndexItem entries. In
					// pie mode it is also the position of this Serie's slice in x, y and values.
					int intCurrentVectorIndex = this.Series.IndexOf(oSerie);

					if ((ChartType.SelectedIndex == (int)Kernel.GraphicSource.GraphicTypes.Pie) == false)
					{
                         
						// Only the cartesian branch clears Y per Serie. In pie mode neither
						// lXValues nor yValues is ever reset, so after the k-th Serie (0-based)
						// both hold k+1 entries, one per slice, which the pie code indexes by
						// intCurrentVectorIndex.
						yValues.Clear();

						// Counts the Y points produced so far for this Serie. An array tag can add
						// several, so this is the point position recorded with vector-index items,
						// not the index of the data value.
						int intVectorPos = 0;

						if (m_dChartVectorIndexItems == null)
						{
							m_dChartVectorIndexItems = new Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>>();
						}

						if (m_lChartVectorIndexItemsAlreadyProcessed == null)
						{
							m_lChartVectorIndexItemsAlreadyProcessed = new List<string>();
						}

						if (m_historicalData.Value)
						{
							lXValues = new List<object>();
						}
						else
						{
							// In live mode the Serie's categories are replaced by the shared
							// collection, and RegisterCategories turns them into this Serie's X
							// values.
							oSerie.CategoryValues.SetCollection(commonCategory);
							lXValues = RegisterCategories(oSerie);
						}

						double? numberForYAxis = null;
						foreach (ChartValue item in oSerie.DataValues)
						{
							if (m_historicalData.Value)
							{
								// Historical mode reads only the first data value: its header
								// names the single tag whose history is plotted, and the other
								// data values are ignored.
								if (oSerie.DataValues.Count > 0 && ReferenceEquals(item, oSerie.DataValues[0]))
								{
									String tagName = oSerie.DataValues[0].Header;
									if (string.IsNullOrEmpty(tagName) == false)
									{
										tagName = tagName.Trim();
										// A leading '@' marks a tag reference and is stripped, and
										// a leading '#' is a screen tag resolved through
										// GetScreenTag. A header with neither prefix is used as
										// the tag name as it stands.
										if (tagName.StartsWith("@"))
											tagName = tagName.Substring(1);
										else
											if (tagName.StartsWith("#"))
												tagName = this.GetScreenTag(tagName);

										HistoryItem[] items = null;

										// At runtime the tag's history is read directly. An empty
										// name, for example an unresolved screen tag, gives no
										// items instead of a query.
										if (ViewerTagManager.IsRunning)
										{
											items = string.IsNullOrEmpty(tagName) ? new HistoryItem[0] : HistoryClientHelper.getTagHistory(tagName, start, end);

										}
										else
										{
											// Outside the viewer the name can match several tags.
											// Dummy tags are dropped, and each remaining name is
											// cut to the part after its last '/', so
											// 'Area/Line1/Speed' is queried as 'Speed'.
											List<ITag> lItags = TagManager.GetAllITags(tagName);

											List<string> lTags = new List<string>();
											foreach (var itag in lItags)
											{
												if (!TagManager.IsDummyTag(itag))
												{
													var name = itag.Name.ValueString;
													if (name.Contains('/'))
													{
														name = name.Split('/').Last();
													}
													lTags.Add(name);
												}
											}

											items = HistoryClientHelper.getTagsHistory(lTags, start, end);
										}

										// Each history item adds one X timestamp and one Y value,
										// so the two lists stay the same length.
										if (items != null)
										{
											foreach (var historyItem in items)
											{
												lXValues.Add(historyItem.Timestamp);
												yValues.Add(historyItem.Value);
											}
										}
									}
								}
							}
							else
							{
								// In live mode, a '#' screen tag becomes '@name'. If it cannot be
								// resolved, the header becomes empty and falls to the constant
								// branch below.
								String sTagValue = item.Header.Trim();
								if (sTagValue.StartsWith("#"))
								{
									sTagValue = this.GetScreenTag(sTagValue);
									if (!String.IsNullOrEmpty(sTagValue))
										sTagValue = "@" + sTagValue;
								}

								if (sTagValue.StartsWith("@"))
								{
									// The dynamic vector size tag of this reference, when there is
									// one, is registered for subscription under the upper-cased
									// reference.
									var oTag = ViewerTagManager.IsRunning ? ViewerTagManager.GetDynamicVectorSize(sTagValue) : TagManager.GetDynamicVectorSize(sTagValue);
									if (oTag != null)
										this.AddTagToSubscribe(sTagValue.ToUpper(), oTag);

									Dictionary<TagKey, ITagProperty> dTags = new Dictionary<TagKey, ITagProperty>();

									// This case handles an index that is itself a tag, such as
									// '@ARR[@IDX]': a '[' is present and an '@' occurs after
									// position 1. The index tag's current value is substituted in
									// before the outer tag is looked up.
									if (sTagValue.Contains('[') && sTagValue.LastIndexOf('@') > 1)
									{
										try
										{
											var arrayTags = sTagValue.Split('.');
											if (arrayTags != null)
											{
												string sTags = string.Empty;
												var dInnerTagProperties = new Dictionary<string, ITagProperty>();
												foreach (var element in arrayTags)
												{
													if (element.Contains('@') && element.Contains('['))
													{
														// Takes the text between '[' and the last character,
														// so the element is expected to end with ']'. For
														// '@ARR[@IDX]', IndexOf('[') is 4 and Length is 10,
														// giving Substring(5, 4) = '@IDX'.
														string sInnerTag = element.Substring(element.IndexOf('[') + 1, element.Length - element.IndexOf('[') - 2);

														Dictionary<TagKey, ITagProperty> dInnerTags = ViewerTagManager.IsRunning ? ViewerTagManager.GetTagsPropertiesFromTagName(sInnerTag) : TagManager.GetTagsPropertiesFromTagName(sInnerTag);
														foreach (KeyValuePair<TagKey, ITagProperty> dTag in dInnerTags)
														{
															string sManagerKey = dTag.Key.Name;
															string sManagerValue = dTag.Value.ValueString;
															if (!dInnerTagProperties.ContainsKey(sManagerKey))
															{
																dInnerTagProperties.Add(sManagerKey, dTag.Value);
															}
														}
													}
													sTags += (string.IsNullOrEmpty(sTags) ? string.Empty : ".") + element;
												}

												// The expression is upper-cased before substitution,
												// so every replacement works on upper-case text.
												sTags = sTags.ToUpper();
												foreach (KeyValuePair<string, ITagProperty> dInnerTag in dInnerTagProperties)
												{
													// Replaces '@' plus the inner tag's key with that
													// tag's current value. With key IDX and value 3,
													// '@ARR[@IDX]' becomes '@ARR[3]'.
													sTags = sTags.Replace("@" + dInnerTag.Key, dInnerTag.Value.ValueString);

													// Each inner index tag is recorded with the Serie
													// index, the current point position and
													// COLUMN_VECTOR_INDEX_VALUES.
													// m_lChartVectorIndexItems is only created when
													// null, so entries are appended to what it already
													// holds.
													ChartVectorIndexItem oChartVectorIndexItem = new ChartVectorIndexItem(dInnerTag.Key, sTagValue, dInnerTag.Value, intCurrentVectorIndex, intVectorPos, COLUMN_VECTOR_INDEX_VALUES);

													if (m_lChartVectorIndexItems == null)
													{
														m_lChartVectorIndexItems = new List<ChartVectorIndexItem>();
													}

													m_lChartVectorIndexItems.Add(oChartVectorIndexItem);
												}

												dTags = ViewerTagManager.IsRunning ? ViewerTagManager.GetTagsPropertiesFromTagName(sTags) : TagManager.GetTagsPropertiesFromTagName(sTags);
											}
										}
										catch (Exception ex)
										{
											// A failure while splitting or resolving the
											// expression is logged and leaves dTags empty, so this
											// data value adds no points.
											RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.TagManager, ex);
										}
									}
									else
									{
										dTags = ViewerTagManager.IsRunning ? ViewerTagManager.GetTagsPropertiesFromTagName(sTagValue) : TagManager.GetTagsPropertiesFromTagName(sTagValue);
									}

									// Each tag property returned becomes one Y point, and an array
									// reference can return several. Null properties are skipped
									// and do not advance intVectorPos.
									foreach (KeyValuePair<TagKey, ITagProperty> plcTag in dTags)
									{
										if (plcTag.Value != null)
										{
											// The cast unboxes GetCellValue's result, so it must
											// be a boxed double; any other type throws and the
											// outer catch returns an empty list. The previous
											// point's value is passed in as numberForYAxis.
											numberForYAxis = (double)GetCellValue(intCurrentVectorIndex, intVectorPos, numberForYAxis, "@" + plcTag.Key.Name, plcTag.Value, COLUMN_VALUES_TYPE, numberOfDecimals);
											yValues.Add(numberForYAxis);
											intVectorPos++;
										}
									}
								}
								else
								{
									// A header that is not a tag reference is plotted as a
									// constant number.
									ParserHelper.TryToConvertStringToDouble(sTagValue, out adapterDoubleValue);
									numberForYAxis = adapterDoubleValue;
									yValues.Add(numberForYAxis);
									intVectorPos++;
								}
							}
						}
					}
					else
					{
						// In pie mode each Serie gives exactly one slice. Its value comes from the
						// first data value, or from the constant "0" when the Serie has none.
						double numberForYAxis = 0;
						ChartValue cSerieValue;
						if (oSerie.DataValues.Count > 0)
						{
							cSerieValue = oSerie.DataValues.First();
						}
						else
						{
							cSerieValue = new ChartValue("0");
						}
						// Only the first member that ExtractMembers finds in the header is used.
						List<object> tagNames = ExtractMembers(cSerieValue.Header);
						if (tagNames.Count > 0)
						{
							String header = tagNames[0].ToString();
							if (header.StartsWith("#"))
								header = "@" + this.GetScreenTag(header);
							// A bare name that is neither '@'-prefixed nor a number is treated as
							// a tag and given an '@'. double.TryParse also sets numberForYAxis
							// here: to the parsed number for a constant header, and to 0
							// otherwise.
							if (!header.StartsWith("@") && !double.TryParse(header, out numberForYAxis))
								header = "@" + header;//old variable format									

							cSerieValue = new ChartValue(header);
							tagNames.RemoveAt(0);
						}
						else
						{
							// With no members, the header becomes "0".
							cSerieValue = new ChartValue(numberForYAxis.ToString());
						}

						// One palette entry is added per Serie, in Serie order, so the final
						// PieSeries colours slice k with Serie k's colour.
						paletteCollection.Add(GenerateDataPointColor(oSerie.Color));

						if (cSerieValue.Header.StartsWith("@"))
						{
							if (m_dChartVectorIndexItems == null)
							{
								m_dChartVectorIndexItems = new Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>>();
							}

							if (m_lChartVectorIndexItemsAlreadyProcessed == null)
							{
								m_lChartVectorIndexItemsAlreadyProcessed = new List<string>();
							}

							// Nested indexes are resolved as in the cartesian branch, but recorded
							// at position 0 with COLUMN_VECTOR_INDEX_CATEGORY. When several tag
							// properties come back, the last one's value becomes the slice value.
							if (cSerieValue.Header.Contains('[') && cSerieValue.Header.LastIndexOf('@') > 1)
							{
								try
								{
									var arrayTags = cSerieValue.Header.Split('.');
									if (arrayTags != null)
									{
										string sTags = string.Empty;
										var dInnerTagProperties = new Dictionary<string, ITagProperty>();
										foreach (var element in arrayTags)
										{
											if (element.Contains('@') && element.Contains('['))
											{
												string sInnerTag = element.Substring(element.IndexOf('[') + 1, element.Length - element.IndexOf('[') - 2);

												Dictionary<TagKey, ITagProperty> dInnerTags = !ViewerTagManager.IsRunning ? TagManager.GetTagsPropertiesFromTagName(sInnerTag) : ViewerTagManager.GetTagsPropertiesFromTagName(sInnerTag);
												foreach (KeyValuePair<TagKey, ITagProperty> dTag in dInnerTags)
													if (!dInnerTagProperties.ContainsKey(dTag.Key.Name))
														dInnerTagProperties.Add(dTag.Key.Name, dTag.Value);
											}
											sTags += (string.IsNullOrEmpty(sTags) ? string.Empty : ".") + element;
										}

										sTags = sTags.ToUpper();
										foreach (KeyValuePair<string, ITagProperty> dInnerTag in dInnerTagProperties)
										{
											sTags = sTags.Replace("@" + dInnerTag.Key, dInnerTag.Value.ValueString);

											ChartVectorIndexItem oChartVectorIndexItem = new ChartVectorIndexItem(dInnerTag.Key, cSerieValue.Header, dInnerTag.Value, 0, intCurrentVectorIndex, COLUMN_VECTOR_INDEX_CATEGORY);

											if (m_lChartVectorIndexItems == null)
											{
												m_lChartVectorIndexItems = new List<ChartVectorIndexItem>();
											}

											m_lChartVectorIndexItems.Add(oChartVectorIndexItem);
										}

										foreach (KeyValuePair<TagKey, ITagProperty> plcTag in ViewerTagManager.IsRunning ? ViewerTagManager.GetTagsPropertiesFromTagName(sTags) : TagManager.GetTagsPropertiesFromTagName(sTags))
										{
											if (plcTag.Value != null)
											{
												double dValue = 0;
												object newValue = GetCellValue(0, intCurrentVectorIndex, numberForYAxis, "@" + plcTag.Key.Name, plcTag.Value, COLUMN_CATEGORY_TYPE, numberOfDecimals);
												if (newValue != null)
												{
													double.TryParse(newValue.ToString(), out dValue);
													numberForYAxis = dValue;
												}
											}
										}
									}
								}
								catch (Exception ex)
								{
									RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.TagManager, ex);
								}
							}
							else
							{
								string tagName = string.Empty, sProperty = string.Empty;
								// A plain reference is resolved for the screen. If that fails but
								// GetTagSize returns 0 or more, the reference is retried as its
								// element '[0]'.
								var oTagProperty = GetTagPropertyForScreen(cSerieValue.Header, out tagName, out sProperty);
								if (oTagProperty == null)
								{
									if ((ViewerTagManager.IsRunning ? ViewerTagManager.GetTagSize(cSerieValue.Header, 0) : TagManager.GetTagSize(cSerieValue.Header, 0)) >= 0)
									{
										oTagProperty = GetTagPropertyForScreen(cSerieValue.Header + "[0]", out tagName, out sProperty);
									}
								}

								if (oTagProperty != null)
								{
									double dValue = 0;
									// The cell value is turned back into a number through its
									// text, and text that does not parse gives 0.
									double.TryParse(GetCellValue(0, intCurrentVectorIndex, numberForYAxis, tagName, oTagProperty, COLUMN_CATEGORY_TYPE, numberOfDecimals).ToString(), out dValue);
									numberForYAxis = dValue;
								}
							}
						}
						else
						{
							// A constant header that does not parse keeps the numberForYAxis set
							// earlier.
							numberForYAxis = ParserHelper.TryToConvertStringToDouble(cSerieValue.Header, out double headerValue) ? headerValue : numberForYAxis;
						}

						// The slice label starts as the Serie name and is resolved further in the
						// pie code below.
						lXValues.Add(oSerie.NameSerie);
						yValues.Add(numberForYAxis);
					}

					// In pie mode these arrays cover every Serie processed so far, not just this
					// one.
					var x = isCategoryInt ? ParseToDoubles(lXValues) : lXValues.ToArray();
					// Outside historical mode, a Serie with no X or no Y values produces no
					// series. A historical Serie is still built even when history returned
					// nothing.
					if (!m_historicalData.Value && (x == null || x.Length <= 0))
						continue;
					var y = yValues.ToArray();
					if (!m_historicalData.Value && (y == null || y.Length <= 0))
						continue;

					string dataLabel = string.Empty;
					// One row per Y value, and each filled row holds an [X, Y] pair.
					var values = new object[y.Length][];
					if ((ChartType.SelectedIndex == (int)Kernel.GraphicSource.GraphicTypes.Pie) == false)
					{
						if (m_historicalData.Value)
						{
							// Each Serie gets a fresh collection because it becomes that series'
							// ItemsSource; reusing one would make all series share their points.
							dataSourceToShowHistorical = new ObservableCollection<KeyValuePair<DateTime, double>>();
						}
						else if (isCategoryInt)
						{
							dataSourceToShowWattarn = new ObservableCollection<KeyValuePair<double, double>>();
						}
						else
						{
							dataSourceToShow = new ObservableCollection<KeyValuePair<string, double>>();
						}

						// Points are paired by index up to the shorter of x and y. Y values
						// without an X are dropped, and null Y values are skipped.
						for (int intPointIndex = 0; intPointIndex < y.Length; intPointIndex++)
						{
							if (x != null && x.Length > intPointIndex)
							{
								values[intPointIndex] = new object[2];
								values[intPointIndex][0] = x[intPointIndex];
								values[intPointIndex][1] = y[intPointIndex];

								try
								{
									if (values[intPointIndex][1] != null)
									{
										if (m_historicalData.Value)
										{
											// Historical points need a DateTime key, and any other
											// key is left out without a message.
											if (values[intPointIndex][0] is DateTime timestamp)
											{
												KeyValuePair<DateTime, double> historicalPoint = new KeyValuePair<DateTime, double>(timestamp, Convert.ToDouble(values[intPointIndex][1]));

												dataSourceToShowHistorical.Add(historicalPoint);
											}
										}
										else if (isCategoryInt)
										{
											// The (double) cast unboxes, so x must hold boxed
											// doubles in the integer-category case.
											InsertNumericValue(dataSourceToShowWattarn, (double)values[intPointIndex][0], Convert.ToDouble(values[intPointIndex][1]));
										}
										else
										{
											string key = values[intPointIndex][0].ToString();
											double value = Convert.ToDouble(values[intPointIndex][1]);

											KeyValuePair<string, double> chartDataPoint = new KeyValuePair<string, double>(key, value);

											dataSourceToShow.Add(chartDataPoint);
										}
									}
								}
								catch (Exception ex)
								{
									// A conversion failure skips only this point; the message is
									// formatted with the int range and logged together with the
									// exception.
									string error = string.Format(StringTable.Chart_FloatToInt, int.MinValue, int.MaxValue);
									RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.TagManager, error, ex);
								}
							}
						}

						// The series title: '#name' resolves to '@' plus the screen tag, or to an
						// empty string when the screen tag cannot be resolved.
						if (oSerie.NameSerie.StartsWith("#"))
						{
							var sScreenTag = GetScreenTag(oSerie.NameSerie);
							dataLabel = (string.IsNullOrEmpty(sScreenTag) ? string.Empty : "@") + sScreenTag;
						}
						else
						{
							dataLabel = oSerie.NameSerie;
						}

						string legendHeader = dataLabel;
						if (legendHeader.StartsWith("@"))
						{
							// Nested-index titles are resolved like data values but recorded with
							// COLUMN_VECTOR_INDEX_LEGEND. The cell text of the last returned tag
							// property becomes the title.
							if (legendHeader.Contains('[') && legendHeader.LastIndexOf('@') > 1)
							{
								var arrayTags = legendHeader.Split('.');
								if (arrayTags != null)
								{
									string sTags = string.Empty;
									var dInnerTagProperties = new Dictionary<string, ITagProperty>();
									foreach (var element in arrayTags)
									{
										if (element.Contains('@') && element.Contains('['))
										{
											string sInnerTag = element.Substring(element.IndexOf('[') + 1, element.Length - element.IndexOf('[') - 2);

											ViewerTagManager.GetTagValues(sInnerTag, "").ToList();
											Dictionary<TagKey, ITagProperty> dInnerTags = !ViewerTagManager.IsRunning ? TagManager.GetTagsPropertiesFromTagName(sInnerTag) : ViewerTagManager.GetTagsPropertiesFromTagName(sInnerTag);
											foreach (KeyValuePair<TagKey, ITagProperty> dTag in dInnerTags)
												if (!dInnerTagProperties.ContainsKey(dTag.Key.Name))
													dInnerTagProperties.Add(dTag.Key.Name, dTag.Value);
										}

										sTags += (string.IsNullOrEmpty(sTags) ? string.Empty : ".") + element;
									}

									sTags = sTags.ToUpper();
									foreach (KeyValuePair<string, ITagProperty> dInnerTag in dInnerTagProperties)
									{
										sTags = sTags.Replace("@" + dInnerTag.Key, dInnerTag.Value.ValueString);

										ChartVectorIndexItem oChartVectorIndexItem = new ChartVectorIndexItem(dInnerTag.Key, legendHeader, dInnerTag.Value, 0, intCurrentVectorIndex, COLUMN_VECTOR_INDEX_LEGEND);

										if (m_lChartVectorIndexItems == null)
										{
											m_lChartVectorIndexItems = new List<ChartVectorIndexItem>();
										}

										m_lChartVectorIndexItems.Add(oChartVectorIndexItem);
									}

									foreach (KeyValuePair<TagKey, ITagProperty> plcTag in ViewerTagManager.IsRunning ? ViewerTagManager.GetTagsPropertiesFromTagName(sTags) : TagManager.GetTagsPropertiesFromTagName(sTags))
									{
										if (plcTag.Value != null)
										{
											dataLabel = GetCellValue(0, intCurrentVectorIndex, plcTag.Value.Value, "@" + plcTag.Key.Name, plcTag.Value, COLUMN_LEGEND_TYPE, numberOfDecimals).ToString();
										}
									}
								}
							}
							else
							{
								// dataLabel still starts with '@' here, so the parse fails and
								// dValue is 0, which is the current value GetCellValue receives.
								double dValue = 0;
								double.TryParse(dataLabel.ToString(), out dValue);

								if (m_dChartVectorIndexItems == null)
								{
									m_dChartVectorIndexItems = new Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>>();
								}

								if (m_lChartVectorIndexItemsAlreadyProcessed == null)
								{
									m_lChartVectorIndexItemsAlreadyProcessed = new List<string>();
								}

								// A reference that cannot be resolved for the screen leaves the
								// title as the raw '@' text.
								ITagProperty oITagProperty = GetTagPropertyForScreen(dataLabel, out string sTagName, out string sProperty);

								if (oITagProperty != null)
								{
									dataLabel = GetCellValue(0, intCurrentVectorIndex, dValue, sTagName, oITagProperty, COLUMN_LEGEND_TYPE, numberOfDecimals).ToString();
								}
							}
						}
					}
					else
					{
						// Equal lengths mean the slice for this Serie is at intCurrentVectorIndex
						// in both x and y.
						if (x.Length == y.Length)
						{
							values[intCurrentVectorIndex] = new object[2];
							values[intCurrentVectorIndex][0] = new object();
							values[intCurrentVectorIndex][1] = new object();

							String header = x[intCurrentVectorIndex].ToString();

							if (header.StartsWith("#"))
							{
								var sScreenTag = GetScreenTag(header);
								if (string.IsNullOrEmpty(sScreenTag))
								{
									// An unresolved screen tag is shown as "????".
									header = "????";
								}
								else
								{
									header = "@" + sScreenTag;
									if (m_dChartVectorIndexItems == null)
									{
										m_dChartVectorIndexItems = new Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>>();
									}

									if (m_lChartVectorIndexItemsAlreadyProcessed == null)
									{
										m_lChartVectorIndexItemsAlreadyProcessed = new List<string>();
									}

									ITagProperty oITagProperty = GetTagPropertyForScreen(header, out string tagName, out string sProperty);

									if (oITagProperty != null)
									{
										header = oITagProperty.ValueString;
										x[intCurrentVectorIndex] = GetCellValue(0, intCurrentVectorIndex, oITagProperty.Value, tagName, oITagProperty, COLUMN_LEGEND_TYPE, numberOfDecimals).ToString();
									}
								}

								// This overwrites x with header. For a resolved tag the label is
								// therefore the tag's ValueString, and the GetCellValue result set
								// just above is not kept; otherwise the label is '@' plus the
								// screen tag name.
								x[intCurrentVectorIndex] = header;
							}
							else if (header.StartsWith("@"))
							{
								// '@' slice labels are resolved as legend cells with
								// COLUMN_LEGEND_TYPE. For nested indexes, the last returned tag
								// property's text is used.
								if (header.Contains('[') && header.LastIndexOf('@') > 1)
								{
									var arrayTags = header.Split('.');
									if (arrayTags != null)
									{
										string sTags = string.Empty;
										var dInnerTagProperties = new Dictionary<string, ITagProperty>();
										foreach (var element in arrayTags)
										{
											if (element.Contains('@') && element.Contains('['))
											{
												string sInnerTag = element.Substring(element.IndexOf('[') + 1, element.Length - element.IndexOf('[') - 2);

												Dictionary<TagKey, ITagProperty> dInnerTags = !ViewerTagManager.IsRunning ? TagManager.GetTagsPropertiesFromTagName(sInnerTag) : ViewerTagManager.GetTagsPropertiesFromTagName(sInnerTag);
												foreach (KeyValuePair<TagKey, ITagProperty> dTag in dInnerTags)
													if (!dInnerTagProperties.ContainsKey(dTag.Key.Name))
														dInnerTagProperties.Add(dTag.Key.Name, dTag.Value);
											}

											sTags += (string.IsNullOrEmpty(sTags) ? string.Empty : ".") + element;
										}

										sTags = sTags.ToUpper();
										foreach (KeyValuePair<string, ITagProperty> dInnerTag in dInnerTagProperties)
										{
											sTags = sTags.Replace("@" + dInnerTag.Key, dInnerTag.Value.ValueString);

											ChartVectorIndexItem oChartVectorIndexItem = new ChartVectorIndexItem(dInnerTag.Key, header, dInnerTag.Value, 0, intCurrentVectorIndex, COLUMN_VECTOR_INDEX_LEGEND);

											if (m_lChartVectorIndexItems == null)
											{
												m_lChartVectorIndexItems = new List<ChartVectorIndexItem>();
											}

											m_lChartVectorIndexItems.Add(oChartVectorIndexItem);
										}

										foreach (KeyValuePair<TagKey, ITagProperty> plcTag in ViewerTagManager.IsRunning ? ViewerTagManager.GetTagsPropertiesFromTagName(sTags) : TagManager.GetTagsPropertiesFromTagName(sTags))
										{
											if (plcTag.Value != null)
											{
												x[intCurrentVectorIndex] = GetCellValue(0, intCurrentVectorIndex, plcTag.Value.Value, "@" + plcTag.Key.Name, plcTag.Value, COLUMN_LEGEND_TYPE, numberOfDecimals).ToString();
											}
										}
									}
								}
								else
								{
									double dValue = 0;
									double.TryParse(x[intCurrentVectorIndex].ToString(), out dValue);

									if (m_dChartVectorIndexItems == null)
									{
										m_dChartVectorIndexItems = new Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>>();
									}

									if (m_lChartVectorIndexItemsAlreadyProcessed == null)
									{
										m_lChartVectorIndexItemsAlreadyProcessed = new List<string>();
									}

									ITagProperty oITagProperty = GetTagPropertyForScreen(x[intCurrentVectorIndex].ToString(), out string sTagName, out string sProperty);

									if (oITagProperty != null)
									{
										x[intCurrentVectorIndex] = GetCellValue(0, intCurrentVectorIndex, dValue, sTagName, oITagProperty, COLUMN_LEGEND_TYPE, numberOfDecimals).ToString();
									}
								}
							}
							else if (LanguageHelper.IsLanguageEnabled)
							{
								// Plain names are translated when language support is enabled.
								x[intCurrentVectorIndex] = LanguageHelper.GetLanguageValue(x[intCurrentVectorIndex].ToString());
							}

							// The guards fall back to an empty label and a value of 0 when the
							// arrays are shorter than the index.
							values[intCurrentVectorIndex][0] = x.Length > intCurrentVectorIndex ? x[intCurrentVectorIndex].ToString() : "";
							values[intCurrentVectorIndex][1] = y.Length > intCurrentVectorIndex ? y[intCurrentVectorIndex] : 0;

							try
							{
								if (isCategoryInt)
								{
									InsertNumericValue(dataSourceToShowWattarn, (double)values[intCurrentVectorIndex][0], Convert.ToDouble(values[intCurrentVectorIndex][1]));
								}
								else
								{
									string keyPie = (string)values[intCurrentVectorIndex][0];
									double valuePie = Convert.ToDouble(values[intCurrentVectorIndex][1]);

									var chartDataPoint = new ChartDataPoint(keyPie, valuePie);

									listPiePoints.Add(chartDataPoint);
								}
							}
							catch (Exception ex)
							{
								string error = string.Format(StringTable.Chart_FloatToInt, int.MinValue, int.MaxValue);
								RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.TagManager, error, ex);
							}
						}
						else
						{
							// On a length mismatch, values is replaced by an "Invalid Tag" row, no
							// slice is added for this Serie, and the error goes to ToLog for the
							// caller.
							values = new object[1][];
							values[0] = new object[2];
							values[0][0] = "Invalid Tag";
							values[0][1] = 0;

							string error = String.Format(StringTable.Graphics_Chart_AxisLengthDoesntMatch, oSerie.NameSerie);
							this.ToLog.Add(new object[] { MessageSeverity.Error, error });
						}
					}

					// This is set on every iteration from subType alone, and only subType 1 turns
					// it on.
					this.m_bShowLine.Value = subType == 1;

					// ChartType and subType choose the series class. Bar gives horizontal bars for
					// subType 0 and columns otherwise. XY gives scatter for 0, a line without
					// markers for 1 and an area for any other value. An unknown type falls to
					// PieSeries. A PieSeries is created for every Serie, but only the one from the
					// last Serie is used, after the loop.
					switch (ChartType.SelectedIndex)
					{
						case (int)Kernel.GraphicSource.GraphicTypes.Area:
							if (ShowMarkers.Value)
							{
								serieCart = new AreaSeries();
							}
							else
							{
								serieCart = new Editors.Controls.AreaSeriesWithoutMarkers();
							}
							break;
						case (int)Kernel.GraphicSource.GraphicTypes.Bar:
							if (subType == 0)
							{
								serieCart = new BarSeries();
							}
							else
							{
								serieCart = new ColumnSeries();
							}
							break;
						case (int)Kernel.GraphicSource.GraphicTypes.Column:
							serieCart = new ColumnSeries();
							break;
						case (int)Kernel.GraphicSource.GraphicTypes.XY:
							if (subType == 0)
							{
								serieCart = new ScatterSeries();
							}
							else if (subType == 1)
							{
								serieCart = new Editors.Controls.LineSeriesWithoutMarker();
							}
							else
							{
								serieCart = new AreaSeries();
							}
							break;
						case (int)Kernel.GraphicSource.GraphicTypes.Pie:
							serieCart = new PieSeries();
							break;
						case (int)Kernel.GraphicSource.GraphicTypes.Line:
							if (ShowMarkers.Value)
							{
								serieCart = new LineSeries();
							}
							else
							{
								serieCart = new Editors.Controls.LineSeriesWithoutMarker();
							}
							break;
						default:
							serieCart = new PieSeries();
							break;
					}

					// Pie series are not added here; the last one is set up once after the loop.
					if (serieCart is PieSeries == false)
					{
                        if (HistoricalData.Value)
						{
							serieCart.ItemsSource = dataSourceToShowHistorical;
						}
						else if (isCategoryInt)
						{
							serieCart.ItemsSource = dataSourceToShowWattarn;
						}
						else
						{
							serieCart.ItemsSource = dataSourceToShow;
						}

						// "Key" and "Value" are the property names of the KeyValuePair items in
						// all three cartesian sources.
						serieCart.DependentValuePath = "Value";
						serieCart.IndependentValuePath = "Key";
						
						if (ShowMarkers.Value)
						{
							// With markers, the style comes from GetDataPointStyleWithMarker,
							// whose third argument is true only for live string categories.
							serieCart.DataPointStyle = GetDataPointStyleWithMarker(serieCart, oSerie.Color, HistoricalData.Value == false && isCategoryInt == false, numberOfDecimals);
						}
						else
						{
							// Without markers, only the point background is set to the Serie
							// colour. A Serie without a colour keeps the series' default style.
							if (oSerie.Color != null)
							{
								var areStyle = new Style();
								areStyle.Setters.Add(new Setter(Control.BackgroundProperty, oSerie.Color));
								serieCart.DataPointStyle = areStyle;
							}
						}

                        // The title is the resolved legend text, or an empty string for an
                        // unresolved screen tag.
                        serieCart.Title = dataLabel;

						listToReturn.Add(serieCart);
					}
				}

				// serieCart is the series built for the last Serie. For a pie chart, listToReturn
				// is replaced by that single PieSeries, whose ItemsSource holds the slices of all
				// series.
				if (serieCart is PieSeries)
				{
					serieCart.ItemsSource = listPiePoints;
					serieCart.DependentValuePath = "Value";
					serieCart.IndependentValuePath = "Key";

					// The palette is only set when at least one Serie went through the pie branch.
					if (paletteCollection.Count > 0)
					{
						(serieCart as PieSeries).Palette = paletteCollection;
					}
					listToReturn = new List<DataPointSeries>() { serieCart };
				}
                
                #endregion

                return listToReturn;
            }
			catch
			{
                // Any exception not handled inside, such as an unboxing failure, gives an empty
                // list and nothing is logged.
                return new List<DataPointSeries>();
            }
		}
	}
}
