// Stands in for Microsoft.Data.ConnectionUI: the file that keeps the data source and provider
// last chosen in the data connection dialog (DataConnection.xml in the given folder, or beside
// the program when none is given).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Data.ConnectionUI
{
    public class DataConnectionConfiguration
    {
        private const string ConfigFileName = "DataConnection.xml";

        private readonly string fullFilePath;
        private readonly XDocument document;

        /// <summary>
        /// Reads the configuration file of the folder, if it exists; a path that is not valid or
        /// a file that is not XML throws.
        /// </summary>
        public DataConnectionConfiguration(string path)
        {
            fullFilePath = Path.GetFullPath(Path.Combine(path ?? AppContext.BaseDirectory, ConfigFileName));
            document = File.Exists(fullFilePath)
                ? XDocument.Load(fullFilePath)
                : new XDocument(new XElement("ConnectionDialog"));
        }

        /// <summary>
        /// Selects in the dialog the data source and provider saved in the file. A saved source
        /// or provider that the dialog does not know leaves the dialog's own choice.
        /// </summary>
        public void LoadConfiguration(DataConnectionDialog dialog)
        {
            if (dialog == null)
                throw new ArgumentNullException(nameof(dialog));

            XElement selection = document.Root?.Element("DataSourceSelection");
            if (selection == null)
                return;

            string sourceName = (string)selection.Element("SelectedSource");
            DataSource source = DataSource.Named.FirstOrDefault(s => s.Name == sourceName);
            if (source == null)
            {
                if (sourceName != string.Empty)
                    return;
                // An empty name is the unspecified source.
                source = DataSource.CreateUnspecified();
            }
            dialog.SelectedDataSource = source;

            string providerName = (string)selection.Element("SelectedProvider");
            DataProvider provider = dialog.SelectedDataSource.Providers.FirstOrDefault(p => p.Name == providerName);
            if (provider != null)
                dialog.SelectedDataProvider = provider;
        }

        /// <summary>
        /// Writes the dialog's data source and provider to the file.
        /// </summary>
        public void SaveConfiguration(DataConnectionDialog dialog)
        {
            if (dialog == null)
                throw new ArgumentNullException(nameof(dialog));

            XElement root = document.Root;
            root.Element("DataSourceSelection")?.Remove();
            root.Add(new XElement("DataSourceSelection",
                new XElement("SelectedSource", dialog.SelectedDataSource.Name ?? string.Empty),
                new XElement("SelectedProvider", dialog.SelectedDataProvider.Name)));
            document.Save(fullFilePath);
        }
    }
}
