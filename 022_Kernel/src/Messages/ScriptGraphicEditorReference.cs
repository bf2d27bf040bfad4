/*
 * Describes a reference into a script attached to a graphic object. It adds a function name and an
 * optional column and length to the object name, line and tag name that GraphicEditorReference
 * handles. The function name goes into the inherited m_sFunctionName field, and column and length
 * are supplied only by the longest constructor.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Kernel.Messages
{

#region ScriptGraphicEditorReference
	[DataContract(Name = "ScriptGraphicEditorReference", Namespace = "Kernel.Messages")]
	public class ScriptGraphicEditorReference : GraphicEditorReference
	{
		/// <summary>
		/// Stays -1 unless the column-taking constructor is used, and is serialized under the
		/// contract name Column alongside Length.
		/// </summary>
		[DataMember(Name = "Column")]
        private int m_iColumn = -1;
        
		[DataMember(Name = "Length")]
        private int m_iLength = -1;

		#region Constructor

        public ScriptGraphicEditorReference(string sGraphicObject, string sFunction, string tagName = null) 
          : base (sGraphicObject, tagName)
        {
            m_sFunctionName = sFunction;
        }

        public ScriptGraphicEditorReference(string sGraphicObject, int iLine, string sFunction, string tagName = null)
          : base(sGraphicObject, iLine, tagName)
        {
            m_sFunctionName = sFunction;
        }

        public ScriptGraphicEditorReference(string graphicObjectName, int line, string function, int column, int length, string tagName = null)
          : base(graphicObjectName, line, tagName)
        {
            m_sFunctionName = function;
            m_iColumn = column;
            m_iLength = length;
        }

		#endregion
		
		#region Properties

        public int Column
        {
            get { return m_iColumn; }
        }

        public int Length
        {
            get { return m_iLength; }
        }

        #endregion
	}
#endregion
}
