/*
 * A tree node for one tunnel item: it builds child nodes for the item's left and right ends and
 * tears them down again. The constructor caches the referenced object, its editor reference and
 * its runtime type. Populate then reads that cached state, and Clean releases the children.
 */
using System;
using System.Collections.Generic;
using Kernel.Messages;
using Kernel.Tag;
using Suite.Controls;

namespace TunnelingEditor
{
	internal class LeftRightItemNodeDocument : Suite.Controls.LogicalTreeNodeDocument
	{
		/// <summary>The node of a tunnel item (its left and right ends below it).</summary>
		public LeftRightItemNodeDocument(global::Suite.Controls.LogicalTreeNodeBase parent, global::Editors.IDocument document, global::Kernel.Tag.IReferencedObject referencedObject) : base(parent, document, referencedObject)
		{
			// These three fields back the properties below. The EditorReference getter casts the
			// stored value, so a non-null result from GetEditorReference that is not an
			// EditorReference makes that getter throw.
			logicalObject = referencedObject;
			editorReference = referencedObject.GetEditorReference();
			logicalObjectType = referencedObject.GetType();
		}

		protected object logicalObject = null;
		protected object editorReference = null;
		protected Type logicalObjectType = null;
		internal static object instance;

		public object LogicalObject
		{
			get
			{
				return logicalObject;
			}
			protected set
			{
				logicalObject = value;
			}
		}

		public EditorReference EditorReference
		{
			get
			{
				return (EditorReference)editorReference;
			}
			protected set
			{
				editorReference = value;
			}
		}

		public Type LogicalObjectType
		{
			get
			{
				return logicalObjectType;
			}
			protected set
			{
				logicalObjectType = value;
			}
		}

		public string LogicalObjectTypeName
		{
			get
			{
				string s;
				s = logicalObjectType.ToString();
				return s;
			}
		}

		public override void Populate()
		{
			LeftRightItemNodeEnd left = default;
			LeftRightItemNodeEnd right = default;
			TunnelingEditor.TunDocument a = default;
			// Only a tunneling editor reference gets child nodes; for any other reference the node
			// stays empty.
			if (EditorReference is TunnelingEditorReference)
			{
				TunnelingEditor.TunItem i;
				i = logicalObject as TunnelingEditor.TunItem;
				a = (object)Document as TunnelingEditor.TunDocument;
				// An empty TagLeft yields only "Right Item", even when TagRight is empty too. An
				// empty TagRight alone yields only "Left Item".
				if (i.TagLeft == string.Empty)
				{
					right = new LeftRightItemNodeEnd(this, a, (IReferencedObject)logicalObject, "Right Item");
					Items.Add(right);
				}
				else if (i.TagRight == string.Empty)
				{
					left = new LeftRightItemNodeEnd(this, a, (IReferencedObject)logicalObject, "Left Item");
					Items.Add(left);
				}
				else
				{
					// With both tags set, the right end is added before the left, so it shows
					// first.
					right = new LeftRightItemNodeEnd(this, a, (IReferencedObject)logicalObject, "Right Item");
					Items.Add(right);
					left = new LeftRightItemNodeEnd(this, a, (IReferencedObject)logicalObject, "Left Item");
					Items.Add(left);
				}
			}
		}

		public override void Clean()
		{
			System.Collections.Generic.IEnumerator<LogicalTreeNodeBase> d = default;
			if (Items != null)
			{
				d = Items.GetEnumerator();
				// Each child is cleaned before the list is cleared. The finally block disposes the
				// enumerator even if a child's Clean throws, and in that case Clear is skipped.
				try
				{
					while (d.MoveNext())
					{
						d.Current.Clean();
					}
				}
				finally
				{
					if (d != null)
					{
						d.Dispose();
					}
				}
				Items.Clear();
			}

			return;
		}

		internal static bool HasNoInstance()
		{
			return instance == null;
		}

		/// <summary>
		/// Returns null while the static instance is unset.
		/// </summary>
		internal static LeftRightItemNodeDocument GetInstance()
		{
			return (LeftRightItemNodeDocument)instance;
		}
	}
}
