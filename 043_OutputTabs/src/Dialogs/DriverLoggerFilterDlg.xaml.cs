/*
 * Lets the user choose which driver messages get logged: three switches for the driver, read and
 * write sources, and a tree of drivers whose documents can be ticked. The constructor sets the
 * current switches, then FillDrivers scans the driver folder on disk, builds one node per driver
 * and ticks documents from the given configuration. After ShowDialog returns true, the caller
 * reads the three properties and RuntimeLoggerSourceDriversConfigured, which is rebuilt from the
 * tree's tick marks on every read. Each property raises PropertyChanged only when its value really
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Kernel.Helpers;

namespace OutputTabs.Dialogs
{
    /// <summary>
    /// The Log pane's driver filter (LogWindow's OnOpenDriverFilterClicked): the driver, read and write logs, and
    /// the driver documents whose messages are logged, by driver, as the driver engine looks them up
    /// (DriverEngine.IsDriverConfigured: the driver's folder, then the document's name below it).
    /// </summary>
    public partial class DriverLoggerFilterDlg : Window, INotifyPropertyChanged
    {
        private bool _sourceDriver;
        public bool SourceDriver
        {
            get { return _sourceDriver; }
            set
            {
                // Returning on an equal value means no PropertyChanged is raised for a no-op
                // assignment; the other two properties follow the same rule.
                if (_sourceDriver == value) return;
                _sourceDriver = value;
                SetChanged("SourceDriver");
            }
        }

        private bool _sourceDriverRead;
        public bool SourceDriverRead
        {
            get { return _sourceDriverRead; }
            set
            {
                if (_sourceDriverRead == value) return;
                _sourceDriverRead = value;
                SetChanged("SourceDriverRead");
            }
        }

        private bool _sourceDriverWrite;
        public bool SourceDriverWrite
        {
            get { return _sourceDriverWrite; }
            set
            {
                if (_sourceDriverWrite == value) return;
                _sourceDriverWrite = value;
                SetChanged("SourceDriverWrite");
            }
        }

        /// <summary>
        /// One node per driver folder found on disk, built once by FillDrivers. It is also the
        /// tree's ItemsSource, so the tick marks the user changes are the ones read back here.
        /// </summary>
        private readonly List<DriverEditorNode> _drivers = new List<DriverEditorNode>();

        /// <summary>Each driver with the names of its ticked documents, an empty list when none is.</summary>
        public Dictionary<string, List<string>> RuntimeLoggerSourceDriversConfigured
        {
            get
            {
                // The dictionary is built fresh on each read from the nodes' current IsChecked
                // flags, so it always reflects the tree at the moment of reading.
                Dictionary<string, List<string>> res = new Dictionary<string, List<string>>();
                foreach (DriverEditorNode n in _drivers)
                {
                    List<string> docsChecked = new List<string>();
                    foreach (DriverDocNode d in n.Docs)
                    {
                        if (d.IsChecked)
                            docsChecked.Add(d.Name);
                    }
                    // Every driver in the tree becomes a key, even when none of its documents is
                    // ticked. Add cannot meet a duplicate, because FillDrivers makes one node per
                    // distinct driver name.
                    res.Add(n.Name, docsChecked);
                }
                return res;
            }
        }

        public DriverLoggerFilterDlg(bool sourceDriver, bool sourceDriverRead, bool sourceDriverWrite, Dictionary<string, List<string>> drivers)
        {
            // InitializeComponent must run first, so that tvDrivers exists before FillDrivers sets
            // its ItemsSource.
            InitializeComponent();
            SourceDriver = sourceDriver;
            SourceDriverRead = sourceDriverRead;
            SourceDriverWrite = sourceDriverWrite;
            FillDrivers(drivers);
        }

        /// <summary>
        /// The project's driver documents (the *.drv files under the driver folder, those LogWindow counts), each
        /// under its driver; with no configuration every document is ticked.
        /// </summary>
        private void FillDrivers(Dictionary<string, List<string>> config)
        {
            Dictionary<string, List<string>> docsByDriver = new Dictionary<string, List<string>>();
            // With no driver folder, nothing is scanned and the tree stays empty.
            if (Directory.Exists(Paths.DriverPath))
            {
                foreach (string file in Directory.GetFiles(Paths.DriverPath, "*.drv", SearchOption.AllDirectories))
                {
                    // The driver-relative path without its extension. For example,
                    // DriverPath\Modbus\Plant\Line1.drv becomes "Modbus\Plant\Line1"; the first
                    // separator is at 6, so the driver is "Modbus" and the document is
                    // "Plant\Line1".
                    string name = Path.ChangeExtension(Path.GetRelativePath(Paths.DriverPath, file), null);
                    int separator = name.IndexOfAny(new[] { '\\', '/' });
                    // A file lying directly in the driver folder has no separator (-1), so it
                    // belongs to no driver and is skipped.
                    if (separator <= 0)
                        continue;

                    string driver = name.Substring(0, separator);
                    if (!docsByDriver.TryGetValue(driver, out List<string> docs))
                    {
                        docs = new List<string>();
                        docsByDriver.Add(driver, docs);
                    }
                    docs.Add(name.Substring(separator + 1));
                }
            }

            foreach (KeyValuePair<string, List<string>> p in docsByDriver)
            {
                DriverEditorNode node = new DriverEditorNode(p.Key);
                // A null config passes null on, which ticks every document. A driver absent from a
                // non-null config gets an empty list, so none of its documents is ticked.
                // Otherwise the driver's listed names are ticked.
                node.FillDocs(p.Value, config == null ? null : config.TryGetValue(p.Key, out List<string> ticked) ? ticked : new List<string>());
                _drivers.Add(node);
            }
            // The list is bound only after every node has been added, so the tree shows the
            // complete set.
            tvDrivers.ItemsSource = _drivers;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing through this button always makes ShowDialog return true, so the caller
            // applies the choices.
            DialogResult = true;
            Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
