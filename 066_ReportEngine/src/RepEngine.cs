/*
 * Runs report documents as an engine: it loads each ReportDocument, keys it by its upper-cased
 * compiled group name, and subscribes a change event on the tag named by its trigger. When that
 * tag changes, OnEvent checks the document's Enabled flag and starts GenerateReport, which
 * rebuilds the report on a scheduler and sends it to a file or printer. The documents and events
 * dictionaries are shared by loading, subscribing and Stopping, which unsubscribes each document
 * through events before clearing both. Helpers convert HTML to a Word package with fixed page
 * setup, render flow documents to XPS, swap table placeholders in HTML for tables, and read tag
 * vectors into arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using ConfigSuite.Internationalization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Itenso.Rtf;
using Itenso.Rtf.Support;
using Itenso.Rtf.Converter.Image;
using Itenso.Rtf.Converter.Html;
using NotesFor.HtmlToOpenXml;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using ReportEditor;
using ReportEditor.Util;
using ReportEditor.Utils;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Size = System.Windows.Size;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;

namespace ReportEngine
{
	/// <summary>
	/// Engine for reports.
	/// </summary>
	public partial class RepEngine:AbstractEngine
	{
		#region Attributes, Constructors

		/// <summary>
		/// Loaded documents keyed by upper-cased group name; Clear and Add on it are taken under a
		/// lock on the dictionary itself.
		/// </summary>
		private Dictionary<string,ReportDocument> documents;
		/// <summary>
		/// One tag event per document, stored when subscribing so that unsubscribing can pass the
		/// same event back; a document not subscribed here makes the unsubscribe lookup throw
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<ReportDocument,ITagEvent> events; 
		/// <summary>
		/// Image source to width and height, rebuilt by ImageLoad for each HTML string converted.
		/// </summary>
		private Dictionary<string, Size> images;
		/// <summary>
		/// Table definitions whose position in the list is the N of the "Table N" placeholder
		/// replaced by InsertTablesHtml.
		/// </summary>
		private List<TableInfo> _tables;

		private static RepEngine engine;

		public RepEngine()
		{
			documents = new Dictionary<string, ReportDocument>();
			events = new Dictionary<ReportDocument, ITagEvent>();
			images = new Dictionary<string, Size>();
			_tables = new List<TableInfo>();
		}
		#endregion

		#region Properties
		
		protected override string WatchedDirectory
		{
			get { return "Reports"; }
		}

		public override string EngineName
		{
			get { return "Report"; }
		}

		#endregion

		#region Private methods

		// Load documents
		private void NuevoLoad()
		{
			// Clearing first lets a reload start empty; Add below still throws ArgumentException
			// if two documents give the same upper-cased group name.
			lock(documents)
			{
				documents.Clear();
			}

			foreach(ReportDocument doc in new RepEditor().LoadAllDocuments())
			{
				// Each document is built, subscribed to this engine and has its enable state
				// applied before it is registered.
				doc.BuildDll(true);
				doc.Subscribe(this,true);
				doc.EnableChanged();
				string groupName=Paths.ReturnCompiledGroupName(doc.FullName,doc.Editor.DocDirectory);
				lock(documents)
				{
					documents.Add(groupName.ToUpper(), doc);
				}
			}
		}

		/// <summary>
		/// Sets the orientation of every section that has a PageSize, treating a missing Orient as
		/// portrait, and when it changes a section it swaps width with height and rotates the
		/// margins. The document is saved once, only if some section changed.
		/// </summary>
		private void OrientPage(PageOrientationValues pageOrientation, WordprocessingDocument mainDoc)
		{
			bool documentChanged = false;
			MainDocumentPart mainDocPart = mainDoc.MainDocumentPart;
			foreach (SectionProperties sectionProperties in mainDocPart.Document.Descendants<SectionProperties>())
			{
				bool orientationChanged = false;
				PageSize pageSize = sectionProperties.Descendants<PageSize>().FirstOrDefault();
				if (pageSize == null)
					continue;

				if (pageSize.Orient == null)
				{
					if (pageOrientation != PageOrientationValues.Portrait)
					{
						orientationChanged = true;
						documentChanged = true;
						pageSize.Orient = new EnumValue<PageOrientationValues>(pageOrientation);
					}
				}
				else if (pageSize.Orient.Value != pageOrientation)
				{
					pageSize.Orient.Value = pageOrientation;
					orientationChanged = true;
					documentChanged = true;
				}

				if (orientationChanged)
				{
					// Example: an 11907 by 16839 page switched to landscape becomes 16839 by
					// 11907.
					UInt32Value width = pageSize.Width;
					UInt32Value height = pageSize.Height;
					
					pageSize.Width = height;
					pageSize.Height = width;

					PageMargin pageMargin = sectionProperties.Descendants<PageMargin>().FirstOrDefault();
					if (pageMargin != null)
					{
						// Margins turn with the page: old left becomes top, right becomes bottom,
						// bottom becomes left, top becomes right. Top and bottom are signed, so
						// negative values are clamped to 0 before going into the unsigned left and
						// right; e.g. top 1440, left 288 gives left 1440, top 288.
						int top = pageMargin.Top.Value;
						int bottom = pageMargin.Bottom.Value;
						uint left = pageMargin.Left.Value;
						uint right = pageMargin.Right.Value;

						pageMargin.Top = new Int32Value((int)left);
						pageMargin.Bottom = new Int32Value((int)right);
						pageMargin.Left = new UInt32Value((uint)Math.Max(0, bottom));
						pageMargin.Right = new UInt32Value((uint)Math.Max(0, top));
					}
				}
			}
			if (documentChanged)
				mainDocPart.Document.Save();
		}

		/// <summary>
		/// Records image sizes from the HTML, builds a new Word package in memory, appends the
		/// converted HTML to the body, then adds one section with page size and orientation from
		/// the report document and returns the package bytes.
		/// </summary>
		private byte[] GenerarReporteHTML(string pageSize, string html2, ReportDocument doc)
		{
			byte[] data;

			ImageLoad(html2);

			using (MemoryStream strm = new MemoryStream())
			{
				// The package is disposed before ToArray so that every part has been written to
				// the stream when the bytes are read.
				using (WordprocessingDocument myDoc = WordprocessingDocument.Create(strm, WordprocessingDocumentType.Document))
				{
					MainDocumentPart myMainDocPart = myDoc.MainDocumentPart;
					// A freshly created package has no main part, so one is added with an empty
					// body for the converter to write into.
					if (myMainDocPart == null)
					{
						myMainDocPart = myDoc.AddMainDocumentPart();
						Document doc2 = new Document(new Body());
						doc2.Save(myMainDocPart);
					}

					HtmlConverter converter = new HtmlConverter(myMainDocPart);
					Body b = myMainDocPart.Document.Body;
					IList<OpenXmlCompositeElement> myList = converter.Parse(html2);
					for (int i = 0; i < myList.Count; i++)
					{
						b.Append(myList[i]);
						if (myList[i] is Paragraph)
							AdjustImage(myList[i] as Paragraph);
					}
					myMainDocPart.Document.Save();

					SectionProperties sectionProperties = new SectionProperties() { RsidR = "003556A5", RsidSect = "00F600BD" };
					UInt32Value width = 0U;
					UInt32Value height = 0U;

					// Sizes are in twentieths of a point; orientations or page sizes other than A4
					// and Carta leave width and height at 0.
					if (doc.Orientation == eReportOrientation.Portrait)
					{
						if (doc.PageSize == eReportPageSize.A4)
						{
							width = 11907U;
							height = 16839U;
						}
						else if (doc.PageSize == eReportPageSize.Carta)
						{
							width = 12240U;
							height = 15840U;
						}
					}
					else if (doc.Orientation == eReportOrientation.Landscape)
					{
						if (doc.PageSize == eReportPageSize.A4)
						{
							width = 16839U;
							height = 11907U;
						}
						else if (doc.PageSize == eReportPageSize.Carta)
						{
							width = 15840U;
							height = 12240U;
						}
					}

					PageOrientationValues orientation = doc.Orientation == eReportOrientation.Portrait ? PageOrientationValues.Portrait : PageOrientationValues.Landscape;

					PageSize pageSize2 = new PageSize { Width = width, Height = height, Orient = orientation };
					// Fixed margins: 1440 top and bottom, 288 left, 720 right, header and footer.
					PageMargin pageMargin2 = new PageMargin() { Top = 1440, Right = (UInt32Value)720U, Bottom = 1440, Left = (UInt32Value)288U, Header = (UInt32Value)720U, Footer = (UInt32Value)720U, Gutter = (UInt32Value)0U };
					Columns columns2 = new Columns() { Space = "720" };
					DocGrid documentGrid3 = new DocGrid() { LinePitch = 299 };
					sectionProperties.Append(pageSize2);
					sectionProperties.Append(pageMargin2);
					sectionProperties.Append(columns2);
					sectionProperties.Append(documentGrid3);
					// The section properties go after all converted content, at the end of the
					// body.
					b.Append(sectionProperties);

					// The section built above already has the requested Orient, so OrientPage
					// leaves it as is and only changes other sections whose orientation differs.
					OrientPage(orientation, myDoc);
				}
				data = strm.ToArray();
			}
			return data;
		}

		/// <summary>
		/// Image files go to a folder named after the RTF file beside it, e.g. "C:\r\rep.rtf" gives
		/// "C:\r\rep\". A path whose last dot comes before its last backslash, or that has no dot,
		/// gives a negative length and Substring throws.
		/// </summary>
		private string RtfConvertion(System.IO.Stream stream, string pa)
		{
			int dotIndex = pa.LastIndexOf('.');
			int slashIndex = pa.LastIndexOf('\\');
			string filePath = pa.Substring(slashIndex + 1, dotIndex - slashIndex - 1);
			string path = pa.Substring(0, slashIndex + 1) + filePath + "\\";

			RtfVisualImageAdapter imageAdapter = new RtfVisualImageAdapter(path + "{0}{1}");
			RtfImageConvertSettings imageConvertSettings = new RtfImageConvertSettings(imageAdapter) { ImagesPath = path };
			RtfImageConverter rtfImageConverter = new RtfImageConverter(imageConvertSettings);

			// The image converter is a listener during interpretation, so images are written out
			// while the document is built, before HTML conversion.
			IRtfDocument rtfDocument = RtfInterpreterTool.BuildDoc(stream, new IRtfInterpreterListener[] { null, rtfImageConverter });

			RtfHtmlConvertSettings convertSettings = new RtfHtmlConvertSettings(imageAdapter);
			convertSettings.UseNonBreakingSpaces = true;
			// Tabs become a span of fifteen non-breaking spaces.
			convertSettings.SpecialCharsRepresentation = RtfVisualSpecialCharKind.Tab + "=<span>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</span>";
			convertSettings.StyleSheetLinks.Add("default.css");

			return new RtfHtmlConverter(rtfDocument, convertSettings).Convert();
		}

		private void SaveRtfToFile(string path,byte [] dt)
		{
			// A null or empty path writes nothing; otherwise any existing file is overwritten.
			if (string.IsNullOrEmpty(path))
				return;
			System.IO.File.WriteAllBytes(path, dt);
		}

		/// <summary>
		/// Chooses paper in inches: Printer output and A4 HTML preview use 8.27 by 11.69,
		/// everything else 8.5 by 11. Multiplying by 96 gives WPF units, e.g. 8.27 inches is
		/// 793.92; landscape swaps which side becomes page width and column width.
		/// </summary>
		private void TablesLoad(FlowDocument document, ReportDocument doc)
		{
			Size size;
			if (doc.Output == eReportOutput.Printer)
				size = new Size(8.27, 11.69);
			else if (doc.Output == eReportOutput.Preview_Html && doc.PageSize == eReportPageSize.A4)
				size = new Size(8.27, 11.69);
			else
				size = new Size(8.5, 11);

			size = new Size(size.Width * 96, size.Height * 96);
			document.PageWidth = doc.Orientation == eReportOrientation.Portrait ? size.Width : size.Height;
			document.ColumnWidth = doc.Orientation == eReportOrientation.Portrait ? size.Height : size.Width;
		}

		/// <summary>
		/// Writes the paginated flow document into an XPS package in a memory stream. The XPS
		/// document is disposed and the package closed before ToArray so the bytes hold a complete
		/// package.
		/// </summary>
		private byte[] GenerarReporteTablas(FlowDocument myFlowDocument, ReportDocument doc)
		{
			MemoryStream strm = new MemoryStream();
			Package container = Package.Open(strm, FileMode.Create);
			using (XpsDocument oXpsD = new XpsDocument(container))
			{
				XpsDocumentWriter oWriter = XpsDocument.CreateXpsDocumentWriter(oXpsD);
				oWriter.Write(((IDocumentPaginatorSource)myFlowDocument).DocumentPaginator);
			}
			container.Close();

			byte[] data = strm.ToArray();
			strm.Close();
			strm.Dispose();
			return data;
		}

		/// <summary>
		/// Replaces the placeholder of each table in _tables with an HTML table, N being its list
		/// index. The three forms are tried from the most specific, so a placeholder alone in a
		/// justified or plain paragraph has its whole paragraph replaced, and bare text is the
		/// fallback.
		/// </summary>
		private string InsertTablesHtml(string html, double pageWidth)
		{
			int index = 0;
			foreach (TableInfo table in _tables)
			{
				string justified = string.Format("<p align=\"justify\"><span style=\"background-color:#FFFFFF;font-family:Segoe UI;font-size:12pt;\">Table&nbsp;{0}</span></p>", index.ToString());
				string paragraph = string.Format("<p><span style=\"background-color:#FFFFFF;font-family:Segoe UI;font-size:12pt;\">Table&nbsp;{0}</span></p>", index.ToString());
				string placeholder = string.Format("Table&nbsp;{0}", index.ToString());

				// Column widths are truncated before summing, e.g. 100.6 and 50.9 give a 150px
				// table.
				int tableWidth = 0;
				double[] columnWidths = table.ColumnWidth;
				for (int i = 0; i < columnWidths.Length; i++)
					tableWidth += (int)columnWidths[i];

				string tableHtml = "";
				string align = "";
				// Alignments other than these three leave align empty.
				switch (table.Alignment)
				{
					case FigureHorizontalAnchor.PageLeft:
						align = "left";
						break;
					case FigureHorizontalAnchor.PageCenter:
						align = "center";
						break;
					case FigureHorizontalAnchor.PageRight:
						align = "right";
						break;
				}

				if (table.GridVisible)
					tableHtml = "<table border='1' style='width:" + tableWidth.ToString() + "px' align='" + align + "'>\n";
				else
					tableHtml = "<table style='width:" + tableWidth.ToString() + "px' align='" + align + "'>\n";

				columnWidths = table.ColumnWidth;
				for (int i = 0; i < columnWidths.Length; i++)
				{
					int columnWidth = (int)columnWidths[i];
					tableHtml += "\t\t<col style='width:" + columnWidth.ToString() + "px'>\n";
				}

				// Row 0 becomes one header cell spanning all columns with cell [0,0]; its other
				// cells are not written, and rows from 1 on become data rows.
				tableHtml += "\t\t<tr>\n\t\t\t<th colspan='" + table.ColumnsCount.ToString() + "' style='text-align:center;vertical-align:middle'>" + table.CellContent[0, 0] + "</th>\n\t\t</tr>\n";

				for (int row = 1; row < table.RowsCount; row++)
				{
					tableHtml += "\t\t<tr>\n";
					for (int column = 0; column < table.ColumnsCount; column++)
						tableHtml += "\t\t\t<td>" + table.CellContent[row, column] + "</td>\n";
					tableHtml += "\t\t</tr>\n";
				}
				tableHtml += "\t\t</table>\n";

				if (html.Contains(justified))
					html = html.Replace(justified, tableHtml);
				else if (html.Contains(paragraph))
					html = html.Replace(paragraph, tableHtml);
				else if (html.Contains(placeholder))
					html = html.Replace(placeholder, tableHtml);

				index++;
			}
			return html;
		}

		#region HTML

		private void ImageLoad(string html)
		{
			images.Clear();

			//Check for Images
			int i;
			while ((i = html.IndexOf("<img")) >= 0)
			{
				//Trim html contents
				html = html.Substring(i + "<img".Length);

				i = html.IndexOf("width=\"");
				double width = Convert.ToDouble(html.Substring(i + "width=\"".Length, html.Substring(i + "width=\"".Length).IndexOf("\"")));
				i = html.IndexOf("height=\"");
				double height = Convert.ToDouble(html.Substring(i + "height=\"".Length, html.Substring(i + "height=\"".Length).IndexOf("\"")));

				//Check for Source
				i = html.IndexOf("src=\"");
				string source = html.Substring(i + "src=\"".Length, html.Substring(i + "src=\"".Length).IndexOf("\""));
				Size size = new Size(width, height);

				// A source that appears twice keeps the size of its last tag.
				images[source] = size;
			}
		}
		#endregion

		/// <summary>
		/// Reads the tag at path, with or without a leading "@", into an array: Vector1Dim,
		/// Vector2Dim and Vector3Dim give Size1, Size2 and Size3 elements, a TagManager gives its
		/// flat tags, anything else one element. Returns null when no manager owns the tag, and an
		/// empty array when the enumerator finds nothing.
		/// </summary>
		private object[] CreateVector(string path)
		{
			GeneralTagEnumerator tagEnum = null;
			TagManager manager = null;
			object obj = null;
			int size = 0;
			object[] arr;

			string tagPath = path;
			char ch = '@';
			if (tagPath.StartsWith(ch.ToString()))
				tagPath = tagPath.Substring(1);
			
			tagEnum = new GeneralTagEnumerator("@" + tagPath, null);

			if (tagEnum.MoveNext())
			{
				manager = TagManager.GetManagerFromTagName(tagEnum.Current.MainTag);
				if (manager == null)
				{
					tagEnum.Dispose();
					tagEnum = null;
					return null;
				}

				// A path with an index bracket is resolved with GetTag, a plain path with Get.
				if (tagPath.LastIndexOf('[') >= 0)
					obj = manager.GetTag(tagPath, false);
				else
					obj = manager.Get(tagPath);

				if (obj is Vector1Dim)
					size = (obj as Vector1Dim).Size1.ValueInt;
				else if (obj is Vector2Dim)
					size = (obj as Vector2Dim).Size2.ValueInt;
				else if (obj is Vector3Dim)
					size = (obj as Vector3Dim).Size3.ValueInt;
				else if (obj is TagManager)
					size = (obj as TagManager).FlatTags.Count;
				else
					size = 1;
			}

			arr=new object[size];

			if (obj is TagManager)
			{
				int i = 0;
				foreach (ITag t in (obj as TagManager).FlatTags)
				{
					arr[i] = t.Value.Value;
					i++;
				}
			}
			else
			{
				for (int i = 0; i < size; i++)
				{
					string itemPath = path;
					// Vectors are read element by element, e.g. "@Motor.Speed" of size 3 reads
					// "Motor.Speed[0]" to "Motor.Speed[2]"; tags not found leave null in the
					// array.
					if (obj is AbstractVector)
						itemPath = path + "[" + i.ToString() + "]";

					if (itemPath.StartsWith(ch.ToString()))
						itemPath = itemPath.Substring(1);

					ITag tag = manager.GetTag(itemPath, false);
					if (tag != null)
						arr[i] = tag.Value.Value;
				}
			}

			tagEnum.Dispose();
			tagEnum = null;
			return arr;
		}

		/// <summary>
		/// Subscribes or unsubscribes a change event on the doc's trigger tag. The Info array order
		/// doc, keys, vars, tablesInfo is what OnEvent and GenerateReport read by index;
		/// subscribing the same doc twice throws from events.Add, and nothing happens when no
		/// manager owns the trigger.
		/// </summary>
		private void TagSubscribe(ReportDocument doc, Dictionary<string, ILogicalExpr> keys, string[] vars, TablesInfo tablesInfo, bool subscribe)
		{
			ITagEvent tagEvent = null;
			string prefix = "";
			prefix += "@";
			string trigger = doc.Trigger;
			if (trigger.StartsWith(prefix))
				trigger = trigger.Substring(1);

			GeneralTagEnumerator tagEnum = new GeneralTagEnumerator("@" + trigger, null);
			TagManager manager = null;
			if (tagEnum.MoveNext())
			{
				manager = TagManager.GetManagerFromTagName(tagEnum.Current.MainTag);
				if (manager == null)
				{
					tagEnum.Dispose();
					tagEnum = null;
					return;
				}

				ITag tag = manager.GetTag(trigger, false);
				if (subscribe)
				{
					tagEvent = CreateEvent(EngEventType.Tag, TagEventType.Change) as ITagEvent;
					// This Id is what OnEvent casts to EngineEventTypes to choose its case.
					tagEvent.Id = 1;
					tagEvent.Tag = tag;
					tagEvent.Info = new object[] { doc, keys, vars, tablesInfo };
					events.Add(doc, tagEvent);
				}
				else
				{
					tagEvent = events[doc];
				}
				tag.Value.Subscribe(tagEvent, subscribe, false);
			}
			tagEnum.Dispose();
			tagEnum = null;
		}

		/// <summary>
		/// Walks forward from start and returns the first match found inside a single text run, or
		/// null; text split across runs is not matched.
		/// </summary>
		private System.Windows.Documents.TextRange GetRange(TextPointer start, string text)
		{
			int offset=0;
			while (start != null)
			{
				if (start.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
				{
					offset = start.GetTextInRun(LogicalDirection.Forward).IndexOf(text);

					if (offset >= 0)
					{
						TextPointer posStart = start.GetPositionAtOffset(offset);
						TextPointer posEnd = posStart.GetPositionAtOffset(text.Length);
						return new System.Windows.Documents.TextRange(posStart, posEnd);
					}
				}
				start = start.GetNextContextPosition(LogicalDirection.Forward);
			}
			return null;
		}

		/// <summary>
		/// Sorts dotted paths deepest first, e.g. "a.b.c" with two dots before "a.b" with one; both
		/// arguments must be strings.
		/// </summary>
		private static int CompareByDepth(object x, object y)
		{
			int xDepth = ((IEnumerable<char>)x).Count(c => c == '.');
			int yDepth = ((IEnumerable<char>)y).Count(c => c == '.');
			return yDepth.CompareTo(xDepth);
		}

		/// <summary>
		/// Copies the unmanaged layout of a structure into a byte array through a temporary global
		/// buffer freed after the copy.
		/// </summary>
		private static byte[] StructureToBytes(object structure)
		{
			int size = Marshal.SizeOf(structure);
			byte[] arr = new byte[size];
			IntPtr ptr = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(structure, ptr, false);
			Marshal.Copy(ptr, arr, 0, size);
			Marshal.FreeHGlobal(ptr);
			return arr;
		}
		#endregion

		#region Overridden methods

		protected override void Reloading()
		{
			RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.ReportEngine, string.Format(StringTable.ReloadingEngine, "Report"));

			// Call base
			base.Reloading();

			RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.ReportEngine, string.Format(StringTable.ReloadedEngine, "Report"));
		}

		protected override void Stopping()
		{
			RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.ReportEngine, string.Format(StringTable.StoppingEngine, "Report"));

			// On shutdown, unsubscribe for all reports
			foreach (ReportDocument doc in documents.Values)
				TagSubscribe(doc, null, null, null, false);

			// Unsubscribing has to come before this, since TagSubscribe looks each document up in
			// events, which is cleared next.
			lock(documents)
			{
				documents.Clear();
			}
			events.Clear();

			// Call base
			base.Stopping();
			RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.ReportEngine, string.Format(StringTable.StoppedEngine, "Report"));
		}
		#endregion

		#region Output Methods

		// On event callback
		#region OnEvent

		/// <summary>
		/// Method essential to engine. This method is called when a event is raised
		/// </summary>
		/// <param name="ev"></param>
		public override void OnEvent(IEvent ev)
		{
			// Local
			EngineEventTypes type = (EngineEventTypes)ev.Id;

			// Get variables from info
			object[] vars = ev.Info as object[];
			ReportDocument doc=null;
			switch (type)
			{
				case EngineEventTypes.TagChanged:
					doc = vars[0] as ReportDocument;
					// Enabled is a string; values other than "True" or "False" in any case make
					// bool.Parse throw FormatException.
					if (!bool.Parse(doc.Enabled))
						return;
					break;
				case EngineEventTypes.Creation:
					doc = vars.Length > 1 ? vars[1] as ReportDocument : null;
					// An Enable change only updates the document's Enabled; the report waits for its trigger.
					doc.EnableChanged();
					return;
				default:
					return;
			}

			// Only a TagChanged event for an enabled document reaches this point.
			GenerateReport(doc, vars);
		}

		/// <summary>
		/// Rebuilds the report from the event's Info array on a scheduler of four threads and sends
		/// it to file or printer; a null document or Info does nothing.
		/// </summary>
		private async Task GenerateReport(ReportDocument doc, object[] info) 
		{
			if (doc == null || info == null)
				return;

			StaTaskScheduler backgroundScheduler = new StaTaskScheduler(4);

			await Task.Factory.StartNew(
				()=>
				{
					// The document is fetched again by its full name, and keys, vars and table
					// info are cast with as, so entries of another type arrive as null.
					ReportDocument reportDoc = ReportUtil.GetReportDocument(doc.FullNameDocument);
					if (reportDoc != null)
					{
						ReportUtil.ReportInfo rInfo = ReportUtil.CreateReportInfo(reportDoc, info[1] as Dictionary<string, ILogicalExpr>, info[2] as string[], info[3] as TablesInfo, null);
						Thread.Sleep(100);

						// The window belongs to the application's UI thread, so it is closed
						// through that dispatcher rather than from this task.
						if (rInfo.window != null)
							System.Windows.Application.Current.Dispatcher.Invoke(new Action(()=>rInfo.window.Close()));

						// Only File and Printer outputs produce anything. Other outputs
						// are built and then dropped.
						if (rInfo.doc.Output == eReportOutput.File)
							ReportUtil.ProcessFileOutput(rInfo, false);
						else if (rInfo.doc.Output == eReportOutput.Printer)
							ReportUtil.PrintReport(rInfo);
					}
				},
				CancellationToken.None,
				TaskCreationOptions.None,
				backgroundScheduler);

			// The scheduler is disposed only after the awaited task finishes.
			backgroundScheduler.Dispose();
		}
		#endregion
		#endregion
	}
}
