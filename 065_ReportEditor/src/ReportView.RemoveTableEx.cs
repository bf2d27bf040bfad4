/*
 * Removes the selected table from the report in two passes that share only _selectedTable. The
 * first pass drops its entries from the document's table-id maps, and the second searches the rich
 * text blocks for its figure. The first pass runs whenever the maps and the selection exist, so
 * the id entries are gone even if no figure is found later. In top-level paragraphs the figure is
 * handed to RemoveTable, while inside lists it is taken out of a span directly and nearby empty
 * content is tidied.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Editors;
using ReportEditor.Objects;
using RichTextBox = System.Windows.Controls.RichTextBox;

namespace ReportEditor
{
	/// <summary>
	///     Interaction logic for ReportView.xaml
	/// </summary>
	public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable, IComponentConnector
	{

		public void RemoveTableEx()
		{
			if (reportDocument != null)
				if (reportDocument.TableDictionary != null)
					if (_selectedTable != null)
					{
						// Count is one past the largest key, so keys 0, 3 and 7 make the loop
						// probe 0 through 7. An empty map gives 0 and skips the loop, which also
						// keeps Max from running over no keys.
						var count = reportDocument.TableDictionary.Count == 0 ? 0 : reportDocument.TableDictionary.Keys.Max() + 1;
						// Keys are probed from 0 up to the highest key in use.
						for (var i = 0; i < count; i++)
							if (reportDocument.TableDictionary.ContainsKey(i) && reportDocument.TableDictionary[i] != null)
								if (_selectedTable._table == reportDocument.TableDictionary[i])
								{
									// Removing by key does not disturb the index loop, and every
									// key that holds the same table is removed, each together with
									// its visual entry.
									reportDocument.TableDictionary.Remove(i);
									reportDocument.TableIDToTableVisual.Remove(i);
								}
					}

			if (RTBReport != null)
				if (RTBReport.Document != null && _selectedTable != null)
				{
					foreach (Block block in RTBReport.Document.Blocks)
					{
						// p is the paragraph whose inlines are scanned: the block itself, or for a
						// List the first block of its first item. Any other block leaves p null
						// and is skipped.
						Paragraph p = null;
						if (block is List)
						{
							var l = block as List;
							if (l.ListItems != null)
							{
								if (l.ListItems.FirstListItem != null)
								{
									if (l.ListItems.FirstListItem.Blocks != null)
									{
										if (l.ListItems.FirstListItem.Blocks.FirstBlock != null)
											p = l.ListItems.FirstListItem.Blocks.FirstBlock as Paragraph;
									}
								}
							}
						}
						else
						{
							p = block as Paragraph;
						}
						if (p != null)
							foreach (Inline i in p.Inlines)
							{
								// Top-level paragraphs hand the matching figure to RemoveTable,
								// while list paragraphs are searched for the figure inside a Span.
								if (block is Paragraph)
								{
									if (_selectedTable._figure == i as Figure)
									{
										// The search ends only when RemoveTable returns
										// true.
										if (RemoveTable(p, i as Figure))
											return;
									}
								}
								else
								{
									Span s = i as Span;
									if (s != null && s.Inlines != null)
									{
										Inline inline = s.Inlines.FirstInline;
										while (inline != null)
										{
											if (inline is Figure)
											{
												if (_selectedTable._figure == inline as Figure)
												{
													// The figure is removed from its span, then the
													// first inline of a directly following Span is
													// removed too. The method returns at once, so the
													// scan does not go on over the changed content.
													s.Inlines.Remove(inline);

													if (s.NextInline is Span)
													{
														if ((s.NextInline as Span).Inlines != null)
														{
															if ((s.NextInline as Span).Inlines.FirstInline != null)
																(s.NextInline as Span).Inlines.Remove((s.NextInline as Span).Inlines.FirstInline);
														}
													}
													return;
												}
											}
											inline = inline.NextInline;

											// Once the span's last inline has been passed without
											// a match, the block after the current one is checked
											// for leftover empty content.
											if (inline == null)
											{
												if (block.NextBlock is List)
												{
													List l = block.NextBlock as List;
													if (l.ListItems != null)
													{
														if (l.ListItems.FirstListItem != null)
														{
															if (l.ListItems.FirstListItem.Blocks != null)
															{
																if (l.ListItems.FirstListItem.Blocks.FirstBlock is Paragraph)
																{
																	Paragraph pNext = l.ListItems.FirstListItem.Blocks.FirstBlock as Paragraph;

																	// Only a paragraph that holds exactly one Run with
																	// empty text qualifies.
																	if (pNext.Inlines.Count == 1)
																	{
																		if (pNext.Inlines.FirstInline is Run)
																		{
																			if ((pNext.Inlines.FirstInline as Run).Text == "")
																			{
																				Paragraph paragrap = new Paragraph();
																				l.ListItems.FirstListItem.Blocks.InsertBefore(l.ListItems.FirstListItem.Blocks.FirstBlock, paragrap);
																				l.ListItems.FirstListItem.Blocks.Remove(l.ListItems.FirstListItem.Blocks.FirstBlock);
																			}
																		}
																	}
																}
															}
														}
													}
												}

												// A following top-level paragraph with a single
												// empty Run has that Run removed, which leaves the
												// paragraph with no inlines.
												if (block.NextBlock is Paragraph)
												{
													Paragraph pNext = block.NextBlock as Paragraph;

													if (pNext.Inlines.Count == 1)
													{
														if (pNext.Inlines.FirstInline is Run)
														{
															if ((pNext.Inlines.FirstInline as Run).Text == "")
															{
																(block.NextBlock as Paragraph).Inlines.Remove((block.NextBlock as Paragraph).Inlines.FirstInline);
															}
														}
													}
												}
											}
										}
									}
								}
							}
					}
				}
		}
	}
}
