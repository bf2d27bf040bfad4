using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using ViewFactories;
using WPFHelpers;

namespace DatabaseEditor
{
    /// <summary>
    /// The studio's editor of database connection documents (*.db under Driver\Database): it hands
    /// the editor framework the document factory and the view factory of this part.
    /// </summary>
    public class DBEditor : AbstractEditor, ICommunicationEditor
    {
        public DBEditor()
            : base(new DBDocumentFactory(), new DatabaseViewFactory())
        {
        }

        public override BitmapImage DocumentIcon
        {
            get { return Res.LoadBmpPackedImage(@"\Icons\DatabaseEditor.ico", "DatabaseEditor"); }
        }

        public override BitmapImage EditorIcon
        {
            get { return Res.LoadBmpPackedImage(@"\Icons\DatabaseEditor.ico", "DatabaseEditor"); }
        }

        public override Uri DocumentIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\DatabaseEditor.ico", "DatabaseEditor"); }
        }

        public override Uri EditorIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\DatabaseEditor.ico", "DatabaseEditor"); }
        }

        public override string Name
        {
            get { return "Database"; }
        }

        public override string Extention
        {
            get { return "db"; }
        }

        public override string DocDirectory
        {
            get { return Paths.DOC_DIRECTORY_DATABASE; }
        }

        public override string Server
        {
            get { return ServerType.DB.ToString(); }
        }

        public override string ComboName
        {
            get { return ServerType.DB.ToString(); }
        }

        public override bool IncludeInLogicalTree
        {
            get { return true; }
        }

        public override bool IncludeDocsInLogicalTree
        {
            get { return true; }
        }

        public override ELogicalTreeOrder getLogicalTreeOrder
        {
            get { return ELogicalTreeOrder.Driver; }
        }

        public override IList<string> Groups
        {
            get
            {
                IList<string> groups = new List<string>();
                foreach (string name in GetAllDocuments())
                    groups.Add(@"Database\" + name);
                return groups;
            }
        }

        /// <summary>
        /// Creates the channel document of a database device; an existing file is left as it is.
        /// </summary>
        public override void CreateDeviceDocument(string path, object info = null)
        {
            if (File.Exists(path))
                return;
            DBDocument document = new DBDocument();
            document.Editor = new DBEditor();
            document.Path = path;
            document.IsDriverDevice = true;
            document.SaveForced();
        }

        /// <summary>
        /// Takes into the document the values of its connection item (the project's database
        /// connection of that name); a connectionItem given first replaces the document's own.
        /// </summary>
        public bool UpdateConnectionItem(DBDocument document, string connectionItem)
        {
            if (document == null)
                return false;
            if (connectionItem != null)
                document.ConnectionItem = connectionItem;
            return document.UpdateConnectionItem(false);
        }

        /// <summary>
        /// After the project's database connections changed: a document whose connection item no
        /// longer exists loses it, the others take the item's new values. Changed documents are saved.
        /// </summary>
        public void UpdateConnectionItems()
        {
            foreach (DBDocument doc in LoadAllDocuments().OfType<DBDocument>())
            {
                bool changed = false;
                if (!string.IsNullOrEmpty(doc.ConnectionItem))
                {
                    if (!ProjectSettingsHandler.DataBaseConnections.Keys.Contains(doc.ConnectionItem))
                    {
                        doc.ConnectionItem = "";
                        changed = true;
                    }
                    else
                        changed = doc.UpdateConnectionItem(false);
                }
                if (changed)
                    doc.Save();
            }
        }

        /// <summary>
        /// Points the documents that use the connection oldItemName at newItemName, which must be
        /// one of the project's connections.
        /// </summary>
        public void RenameConnectionItem(string oldItemName, string newItemName)
        {
            if (!ProjectSettingsHandler.DataBaseConnections.Keys.Contains(newItemName))
                return;

            foreach (DBDocument doc in LoadAllDocuments().OfType<DBDocument>())
            {
                if (!string.IsNullOrEmpty(doc.ConnectionItem) && doc.ConnectionItem.Equals(oldItemName))
                {
                    doc.ConnectionItem = newItemName;
                    doc.Save();
                }
            }
        }

        /// <summary>
        /// The connection items that database documents use, each once.
        /// </summary>
        public List<string> GetConnectionItemsInUse()
        {
            return LoadAllDocuments().OfType<DBDocument>()
                .Select(doc => doc.ConnectionItem)
                .Where(item => !string.IsNullOrEmpty(item))
                .Distinct()
                .ToList();
        }
    }
}
