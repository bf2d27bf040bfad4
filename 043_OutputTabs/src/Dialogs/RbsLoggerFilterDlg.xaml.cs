/*
 * A WPF dialog for choosing, per driver, which rule-based-system documents the runtime logger uses
 * as sources, along with flags for basic and advanced sources. The constructor stores the two
 * flags, then loads every document through RBSEditor and groups the documents by driver. It builds
 * one DriverEditorNode per driver, taking the check states from the configuration passed in, and
 * binds the list to the tree view. After the dialog closes, RuntimeLoggerSourceRbsConfigured
 * rebuilds a driver-to-checked-names map from those same nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Editors;
using RuleBasedSystemEditor;
using System.ComponentModel;
using System.IO;

namespace OutputTabs.Dialogs
{
    /// <summary>
    /// Interaction logic for RbsLoggerFilterDlg.xaml
    /// </summary>
    public partial class RbsLoggerFilterDlg : Window, INotifyPropertyChanged
    {
        private bool _sourceBasic = false;
        public bool SourceBasic
        {
            get { return _sourceBasic; }
            set 
            {
                // Assigning the current value returns early, so PropertyChanged is raised only on
                // a real change.
                if (this._sourceBasic == value) return;
                this._sourceBasic = value;
                this.SetChanged("SourceBasic");
            }
        }

        private bool _sourceAdvanced = false;
        public bool SourceAdvanced
        {
            get { return _sourceAdvanced; }
            set 
            {
                if (this._sourceAdvanced == value) return;
                this._sourceAdvanced = value;
                this.SetChanged("SourceAdvanced");
            }
        }

        private List<DriverEditorNode> _drivers = new List<DriverEditorNode>();

        /// <summary>
        /// Builds a new dictionary on every read, in tree order, mapping each driver name to the
        /// names of its checked documents. A driver with nothing checked still appears, with an
        /// empty list.
        /// </summary>
        public Dictionary<String, List<String>> RuntimeLoggerSourceRbsConfigured
        {
            get
            {
                Dictionary<String, List<String>> res = new Dictionary<string, List<string>>();
                if(_drivers != null)
                {
                    foreach (DriverEditorNode n in this._drivers)
                    {
                        List<String> docsChecked = new List<string>();
                        foreach (DriverDocNode d in n.Docs)
                        {
                            if (d.IsChecked)
                                docsChecked.Add(d.Name);
                        }
                        res.Add(n.Name, docsChecked);
                    }                        
                }
                return res;
            }
        }

        /// <summary>
        /// The rbs configuration may be null and is passed on unchanged to AddDriver.
        /// </summary>
        public RbsLoggerFilterDlg(bool sourceBasic, bool sourceAdvanced, Dictionary<String, List<String>> rbs)
        {
            InitializeComponent();
            this.SourceBasic = sourceBasic;
            this.SourceAdvanced = sourceAdvanced;
            this.FillDrivers(rbs);
        }

        private void FillDrivers(Dictionary<String, List<String>> configRbs)
        {
            IList<IDocument> all = new RBSEditor().LoadAllDocuments();
            Dictionary<String, List<String>> docsByParent = new Dictionary<string, List<string>>();

            // Ordering by Status is what lets DRIVER_SYSTEM documents create their driver entries
            // before other documents look up their parent folder; a document whose parent folder
            // name has no entry yet is dropped. Non-RBSDocument items become null and are skipped
            // before ordering.
            foreach(var doc in all.Select(t => t as RBSDocument).Where(u => u != null).ToList().OrderBy(u => u.Status))
            {
                if (doc == null) continue;
                List<String> value = null;
                // Stays true only for documents that should be listed under an existing driver
                // entry.
                bool normal = true;
                switch(doc.Status)
                {
                    // A driver document creates or reuses an empty list keyed by its own name and
                    // is not listed itself.
                    case RBSStatus.DRIVER_SYSTEM:
                        if (!docsByParent.TryGetValue(doc.Name, out value))
                        {
                            value = new List<string>();
                            docsByParent.Add(doc.Name, value);
                        }
                        normal = false; 
                        break;
                        
                    // THRJ and BASIC documents are left out of every list.
                    case RBSStatus.THRJ:
                    case RBSStatus.BASIC:
                        normal = false; 
                        break;
                    default:
                        // The key is the name of the immediate parent folder, so a path
                        // C:\x\DrvA\doc1 yields DrvA.
                        String parentName = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(doc.Path));
                        if(!docsByParent.TryGetValue(parentName, out value))
                        {
                            normal = false;
                        }
                        break;

                }
                                  

                if(normal)
                {
                    String name = doc.FullNameDocument;
                    // Drops everything up to and including the first backslash, but only when that
                    // backslash is not the first character. For example, DrvA\Sub\doc1 becomes
                    // Sub\doc1, while a name with no backslash is kept whole.
                    if(name.IndexOf("\\") > 0)
                    {
                        name = name.Substring(name.IndexOf("\\") + 1);
                    }
                    value.Add(name);                    
                }
            }
            this.FillDriversByDocs(docsByParent, configRbs);
        }

        private void FillDriversByDocs(Dictionary<String, List<String>> rbs, Dictionary<String, List<String>> configRbss)
        {
            if (_drivers == null) _drivers = new List<DriverEditorNode>();
            List<String> value;
            // Rule Based System is added first so it heads the tree, and the loop skips it so it
            // is not added twice. The other drivers follow in dictionary enumeration order.
            if (rbs.TryGetValue("Rule Based System", out value))
            {
                AddDriver("Rule Based System", value, configRbss);
            }
            foreach(KeyValuePair<String, List<String>> p in rbs)
            {
                if (p.Key == "Rule Based System") continue;
                AddDriver(p.Key, p.Value, configRbss);
            }
            // The tree shows the same node objects that RuntimeLoggerSourceRbsConfigured later
            // reads.
            this.tvDrivers.ItemsSource = _drivers;
        }

        private void AddDriver(String driver, List<String> docs, Dictionary<String, List<String>> config)
        {
            DriverEditorNode node = new DriverEditorNode(driver);
            // A null config passes null to FillDocs, and a config without this driver passes an
            // empty list. Otherwise the driver's configured document names are passed.
            List<String> docsCheck = config == null ? null : config.ContainsKey(driver) ? config[driver] : new List<string>() ;
            node.FillDocs(docs, docsCheck);
            _drivers.Add(node);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing always reports a positive dialog result; the dialog has no cancel path.
            this.DialogResult = true;
            this.Close();
        }
        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string PropertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion
    
    }
}
