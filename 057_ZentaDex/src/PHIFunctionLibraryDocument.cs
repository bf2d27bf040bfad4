#region Using directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using Editors;
using Kernel.Messages;
using Kernel;
using Kernel.Logic;
using System.Xml.Serialization;
#endregion

namespace ZentaDex
{
	/// <summary>
	/// Description of function library document
	/// </summary>
	/// 
	[DataContract(Name = "PHIFunctionLibraryDocument", Namespace = "PHIFunctionLibrary")]
	public class PHIFunctionLibraryDocument : AbstractDocument
	{
		#region Variables
		//main logic element
		List<PHIFunctionLibraryElement> functionLibraryElements = null;
		[DataMember(Name = "SourceCode")]
		string sourceCode = null;
		#endregion

		#region Constructors
		/// <summary>
		/// Standard constructor. Should never called directly but through class Factory!
		/// </summary>
		public PHIFunctionLibraryDocument() : base()
		{
			sourceCode = "";

			//Set the flags of this file to be read-only unless created by factory
			base.IsReadOnly = true;

			//* Event subscription */
			Closed += new EventHandler(PHIFunctionLibraryDocument_Closed);					//Event triggered by document's closing

		} //end PHIFunctionLibraryDocument()

		#endregion

		#region Events
		void PHIFunctionLibraryDocument_Closed(object sender, EventArgs e)
		{
		} //end PHIFunctionLibraryDocument_Closed()
		#endregion

		#region Properties
		public string SourceCode
		{
			get
			{
				// An empty text is rebuilt from the elements sorted by signature; while the
				// element list is still null it stays empty.
				if (string.IsNullOrEmpty(sourceCode))
				{
					BuildSourceCode();
				}
				return sourceCode;
			}
			set 
			{
				sourceCode = value;
				// Notifies listeners of "SourceCode" even when the value has not changed.
				SetChanged("SourceCode");
			}

		}
		/// <summary>
		/// Always reports clean, so changes here never mark the document as modified.
		/// </summary>
		public override bool IsDirty { get { return false; }}
		public List<PHIFunctionLibraryElement> FunctionLibraryElements
		{
			get
			{
				// Creating the list here also stops LoadObjects from seeding the default functions
				// afterwards.
				if (functionLibraryElements == null)
				{
					functionLibraryElements = new List<PHIFunctionLibraryElement>();
				}
				return functionLibraryElements;
			}
		}


		#endregion

		#region Methods

		[OnSerializing]
		void OnSerializing(StreamingContext context)
		{
			// Seeds the element list with the defaults before the document is serialized, but
			// only while there is no source text to keep.
			if (string.IsNullOrEmpty(sourceCode))
			{
				LoadObjects();
			}
		}


		public void LoadObjects()
		{
			PHIFunctionLibraryElement element;
			// Seeding happens only when the list was never created; an existing list, even an
			// empty one, is kept as it is.
			if (functionLibraryElements != null)
			{
				return;
			}
			// The seeded source keeps insertion order (int, float, string), not the signature
			// order BuildSourceCode would give.
			sourceCode = "";
			functionLibraryElements = new List<PHIFunctionLibraryElement>();
			element = new PHIFunctionLibraryElement();
			element.Signature = "int sum(int a, int b)";
			element.Code = "{//JallaTra};";
			functionLibraryElements.Add(element);
			sourceCode += element.Signature + "\r\n";
			sourceCode += element.Code + "\r\n\r\n";

			element = new PHIFunctionLibraryElement();
			element.Signature = "float sum(float a, float b)";
			element.Code = "{//JallaTra};";
			functionLibraryElements.Add(element);
			sourceCode += element.Signature + "\r\n";
			sourceCode += element.Code + "\r\n\r\n";

			element = new PHIFunctionLibraryElement();
			element.Signature = "string sum(string a, string b)";
			element.Code = "{//JallaTra};";
			functionLibraryElements.Add(element);
			sourceCode += element.Signature + "\r\n";
			sourceCode += element.Code + "\r\n\r\n";
		} 

		void BuildSourceCode()
		{
			//sort before save
			if (functionLibraryElements == null)
			{
				return;
			}
			sourceCode = "";

			foreach (PHIFunctionLibraryElement element in functionLibraryElements.OrderBy(element => element.Signature))
			{
				sourceCode += element.Signature + "\r\n";
				sourceCode += element.Code + "\r\n\r\n";
			}
		}

