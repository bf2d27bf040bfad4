/*
 * Collects named images and charts from a RichTextBox document, collects tables held in figures,
 * and turns a report chart's configuration into chart series. GetImage walks the document's
 * paragraphs and passes each one to GetInnerImages. GetInnerImages fills one shared dictionary,
 * keyed by Image, with the position of each image's container, and recurses into paragraphs inside
 * figures and figure tables. A name prefix, "Chart" or "Image", decides which kind of image is
 * kept. GetRChartSeries builds pie, area, bar, column, scatter or line series from each Serie's
 * category and data values, and GetTables gathers tables found in figures along the paragraph
 * chain.
 */
using ConfigSuite.Internationalization;
using Editors.PropertyObjects;
using ReportEditor.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;

namespace ReportEditor.Utils
{
    public abstract partial class ReportUtil
    {
        /// <summary>
        /// Returns the images whose name starts with "Chart" when isChart is true, or with "Image"
        /// otherwise, each mapped to the TextPointer at the start of its inline container. Returns
        /// null only when the document gives no start or end pointer; when nothing matches, the
        /// dictionary is returned empty.
        /// </summary>
        public static Dictionary<Image, TextPointer> GetImage(ref RichTextBox rtb, bool isChart = false)
        {
            TextPointer startPointer = rtb.Document.ContentStart;
            TextPointer endPointer = rtb.Document.ContentEnd;
            Dictionary<Image, TextPointer> oImageList = new Dictionary<Image, TextPointer>();

            if (startPointer == null || endPointer == null)
            {
                return null;
            }
        
			// The first pass follows NextBlock from the paragraph that holds the document start.
			// It stops at the first block that is not a Paragraph, such as a Table or List, and
			// does nothing at all when the start pointer lies in no paragraph.
			Paragraph p = startPointer.Paragraph;

            for(; p != null; p = p.NextBlock as Paragraph)
            {
                // GetInnerImages adds matches into oImageList itself and returns that same
                // dictionary. The ContainsKey test keeps one entry per Image, since Add throws on
                // a duplicate key.
                foreach(var pair in ReportUtil.GetInnerImages(p, ref rtb, isChart, oImageList))
				{
                    if (!oImageList.ContainsKey(pair.Key))
                    {
                        Image image = pair.Key;
                        if (isChart && image.Name.StartsWith("Chart"))
                        {
                            oImageList.Add(pair.Key, pair.Value);
                        }
                        else if (!isChart && image.Name.StartsWith("Image"))
                        {
                            oImageList.Add(pair.Key, pair.Value);
                        }
                    }
                }
            }

            // The second pass visits every top-level block, so paragraphs that come after a Table
            // or other non-paragraph block are also searched. Blocks that are not Paragraphs are
            // skipped.
            foreach(Block block in rtb.Document.Blocks)
            {
				p = block as Paragraph;
				if (p != null)
				{
					foreach (var pair in ReportUtil.GetInnerImages(p, ref rtb, isChart, oImageList))
					{
						if (!oImageList.ContainsKey(pair.Key))
						{
							Image image = pair.Key;
							if (isChart && image.Name.StartsWith("Chart"))
							{
								oImageList.Add(pair.Key, pair.Value);
							}
							else if (!isChart && image.Name.StartsWith("Image"))
							{
								oImageList.Add(pair.Key, pair.Value);
							}
						}
					}
					p = p.NextBlock as Paragraph;
				}
			}

			return oImageList;
        }

        /// <summary>
        /// Gets the images within the selected FlowDocument
        /// </summary>
        /// <param name="rtb">The RichTextBox whose document is searched for images</param>
        /// <returns>A List of Images of the selected FlowDocument</returns>
        public static Dictionary<Image, TextPointer> GetInnerImages(Paragraph paragraph, ref RichTextBox rtb, bool isChart, Dictionary<Image, TextPointer> oImageList)
        {
            int beginInlineContentStart = 0;
            TextPointer startPointer = rtb.Document.ContentStart;
            TextPointer endPointer = rtb.Document.ContentEnd;

            try
            {
                // CompareTo is negative only when the paragraph's content starts before the end of
                // the current selection. Pointers from another document make it throw; any
                // exception is logged and the dictionary is returned unchanged.
                beginInlineContentStart = paragraph.ContentStart.CompareTo(rtb.Selection.End);
            }
            catch (Exception ex)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, ex);
                return oImageList;
            }

