using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Kernel.Messages {
	[DataContract(Name = "GraphicEditorReference", Namespace = "Kernel.Messages")]
    [KnownType(typeof(ScriptGraphicEditorReference))]
	public class GraphicEditorReference: EditorReference
	{
		/// <summary>
		/// -1 marks the line and the item index as not set. Item index values of zero or below
		/// print no item number in the location text.
		/// </summary>
		public GraphicEditorReference()
		{
			m_sTagName = "";
            Line = -1;
            m_itemIndexCorrect = -1;
		}

		/// <summary>
		/// Nuevo constructor
		/// </summary>
		/// <param name="sGraphicObjectName"></param>
		/// <param name="tagName"></param>
		public GraphicEditorReference(string sGraphicObjectName, string tagName = null)
		{
			m_sTagName = "";
            Line = -1;
            m_itemIndexCorrect = -1;

            m_sGraphicObjectName = sGraphicObjectName;
            // Overwrites the empty default, so omitting tagName leaves TagName null, not "".
            m_sTagName = tagName;
		}

        /// <summary>
        /// Nuevo constructor
        /// </summary>
        /// <param name="sGraphicObjectName"></param>
        /// <param name="iLine"></param>
        /// <param name="tagName"></param>
        public GraphicEditorReference(string sGraphicObjectName, int iLine, string tagName = null)
        {
            m_sTagName = "";
            Line = -1;
            m_itemIndexCorrect = -1;

            m_sGraphicObjectName = sGraphicObjectName;
            Line = iLine;
            m_sTagName = tagName;
        }

		/// <summary>
        /// Línea
        /// </summary>
        public int Line
        {
            get { return m_iLine; }
            set { m_iLine = value; }
        }

        /// <summary>
        /// Tag
        /// </summary>
        public string TagName
        {
			get { return m_sTagName; }
        }

        /// <summary>
        /// Nombre del objeto gráfico
        /// </summary>
        public string GraphicObjectName
		{
			get{ return m_sGraphicObjectName; }
			set{ m_sGraphicObjectName = value; }
		}

        /// <summary>
        /// Nombre de la función a la que se refiere
        /// </summary>
        public string FunctionName
        {
            get { return m_sFunctionName; }
            set { m_sFunctionName = value; }
        }

        /// <summary>
        /// Propiedad
        /// </summary>
        public PropertyDescriptor Property
        {
            get { return m_oProperty; }
            set { m_oProperty = value; }
        }

		/// <summary>
		/// Identificador del item del MTV al que afecta
		/// </summary>
		public Guid ItemID
		{
			get { return m_guidItemID; }
			set { m_guidItemID = value; }
		}

		/// <summary>
		/// Indice del item del MTV al que afecta
		/// </summary>
		public int ItemIndex
		{
			get { return m_itemIndexCorrect; }
			set { m_itemIndexCorrect = value; }
		}

		public override bool Equals(object obj)
		{
			if (!(obj is GraphicEditorReference))
				return false;

			// Equality looks only at the graphic object name, compared culture-aware through
			// CompareTo. Tag, line, function and item are ignored.
			if (m_sGraphicObjectName.CompareTo(((GraphicEditorReference)obj).m_sGraphicObjectName) == 0)
				return true;

			return false;
		}

		public override string GetReferenceInfo()
		{
			// A function name takes precedence over the property. With neither set, the text is
			// just the object name.
			string sInfo = m_sGraphicObjectName;

            if (!string.IsNullOrEmpty(m_sFunctionName))
            {
				// When a function name is set and ItemIndex is above zero, the component type of
				// Property is read here if Property is set.
				if (this.ItemIndex > 0)
				{
					// MultiTagViewer components use the localized column label instead of "Item".
					// Example: object "Pump1", index 3, function "OnClick" gives "Pump1 - Item 3 -
					// OnClick".
					if (m_oProperty != null && m_oProperty.ComponentType.Name == "MultiTagViewer")
						sInfo += string.Format(" - {0} {1} - {2}", ConfigSuite.Internationalization.StringTable.MTV_Description_Column, this.ItemIndex, m_sFunctionName);
					else
						sInfo += string.Format(" - Item {0} - {1}", this.ItemIndex, m_sFunctionName);
				}
				else
					sInfo += string.Format(" - {0}", m_sFunctionName);
            }
            else if (m_oProperty != null)
            {
				if (this.ItemIndex > 0)
				{
					if (m_oProperty.ComponentType.Name == "MultiTagViewer")
						sInfo += string.Format(" - {0} {1} - {2}", ConfigSuite.Internationalization.StringTable.MTV_Description_Column, this.ItemIndex, m_oProperty.DisplayName);
					else
						sInfo += string.Format(" - Item {0} - {1}", this.ItemIndex, m_oProperty.DisplayName);
				}
				else
					sInfo += string.Format(" - {0}", m_oProperty.DisplayName);

				// Appended after the display-name part, so a GAlarm property with no display name
				// ends with " SelectedGridIndex".
				if (m_oProperty.DisplayName == null)
				{
					if (m_oProperty.ComponentType.Name == "GAlarm")
						sInfo += " SelectedGridIndex";
				}
            }

			return sInfo;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#region Miembros
        [DataMember(Name = "TagName")]
        private string m_sTagName;		// Tag

        [DataMember(Name = "GraphicObjectName")]
        private string m_sGraphicObjectName;	// Nombre del objeto gráfico

	    [DataMember(Name = "Line")]
	    private int m_iLine;	// Línea

        [DataMember(Name = "FunctionName")]
        protected string m_sFunctionName;   // Nombre de la función a la que se refiere

        [DataMember(Name = "ItemID")]
		Guid m_guidItemID;

		[DataMember(Name = "ItemIndex")]
		int m_itemIndexCorrect;

		/// <summary>
		/// Not a data member, so Property is null after deserialization. Only the name, tag, line,
		/// function, item ID and index are carried.
		/// </summary>
		private PropertyDescriptor m_oProperty;
#endregion	// Miembros
	}
}
