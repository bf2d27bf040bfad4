// Stands in for Microsoft.Data.ConnectionUI: the data connection dialog. A small Windows Forms
// dialog: pick a data source and a provider, fill in the connection-string keywords, and read the
// built ConnectionString after OK.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
    public class DataConnectionDialog : Form
    {
        private readonly List<DataSource> dataSources;
        private DataSource selectedDataSource;
        private DataProvider selectedDataProvider;

        /// <summary>
        /// The keyword/value pairs of the connection string, in the order they are shown.
        /// </summary>
        private List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        private readonly ComboBox cbDataSource;
        private readonly ComboBox cbDataProvider;
        private readonly DataGridView gridKeywords;
        private readonly TextBox tbConnectionString;
        private bool filling;

        public DataConnectionDialog()
        {
            dataSources = new List<DataSource>(DataSource.Named);
            dataSources.Add(DataSource.CreateUnspecified());

            Text = "Connection Properties";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(460, 420);

            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 5, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            cbDataSource = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            cbDataSource.Items.AddRange(dataSources.ToArray());
            cbDataSource.SelectedIndexChanged += OnDataSourceChanged;
            layout.Controls.Add(new Label { Text = "Data source:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            layout.Controls.Add(cbDataSource, 1, 0);

            cbDataProvider = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            cbDataProvider.SelectedIndexChanged += OnDataProviderChanged;
            layout.Controls.Add(new Label { Text = "Data provider:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            layout.Controls.Add(cbDataProvider, 1, 1);

            gridKeywords = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = true,
                AllowUserToDeleteRows = true,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            gridKeywords.Columns.Add("Keyword", "Keyword");
            gridKeywords.Columns.Add("Value", "Value");
            gridKeywords.CellValueChanged += (s, e) => ReadGrid();
            gridKeywords.RowsRemoved += (s, e) => ReadGrid();
            layout.Controls.Add(gridKeywords, 0, 2);
            layout.SetColumnSpan(gridKeywords, 2);

            tbConnectionString = new TextBox { ReadOnly = true, Multiline = true, Height = 48, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
            layout.Controls.Add(new Label { Text = "Connection string:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 3);
            layout.Controls.Add(tbConnectionString, 1, 3);

            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOk);
            layout.Controls.Add(buttons, 0, 4);
            layout.SetColumnSpan(buttons, 2);
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            Controls.Add(layout);

            SelectedDataSource = dataSources[0];
        }

        /// <summary>
        /// Shows the dialog modally and returns how it was closed.
        /// </summary>
        public static DialogResult Show(DataConnectionDialog dialog)
        {
            if (dialog == null)
                throw new ArgumentNullException(nameof(dialog));
            return dialog.ShowDialog();
        }

        /// <summary>
        /// The chosen data source. Choosing a source selects its default provider and offers its
        /// keywords, keeping the values already given for keywords it has too.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataSource SelectedDataSource
        {
            get { return selectedDataSource; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                // The unspecified source is made anew by each caller, so sources are matched by name.
                DataSource source = dataSources.First(s => s.Name == value.Name);
                selectedDataSource = source;
                selectedDataProvider = source.DefaultProvider;
                ResetEntries(null);
                Fill();
            }
        }

        /// <summary>
        /// The chosen provider; it must be one that the selected data source can use.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataProvider SelectedDataProvider
        {
            get { return selectedDataProvider; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                if (!selectedDataSource.Providers.Contains(value))
                    throw new InvalidOperationException("The data provider '" + value.Name + "' cannot be used with the data source '" + selectedDataSource.DisplayName + "'.");
                selectedDataProvider = value;
                ResetEntries(null);
                Fill();
            }
        }

        /// <summary>
        /// The connection string built from the keyword values that are not empty. Setting it
        /// reads its keywords into the dialog for the selected source and provider; a malformed
        /// string throws ArgumentException.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ConnectionString
        {
            get
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder(selectedDataProvider.UseOdbcRules);
                foreach (KeyValuePair<string, string> entry in entries)
                {
                    if (!string.IsNullOrWhiteSpace(entry.Key) && !string.IsNullOrEmpty(entry.Value))
                        builder[entry.Key.Trim()] = entry.Value;
                }
                return builder.ConnectionString;
            }
            set
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder(selectedDataProvider.UseOdbcRules);
                builder.ConnectionString = value ?? string.Empty;
                ResetEntries(builder);
                Fill();
            }
        }

        /// <summary>
        /// Sets the entries to the keywords of the selected source and provider. Values come from
        /// the given connection string, else from the current entries, else the keyword's default;
        /// keywords of the string that are not offered are added after them.
        /// </summary>
        private void ResetEntries(DbConnectionStringBuilder given)
        {
            Dictionary<string, string> known = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (given == null)
            {
                foreach (KeyValuePair<string, string> entry in entries)
                    known[entry.Key] = entry.Value;
            }
            else
            {
                foreach (string key in given.Keys)
                    known[key] = Convert.ToString(given[key]);
            }

            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            foreach (Keyword keyword in selectedDataSource.GetKeywords(selectedDataProvider))
            {
                string value;
                if (known.TryGetValue(keyword.Name, out value))
                    known.Remove(keyword.Name);
                else
                    value = keyword.DefaultValue;
                result.Add(new KeyValuePair<string, string>(keyword.Name, value));
            }
            if (given != null)
            {
                foreach (string key in given.Keys)
                {
                    if (known.ContainsKey(key))
                        result.Add(new KeyValuePair<string, string>(key, known[key]));
                }
            }
            entries = result;
        }

        /// <summary>
        /// Shows the selection and the entries.
        /// </summary>
        private void Fill()
        {
            filling = true;
            try
            {
                cbDataSource.SelectedItem = selectedDataSource;
                cbDataProvider.Items.Clear();
                cbDataProvider.Items.AddRange(selectedDataSource.Providers.ToArray());
                cbDataProvider.SelectedItem = selectedDataProvider;
                gridKeywords.Rows.Clear();
                foreach (KeyValuePair<string, string> entry in entries)
                    gridKeywords.Rows.Add(entry.Key, entry.Value);
                tbConnectionString.Text = ConnectionString;
            }
            finally
            {
                filling = false;
            }
        }

        /// <summary>
        /// Takes the entries back from the grid after the user edited it.
        /// </summary>
        private void ReadGrid()
        {
            if (filling)
                return;
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            foreach (DataGridViewRow row in gridKeywords.Rows)
            {
                if (row.IsNewRow)
                    continue;
                string key = Convert.ToString(row.Cells[0].Value);
                if (!string.IsNullOrWhiteSpace(key))
                    result.Add(new KeyValuePair<string, string>(key, Convert.ToString(row.Cells[1].Value)));
            }
            entries = result;
            tbConnectionString.Text = ConnectionString;
        }

        private void OnDataSourceChanged(object sender, EventArgs e)
        {
            if (!filling && cbDataSource.SelectedItem is DataSource source && source != selectedDataSource)
                SelectedDataSource = source;
        }

        private void OnDataProviderChanged(object sender, EventArgs e)
        {
            if (!filling && cbDataProvider.SelectedItem is DataProvider provider && provider != selectedDataProvider)
                SelectedDataProvider = provider;
        }
    }
}
