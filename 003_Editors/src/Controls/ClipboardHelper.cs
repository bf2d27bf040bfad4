using System.Globalization;
using System.Text;

namespace Editors.Controls
{
    /// <summary>
    /// The HTML clipboard format of the grids' copy (TagsGrid, the driver, tunneling and alarm
    /// grids): the rows that DataGridRowClipboardEventArgs.FormatClipboardCellValues gave for
    /// DataFormats.Html ("&lt;TR&gt;&lt;TD&gt;..&lt;/TD&gt;&lt;/TR&gt;") made into one CF_HTML text.
    /// </summary>
    public static class ClipboardHelper
    {
        private const string Header = "Version:1.0\r\nStartHTML:{0:0000000000}\r\nEndHTML:{1:0000000000}\r\nStartFragment:{2:0000000000}\r\nEndFragment:{3:0000000000}\r\n";
        private const string HtmlStart = "<HTML>\r\n<BODY>\r\n<!--StartFragment-->";
        private const string HtmlEnd = "\r\n<!--EndFragment-->\r\n</BODY>\r\n</HTML>";

        /// <summary>
        /// Wraps the rows in content, in place, in a table and the CF_HTML header, whose offsets
        /// count the bytes of the UTF-8 text from its start.
        /// </summary>
        public static void GetClipboardContentForHtml(StringBuilder content)
        {
            content.Insert(0, "<TABLE>");
            content.Append("</TABLE>");

            int startHtml = string.Format(CultureInfo.InvariantCulture, Header, 0, 0, 0, 0).Length;
            int startFragment = startHtml + Encoding.UTF8.GetByteCount(HtmlStart);
            int endFragment = startFragment + Encoding.UTF8.GetByteCount(content.ToString());
            int endHtml = endFragment + Encoding.UTF8.GetByteCount(HtmlEnd);

            content.Insert(0, string.Format(CultureInfo.InvariantCulture, Header, startHtml, endHtml, startFragment, endFragment) + HtmlStart);
            content.Append(HtmlEnd);
        }
    }
}
