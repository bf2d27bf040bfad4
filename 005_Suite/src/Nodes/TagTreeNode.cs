/*
 * Builds a tree node for a tag's referenced object and fills its children from a container: a
 * one-, two- or three-dimensional vector, or a TagManager. Elements judged to be ITag become
 * LogicalTreeNodeLogicalObject children. For vectors this is decided once by the vector's sample;
 * for the manager it is decided entry by entry. Other elements become nested TagTreeNodes that use
 * the element itself as their container, so Populate recurses down the structure. GetDataTypeName
 * asks TagManager for a display type by the reference's name and falls back to the runtime type
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Nodes;
using ReferencedNodes;
using Kernel;
using Kernel.Messages;
using Kernel.Tag;
using Suite.Controls;

namespace Nodes;

internal partial class TagTreeNode : LogicalTreeNodeDocument
{
	/// <summary>The node of a tag's referenced object; container is what its children come from (a vector).</summary>
	public TagTreeNode(global::Suite.Controls.LogicalTreeNodeBase parent, global::Editors.IDocument document, global::Kernel.Tag.IReferencedObject referencedObject, object container) : base(parent, document, referencedObject)
	{
		SourceObject = referencedObject;
		Container = container;
		// GetDataTypeName later casts this to TagEditorReference; any other kind of reference
		// makes that cast throw, which is caught there.
		Reference = referencedObject.GetEditorReference();
		LogicalType = referencedObject.GetType();
	}

	protected object SourceObject;

	protected object Container;

	protected EditorReference Reference;

	protected Type LogicalType;

	public object GetSourceObject()
	{
		return SourceObject;
	}

	protected void SetSourceObject(object value)
	{
		SourceObject = value;
	}

	public object GetContainer()
	{
		return Container;
	}

	protected void SetContainer(object value)
	{
		Container = value;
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

	public string GetDataTypeName()
	{
		try
		{
			string namePropertyValue = ((TagEditorReference)Reference).m_sName;
			// Lookup order: a UDT reference returns "Datatype" first, then a tag by name, then a
			// dynamic vector, then a tag found through a vector.
			if (((TagEditorReference)Reference).m_isUDT)
			{
				return "Datatype";
			}
			ITag iTag = TagManager.GetITag(namePropertyValue);
			if (iTag != null)
			{
				return iTag.Type.ToString();
			}
			// A DynamicLength of -1 means no dynamic vector has this name; otherwise the type
			// string comes from that vector's sample element.
			if (TagManager.DynamicLength(namePropertyValue) != -1)
			{
				return TagManager.GetDynamicVector(namePropertyValue).getSample().StringType;
			}
			iTag = TagManager.GetITagFromVector(namePropertyValue);
			if (iTag != null)
			{
				return iTag.Type.ToString();
			}
		}
		catch (Exception)
		{
		}
		// Reached when no lookup matched or any of them threw; the name of LogicalType is the
		// fallback.
		return LogicalType.ToString();
	}

	public override void Clean()
	{
		// Each child's Clean runs before this level's list is emptied, so the whole subtree is
		// cleaned recursively.
		if (Items != null)
		{
			foreach (LogicalTreeNodeBase item in Items)
			{
				item.Clean();
			}
			Items.Clear();
		}
	}

	public override void Populate()
	{
		// A node without a container is a leaf and gets no children.
		if (Container == null)
		{
			return;
		}
		// Repopulating drops the old children first, so repeated calls do not stack duplicate
		// entries.
		if (Items.Count > 0)
		{
			Clean();
		}
		if (Container is AbstractVector)
		{
			if (Container is Vector1Dim)
			{
				Vector1Dim vector1Dim = Container as Vector1Dim;
				// The sample alone decides the child kind for every element; each element is cast
				// to IReferencedObject, so a non-referenced element throws InvalidCastException.
				if (vector1Dim.getSample() is ITag)
				{
					for (int i = 0; i < vector1Dim.Count; i++)
					{
						LogicalTreeNodeLogicalObject logicalTreeNodeLogicalObject = new LogicalTreeNodeLogicalObject(this, Document, (IReferencedObject)vector1Dim[i]);
						Items.Add(logicalTreeNodeLogicalObject);
						logicalTreeNodeLogicalObject.Populate();
					}
				}
				else
				{
					for (int j = 0; j < vector1Dim.Count; j++)
					{
						// The element is both the referenced object and the container. If it is
						// itself a vector it is expanded further; otherwise its Populate matches
						// no container type and adds nothing.
						TagTreeNode tagTreeNode = new TagTreeNode(this, Document, (IReferencedObject)vector1Dim[j], vector1Dim[j]);
						Items.Add(tagTreeNode);
						tagTreeNode.Populate();
					}
				}
				return;
			}
			if (Container is Vector2Dim)
			{
				Vector2Dim vector2Dim = Container as Vector2Dim;
				if (vector2Dim.getSample() is ITag)
				{
					// Children are added in row-major order: with Size1 = 2 and Size2 = 3 the
					// order is (0,0), (0,1), (0,2), (1,0), (1,1), (1,2), giving six children.
					for (int k = 0; k < vector2Dim.Size1.ValueInt; k++)
					{
						for (int l = 0; l < vector2Dim.Size2.ValueInt; l++)
						{
							LogicalTreeNodeLogicalObject logicalTreeNodeLogicalObject2 = new LogicalTreeNodeLogicalObject(this, Document, (IReferencedObject)vector2Dim[k, l]);
							Items.Add(logicalTreeNodeLogicalObject2);
							logicalTreeNodeLogicalObject2.Populate();
						}
					}
				}
				else
				{
					for (int m = 0; m < vector2Dim.Size1.ValueInt; m++)
					{
						for (int n = 0; n < vector2Dim.Size2.ValueInt; n++)
						{
							TagTreeNode tagTreeNode2 = new TagTreeNode(this, Document, (IReferencedObject)vector2Dim[m, n], vector2Dim[m, n]);
							Items.Add(tagTreeNode2);
							tagTreeNode2.Populate();
						}
					}
				}
				return;
			}
			if (Container is Vector3Dim)
			{
				Vector3Dim vector3Dim = Container as Vector3Dim;
				if (vector3Dim.getSample() is ITag)
				{
					// The same row-major order applies, with the last index varying fastest.
					for (int num = 0; num < vector3Dim.Size1.ValueInt; num++)
					{
						for (int num2 = 0; num2 < vector3Dim.Size2.ValueInt; num2++)
						{
							for (int num3 = 0; num3 < vector3Dim.Size3.ValueInt; num3++)
							{
								LogicalTreeNodeLogicalObject logicalTreeNodeLogicalObject3 = new LogicalTreeNodeLogicalObject(this, Document, (IReferencedObject)vector3Dim[num, num2, num3]);
								Items.Add(logicalTreeNodeLogicalObject3);
								logicalTreeNodeLogicalObject3.Populate();
							}
						}
					}
				}
				else
				{
					for (int num4 = 0; num4 < vector3Dim.Size1.ValueInt; num4++)
					{
						for (int num5 = 0; num5 < vector3Dim.Size2.ValueInt; num5++)
						{
							for (int num6 = 0; num6 < vector3Dim.Size3.ValueInt; num6++)
							{
								TagTreeNode tagTreeNode3 = new TagTreeNode(this, Document, (IReferencedObject)vector3Dim[num4, num5, num6], vector3Dim[num4, num5, num6]);
								Items.Add(tagTreeNode3);
								tagTreeNode3.Populate();
							}
						}
					}
				}
				return;
			}
		}
		else if (Container is TagManager)
		{
			IList<object> tags = (Container as TagManager).Tags;
			// A manager without a tag list yields no children.
			if (tags == null)
			{
				return;
			}
			LogicalTreeNodeBase logicalTreeNodeBase = null;
			for (int num7 = 0; num7 < tags.Count; num7++)
			{
				// Here the ITag test is made per entry, so one manager can produce both kinds of
				// child.
				if (tags[num7] is ITag)
				{
					logicalTreeNodeBase = new LogicalTreeNodeLogicalObject(this, Document, (IReferencedObject)tags[num7]);
				}
				else
				{
					logicalTreeNodeBase = new TagTreeNode(this, Document, (IReferencedObject)tags[num7], tags[num7]);
				}
				if (logicalTreeNodeBase != null)
				{
					Items.Add(logicalTreeNodeBase);
					logicalTreeNodeBase.Populate();
				}
			}
		}
	}
}
