/*
 * Represents one node of a logical tree built over tag data, turning its source object into child
 * nodes on demand. The constructor stores the referenced object, the source, the object's editor
 * reference and the source's runtime type. Populate first empties existing children through Clean,
 * then walks the source: a one-, two- or three-dimensional vector yields one child per element,
 * and a TagManager yields one child per entry in its Tags list. Children whose element is an ITag
 * become LogicalTreeNodeLogicalObject nodes, while other elements become nested TagVectorNode
 * nodes that populate themselves recursively. GetDataTypeName derives a display type name from the
 * editor reference and falls back to the source's type name on any exception.
 */
using System;
using System.Collections.Generic;
using Kernel;
using Kernel.Tag;
using Kernel.Messages;
using Suite.Controls;
namespace Model
{
	
	internal partial class TagVectorNode : LogicalTreeNodeDocument
	{
		/// <summary>The node of a vector element; source is the element its children come from.</summary>
		public TagVectorNode(global::Suite.Controls.LogicalTreeNodeBase parent, global::Editors.IDocument document, global::Kernel.Tag.IReferencedObject referencedObject, object source) : base(parent, document, referencedObject)
		{
			Payload = referencedObject;
			Source = source;
			// referencedObject must be non-null, because its editor reference is read here during
			// construction.
			EditorRef = referencedObject.GetEditorReference();
			// source must also be non-null at construction, since its runtime type is read here;
			// LogicalObjectType and GetObjectTypeName report this captured type, not the type of
			// any later source.
			ObjectType = source.GetType();
		}

		/// <summary>
		/// Holds the referenced object given to the constructor; GetPayload returns it and
		/// subclasses may replace it through SetPayload.
		/// </summary>
		protected object Payload;

		protected object Source;

		/// <summary>
		/// GetDataTypeName casts this to TagEditorReference, so any other reference type makes that
		/// method fall back to the object type name.
		/// </summary>
		protected EditorReference EditorRef;

