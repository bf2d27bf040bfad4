/*
 * Builds a logical-tree node for a tunnel item document that, when populated, shows child nodes
 * for the item's ends. The constructors capture the referenced object, its editor reference and
 * its runtime type. Populate reads these to decide which end nodes to add, and Clean tears the
 * children down recursively. Accessors expose the captured values, and only subclasses can set
 * them.
 */
using System;
using Kernel.Messages;
using TunnelingEditor;
using Suite.Controls;
using Tunnel.Nodes;

namespace App.Tunneling.Views
{
    /// <summary>
    /// Logical node Document - TunItemReferenced
    /// </summary>
    class TunnelDocumentNode : LogicalTreeNodeDocument
    {
        /// <summary>
        /// Uses the referenced object's string form as the node name, then passes everything to the
        /// four-argument constructor.
        /// </summary>
        public TunnelDocumentNode(global::Suite.Controls.LogicalTreeNodeBase parent, global::Editors.IDocument document, global::Kernel.Tag.IReferencedObject referencedObject) : this(parent, document, referencedObject, System.Convert.ToString(referencedObject))
        {
        }

        /// <summary>The node of a tunnel item (its left and right ends below it).</summary>
        public TunnelDocumentNode(global::Suite.Controls.LogicalTreeNodeBase parent, global::Editors.IDocument document, global::Kernel.Tag.IReferencedObject referencedObject, string name) : base(parent, document, referencedObject, name)
        {
            // These are captured once here, so Populate and GetTypeName see the values from
            // construction unless a subclass replaces them through the protected setters.
            Source = referencedObject;
            Reference = referencedObject.GetEditorReference();
            ObjectType = referencedObject.GetType();
        }

        protected object Source;
        protected EditorReference Reference;
        protected Type ObjectType;
        private static TunnelDocumentNode _instance;

        [System.Runtime.CompilerServices.SpecialName]
        public object GetSource() => Source;

        [System.Runtime.CompilerServices.SpecialName]
        protected void SetSource(object a)
        {
            Source = a;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public EditorReference GetReference() => Reference;

        [System.Runtime.CompilerServices.SpecialName]
        protected void SetReference(EditorReference a)
        {
            Reference = a;
        }

        public Type LogicalObjectType
        {
            get
            { return ObjectType; }
            protected set
            { ObjectType = value; }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetTypeName() => ObjectType.ToString();

        public override void Populate()
        {
            // Children are added only for tunneling editor references; any other reference leaves
            // the node without children.
            if (!(GetReference() is TunnelingEditorReference))
                return;

            TunItem item = Source as TunItem;
            TunDocument doc = Document as TunDocument;

            // An empty left tag gives only a Right Item child and an empty right tag gives only a
            // Left Item child; otherwise both are added, Right first. If both tags are empty, the
            // left check runs first and adds a single Right Item. Every child wraps the same
            // Source object.
            if (item.TagLeft == String.Empty)
            {
                Items.Add(new TunnelItemNode(this, doc, 
                    (Kernel.Tag.IReferencedObject)Source, "Right Item"));
                return;
            }

            if (item.TagRight == String.Empty)
            {
                Items.Add(new TunnelItemNode(this, doc, 
                    (Kernel.Tag.IReferencedObject)Source, "Left Item"));
                return;
            }

            Items.Add(new TunnelItemNode(this, doc, 
                (Kernel.Tag.IReferencedObject)Source, "Right Item"));
            Items.Add(new TunnelItemNode(this, doc, 
                (Kernel.Tag.IReferencedObject)Source, "Left Item"));
        }

        public override void Clean()
        {
            if (Items != null)
            {
                // Each child is cleaned before the list is cleared, so the whole subtree is torn
                // down depth first.
                foreach (LogicalTreeNodeBase child in Items)
                    child.Clean();

                Items.Clear();
            }
        }

        internal static bool HasNoInstance()
        {
            return _instance == null;
        }

        internal static TunnelDocumentNode GetInstance()
        {
            return _instance;
        }
    }
}
