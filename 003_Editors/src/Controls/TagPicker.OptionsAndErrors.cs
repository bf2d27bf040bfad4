using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Kernel;
using ConfigSuite.Internationalization;
using EnumTagStringErrors = Kernel.Tag.EnumTagStringErrors;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for TagPicker.xaml
    /// </summary>
    public partial class TagPicker : UserControl, IDataErrorInfo, INotifyPropertyChanged
    {
        //Dependency properties-----------------------------------------

        /// <summary>
        /// Setar true para limitar a escolha de tags do tipo ADRESS: System.Xml.XmlNode
        /// </summary>
        public bool AdressesITag // true ou false
        {
            get { return (bool)GetValue(AdressesITagProperty); }
            set { SetValue(AdressesITagProperty, value); }
        }

        /// <summary>
        /// Setar true para limitar a escolha de tags do tipo, descrito na propriedade BaseDataType.
        /// </summary>
        public bool AcceptsDataType // true ou false
        {
            get { return (bool)GetValue(AcceptsDataTypeProperty); }
            set { SetValue(AcceptsDataTypeProperty, value); }
        }

        #region .....

        public bool AcceptsDynamicVector
        {
            get { return m_acceptsDynamicVector; }
            set { m_acceptsDynamicVector = value; }
        }

        public bool AcceptsConstants
        {
            get { return m_acceptsConstants; }
            set { m_acceptsConstants = value; }
        }

        public bool ValidateBeforeLoaded
        {
            get { return m_validateBeforeLoaded; }
            set { m_validateBeforeLoaded = value; }
        }

        /// <summary>
        /// propriedade para indicar se está sendo visualizado em uma grade de MTV
        /// </summary>
        public bool IsMTV
        {
            get { return m_isMTV; }
            set { m_isMTV = value; }
        }

        /// <summary>
        /// Lista com os documento a serem bloquedados para escolha de tag
        /// </summary>
        public List<string> BlockedTagDocuments
        {
            get { return m_blockedTagDocuments; }
            set 
            { 
                if(value != null)
                {
                    m_blockedTagDocuments = value;
                    // A null value is ignored, so the control and the inner picker keep sharing
                    // the same list.
                    ptbTagName.BlockedTagDocuments = value; 
                }
                
            }
        }

        /// <summary>
        /// Dicionário contendo tags para apresentar no componente
        /// </summary>
		public Dictionary<string, string> ScreenTagsDictionary 
		{
			get { return screenTags; } 
			set { screenTags = value;
			// Setting the dictionary reassigns NameTag when it differs from TPNameTag, which
			// brings the tag back in line with it.
			if(NameTag != TPNameTag) NameTag =TPNameTag;
			} 
		}

        #endregion .....

        //Code Behind Properties----------------------------------------
        public bool AcceptReservedWords
        {
            get { return GetAcceptReservedWords(this); }
            set { SetAcceptReservedWords(this, value); }
        }

        #region IErrorInterface
        [Browsable(false)]
        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                //inicia a string que vai retorna a lista de erros.
                string strErrorList = null;
                // Only NameTag is validated; every other column returns null, which means no
                // error.
                if (columnName == "NameTag")
                {
                    if (m_hasValidationError)
                    {
                        // The message is whatever the last validation stored, and the text box
                        // colors are set again each time the indexer is read.
                        strErrorList = m_validationMessage;
                        if (ptbTagName != null && ptbTagName.TextBox != null)
                        {
                            ptbTagName.TextBox.Background = System.Windows.Media.Brushes.MistyRose;
                            ptbTagName.TextBox.Foreground = System.Windows.Media.Brushes.Black;
                        }
                    }
                    else
                    {
                        if (ptbTagName != null && ptbTagName.TextBox != null)
                        {
                            ptbTagName.TextBox.Background = System.Windows.Media.Brushes.White;
                            ptbTagName.TextBox.Foreground = System.Windows.Media.Brushes.Black;
                        }
                    }
                }
                return strErrorList;
            }
        }

        /// <summary>
        /// Turns one tag validation result into the error text kept for the NameTag indexer. It
        /// returns true only for OK, which also clears the text and resets bIsConstant to false;
        /// any key not listed leaves the stored text as it was and returns false.
        /// </summary>
        private bool AcceptNameTagCheck(KeyValuePair<EnumTagStringErrors, string> tagError,  ref bool bIsConstant, string dataTypeName)
        {
            switch(tagError.Key)
            {
                case EnumTagStringErrors.InvalidIndex:
                    m_validationMessage = tagError.Value + StringTable.tpErrorIndex;
                    return false;
                case EnumTagStringErrors.InvalidMember:
                    m_validationMessage = tagError.Value + StringTable.tpErrorMember;
                    return false;
                case EnumTagStringErrors.MissingMember:
                    m_validationMessage = tagError.Value + StringTable.tpErrorPath;
                    return false;
                case EnumTagStringErrors.InvalidProperty:
                    m_validationMessage = tagError.Value + StringTable.tpErrorProperty;
                    return false;
                case EnumTagStringErrors.InvalidTag:
                    // When the missing name is neither the data type name nor empty, the message
                    // is built from dataTypeName instead of the reported value, and bIsConstant
                    // stays unchanged.
                    if (tagError.Value != dataTypeName && tagError.Value != "")
                    {
                        m_validationMessage = dataTypeName + StringTable.tpErrorPath;
                    }
                    else
                    {
                        m_validationMessage = tagError.Value + StringTable.tpErrorTag;
                        // An empty name, or one equal to the data type name, is flagged as a
                        // possible constant for the caller, even though the check still fails.
                        bIsConstant = true;
                    }
                    return false;
                case EnumTagStringErrors.InvalidDynamicVector:
                    m_validationMessage = tagError.Value + StringTable.tpErrorDynamicVector;
                    return false;
                case EnumTagStringErrors.NoError:
                    m_validationMessage = "";
                    bIsConstant = false;
                    return true;
            }

            return false;
        }

		/// <summary>
		/// Retorna o primeiro parâmetro de array dentro de uma cadeia de caracteres.
		/// Exemplo:
		/// INPUT: "minha_tag[10][20]" OUTPUT: "[10]".
		/// INPUT: "minha_tag_0[100][200][1].ENGUNIT" OUTPUT: "[100]".
		/// </summary>
		/// <param name="s"></param>
		/// <returns>Retorna o primeiro parâmetro de array dentro de uma cadeia de caracteres.</returns>
		private string GetArrayParameters(string s)
		{
			//RegEx que busca os caracteres de conchetes [ e ].
			var reg = new Regex("[\\[\\]]");
			var matches = reg.Matches(s);

			var initial = 0;
			var count = 0;

			String item;

			foreach (var match in matches)
			{
				var k = (Match)match;

				if (k.Value == "[")
				{
					count++;

					// Since 0 doubles as "not set yet", a bracket at index 0 leaves initial at 0,
					// and a later bracket cannot move it, so the substring still starts at 0.
					if (initial == 0)
					{
						initial = k.Index;
					}
				}
				else if (k.Value == "]")
				{
					// A "]" that comes before any "[" drives the count negative, so a later group
					// can no longer bring it back to zero at its end.
					count--;

					// The depth returns to zero only at the bracket that closes the first group,
					// so nested brackets stay inside it. For "a[b[1]]" the result is "[b[1]]",
					// from index 1 to index 6.
					if (count == 0)
					{
						// The length includes both brackets. For "minha_tag[10][20]", initial is 9
						// and the closing bracket is at 12, so the length is 4 and the result is
						// "[10]".
						item = s.Substring(initial, (k.Index - initial) + 1);
						return item;
					}
				}
			}

			// An empty string is returned when there is no bracket or when the first group never
			// closes.
			return "";
		}

        #endregion

    }
}