            // The comparison is made once, for the first paragraph. When it is negative, the loop
            // goes on through every following sibling paragraph until NextBlock is not a
            // Paragraph. When it is zero or positive, nothing is searched.
            for(; paragraph != null && beginInlineContentStart < 0; paragraph = paragraph.NextBlock as Paragraph)
			{
				foreach(Inline inLine in paragraph.Inlines)
				{
					// Images held directly in an InlineUIContainer at paragraph level are taken
					// here. The stored position is the container's ContentStart, not the image
					// itself.
					if (inLine is InlineUIContainer && ((InlineUIContainer)inLine).Child is Image)
					{
						// The container must lie between the document's start and end, and an
						// Image already in the dictionary is not added a second time.
						if (startPointer.CompareTo(((InlineUIContainer)inLine).ContentStart) <= 0 &&
							endPointer.CompareTo(((InlineUIContainer)inLine).ContentEnd) >= 0 &&
							!oImageList.ContainsKey(((InlineUIContainer)inLine).Child as Image))
						{
							Image image = ((InlineUIContainer)inLine).Child as Image;
							// An image whose name fits neither the requested prefix is passed
							// over. For example, an image named "Chart1" is ignored when isChart
							// is false, and one named "Logo" is never added.
							if (isChart && image.Name.StartsWith("Chart"))
							{
								oImageList.Add(((InlineUIContainer)inLine).Child as Image, inLine.ContentStart);
							}
							else if (!isChart && image.Name.StartsWith("Image"))
							{
								oImageList.Add(((InlineUIContainer)inLine).Child as Image, inLine.ContentStart);
							}
						}
					}
					else if(inLine is Span)
					{
						// Only the span's direct children are walked, so an image nested inside a
						// further span within this span is not reached.
						for (Inline span = ((Span)inLine).Inlines.FirstInline; span != null; span = span.NextInline)
						{
							if (span is InlineUIContainer && ((InlineUIContainer)span).Child is Image)
							{
								if (startPointer.CompareTo(((InlineUIContainer)span).ContentStart) <= 0 &&
									endPointer.CompareTo(((InlineUIContainer)span).ContentEnd) >= 0 &&
									!oImageList.ContainsKey(((InlineUIContainer)span).Child as Image))
								{
                                    Image image = ((InlineUIContainer)span).Child as Image;
                                    if (isChart && image.Name.StartsWith("Chart"))
                                    {
                                        oImageList.Add(((InlineUIContainer)span).Child as Image, span.ContentStart);
                                    }
                                    else if (!isChart && image.Name.StartsWith("Image"))
                                    {
                                        oImageList.Add(((InlineUIContainer)span).Child as Image, span.ContentStart);
                                    }
                                }
							}
                            else if(span is Figure)
                            {
                                bool done = false;
                                // The whole figure is walked once. An exception is logged and ends
                                // the walk. Images already in the dictionary are skipped by the
                                // ContainsKey test.
                                while (!done)
                                {
                                    try
                                    {
                                        // Tables are searched row group by row group, row by row
                                        // and cell by cell. Each Paragraph in a cell, and each
                                        // Paragraph directly in the figure, goes to a recursive
                                        // call that fills the same dictionary, so its return value
                                        // can be ignored. Other block kinds are not searched.
                                        foreach (Block block in ((Figure)span).Blocks)
                                        {
                                            Table table = block as Table;
                                            if (table != null)
                                            {
                                                foreach (TableRowGroup rowGrp in table.RowGroups)
                                                {
                                                    foreach (TableRow row in rowGrp.Rows)
                                                    {
                                                        foreach (TableCell cell in row.Cells)
                                                        {
                                                            foreach (Block cellblock in cell.Blocks)
                                                            {
                                                                if (cellblock is Paragraph)
                                                                {
                                                                    // The recursive call applies its own selection test
                                                                    // to the cell paragraph and then follows that
                                                                    // paragraph's sibling paragraphs inside the cell.
                                                                    GetInnerImages((Paragraph)cellblock, ref rtb, isChart, oImageList);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (block is Paragraph)
                                            {
                                                GetInnerImages((Paragraph)block, ref rtb, isChart, oImageList);
                                            }
                                        }
                                        done = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, ex);
                                        done = true;
                                    }
                                }
                            }
						}
					}
                    else if (inLine is Figure)
                    {
                        bool done = false;
                        // As with figures inside spans, an exception is logged and ends the
                        // walk.
                        while (!done)
                        {
                            try
                            {
                                // Same table and paragraph walk as for a figure inside a span,
                                // here for a figure placed directly in the paragraph.
                                foreach (Block block in ((Figure)inLine).Blocks)
                                {
                                    Table table = block as Table;
                                    if (table != null)
                                    {
                                        foreach (TableRowGroup rowGrp in table.RowGroups)
                                        {
                                            foreach (TableRow row in rowGrp.Rows)
                                            {
                                                foreach (TableCell cell in row.Cells)
                                                {
                                                    foreach (Block cellblock in cell.Blocks)
                                                    {
                                                        if (cellblock is Paragraph)
                                                        {
                                                            GetInnerImages((Paragraph)cellblock, ref rtb, isChart, oImageList);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (block is Paragraph)
                                    {
                                        GetInnerImages((Paragraph)block, ref rtb, isChart, oImageList);
                                    }
                                }
                                done = true;
                            }
                            catch (Exception ex)
                            {
                                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, ex);
                                done = true;
                            }
                        }
                    }
                }
			}
			return oImageList;
        }

        /// <summary>
        /// ChartType.SelectedIndex picks the kind of chart. Index 1 gives a single pie series with
        /// one slice per Serie; any other index gives one series per Serie. The list is sized to
        /// the number of Series, and any exception ends the build silently, returning the series
        /// added before it.
        /// </summary>
        public static List<DataPointSeries> GetRChartSeries(RChart rChart)
        {
            List<DataPointSeries> lSeries = new List<DataPointSeries>(rChart.Config.Series.Count);

            try
            {
                List<KeyValuePair<object, object>> data = new List<KeyValuePair<object, object>>();
                DataPointSeries serie = null;

                //Pie chart
                if (rChart.Config.ChartType.SelectedIndex == 1)
                {
                    serie = new PieSeries();
                    System.Windows.Controls.DataVisualization.ResourceDictionaryCollection resources = new System.Windows.Controls.DataVisualization.ResourceDictionaryCollection();
                    foreach (Serie s in rChart.Config.Series)
                    {
                        // Each Serie adds one palette color in the same order as its slice, so the
                        // colors follow the slices in Serie order.
                        resources.Add(PropChartConfig.GenerateDataPointColor(s.Color));
                        double value = 0;
                        if (s.DataValues.Count > 0)
                        {
                            List<object> exmValues = new List<object>();
                            exmValues = PropChartConfig.ExtractMembers(s.DataValues.First().Header, true);
                            // Only the first member of the first data value sizes the slice. A
                            // Serie with no data values, no members, or a non-numeric member, gives 0.
                            if (exmValues.Count > 0)
                            {
                                double.TryParse(exmValues.First().ToString(), out value);
                            }
                        }
                        data.Add(new KeyValuePair<object, object>(s.NameSerie, value));
                    }
                    // With no Series the palette stays empty, so the pie's default palette is
                    // kept.
                    if (resources.Count > 0)
                    {
                        ((PieSeries)serie).Palette = resources;
                    }
                    serie.Title = rChart.Name;
                    serie.ItemsSource = data;
                    // "Value" and "Key" name the KeyValuePair properties. The number becomes the
                    // dependent value, and the Serie name or category header becomes the
                    // independent one.
                    serie.DependentValuePath = "Value";
                    serie.IndependentValuePath = "Key";
                    lSeries.Add(serie);
                }
                else
                {
                    foreach (Serie s in rChart.Config.Series)
                    {
                        // Indexes 0, 2, 3, 4 and 5 map to column, area, bar, scatter and line.
                        // Area and line use the marker-free controls when ShowMarkers is false.
                        // Any other index creates no new object, so serie keeps its earlier value;
                        // for the first Serie it stays null, and the next member access throws
                        // into the empty catch.
                        switch (rChart.Config.ChartType.SelectedIndex)
                        {
                            case 2:     //Area chart
                                if (rChart.Config.ShowMarkers.Value)
                                {
                                    serie = new AreaSeries();
                                }
                                else
                                {
                                    serie = new Editors.Controls.AreaSeriesWithoutMarkers();
                                }
                                break;
                            case 3:      //Bar chart
                                serie = new BarSeries();
                                break;
                            case 0:     //Column chart
                                serie = new ColumnSeries();
                                break;
                            case 4: //Scatter chart
                                serie = new ScatterSeries();
                                break;
                            case 5:     //Line chart
                                if (rChart.Config.ShowMarkers.Value)
                                {
                                    serie = new LineSeries();
                                }
                                else
                                {
                                    serie = new Editors.Controls.LineSeriesWithoutMarker();
                                }
                                break;
                            default:
                                break;
                        }
                        // Each series gets a fresh list, because the previous series' ItemsSource
                        // still refers to the old one.
                        data = new List<KeyValuePair<object, object>>();

                        //Color
                        if (s.Color != null)
                        {
                            // A style that sets DataPoint.BackgroundProperty colors every data
                            // point of this series. A null Color leaves the default style.
                            var seriesStyle = new Style();
                            seriesStyle.Setters.Add(new Setter(DataPoint.BackgroundProperty, s.Color));
                            serie.DataPointStyle = seriesStyle;
                        }

                        // Each category takes one member of the current data value. When that
                        // value's members run out, first turns true and the next category pulls
                        // the next data value. For categories A, B, C and data values with members
                        // [3, x] and [7], A gets 3, B gets x, which fails to parse and ends as 0,
                        // and C gets 7.
                        var catColum = s.CategoryValues.GetEnumerator();
                        var datColum = s.DataValues.GetEnumerator();
                        List<object> exmValues = new List<object>();
                        bool first = true;
                        while (catColum.MoveNext())
                        {
                            double valueMember = 0;
                            // When the data values are used up, exmValues stays empty and the
                            // category gets 0. A data value that yields no members also gives 0 to
                            // one category, and the next category moves on to the following data
                            // value.
                            if (first && datColum.MoveNext())
                            {
                                exmValues = PropChartConfig.ExtractMembers(datColum.Current.Header, true);
                            }


                            ChartValue dataPoint;
                            if (exmValues.Count > 0)
                            {
                                first = false;
                                string sDataPoint = exmValues[0].ToString();
                                if (!double.TryParse(sDataPoint, out valueMember))
                                {
                                    // A member that does not parse as a double gets an "@" prefix
                                    // before the ChartValue is built from it.
                                    sDataPoint = "@" + sDataPoint;
                                }
                                dataPoint = new ChartValue(sDataPoint);
                                // Removing the used member lets the next category take the
                                // following member of the same data value.
                                exmValues.RemoveAt(0);
                            }
                            else
                            {
                                dataPoint = new ChartValue(valueMember.ToString());
                            }

                            if (exmValues.Count == 0)
                            {
                                first = true;
                            }

                            
                            // The plotted number is parsed back from the ChartValue's Header. When
                            // that fails, TryParse leaves valueMember at 0. Parsing uses the
                            // current culture.
                            double.TryParse(dataPoint.Header, out valueMember);
                            data.Add(new KeyValuePair<object, object>(catColum.Current.Header, valueMember));
                        }
                        // Each series is titled with its Serie's name, unlike the pie, which takes
                        // the chart's name.
                        serie.Title = s.NameSerie;
                        serie.ItemsSource = data;
                        serie.DependentValuePath = "Value";
                        serie.IndependentValuePath = "Key";
                        lSeries.Add(serie);
                    }
                }
            }
            catch
            { }

            return lSeries;
        }

        /// <summary>
        /// Gets the tables within the selected FlowDocument
        /// </summary>
        /// <param name="fDoc">The FlowDocument to search for tables</param>
        /// <returns>A List of Tables of the selected FlowDocument</returns>
        public static List<Table> GetTables(FlowDocument fDoc)
        {
            List<Table> tList = new List<Table>();
            TextPointer startPointer = fDoc.ContentStart;
            TextPointer endPointer = fDoc.ContentEnd;

            // Returns null only if the document gives no start or end pointer; otherwise a list is
            // returned, possibly empty.
            if (startPointer == null || endPointer == null)
            {
                return null;
            }

            // When ContentStart lies in no paragraph, the first block is used if it is a
            // Paragraph. If that block is a Table or another kind, p is null and an empty list is
            // returned.
            Paragraph p = startPointer.Paragraph ?? fDoc.Blocks.FirstBlock as Paragraph;

            // The walk follows NextBlock while it yields paragraphs that start before the document
            // end, so it stops at the first non-paragraph block.
            while (p != null && p.ContentStart.CompareTo(endPointer) < 0)
            {
                // Tables are collected only when they are direct blocks of a figure that is either
                // an inline of the paragraph or a direct child of a span. Tables inside cells or
                // deeper spans are not collected. The list keeps document order.
                foreach (Inline i in p.Inlines)
                {
                    //Figures
                    if (i is Figure)
                    {
                        foreach (Block block in ((Figure)i).Blocks)
                        {
                            Table table = block as Table;
                            if (table != null)
                            {
                                tList.Add(table);
                            }
                        }
                    }
                    //Spans
                    else if (i is Span)
                    {
                        for (Inline span = ((Span)i).Inlines.FirstInline; span != null; span = span.NextInline)
                        {
                            if (span is Figure)
                            {
                                foreach (Block block in ((Figure)span).Blocks)
                                {
                                    Table table = block as Table;
                                    if (table != null)
                                    {
                                        tList.Add(table);
                                    }
                                }
                            }
                        }
                    }
                }
                p = p.NextBlock as Paragraph;
            }
            return tList;
        }

        /// <summary>
        /// Formats the localized invalid-path message with path, whose text comes from its
        /// ToString. The result is written to the runtime log as a warning from the Main source.
        /// </summary>
        private static void LogInvalidSavePath(object path)
        {
            string message = string.Format(StringTable.SVReport_SaveFile_InvalidPath, path);
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.warning, Kernel.Messages.RuntimeSource.Main, message);
        }
    }
}
