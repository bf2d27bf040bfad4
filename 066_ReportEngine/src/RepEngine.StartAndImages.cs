using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConfigSuite.Internationalization;
using DocumentFormat.OpenXml.Wordprocessing;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using ReportEditor;
using ReportEditor.Utils;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Size = System.Windows.Size;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;

namespace ReportEngine
{
	/// <summary>
	/// The engine's start, which nothing in 066 held: it loads the project's reports (NuevoLoad) and
	/// subscribes each one's trigger tag with what GenerateReport reads from the event (TagSubscribe):
	/// the report's expressions and tag names as ReportUtil.GetReportInfo takes them from its text; no
	/// tables' info, which CreateReportInfo builds from the finished report.
	/// </summary>
	public partial class RepEngine
	{
		protected override void Starting()
		{
			RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.ReportEngine, string.Format(StringTable.StartingEngine, "Report"));

			NuevoLoad();
			foreach (ReportDocument doc in documents.Values)
			{
				string text = Encoding.UTF8.GetString(doc.FDocument);
				TagSubscribe(doc, ReportUtil.GetExpressionDictionary(doc, text, new LogicalFactory()), ReportUtil.GetTagList(text).ToArray(), null, true);
			}

			base.Starting();

			RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.ReportEngine, string.Format(StringTable.StartedEngine, "Report"));
		}

		/// <summary>
		/// Sizes the pictures of a converted paragraph as the report's HTML gives them (ImageLoad, in
		/// pixels, by the picture's source, which the converter keeps as its description).
		/// </summary>
		private void AdjustImage(Paragraph paragraph)
		{
			foreach (Drawing drawing in paragraph.Descendants<Drawing>())
			{
				DW.DocProperties properties = drawing.Descendants<DW.DocProperties>().FirstOrDefault();
				Size size;
				if (properties == null || properties.Description == null || !images.TryGetValue(properties.Description.Value, out size))
					continue;

				// 9525 EMU a pixel (96 a inch).
				long width = (long)(size.Width * 9525);
				long height = (long)(size.Height * 9525);
				foreach (DW.Extent extent in drawing.Descendants<DW.Extent>())
				{
					extent.Cx = width;
					extent.Cy = height;
				}
				foreach (A.Extents extents in drawing.Descendants<A.Extents>())
				{
					extents.Cx = width;
					extents.Cy = height;
				}
			}
		}
	}
}
