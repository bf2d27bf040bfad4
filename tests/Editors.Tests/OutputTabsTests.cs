using System.Collections.Generic;
using System.Linq;
using OutputTabs.Dialogs;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 043 OutputTabs: the Log pane's driver and rule filters (DriverLoggerFilterDlg, RbsLoggerFilterDlg) show the
    /// saved filter and hand back what is ticked through their tree of DriverEditorNode. The panes, the log's own
    /// source and severity filter (LogWindow, a DataGrid) and the dialogs are WPF and do not run here.
    /// </summary>
    public class OutputTabsTests
    {
        [Fact]
        public void FilterTreeShowsTheSavedFilterAndTicksOrClearsAWholeDriver()
        {
            // No saved filter: every document is logged.
            DriverEditorNode all = new DriverEditorNode("Modbus");
            all.FillDocs(new List<string> { "Ch1", "Ch2" }, null);
            Assert.True(all.IsChecked);

            // A saved filter ticks its documents only; the driver shows as mixed.
            DriverEditorNode some = new DriverEditorNode("Modbus");
            some.FillDocs(new List<string> { "Ch1", "Ch2" }, new List<string> { "Ch2" });
            Assert.Equal(new[] { false, true }, some.Docs.Select(d => d.IsChecked));
            Assert.Null(some.IsChecked);

            // The driver's box ticks all its documents, and from ticked its third state clears them.
            some.IsChecked = true;
            Assert.All(some.Docs, d => Assert.True(d.IsChecked));
            some.IsChecked = null;
            Assert.All(some.Docs, d => Assert.False(d.IsChecked));
            Assert.False(some.IsChecked);

            // A document ticked alone makes the driver mixed again.
            some.Docs[0].IsChecked = true;
            Assert.Null(some.IsChecked);
        }
    }
}
