/*
 * Pushes edits from the tag editor's property objects into the tag model held in m_Tag.
 * ProcessPropertyChanged finds which field raised the event by comparing sender by reference with
 * each field. It then calls SetChanged with that field's property name and, for most fields,
 * copies the field's current value onto m_Tag. Validation and connection-name notices from
 * m_dataExchange are handled before the m_bNotifyPropertyChanges check, so they are processed even
 * while other edits are ignored.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Editors.PropertyObjects;
using Kernel;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System.Linq.Expressions;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertyTag : TProperty, ITagsSettings
    {
        /// <summary>
        /// Apart from the early returns, each branch lets checking continue, and later branches
        /// only compare sender against other fields.
        /// </summary>
        public virtual void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skipped before any sender test, so this property never marks anything changed or
            // writes to m_Tag.
            if (String.Equals(e.PropertyName, "IsCommonPropertyEqual"))
                return;
            if (sender == m_dataExchange)
            {
                // These three names only refresh the DataExchange entry. Returning here keeps them
                // away from the branch further down that calls ApplyToTag.
                if (String.Equals(e.PropertyName, "ValidationMessage", StringComparison.Ordinal)
                    || String.Equals(e.PropertyName, "HasValidationMessage", StringComparison.Ordinal)
                    || String.Equals(e.PropertyName, "ConnectionNames", StringComparison.Ordinal))
                {
                    SetChanged("DataExchange");
                    return;
                }
            }
            // While this flag is false, no field change is recorded or written to m_Tag. Only the
            // data-exchange notices above get past this point.
            if (m_bNotifyPropertyChanges == false)
                return;
            if (sender == m_sTagName)
            {
                // TagName is only marked changed here; nothing is written to m_Tag in this branch.
                SetChanged("TagName");
                return;
            }
            if (sender == m_sNamespacePath)
            {
                SetChanged("NamespacePath");
                // The namespace path is copied as the editor's raw text, with no validation in
                // this method.
                m_Tag.NamespacePath = m_sNamespacePath.Text;
                return;
            }
            if (sender == m_Description)
            {
                SetChanged("Description");
                m_Tag.Description.Value = m_Description.Text;
            }
            if (sender == m_InitialValue)
            {
                SetChanged("InitialValue");
                // Picks the setter by the runtime type of the editor, so text, bool, date, int and
                // real values each go to their own typed slot. If the type matches none of these,
                // the value is only marked changed. A double editor with no value (HasValue false)
                // leaves the tag's previous real value in place.
                if (m_InitialValue is PropEdit)
                    m_Tag.InitialValue.Value = ((PropEdit)m_InitialValue).Text;
                else if (m_InitialValue is PropBool)
                    m_Tag.InitialValue.ValueBool = ((PropBool)m_InitialValue).Value;
                else if (m_InitialValue is PropDateTime)
                    m_Tag.InitialValue.ValueDateTime = ((PropDateTime)m_InitialValue).Value;
                else if (m_InitialValue is ValidatedPropEditInt)
                    m_Tag.InitialValue.ValueInt = ((PropEditInt)m_InitialValue).Value;
                else if (m_InitialValue is ValidatedPropEditDouble && ((PropEditDouble)m_InitialValue).Value.HasValue)
                    m_Tag.InitialValue.ValueReal = ((PropEditDouble)m_InitialValue).Value.Value;
            }
            if (sender == m_bRetentiveValue)
            {
                SetChanged("RetentiveValue");
                m_Tag.RetentiveValue.ValueBool = m_bRetentiveValue.Value;
            }
            if (sender == m_pcOpcAccess)
            {
                SetChanged("OpcAccess");
                // The selected index is stored directly as the access code, so the list's item
                // order decides which value the tag gets.
                m_Tag.OPCAccess.ValueInt = m_pcOpcAccess.SelectedIndex;
            }
            if (sender == m_Comm)
            {
                SetChanged("CommUri");
                // The same URI goes to both Comm and CommUri so the two stay in step.
                m_Tag.Comm.ValueString = m_Comm.CommUri;
                m_Tag.CommUri.Uri = m_Comm.CommUri;
            }
            if (sender == m_bIsViewerTag)
            {
                SetChanged("IsViewerTag");
                m_Tag.IsViewerTag = m_bIsViewerTag.Value;
            }
            if (sender == m_bValueOnBadQuality)
            {
                SetChanged("ValueOnBadQuality");
                m_Tag.ValueOnBadQuality.ValueBool = m_bValueOnBadQuality.Value;
            }
            if (sender == m_dataExchange)
            {
                SetChanged("DataExchange");
                // Any other notice from m_dataExchange applies the whole data-exchange state to
                // the tag through ApplyToTag, not just one field.
                ApplyToTag();
            }

            if (sender == m_bPublishEnabled)
            {
                SetChanged("PublishEnabled");
                m_Tag.PublishEnabled = m_bPublishEnabled.Value;
            }

            if (sender == m_pcPublishAccess)
            {
                SetChanged("PublishAccess");
                // The index is cast straight to PublishAccess, so item position N becomes the enum
                // value N. The list order must match the enum.
                m_Tag.PublishAccess = (ServiceCommonTypes.DataExchange.PublishAccess)m_pcPublishAccess.SelectedIndex;
            }

            if (sender == m_iPublishIntervalMs)
            {
                SetChanged("PublishIntervalMs");
                // Interval, deadband and the publish flags below are copied as-is; this method
                // does no range checks.
                m_Tag.PublishIntervalMs = m_iPublishIntervalMs.Value;
            }

            if (sender == m_bPublishOnChange)
            {
                SetChanged("PublishOnChange");
                m_Tag.PublishOnChange = m_bPublishOnChange.Value;
            }

            if (sender == m_dPublishDeadband)
            {
                SetChanged("PublishDeadband");
                m_Tag.PublishDeadband = m_dPublishDeadband.Value;
            }

            if (sender == m_bPublishQuality)
            {
                SetChanged("PublishQuality");
                m_Tag.PublishQuality = m_bPublishQuality.Value;
            }

            if (sender == m_bPublishTimestamp)
            {
                SetChanged("PublishTimestamp");
                m_Tag.PublishTimestamp = m_bPublishTimestamp.Value;
            }

            if (sender == m_bIsRemoteTag)
            {
                SetChanged("IsRemoteTag");
                m_Tag.IsRemoteTag = m_bIsRemoteTag.Value;
            }

            if (sender == m_sRemoteNamespacePath)
            {
                SetChanged("RemoteNamespacePath");
                m_Tag.RemoteNamespacePath = m_sRemoteNamespacePath.Text;
            }

            if (sender == m_sRemoteSourceApplicationName)
            {
                SetChanged("RemoteSourceApplicationName");
                m_Tag.RemoteSourceApplicationName = m_sRemoteSourceApplicationName.Text;
            }

            if (sender == m_sRemoteSourceAddress)
            {
                SetChanged("RemoteSourceAddress");
                m_Tag.RemoteSourceAddress = m_sRemoteSourceAddress.Text;
            }

            if (sender == m_sRemoteConnectionName)
            {
                SetChanged("RemoteConnectionName");
                m_Tag.RemoteConnectionName = m_sRemoteConnectionName.Text;
            }

            if (sender == m_bRemoteReadOnly)
            {
                SetChanged("RemoteReadOnly");
                m_Tag.RemoteReadOnly = m_bRemoteReadOnly.Value;
            }

            if (sender == m_bRemoteWriteEnabled)
            {
                SetChanged("RemoteWriteEnabled");
                m_Tag.RemoteWriteEnabled = m_bRemoteWriteEnabled.Value;
            }

            if (sender == m_sRemoteFallbackValue)
            {
                SetChanged("RemoteFallbackValue");
                // The fallback is kept as text, whatever the tag's data type.
                m_Tag.RemoteFallbackValue = m_sRemoteFallbackValue.Text;
            }

            if (sender == m_iRemoteTimeoutMs)
            {
                SetChanged("RemoteTimeoutMs");
                // The timeout is copied unchecked, so zero or negative values reach the tag as
                // entered.
                m_Tag.RemoteTimeoutMs = m_iRemoteTimeoutMs.Value;
            }

            if (sender == m_pcRemoteQualityBehavior)
            {
                SetChanged("RemoteQualityBehavior");
                // As with PublishAccess, the selected position is cast directly to
                // RemoteQualityBehavior, so the list order must follow the enum.
                m_Tag.RemoteQualityBehavior = (ServiceCommonTypes.DataExchange.RemoteQualityBehavior)m_pcRemoteQualityBehavior.SelectedIndex;
            }
        }
    }
}
