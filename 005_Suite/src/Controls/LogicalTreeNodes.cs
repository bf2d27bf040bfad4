using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Suite.Controls
{
    /// <summary>
    /// The nodes of the logical tree (LogicalTreeView, written from its callers): the root (LogicalTreeNodeRoot) holds
    /// one node an editor, an editor node its documents, a document node the document's logical objects
    /// (IDocument.getLogicalObjects). The view shows them through the data templates of logicaltreeview.xaml
    /// (NodeName, Items).
    /// </summary>
    public abstract class LogicalTreeNodeBase : INotifyPropertyChanged
    {
        private string nodeName;
        private bool isExpanded;
        private bool isSelected;

        protected LogicalTreeNodeBase(LogicalTreeNodeBase parent, string name, Uri icon)
        {
            Parent = parent;
            nodeName = name;
            Icon = icon;
            Items = new ObservableCollection<LogicalTreeNodeBase>();
        }

        public LogicalTreeNodeBase Parent { get; }

        public ObservableCollection<LogicalTreeNodeBase> Items { get; set; }

        public Uri Icon { get; protected set; }

        public string NodeName
        {
            get { return nodeName; }
            set { nodeName = value; OnPropertyChanged(nameof(NodeName)); }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; OnPropertyChanged(nameof(IsExpanded)); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Fills the node's children.</summary>
        public virtual void Populate()
        {
        }

        /// <summary>Cleans the children (whole subtrees) and removes them.</summary>
        public virtual void Clean()
        {
            foreach (LogicalTreeNodeBase item in Items)
                item.Clean();
            Items.Clear();
        }

        /// <summary>Orders the children: by type then name (Type, TypeAsc), reversed (Reverse), else by name; None keeps them.</summary>
        public virtual void Order(ELogicalTreeOrder eOrder)
        {
            if (eOrder == ELogicalTreeOrder.None || Items.Count < 2)
                return;

            IEnumerable<LogicalTreeNodeBase> ordered;
            if (eOrder == ELogicalTreeOrder.Type || eOrder == ELogicalTreeOrder.TypeAsc)
                ordered = Items.OrderBy(n => n.GetType().Name, StringComparer.Ordinal).ThenBy(n => n.NodeName, StringComparer.OrdinalIgnoreCase);
            else if (eOrder == ELogicalTreeOrder.Reverse)
                ordered = Items.OrderByDescending(n => n.NodeName, StringComparer.OrdinalIgnoreCase);
            else
                ordered = Items.OrderBy(n => n.NodeName, StringComparer.OrdinalIgnoreCase);

            List<LogicalTreeNodeBase> sorted = ordered.ToList();
            Items.Clear();
            foreach (LogicalTreeNodeBase node in sorted)
                Items.Add(node);
        }

        /// <summary>The first direct child of that name, or null.</summary>
        public LogicalTreeNodeBase FindChildByName(string name)
        {
            return Items.FirstOrDefault(n => n.NodeName == name);
        }

        public override string ToString()
        {
            return NodeName;
        }
    }

    /// <summary>A node of the tree below the root: it knows its editor and, below an editor, its document.</summary>
    public class LogicalTreeNode : LogicalTreeNodeBase
    {
        public LogicalTreeNode(LogicalTreeNodeBase parent, string name, Uri icon, IEditor editor, IDocument document)
            : base(parent, name, icon)
        {
            Editor = editor;
            Document = document;
        }

        public IEditor Editor { get; protected set; }

        public IDocument Document { get; protected set; }

        public string DocumentPath
        {
            get { return Document?.Path; }
        }

        public virtual bool IsLogicalObject
        {
            get { return false; }
        }

        public bool IsRenaming { get; set; }
    }

    /// <summary>The node of an editor: its documents (the editor's files), when the editor shows them in the tree.</summary>
    public class LogicalTreeNodeEditor : LogicalTreeNode
    {
        public LogicalTreeNodeEditor(LogicalTreeNodeBase parent, IEditor editor)
            : base(parent, editor.Name, editor.EditorIconUri, editor, null)
        {
        }

        public override void Populate()
        {
            Clean();
            if (!Editor.IncludeDocsInLogicalTree)
                return;

            foreach (string path in Editor.GetAllDocuments())
            {
                IDocument document = Editor.CreateDocument(path);
                if (document == null)
                    continue;
                LogicalTreeNodeDocument node = new LogicalTreeNodeDocument(ParentFor(path), Editor, document);
                node.Parent.Items.Add(node);
                node.Populate();
            }
            Order(Editor.getLogicalTreeOrder);
        }

        /// <summary>The node a document goes under: the editor node itself.</summary>
        protected virtual LogicalTreeNodeBase ParentFor(string documentPath)
        {
            return this;
        }
    }

    /// <summary>
    /// The node of a communication editor (drivers, OPC, database, VXL): its documents grouped under one host node a
    /// folder of the editor (the channel or server the documents belong to).
    /// </summary>
    public class LogicalTreeNodeCommEditor : LogicalTreeNodeEditor
    {
        public LogicalTreeNodeCommEditor(LogicalTreeNodeBase parent, IEditor editor)
            : base(parent, editor)
        {
        }

        protected override LogicalTreeNodeBase ParentFor(string documentPath)
        {
            string folder = Path.GetFileName(Path.GetDirectoryName(documentPath));
            string editorFolder = Path.GetFileName(Editor.Path.TrimEnd('\\', '/'));
            if (string.IsNullOrEmpty(folder) || string.Equals(folder, editorFolder, StringComparison.OrdinalIgnoreCase))
                return this;

            LogicalTreeNodeBase host = FindChildByName(folder);
            if (host == null)
            {
                host = new LogicalTreeNodeCommHost(this, folder);
                Items.Add(host);
            }
            return host;
        }
    }

    /// <summary>A host (channel, server) of a communication editor, holding its documents.</summary>
    public class LogicalTreeNodeCommHost : LogicalTreeNode
    {
        public LogicalTreeNodeCommHost(LogicalTreeNodeEditor parent, string name)
            : base(parent, name, parent.Editor.EditorIconUri, parent.Editor, null)
        {
        }
    }

    /// <summary>The node of a document: its logical objects.</summary>
    public class LogicalTreeNodeDocument : LogicalTreeNode
    {
        public LogicalTreeNodeDocument(LogicalTreeNodeBase parent, IEditor editor, IDocument document)
            : base(parent, Paths.GetFullNameFromPath(document.Path).Replace('\\', '/'), editor.DocumentIconUri, editor, document)
        {
        }

        /// <summary>A node of one referenced object of a document that has children of its own (tags vectors, tunnels).</summary>
        public LogicalTreeNodeDocument(LogicalTreeNodeBase parent, IDocument document, IReferencedObject referencedObject)
            : this(parent, document, referencedObject, Convert.ToString(referencedObject))
        {
        }

        public LogicalTreeNodeDocument(LogicalTreeNodeBase parent, IDocument document, IReferencedObject referencedObject, string name)
            : base(parent, name, document?.Editor?.DocumentIconUri, document?.Editor, document)
        {
            ReferencedObject = referencedObject;
        }

        public IReferencedObject ReferencedObject { get; }

        public override void Populate()
        {
            Clean();
            if (Document == null || ReferencedObject != null)
                return;

            foreach (object logicalObject in Document.getLogicalObjects())
            {
                if (logicalObject is IReferencedObject referenced)
                {
                    LogicalTreeNodeLogicalObject node = new LogicalTreeNodeLogicalObject(this, Document, referenced);
                    Items.Add(node);
                    node.Populate();
                }
            }
        }
    }

    /// <summary>The node of one logical object of a document (a tag, a screen object, ...): it highlights it in its view.</summary>
    public class LogicalTreeNodeLogicalObject : LogicalTreeNode
    {
        public LogicalTreeNodeLogicalObject(LogicalTreeNodeBase parent, IDocument document, IReferencedObject referencedObject)
            : base(parent, Convert.ToString(referencedObject), document?.Editor?.DocumentIconUri, document?.Editor, document)
        {
            LogicalObject = referencedObject;
        }

        public IReferencedObject LogicalObject { get; }

        public EditorReference LogicalObjectReference
        {
            get { return LogicalObject.GetEditorReference(); }
        }

        public override bool IsLogicalObject
        {
            get { return true; }
        }
    }
}