		protected Type ObjectType;

		
		public object GetPayload()
		{
			return this.Payload;
		}

		
		protected void SetPayload(object payload)
		{
			this.Payload = payload;
		}

		
		public object GetSource()
		{
			return this.Source;
		}

		
		protected void SetSource(object source)
		{
			this.Source = source;
		}

		
		public EditorReference GetEditorReference()
		{
			return this.EditorRef;
		}

		
		protected void SetEditorReference(EditorReference reference)
		{
			this.EditorRef = reference;
		}

		
		public Type LogicalObjectType
		{
			
			get
			{
				return this.ObjectType;
			}
			
			protected set
			{
				this.ObjectType = value;
			}
		}

		
		/// <summary>
		/// Type.ToString gives the namespace-qualified type name of the captured source type.
		/// </summary>
		public string GetObjectTypeName()
		{
			return this.ObjectType.ToString();
		}

		
		public string GetDataTypeName()
		{
			try
			{
                ITag tag = null;
                ITag tag2 = null;
				string result;
                // A failed cast here throws InvalidCastException, which the catch below turns into
                // the type-name fallback.
                if (((TagEditorReference)this.EditorRef).m_isUDT)
                {
					result = "Datatype";
                }
                else
                {
                    string name = ((TagEditorReference)this.EditorRef).m_sName;
                    // A result of -1 sends the name down the fixed-tag path; any other value
                    // treats it as a dynamic vector whose sample element supplies the type string.
                    if (TagManager.DynamicLength(name) == -1)
                    {
                        // The name is first looked up as a vector element and only then as a plain
                        // tag.
                        tag2 = TagManager.GetITagFromVector(name);
                        if (tag2 != null)
                        {
                            EnumTagType type = tag2.Type;
							result = type.ToString();
                        }
                        else
                        {
                            // If this lookup also returns null, reading Type throws and the catch
                            // returns the object type name instead.
                            tag = TagManager.GetITag(name);
                            EnumTagType type = tag.Type;
							result = type.ToString();
                        }
                    }
                    else
                    {
                        AbstractVector dynamicVector = TagManager.GetDynamicVector(name);
                        AbstractTypeString sample = dynamicVector.getSample();
						result = sample.StringType;
                    }
                }
				return result;
			}
			catch (Exception)
			{
			}
			// Reached only when one of the steps above throws, so the caller always gets a
			// non-null name as long as ObjectType was set.
			return this.ObjectType.ToString();
		}

		
		public override void Clean()
		{
            // Each child is cleaned before the list is cleared, so the whole subtree is emptied,
            // not just this level; a null Items list leaves nothing to do.
            if (this.Items != null)
            {
                IEnumerator<LogicalTreeNodeBase> enumerator = this.Items.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        LogicalTreeNodeBase current = enumerator.Current;
                        current.Clean();
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                this.Items.Clear();
            }
		}

		
		public override void Populate()
		{
            // A null source leaves any existing children in place and adds none.
            if (this.Source != null)
            {
                // Clearing first makes a repeated Populate rebuild the children instead of
                // appending duplicates.
                if (this.Items.Count > 0)
                {
                    this.Clean();
                }
                // The vector kinds are tested in turn; an AbstractVector that is none of the three
                // returns without adding children.
                if (this.Source is AbstractVector)
                {
                    if (this.Source is Vector1Dim)
                    {
                        Vector1Dim vector1Dim = (Vector1Dim)this.Source;
                        // The sample element decides the node kind for the whole vector, so every
                        // element is cast to IReferencedObject and treated the same way.
                        if (vector1Dim.getSample() is ITag)
                        {
                            int i = 0;
                            while (i < vector1Dim.Count)
                            {
                                LogicalTreeNodeLogicalObject logicalTreeNodeLogicalObject = new LogicalTreeNodeLogicalObject(this, this.Document, (IReferencedObject)vector1Dim[i]);
                                this.Items.Add(logicalTreeNodeLogicalObject);
                                logicalTreeNodeLogicalObject.Populate();
                                i++;
                            }
                        }
                        else
                        {
                            int i = 0;
                            while (i < vector1Dim.Count)
                            {
                                // The element is passed as both referenced object and source, so
                                // its own contents become grandchildren and the recursion depth
                                // follows the nesting of the vectors.
                                TagVectorNode tagVectorNode = new TagVectorNode(this, this.Document, (IReferencedObject)vector1Dim[i], vector1Dim[i]);
                                this.Items.Add(tagVectorNode);
                                tagVectorNode.Populate();
                                i++;
                            }
                        }
                        return;
                    }
                    if (this.Source is Vector2Dim)
                    {
                        Vector2Dim vector2Dim = (Vector2Dim)this.Source;
                        if (vector2Dim.getSample() is ITag)
                        {
                            int i = 0;
                            // Children are added in row-major order with the second index fastest:
                            // for Size1 2 and Size2 3 the order is [0,0], [0,1], [0,2], [1,0],
                            // [1,1], [1,2], giving six children.
                            while (i < vector2Dim.Size1.ValueInt)
                            {
                                int j = 0;
                                while (j < vector2Dim.Size2.ValueInt)
                                {
                                    LogicalTreeNodeLogicalObject logicalTreeNodeLogicalObject = new LogicalTreeNodeLogicalObject(this, this.Document, (IReferencedObject)vector2Dim[i, j]);
                                    this.Items.Add(logicalTreeNodeLogicalObject);
                                    logicalTreeNodeLogicalObject.Populate();
                                    j++;
                                }
                                i++;
                            }
                        }
                        else
                        {
                            int i = 0;
                            while (i < vector2Dim.Size1.ValueInt)
                            {
                                int j = 0;
                                while (j < vector2Dim.Size2.ValueInt)
                                {
                                    // Size1 and Size2 are re-read on every loop test, so the
                                    // element count follows their current ValueInt values.
                                    TagVectorNode tagVectorNode = new TagVectorNode(this, this.Document, (IReferencedObject)vector2Dim[i, j], vector2Dim[i, j]);
                                    this.Items.Add(tagVectorNode);
                                    tagVectorNode.Populate();
                                    j++;
                                }
                                i++;
                            }
                        }
                        return;
                    }
                    if (this.Source is Vector3Dim)
                    {
                        Vector3Dim vector3Dim = (Vector3Dim)this.Source;
                        if (vector3Dim.getSample() is ITag)
                        {
                            int i = 0;
                            while (i < vector3Dim.Size1.ValueInt)
                            {
                                int j = 0;
                                while (j < vector3Dim.Size2.ValueInt)
                                {
                                    int k = 0;
                                    // The third index runs fastest here, so Size1 2, Size2 2 and
                                    // Size3 2 give eight children from [0,0,0] through [1,1,1].
                                    while (k < vector3Dim.Size3.ValueInt)
                                    {
                                        LogicalTreeNodeLogicalObject logicalTreeNodeLogicalObject = new LogicalTreeNodeLogicalObject(this, this.Document, (IReferencedObject)vector3Dim[i, j, k]);
                                        this.Items.Add(logicalTreeNodeLogicalObject);
                                        logicalTreeNodeLogicalObject.Populate();
                                        k++;
                                    }
                                    j++;
                                }
                                i++;
                            }
                        }
                        else
                        {
                            int i = 0;
                            while (i < vector3Dim.Size1.ValueInt)
                            {
                                int j = 0;
                                while (j < vector3Dim.Size2.ValueInt)
                                {
                                    int k = 0;
                                    while (k < vector3Dim.Size3.ValueInt)
                                    {
                                        // As in the one-dimensional case, non-tag elements become
                                        // nested vector nodes that expand their own contents.
                                        TagVectorNode tagVectorNode = new TagVectorNode(this, this.Document, (IReferencedObject)vector3Dim[i, j, k], vector3Dim[i, j, k]);
                                        this.Items.Add(tagVectorNode);
                                        tagVectorNode.Populate();
                                        k++;
                                    }
                                    j++;
                                }
                                i++;
                            }
                        }
                    }
                    return;
                }
                // A TagManager source is handled per entry, unlike vectors, so one list may
                // produce both kinds of child node.
                if (this.Source is TagManager)
                {
                    IList<object> tags = ((TagManager)this.Source).Tags;
                    // A missing Tags list leaves the node empty rather than failing.
                    if (tags == null)
                    {
                        return;
                    }
					LogicalTreeNodeBase logicalTreeNodeBase = null;
                    int i = 0;
                    while (i < tags.Count)
                    {
                        if (tags[i] is ITag)
                        {
                            logicalTreeNodeBase = new LogicalTreeNodeLogicalObject(this, this.Document, (IReferencedObject)tags[i]);
                        }
                        else
                        {
							// Non-tag entries are cast to IReferencedObject, so every entry in
							// Tags must implement it, or this cast throws.
							logicalTreeNodeBase = new TagVectorNode(this, this.Document, (IReferencedObject)tags[i], tags[i]);
                        }
                        if (logicalTreeNodeBase != null)
                        {
                            this.Items.Add(logicalTreeNodeBase);
                            // Each child is added to Items before it populates itself, so its own
                            // children are built while it is already attached to this node.
                            logicalTreeNodeBase.Populate();
                        }
                        i++;
                    }
                }
            }
		}
	}
}
