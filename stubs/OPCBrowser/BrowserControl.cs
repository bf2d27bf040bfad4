// Stand-in for the OPCBrowser library's BrowserControl and BrowseData: the item browser of a server
// reached over TCP. The server's browse protocol is not known here, so BrowseTCP asks for the item in a
// small modal window that names the server and starts from the current item; OK gives the text typed,
// Cancel an empty selection (the caller then keeps its item).
using System.Drawing;
using System.Windows.Forms;

namespace OPCBrowser
{
    /// <summary>
    /// The result of a browse: the item chosen, empty when none was.
    /// </summary>
    public class BrowseData
    {
        public string SelectedItem { get; set; } = string.Empty;
    }

    public class BrowserControl : UserControl
    {
        /// <summary>
        /// Browses the server at host:port for an item, starting from item. The three numbers are
        /// options of the library's browse that the stand-in does not use (its one caller passes 0).
        /// </summary>
        public BrowseData BrowseTCP(string host, string port, string item, int option1, int option2, int option3)
        {
            BrowseData data = new BrowseData();
            using (Form form = new Form())
            {
                TextBox box = new TextBox { Text = item ?? string.Empty, Location = new Point(12, 12), Width = 360 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(216, 44) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(297, 44) };
                form.Text = host + ":" + port;
                form.ClientSize = new Size(384, 80);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = form.MaximizeBox = false;
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Controls.AddRange(new Control[] { box, ok, cancel });
                if (form.ShowDialog(this) == DialogResult.OK)
                    data.SelectedItem = box.Text.Trim();
            }
            return data;
        }
    }
}
