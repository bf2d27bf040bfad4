/*
 * Tree node for a tunnel item whose Populate adds child nodes for the item's ends. A child is
 * added for each end whose tag is not empty. Clean empties the children recursively.
 */
using System;
using Nodes;
using Kernel;
using Kernel.Messages;
using Kernel.Tag;
using Suite.Controls;
using TunnelingEditor;
using ReferencedNodes;

namespace Tunneling;

internal class TunnelingTreeNode : LogicalTreeNodeDocument
{
	/// <summary>
	/// The node's name defaults to the string form of the referenced object.
	/// </summary>
	public TunnelingTreeNode(global::Suite.Controls.LogicalTreeNodeBase parent, global::Editors.IDocument document, global::Kernel.Tag.IReferencedObject referencedObject) : this(parent, document, referencedObject, System.Convert.ToString(referencedObject))
	{
	}

	/// <summary>The node of a tunnel item (its left and right ends below it).</summary>
	public TunnelingTreeNode(global::Suite.Controls.LogicalTreeNodeBase parent, global::Editors.IDocument document, global::Kernel.Tag.IReferencedObject referencedObject, string name) : base(parent, document, referencedObject, name)
	{
		Item = referencedObject;
		Reference = referencedObject.GetEditorReference();
		LogicalType = referencedObject.GetType();
	}

	protected object Item;

	protected EditorReference Reference;

	protected Type LogicalType;

	public object GetItem()
	{
		return Item;
	}

	protected void SetItem(object value)
	{
		Item = value;
	}

	public EditorReference GetReference()
	{
		return Reference;
	}

	protected void SetReference(EditorReference value)
	{
		Reference = value;
	}

	public Type LogicalObjectType
	{
		get
		{
			return LogicalType;
		}
		protected set
		{
			LogicalType = value;
		}
	}

	public string GetLogicalTypeName()
	{
		return LogicalType.ToString();
	}

	public override void Populate()
	{
		// Only a TunnelingEditorReference gets children; Item and Document are then read as
		// TunItem and TunDocument.
		if (GetReference() is TunnelingEditorReference)
		{
			TunItem tunItem = Item as TunItem;
			TunDocument tunDocument = Document as TunDocument;
			TunnelItemNode tunnelItemNode;
			// Only an exact empty string counts as a missing end; a null tag is treated as
			// present. If both tags are empty, only "Right Item" is added, because the left check
			// runs first.
			if (tunItem.TagLeft == string.Empty)
			{
				tunnelItemNode = new TunnelItemNode(this, tunDocument, (IReferencedObject)Item, "Right Item");
				Items.Add(tunnelItemNode);
				return;
			}
			if (tunItem.TagRight == string.Empty)
			{
				tunnelItemNode = new TunnelItemNode(this, tunDocument, (IReferencedObject)Item, "Left Item");
				Items.Add(tunnelItemNode);
				return;
			}
			// With both ends set, the "Right Item" child is added before the "Left Item" child.
			// These children are created but not populated here.
			TunnelItemNode tunnelItemNode2 = new TunnelItemNode(this, tunDocument, (IReferencedObject)Item, "Right Item");
			Items.Add(tunnelItemNode2);
			TunnelItemNode tunnelItemNode3 = new TunnelItemNode(this, tunDocument, (IReferencedObject)Item, "Left Item");
			Items.Add(tunnelItemNode3);
		}
	}

	public override void Clean()
	{
		if (Items != null)
		{
			// Each child's Clean runs before the list is cleared.
			foreach (LogicalTreeNodeBase item in Items)
			{
				item.Clean();
			}
			Items.Clear();
		}
	}
}
