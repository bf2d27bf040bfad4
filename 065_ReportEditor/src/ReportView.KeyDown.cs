/*
 * Handles key presses in the report's rich text box: deleting charts, images and tables, splitting
 * and joining list blocks, making room below a table on Enter, and driving the autocomplete popup.
 * The first stage deals with the Delete key on selected charts. The second stage runs only for
 * editing keys and only outside undo/redo, and it uses the blockIndex that UpdateBlockIndex
 * computes for the caret. The last stage runs only when Constants.CanUseAutocomplete is set and
 * works from the tag start found near the caret. Before editing, several paths keep a snapshot in
 * documentCopy, and the ?? keeps an earlier snapshot if one is still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.DataVisualization.Charting;

using Kernel.Helpers;

using ReportEditor.Objects;

namespace ReportEditor
{
	public partial class ReportView : ScrollViewer, INotifyPropertyChanged
	{
		/// <summary>
		/// Any early return that leaves e.Handled false lets the rich text box apply its own
		/// default behaviour for the key.
		/// </summary>
		private void OnReportKeyDown(object sender, KeyEventArgs e)
		{
			// While a data grid is selected, every key is swallowed so the document behind it is
			// not edited.
			if (_selectedDataGrid != null)
			{
				e.Handled = true;
				return;
			}

			CheckDropContainer();

			if (e.Key == Key.Delete)
			{
				// A non-empty charts list means a chart selection exists; the list is rebuilt from
				// the current text selection before anything is removed.
				if (charts.Count > 0)
				{
					charts.Clear();
					charts = reportDocument.GetChart(rtbReport.Selection).Keys.ToList();
					// All removals are bracketed between BeginCompoundDo and EndCompoundDo.
					// e.Handled is set only when the selection yields at least one chart.
					undoManager.BeginCompoundDo();
					foreach (MyChart chart in charts)
					{
						ChartCursor cursor = new ChartCursor();
						cursor.Chart = chart;
						ItemForRemoveChart = reportDocument.Charts.FirstOrDefault(cursor.MatchesChartName);
						e.Handled = true;
						RemoveChart(ItemForRemoveChart);
					}
					undoManager.EndCompoundDo();
					ItemForRemoveChart = null;
				}
				else if (activeChart != null)
				{
					// With no charts, the active chart and other selections are cleared and the
					// document is snapshotted, but the key still falls through to default
					// deletion.
					isResizing = true;
					documentCopy = documentCopy ?? reportDocument.CopyFlowDocument();
					activeChart = null;
				}
				else
				{
					isResizing = true;
					documentCopy = documentCopy ?? reportDocument.CopyFlowDocument();
					_selectedChart = null;
					activeChart = null;
					_selectedTable = null;
				}
				firstKeyDown = true;
				reportDocument.IsDirty = true;
			}
			else if (e.Key == Key.Tab)
			{
				firstKeyDown = true;
				reportDocument.IsDirty = true;
			}

			Key key = e.Key;
			// Ctrl+Space is excluded here; the autocomplete stage below handles it. firstKeyDown
			// lets any key in once and is cleared on entry.
			if (key == Key.Delete || key == Key.Enter || key == Key.Back || key == Key.Tab || firstKeyDown
				|| (key == Key.Space && Keyboard.Modifiers != ModifierKeys.Control))
			{
				firstKeyDown = false;
				if (!undoManager.InUndoRedo)
				{
					UpdateBlockIndex();

					// A negative blockIndex with Enter is treated as the caret sitting in a table
					// row.
					if (e.Key == Key.Enter && blockIndex < 0)
					{
						if (rtbReport.CaretPosition.Parent == null || !(rtbReport.CaretPosition.Parent is TableRow)) return;

						TableRow row = (TableRow)rtbReport.CaretPosition.Parent;
						Table table = ((TableRowGroup)row.Parent).Parent as Table;
						TableRowGroup rowGroup = table.RowGroups.First();
						// Enter is swallowed unless the caret is in the last row of the table's
						// first row group.
						if (rowGroup.Rows.Count - 1 != rowGroup.Rows.IndexOf(rtbReport.CaretPosition.Parent as TableRow))
						{
							e.Handled = true;
							return;
						}

						reportDocument.IsDirty = true;
						contentChanged = true;
						documentCopy = documentCopy ?? reportDocument.CopyFlowDocument();

						// TextPointer has no public symbol offset, so the non-public Offset
						// property is read by reflection, and positions in the same document are
						// compared as integers.
						PropertyInfo offsetProperty = typeof(TextPointer).GetProperty("Offset", BindingFlags.Instance | BindingFlags.NonPublic);
						Figure figure = (Figure)table.Parent;
						int figureEnd = (int)offsetProperty.GetValue(figure.ElementEnd);
						int documentEnd = (int)offsetProperty.GetValue(new TextRange(rtbReport.Document.ContentStart, rtbReport.Document.ContentEnd).End);
						// lineCount starts at one per row and adds one for each extra '\n' inside
						// a cell. For 3 rows of single-line cells it stays 3.
						int lineCount = rowGroup.Rows.Count;
						foreach (TableRow tableRow in rowGroup.Rows)
						{
							foreach (TableCell cell in tableRow.Cells)
							{
								lineCount += new TextRange(cell.ContentStart, cell.ContentEnd).Text.Split('\n').Length - 1;
							}
						}

						// One line break is added if the figure starts right at the document
						// start, otherwise two.
						int emptyLines = (int)offsetProperty.GetValue(figure.ElementStart) == (int)offsetProperty.GetValue(rtbReport.Document.ContentStart) + 1 ? 1 : 2;
						// Room below the figure should be lineCount*2+5. With lineCount 3 and 3
						// symbols after the figure: (11 - 7) / 2 = 2 extra breaks.
						if (documentEnd - figureEnd < lineCount * 2 + 5)
							emptyLines += (lineCount * 2 + 5 - (documentEnd - figureEnd + 4)) / 2;

						string lineBreaks = "";
						for (int i = 0; i < emptyLines; i++)
							lineBreaks = lineBreaks + "\r\n";

						((Paragraph)figure.Parent).Inlines.InsertAfter(figure, new Run(lineBreaks));

						documentEnd = (int)offsetProperty.GetValue(new TextRange(rtbReport.Document.ContentStart, rtbReport.Document.ContentEnd).End);
						// The caret lands just below the table space if the document reaches far
						// enough, otherwise at the document end.
						if (figureEnd + lineCount * 2 + 7 < documentEnd)
							rtbReport.CaretPosition = new TextRange(rtbReport.Document.ContentStart, rtbReport.Document.ContentEnd).Start.GetPositionAtOffset(figureEnd + lineCount * 2 + 6);
						else
							rtbReport.CaretPosition = new TextRange(rtbReport.Document.ContentStart, rtbReport.Document.ContentEnd).End;
						e.Handled = true;
						return;
					}

					// Enter, Backspace and Space reset all highlighting to a white background,
					// except while a table is selected. isHighlighting is true only during that
					// reset.
					if (autoCompleteBox == null || !autoCompleteBox.IsDropDownOpen)
					{
						if (e.Key == Key.Enter || e.Key == Key.Back || e.Key == Key.Space)
						{
							isHighlighting = true;
							reportDocument.IsDirty = true;
							if (_selectedTable == null)
							{
								new TextRange(rtbReport.Document.ContentStart, rtbReport.Document.ContentEnd)
									.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.White));
							}
							isHighlighting = false;
							contentChanged = true;
							documentCopy = documentCopy ?? reportDocument.CopyFlowDocument();
						}
					}

					// With the popup open, Tab and Enter accept the suggestion through
					// RefreshAutoComplete(true) instead of editing.
					if (e.Key == Key.Tab)
					{
						if (autoCompleteBox != null && autoCompleteBox.IsDropDownOpen)
						{
							RefreshAutoComplete(true);
							e.Handled = true;
							return;
						}
					}
					else if (e.Key == Key.Enter)
					{
						if (blockIndex > -1)
						{
							if (autoCompleteBox != null && autoCompleteBox.IsDropDownOpen)
							{
								RefreshAutoComplete(true);
								e.Handled = true;
								return;
							}

							List currentList = rtbReport.Document.Blocks.ElementAt(blockIndex) as List;
							if (currentList != null)
							{
								TextMarkerStyle markerStyle = currentList.MarkerStyle;
								// The marker is cleared so the range text holds only the list's
								// own content.
								currentList.MarkerStyle = TextMarkerStyle.None;
								TextRange listRange = new TextRange(currentList.ContentStart, currentList.ContentEnd);
								// For an empty list the handler returns unhandled, so the default
								// Enter applies.
								if (listRange.Text.Trim() == "") return;
								currentList.MarkerStyle = markerStyle;

								List newList = new List(new ListItem(new Paragraph()));
								// At a line start the new empty list goes above the current block;
								// otherwise the text after the caret is moved into the new list,
								// which goes below.
								if (rtbReport.CaretPosition.IsAtLineStartPosition)
								{
									rtbReport.Document.Blocks.InsertBefore(rtbReport.Document.Blocks.ElementAt(blockIndex), newList);
								}
								else
								{
									if (rtbReport.CaretPosition.Paragraph != null)
									{
										TextRange paragraphRange = new TextRange(rtbReport.CaretPosition.Paragraph.ContentStart, rtbReport.CaretPosition.Paragraph.ContentEnd);
										TextRange tailRange = new TextRange(rtbReport.CaretPosition.GetInsertionPosition(LogicalDirection.Forward), rtbReport.CaretPosition.Paragraph.ContentEnd);
										// The split happens only when non-whitespace text follows
										// the caret. The head, trimmed at its start, replaces the
										// caret's list item, or the first item if the caret is not
										// in one.
										if (!string.IsNullOrEmpty(tailRange.Text.Trim()))
										{
											List blockList = rtbReport.Document.Blocks.ElementAt(blockIndex) as List;
											blockList.MarkerStyle = TextMarkerStyle.None;
											// The head is the paragraph text that comes before the
											// tail text.
											string headText = new TextRange(paragraphRange.Start, tailRange.Start).Text.TrimStart();
											string tailText = tailRange.Text;
											ListItem firstItem = rtbReport.CaretPosition.Paragraph.Parent as ListItem ?? blockList.ListItems.FirstListItem;
											new TextRange(firstItem.ContentStart, firstItem.ContentEnd).Text = headText;
											newList.ListItems.FirstListItem.ContentStart.InsertTextInRun(tailText);
											blockList.MarkerStyle = markerStyle;
										}
									}
									rtbReport.Document.Blocks.InsertAfter(rtbReport.Document.Blocks.ElementAt(blockIndex), newList);
								}

								// The new list copies the marker style, and numbering is redone
								// from the current block onward.
								newList.MarkerStyle = markerStyle;
								SetListStyle(newList);
								RenumberLists(blockIndex);
								rtbReport.CaretPosition = newList.ContentStart;
								ReleaseHandlers();
								e.Handled = true;
							}
						}
					}
					else if (e.Key == Key.Delete || e.Key == Key.Back)
					{
						try
						{
							// A selection holding exactly one image or one chart, with text of a
							// single space, removes just that object.
							if (!rtbReport.Selection.IsEmpty)
							{
								ChartBatch batch = new ChartBatch();
								List<Image> images = reportDocument.GetImage(rtbReport.Selection.Start, rtbReport.Selection.End, false).Keys.ToList();
								batch.Charts = reportDocument.GetChart(rtbReport.Selection).Keys.ToList();

								if (images.Count == 1 && rtbReport.Selection.Text == " " && batch.Charts.Count == 0)
								{
									RemoveImage();
								}
								else if (batch.Charts.Count == 1 && rtbReport.Selection.Text == " " && images.Count == 0)
								{
									RChart chartToRemove = reportDocument.Charts.FirstOrDefault(batch.MatchesFirstChartName);
									RemoveChart(chartToRemove);
								}
								else
								{
									TextPointer position = rtbReport.Selection.Start;
									Dictionary<Figure, Table> figureTables = new Dictionary<Figure, Table>();
									// Steps through every context position in the selection and
									// collects each Figure holding a Table in any paragraph it
									// touches. The dictionary keeps each figure once.
									while (position != null && rtbReport.Selection.Contains(position))
									{
										if (position.Paragraph != null)
										{
											foreach (Inline inline in position.Paragraph.Inlines)
											{
												if (!(inline is Figure)) continue;
												foreach (Block block in (inline as Figure).Blocks)
												{
													if (!(block is Table)) continue;
													Figure figure = inline as Figure;
													if (figure != null && !figureTables.ContainsKey(figure))
														figureTables.Add(figure, block as Table);
												}
											}
										}
										position = position.GetNextContextPosition(LogicalDirection.Forward);
									}

									// Each table is removed through RemoveTableEx, with
									// _selectedTable pointing at that table and its figure.
									foreach (KeyValuePair<Figure, Table> figureTable in figureTables)
									{
										_selectedTable = new RTable(figureTable.Value);
										_selectedTable._figure = figureTable.Key;
										RemoveTableEx();
									}

									// Failures while clearing the selected text are ignored; the
									// key is handled either way.
									try
									{
										rtbReport.Selection.Text = "";
									}
									catch (Exception)
									{
									}
									e.Handled = true;
									return;
								}
							}
							else if (blockIndex > -1)
							{
								Block currentBlock = rtbReport.Document.Blocks.ElementAt(blockIndex);
								if (e.Key == Key.Back && rtbReport.CaretPosition.IsAtLineStartPosition)
								{
									// Backspace at a line start merges a non-list block into the
									// list just before it. The first block, or a list following a
									// list, keeps default behaviour.
									if (blockIndex == 0) return;
									if (rtbReport.Document.Blocks.Count > 0)
									{
										Block previousBlock = rtbReport.Document.Blocks.ElementAt(blockIndex - 1);
										if (!(previousBlock is List)) return;
										if (currentBlock is List) return;

										List previousList = previousBlock as List;
										int listLength = previousList.ContentStart.GetOffsetToPosition(previousList.ContentEnd);
										rtbReport.CaretPosition = previousList.ContentStart.GetPositionAtOffset(listLength);
										TextRange currentRange = new TextRange(currentBlock.ContentStart, currentBlock.ContentEnd);
										// The block's text, trimmed at its start, is appended to
										// the end of the list's first item, and then the block is
										// removed.
										previousList.ListItems.FirstListItem.ContentEnd.InsertTextInRun(currentRange.Text.TrimStart());
										rtbReport.Document.Blocks.Remove(currentBlock);
										RenumberLists(blockIndex);
										e.Handled = true;
									}
								}
								else if (e.Key == Key.Back)
								{
									// A plain Backspace with the popup open only releases the
									// autocomplete handlers.
									if (rtbReport.Selection.IsEmpty && autoCompleteBox != null && autoCompleteBox.IsDropDownOpen)
										ReleaseHandlers();
								}
								else if (rtbReport.Document.Blocks.Count > blockIndex + 1 && rtbReport.Selection.IsEmpty)
								{
									TextRange beforeCaret = new TextRange(rtbReport.CaretPosition.Paragraph.ContentStart, rtbReport.CaretPosition);
									TextRange blockRange = new TextRange(currentBlock.ContentStart, currentBlock.ContentEnd);
									// Delete joins with the next block only when the text before
									// the caret equals the whole current block, meaning the caret
									// is at the block's end.
									if (beforeCaret.Text != blockRange.Text) return;

									Block nextBlock = rtbReport.Document.Blocks.ElementAt(blockIndex + 1);
									TextRange nextRange;
									TextMarkerStyle nextMarkerStyle = TextMarkerStyle.None;
									// A next list's marker is cleared so its range text holds only
									// content. It is restored if no merge takes place.
									if (nextBlock is List)
									{
										nextMarkerStyle = (nextBlock as List).MarkerStyle;
										(nextBlock as List).MarkerStyle = TextMarkerStyle.None;
										nextRange = new TextRange((nextBlock as List).ContentStart, (nextBlock as List).ContentEnd);
									}
									else
									{
										nextRange = new TextRange((nextBlock as Paragraph).ContentStart, (nextBlock as Paragraph).ContentEnd);
									}

									int blockLength = currentBlock.ContentStart.GetOffsetToPosition(currentBlock.ContentEnd);
									rtbReport.CaretPosition = currentBlock.ContentStart.GetPositionAtOffset(blockLength);
									// Only a current List absorbs the next block's trimmed text
									// into its first item. Otherwise the caret is moved to the
									// block end and default Delete runs.
									if (!(currentBlock is List))
									{
										if (nextBlock is List) (nextBlock as List).MarkerStyle = nextMarkerStyle;
										return;
									}

									(currentBlock as List).ListItems.FirstListItem.ContentEnd.InsertTextInRun(nextRange.Text.TrimStart());
									rtbReport.Document.Blocks.Remove(nextBlock);
									RenumberLists(blockIndex);
									e.Handled = true;
								}
							}
						}
						catch (Exception ex)
						{
							// Exceptions from the Delete/Backspace list and selection logic are
							// logged, not rethrown.
							Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
						}
					}
				}
			}

			if (!Constants.CanUseAutocomplete) return;

			try
			{
				TextPointer tagStart = null;
				// When Delete acts on a selection, the tag is searched from the selection start,
				// and only if the caret lies after it.
				if (rtbReport.Selection.Text != "" && e.Key == Key.Delete)
				{
					if (rtbReport.CaretPosition.CompareTo(rtbReport.Selection.Start) > 0)
						tagStart = FindTagPointer(rtbReport.Selection.Start);
				}
				else
				{
					tagStart = FindTagPointer(rtbReport.CaretPosition);
				}

				if (tagStart == null)
				{
					if (autoCompleteBox != null) autoCompleteBox.DropDownPopup.IsOpen = false;
					return;
				}

				bool popupOpen = autoCompleteBox != null && autoCompleteBox.DropDownPopup != null && autoCompleteBox.DropDownPopup.IsOpen;
				// While the popup is open, Enter keeps the earlier highlightText so the chosen
				// suggestion matches the typed tag.
				if (e.Key != Key.Enter || !popupOpen)
					highlightText = new TextRange(tagStart, rtbReport.Document.ContentEnd).Text;

				// Navigation, Backspace, Enter and Escape go to the open popup. Escape also
				// releases handlers, and focus returns to the text box.
				if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Back || e.Key == Key.Enter || e.Key == Key.Escape)
				{
					if (popupOpen)
					{
						autoCompleteBox.HandleKeyDown(e);
						if (e.Key == Key.Escape) ReleaseHandlers();
						rtbReport.Focus();
						return;
					}
				}

				// Past this point only Space, Tab, End, Home and Enter with a closed popup go on.
				if (e.Key != Key.Space)
				{
					if (e.Key == Key.Enter)
					{
						if (autoCompleteBox != null && (autoCompleteBox.DropDownPopup == null || autoCompleteBox.DropDownPopup.IsOpen)) return;
					}
					else if (e.Key != Key.Tab && e.Key != Key.End && e.Key != Key.Home)
					{
						return;
					}
				}

				// Ctrl+Space rebuilds the suggestions and opens the drop-down.
				if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.Space)
				{
					RefreshAutoComplete(false);
					if (autoCompleteBox != null)
					{
						autoCompleteBox.IsDropDownOpen = true;
						e.Handled = true;
					}
					return;
				}

				if (autoCompleteBox == null) return;

				// A LightBlue background on the run after the element next to the caret is reset
				// to white before the handlers are released.
				Inline nextElement = rtbReport.CaretPosition.GetAdjacentElement(LogicalDirection.Forward) as Inline;
				if (nextElement != null && nextElement.NextInline is Run)
				{
					TextRange nextRange = new TextRange(rtbReport.CaretPosition, nextElement.NextInline.ContentEnd);
					SolidColorBrush background = nextRange.GetPropertyValue(TextElement.BackgroundProperty) as SolidColorBrush;
					if (background != null && background.Color == Colors.LightBlue)
						nextRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.White));
				}
				ReleaseHandlers();
			}
			catch (Exception)
			{
			}
		}
	}
}
