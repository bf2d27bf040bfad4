/*
 * Builds one node of a tag tree for a tag editor view, keeping the referenced object, the vector
 * its children come from, and that object's editor reference. Populate walks a one-, two- or
 * three-dimensional vector, or the tag list of a TagManager, and creates one child per element.
 * Elements that are tags become LogicalTreeNodeLogicalObject leaves, while others become nested
 * TagNodeDocument nodes that populate themselves the same way, so the whole subtree is built
 * recursively. GetDataType resolves a display type name through TagManager lookups and falls back
 * to the logical object type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Kernel;
using Kernel.Tag;
using Suite.Controls;

namespace TagEditing{
	internal partial class TagNodeDocument : LogicalTreeNodeDocument{
		/// <summary>The node of a tag or vector element; vectorData is the vector its children come from.</summary>
		public TagNodeDocument(global::Suite.Controls.LogicalTreeNodeBase parent, global::Editors.IDocument document, global::Kernel.Tag.IReferencedObject referencedObject, object vectorData) : base(parent, document, referencedObject)
		{
			// The referenced object is used directly, so a null one throws here; a null vectorData
			// gives a node that Populate leaves without children.
			data = referencedObject;
			vector = vectorData;
			reference = referencedObject.GetEditorReference();
			LogicalType = referencedObject.GetType();
		}

		protected object data;
        protected object vector;
		/// <summary>
		/// Kept as object and cast when read: GetReference casts it to EditorReference and
		/// GetDataType to TagEditorReference.
		/// </summary>
		protected object reference;

		protected System.Type LogicalType;

		public object GetData(){
			return data;
		}

		protected void SetData(object d){
			data = d;
		}

		public object GetVector(){
            return vector;
		}

		protected void SetVector(object d){
            vector = d;
		}

		public Kernel.Messages.EditorReference GetReference(){
			// The cast is unchecked, so it throws if the stored reference is not an
			// EditorReference.
			return ((Kernel.Messages.EditorReference)reference);
		}

		protected void SetReference(Kernel.Messages.EditorReference d){
			reference = d;
		}


		
		public System.Type LogicalObjectType{
			get{
				return LogicalType;
			}
			protected set{
				LogicalType = value;
			}
		}

		public string GetLogicalTypeName(){
			return LogicalType.ToString();
		}

		//Here we deliver a general datatype for the tagview, because it is 
        //not possible to deliver the exact datatype of the drivertags (OPCTag etc.)
		public string GetDataType(){
			// The lookup order is a UDT, then a registered tag, then a tag found through a vector
			// (dynamic length -1) or the sample of a dynamic vector. If nothing matches or any
			// step throws, the logical type name is returned.
			try
			{
				string s = ((Kernel.Messages.TagEditorReference)reference).m_sName;
				if(((Kernel.Messages.TagEditorReference)reference).m_isUDT){
					return "Datatype";
				}

				Kernel.Tag.ITag it = TagManager.GetITag(s);
				if (it != null)
				{
					return it.Type.ToString();
				}

				// If the length is -1 and no tag comes back from the vector, control falls through
				// to the logical type name.
				if(TagManager.DynamicLength(s) == -1){
					Kernel.Tag.ITag vt = TagManager.GetITagFromVector(s);
					if (vt != null)
					{
						return vt.Type.ToString();
					}
				}
				else{
					return TagManager.GetDynamicVector(s).getSample().StringType;
				}
			}catch(Exception)
			{}
			return LogicalType.ToString();
		}

		/// <summary>
		/// Children clean their own subtrees before this list is emptied, so the whole branch is
		/// released.
		/// </summary>
		public override void Clean(){
			if(Items == null)
				return;

			foreach(LogicalTreeNodeBase ltnb in Items){
				ltnb.Clean();
			}

			Items.Clear();
		}
        
		public override void Populate(){
            //check what we have to put in : vector1dim, vector2dim, vector3dim

            if(vector == null)
                return;

            // Clearing first keeps a repeated Populate from adding each child twice.
            if(Items.Count > 0)
                Clean();

			if(vector is Kernel.Tag.Vector1Dim){
				Kernel.Tag.Vector1Dim v = (Kernel.Tag.Vector1Dim)vector;
				for(int i = 0; i < v.Count; ++i){
                    // The vector's sample decides the node kind for every cell. A nested node gets
                    // the element as both its object and its vector, so it recurses into it.
                    if ((v).getSample() is Kernel.Tag.ITag)
                    {
                        LogicalTreeNodeLogicalObject ltno = new LogicalTreeNodeLogicalObject(this, Document, (IReferencedObject)v[i]);

                        Items.Add(ltno);
                        ltno.Populate();
                    }
                    else
                    {
                        TagNodeDocument ltnv = new TagNodeDocument(this, Document, (IReferencedObject)v[i], v[i]);

                        Items.Add(ltnv);
                        ltnv.Populate();
                    }
				}
				return;
			}

			if(vector is Kernel.Tag.Vector2Dim){
				Kernel.Tag.Vector2Dim v = (Kernel.Tag.Vector2Dim)vector;
				// Cells are added with j varying fastest, so Size1=2 and Size2=3 give six children
				// in the order [0,0], [0,1], [0,2], [1,0], [1,1], [1,2].
				for(int i = 0; i < v.Size1.ValueInt; ++i){
					for(int j = 0; j < v.Size2.ValueInt; ++j){
                        if ((v).getSample() is Kernel.Tag.ITag)
                        {
                            LogicalTreeNodeLogicalObject ltno = new LogicalTreeNodeLogicalObject(this, Document, (IReferencedObject)v[i,j]);

                            Items.Add(ltno);
                            ltno.Populate();
                        }
                        else
                        {
                            TagNodeDocument ltnv = new TagNodeDocument(this, Document, (IReferencedObject)v[i,j], v[i,j]);

                            Items.Add(ltnv);
                            ltnv.Populate();
                        }
					}
				}
				return;
			}

			if(vector is Kernel.Tag.Vector3Dim){
				Kernel.Tag.Vector3Dim v = (Kernel.Tag.Vector3Dim)vector;
				for(int i = 0; i < v.Size1.ValueInt; ++i){
					for(int j = 0; j < v.Size2.ValueInt; ++j){
						// k varies fastest, then j, then i, so the children follow the same
						// row-major order as in the two-dimensional case.
						for(int k = 0; k < v.Size3.ValueInt; ++k){
                            if ((v).getSample() is Kernel.Tag.ITag)
                            {
                                LogicalTreeNodeLogicalObject ltno = new LogicalTreeNodeLogicalObject(this, Document, (IReferencedObject)v[i,j,k]);

                                Items.Add(ltno);
                                ltno.Populate();
                            }
                            else
                            {
                                TagNodeDocument ltnv = new TagNodeDocument(this, Document, (IReferencedObject)v[i,j,k], v[i,j,k]);

                                Items.Add(ltnv);
                                ltnv.Populate();
                            }
						}
					}
				}
				return;
			}

            if (vector is Kernel.Tag.TagManager)
            {
                System.Collections.Generic.IList<Object> ltags = ((Kernel.Tag.TagManager)vector).Tags;
                if (ltags != null)
                {
                    for (int i = 0; i < ltags.Count; ++i)
                    {
                        //Because of the new "type vectors" we have to check what is in the vector 
                        //(nested vector or nested instances)

                        if (ltags[i] is Kernel.Tag.ITag)
                        {
                            LogicalTreeNodeLogicalObject ltnv = new LogicalTreeNodeLogicalObject(this, Document, (IReferencedObject)(ltags[i]));

                            Items.Add(ltnv);
                            ltnv.Populate();
                        }
                        else
                        {
                            TagNodeDocument ltnv = new TagNodeDocument(this, Document, (IReferencedObject)(ltags[i]), ltags[i]);

                            Items.Add(ltnv);
                            ltnv.Populate();
                        }
                    }
                }
                // A vector of any other type reaches the end of the method, and no children are
                // added.
                return;
            }
        }
	}
}//namespace
