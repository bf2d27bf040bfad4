/*
 * Base type for editor references. The KnownType list lets the data contract serializer carry any
 * listed subclass wherever an EditorReference is declared.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

#endregion

namespace Kernel.Messages
{
	[DataContract(Name="EditorReference", Namespace="Kernel.Messages")]
	[KnownType(typeof(ScriptEditorReference))]
	[KnownType(typeof(TagEditorReference))]
	[KnownType(typeof(GraphicEditorReference))]
	[KnownType(typeof(EventsEditorReference))]
	[KnownType(typeof(AlarmEditorReference))]
	[KnownType(typeof(FunctionLibraryEditorReference))]
	[KnownType(typeof(OPCHDAEditorReference))]
	[KnownType(typeof(DriverEditorReference))]
	[KnownType(typeof(ReportEditorReference))]
	[KnownType(typeof(HistoryEditorReference))]
	[KnownType(typeof(TunnelingEditorReference))]
	[KnownType(typeof(RecipeEditorReference))]	
	[KnownType(typeof(DataBaseEditorReference))]
	[KnownType(typeof(OPCDAEditorReference))]
    [KnownType(typeof(OPCUAEditorReference))]
    [KnownType(typeof(VXLEditorReference))]
    [KnownType(typeof(PIEditorReference))]
    [KnownType(typeof(RuntimeReference))]
    [KnownType(typeof(PIEditorReference))]
    
	public class EditorReference: IComparable
	{
		/// <summary>
		/// Subclasses override this to return their display text; the base returns an empty string.
		/// </summary>
		public virtual string GetReferenceInfo()
		{
			return "";
		}

		/// <summary>
		/// Returns 0 only when obj has the same runtime type and Equals holds; null or any other
		/// case gives -1. This is a match test, not an ordering, and uses reference equality unless
		/// a subclass overrides Equals.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj != null)
			{
				if (GetType().Equals(obj.GetType()))
				{
					if (Equals(obj) == true)
					{
						return 0;
					}	
				}
			}
			return	-1;
		}
		public EditorReference()
		{
		}

	}   
} 