		/// <summary>
		/// If any engine is subscribing add logical nodes to it
		/// </summary>
		/// <param name="eng"></param>
		public override void Subscribe(Kernel.Engine.IEngine eng, bool activate)
		{
			// A second subscription is ignored, so the engine is only set up once.
			if (IsSubscribed == true)
				return;
			base.Subscribe(eng, activate);
		}

		public override IList<object> getLogicalObjects()
		{
			List<object> list = new List<object>();
			// Returns an empty list until the elements have been loaded or created.
			if (functionLibraryElements != null)
			{
				foreach (PHIFunctionLibraryElement element in functionLibraryElements)
				{
					list.Add(element);
				}
			}

			return list;
		}

		public override string getLogicalObjectDescription(object logicalObject)
		{
			PHIFunctionLibraryElement element = logicalObject as PHIFunctionLibraryElement;
			if (element != null)
			{
				return element.Signature;
			}
			// Any object that is not a library element is described by its ToString(); a null
			// object throws here.
			return logicalObject.ToString();
		}

		public override System.Windows.Media.Imaging.BitmapImage getLogicalObjectIcon(object logicalObject)
		{
			return WPFHelpers.Res.LoadBmpPackedImage(@"/Icons/PHIFLib.ico", "Suite");
		}

		public override Uri getLogicalObjectIconUri(object logicalObject)
		{
			return WPFHelpers.Res.GetBmpPackedImageUri(@"/Icons/PHIFLib.ico", "Suite");
		}
		public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName )
		{
			List<MessageData> list = new List<MessageData>();

			//if the search string contains the "." it can't be related to this document
			//could be recipe
			if (string.IsNullOrEmpty(searchEntry) ||
				( searchEntry.Contains('@') ||
				((searchEntry.Contains('.') && !searchEntry.Contains(FullNameDocument)))))
			{
				return list;
			}
			SearchTags(searchEntry, "", list, GetEditorReference(), isCaseSensitive, isMatchWholeWord);
			return list;
		}
		/// <summary>
		/// Search for a PHI function library, when trying to find it, it will return just one message
		/// </summary>
		/// <param name="searchEntry"></param>
		/// <param name="property"></param>
		/// <param name="list"></param>
		/// <param name="ed"></param>
		/// <param name="isCaseSensitive"></param>
		/// <param name="isMatchWholeWord"></param>
		/// <param name="line"></param>
		/// <param name="column"></param>
		/// <param name="rowGroup"></param>
		/// <param name="tableLine"></param>
		/// <param name="tableColumn"></param>
		/// <param name="Inline"></param>
		/// <param name="TableCellInline"></param>
		public override void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord,
							 int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
		{
			if (functionLibraryElements == null)
			{
				return;
			}
			//get only the name of the function instead of the whole signature
			foreach (PHIFunctionLibraryElement element in functionLibraryElements)
			{
				// A dot means the entry names a function inside a document, not the document
				// alone.
				bool searchMoreSpecific = true;
				string functionName = searchEntry;
				//  check if searchEntry refers to a more specific element than a documentname alone
				if (functionName.Contains("."))
				{
					searchMoreSpecific = false;
				}

				// Only an entry without a dot reaches here; it matches either the library's own
				// name (trimmed, ignoring case) or the start of a function name, e.g. "su" matches
				// "int sum(int a, int b)" because word 1 of the signature is "sum(int".
				if (searchMoreSpecific)
				{
					// search for the whole name
					if (searchEntry.Trim().ToLower() == this.Name.ToLower() || element.Signature.ToLower().Split(' ')[1].StartsWith(searchEntry.ToLower()))
					{
						list.Add(CreateTagReference(Name, new FunctionLibraryEditorReference(element.Signature)));
						// Stops at the first match, so at most one reference is added even when
						// several overloads share the name.
						return;
					}
				}
				else
				{
					//if it's a more specific element, cut the searchEntry into smaller peaces:
					functionName = functionName.Trim();
					// cut the parameter list
					if (functionName.Contains("("))
					{
						functionName = functionName.Remove(functionName.IndexOf("("));
					}
					//cut the start.name to name
					if (functionName.Contains("."))
					{
						functionName = functionName.Substring(functionName.IndexOf(".") + 1);
					}
					// search for the element
					if(element.Signature.ToLower().Split(' ')[1].StartsWith(functionName.ToLower()))
					{
						list.Add(CreateTagReference(element.Signature, element.GetEditorReference()));
						return;
					}
				}
			}
		} //end SearchTags()
		#endregion
	} //end class PHIFunctionLibraryDocument
}//end namespace PHIFunctionLibrary
