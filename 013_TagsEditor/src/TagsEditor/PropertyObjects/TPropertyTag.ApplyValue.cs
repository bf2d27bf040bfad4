/*
 * Copies property values reported for a tag into this object's editor fields, and flags some
 * changes through SetChanged. ApplyPropertyValue gets the property name from m_Tag by numeric id
 * and branches on that name. Each branch writes a new value into its editor only when the guarding
 * comparison shows a difference. A communication URI change also marks "Communication" as changed,
 * and SelectAlarmsSettings marks "AlarmsSettings" the same way. Every path of ApplyPropertyValue
 * returns true, so the result never signals a rejected value.
 */
using Kernel;
using Editors.PropertyObjects;
using System;
using System.Collections.Generic;
using Kernel.Tag;
using Kernel.Helpers;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// Класс TPropertyTag описывает Свойства тэгов
    /// </summary>
    public partial class TPropertyTag : TProperty, ITagsSettings
    { 
        /// <summary>
        /// Метод, отмечающий изменение настроек алармов.
        /// </summary>
        public void SelectAlarmsSettings()
        {
            SetChanged("AlarmsSettings");
        }

        /// <summary>
        /// Применяет новое значение свойства тэга к соответствующему полю
        /// </summary>
        private bool ApplyPropertyValue(ITagProperty sender, int nPropID, object value)
        {
            // After disposal the editors are not touched, but the call still reports true.
            if (this._disposed)
                return true;

            string sPropName = m_Tag.GetPropertyName(nPropID);

            // An id that m_Tag cannot name is ignored rather than raising an error.
            if (sPropName == null)
                return true;

            // Branching on length first leaves few candidates per name. A name of any other
            // length, or of a matching length but a different spelling, falls through and changes
            // nothing.
            switch (sPropName.Length)
            {
                case 4:
                    if (sPropName[0] == 'C')
                    {
                        if (sPropName[1] == 'O' && sPropName[2] == 'M' && sPropName[3] == 'M') // COMM
                        {
                            if (m_Comm.CommUri != value.ToString())
                            {
                                // The old URI must be read before the next line overwrites
                                // CommUri, because ChangedTypeName compares the old string with
                                // the new one.
                                string sOldUri = m_Comm.Tag.Comm.ValueString;
                                m_Comm.CommUri = value.ToString();
                                string sDataType = HdaURI.ChangedTypeName(sOldUri, value.ToString());
                                // Only a non-empty result other than "IsRead" or "IsEnabled" marks
                                // "Communication" as changed. An empty or null result also leaves
                                // the flag unset, while the new URI is still stored.
                                if (!string.IsNullOrEmpty(sDataType) && !sDataType.Equals("IsRead") && !sDataType.Equals("IsEnabled"))
                                    SetChanged("Communication");
                            }
                        }
                    }
                    else if (sPropName[0] == 'N')
                    {
                        if (sPropName == "NAME") // NAME
                        {
                            if (!(m_sTagName == value))
                                m_sTagName.Text = value.ToString();
                        }
                    }
                    break;
                case 9:
                    if (sPropName == "OPCACCESS") // OPCACCESS
                    {
                        if (!(m_pcOpcAccess.SelectedIndex == (int)value))
                            m_pcOpcAccess.SelectedIndex = (int)value;
                    }
                    break;
                case 10:
                    if (sPropName == "ISVIWERTAG") // ISVIWERTAG
                    {
                        if (!(m_bIsViewerTag == value))
                            m_bIsViewerTag.Value = (bool)value;
                    }
                    break;
                case 11:
                    if (sPropName == "DESCRIPTION") // DESCRIPTION
                    {
                        if (!(m_Description == value))
                            m_Description.Text = value.ToString();
                    }
                    break;
                case 12:
                    if (sPropName == "INITIALVALUE") // INITIALVALUE
                    {
                        if (m_InitialValue == value)
                            break;

                        // Only the first branch whose type test and inequality both hold runs. If
                        // m_InitialValue is a PropEdit whose text already matches, the chain goes
                        // on to the later type tests. A value whose runtime type matches no editor
                        // type is dropped without error.
                        if (m_InitialValue is PropEdit && ((PropEdit)m_InitialValue).Text != value.ToString())
                        {
                            ((PropEdit)m_InitialValue).Text = value.ToString();
                        }
                        else if (m_InitialValue is PropBool && value is bool && ((PropBool)m_InitialValue).Value != (bool)value)
                        {
                            ((PropBool)m_InitialValue).Value = (bool)value;
                        }
                        else if (m_InitialValue is PropDateTime && value is DateTime && ((PropDateTime)m_InitialValue).Value != (DateTime)value)
                        {
                            ((PropDateTime)m_InitialValue).Value = (DateTime)value;
                        }
                        else if (m_InitialValue is ValidatedPropEditInt && value is int && ((PropEditInt)m_InitialValue).Value != (int)value)
                        {
                            ((PropEditInt)m_InitialValue).Value = (int)value;
                        }
                        else if (m_InitialValue is ValidatedPropEditDouble && value is double)
                        {
                            double? t = ((PropEditDouble)m_InitialValue).Value;
                            double d = (double)value;
                            // A null editor value never counts as equal, so it is always
                            // overwritten. For example, with t = null and d = 0,
                            // GetValueOrDefault() == d is true but HasValue is false, so the value
                            // is assigned. The non-short-circuit & evaluates both operands, which
                            // is harmless here.
                            if (!(t.GetValueOrDefault() == d & t.HasValue))
                                ((PropEditDouble)m_InitialValue).Value = d;
                        }
                    }
                    break;
                case 14:
                    if (sPropName == "RETENTIVEVALUE") // RETENTIVEVALUE
                    {
                        if (!(m_bRetentiveValue == value))
                            m_bRetentiveValue.Value = (bool)value;
                    }
                    break;
                case 17:
                    if (sPropName == "VALUEONBADQUALITY") // VALUEONBADQUALITY
                    {
                        if (!(m_bValueOnBadQuality == value))
                            m_bValueOnBadQuality.Value = (bool)value;
                    }
                    break;
            }

            // The true result is the same for handled, ignored and unknown properties.
            return true;
        }
    }
}
