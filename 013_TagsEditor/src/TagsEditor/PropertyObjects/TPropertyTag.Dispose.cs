/*
 * Releases a tag's property-grid editors when the TPropertyTag is disposed. Each editor field is
 * disposed and cleared, the data-exchange change handler is removed, and the ApplyPropertyValue
 * callback is unregistered from the underlying tag's sub-properties before the base cleanup runs.
 * All of this happens only when disposing is true. With false, managed members are left untouched
 * and only the base Dispose is called.
 */
using Editors.PropertyObjects;
using Editors;
using Kernel;
using System.ComponentModel;
using System.Windows;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertyTag : TProperty, ITagsSettings
    {
        
        /// <summary>
        /// disposes all members of this class.
        /// </summary>
        /// <param name="disposing">represents Close, it is false on garbage collect.</param>
        protected override void Dispose(bool disposing)
        {
            // Returns immediately when _disposed is already set, so a repeated call does nothing
            // in this method.
            if (_disposed) return;

            // Managed editors and subscriptions are released only on an explicit Dispose. With
            // disposing false, execution falls straight through to the base call.
            if (disposing)
            {
                // Each editor follows the same pattern: dispose it if present, then null the field
                // so nothing later in this object can reach a disposed editor.
                if (m_Comm != null) m_Comm.Dispose();
                m_Comm = null;

                if (m_Description != null) m_Description.Dispose();
                m_Description = null;

                if (m_InitialValue != null)
                {
                    // Disposes through a cast to the first matching type in this chain. A value
                    // that matches several of these types is disposed only once. A value of none
                    // of these types is dropped without Dispose.
                    if (m_InitialValue is PropDateTime)
                    {
                        ((PropDateTime)m_InitialValue).Dispose();
                    }
                    else if (m_InitialValue is PropBool)
                    {
                        ((PropBool)m_InitialValue).Dispose();
                    }
                    else if (m_InitialValue is ValidatedPropEditInt)
                    {
                        ((ValidatedPropEditInt)m_InitialValue).Dispose();
                    }
                    else if (m_InitialValue is ValidatedPropEditDouble)
                    {
                        ((ValidatedPropEditDouble)m_InitialValue).Dispose();
                    }
                    else if (m_InitialValue is PropEdit)
                    {
                        ((PropEdit)m_InitialValue).Dispose();
                    }
                }
                // Cleared whether or not one of the type checks above matched.
                m_InitialValue = null;

                if (m_pcOpcAccess != null) m_pcOpcAccess.Dispose();
                m_pcOpcAccess = null;

                if (m_sTagName != null) m_sTagName.Dispose();
                m_sTagName = null;

                if (m_bRetentiveValue != null) m_bRetentiveValue.Dispose();
                m_bRetentiveValue = null;

                if (m_bIsViewerTag != null) m_bIsViewerTag.Dispose();
                m_bIsViewerTag = null;

                if (m_bValueOnBadQuality != null) m_bValueOnBadQuality.Dispose();
                m_bValueOnBadQuality = null;

                // Only the PropertyChanged handler is removed here, so ProcessPropertyChanged
                // stops receiving change events. The data-exchange object itself is not disposed,
                // just released.
                if (m_dataExchange != null) m_dataExchange.PropertyChanged -= ProcessPropertyChanged;
                m_dataExchange = null;

                if (m_bPublishEnabled != null) m_bPublishEnabled.Dispose();
                m_bPublishEnabled = null;

                if (m_sNamespacePath != null) m_sNamespacePath.Dispose();
                m_sNamespacePath = null;

                if (m_pcPublishAccess != null) m_pcPublishAccess.Dispose();
                m_pcPublishAccess = null;

                if (m_iPublishIntervalMs != null) m_iPublishIntervalMs.Dispose();
                m_iPublishIntervalMs = null;

                if (m_bPublishOnChange != null) m_bPublishOnChange.Dispose();
                m_bPublishOnChange = null;

                if (m_dPublishDeadband != null) m_dPublishDeadband.Dispose();
                m_dPublishDeadband = null;

                if (m_bPublishQuality != null) m_bPublishQuality.Dispose();
                m_bPublishQuality = null;

                if (m_bPublishTimestamp != null) m_bPublishTimestamp.Dispose();
                m_bPublishTimestamp = null;

                if (m_bIsRemoteTag != null) m_bIsRemoteTag.Dispose();
                m_bIsRemoteTag = null;

                if (m_sRemoteNamespacePath != null) m_sRemoteNamespacePath.Dispose();
                m_sRemoteNamespacePath = null;

                if (m_sRemoteSourceApplicationName != null) m_sRemoteSourceApplicationName.Dispose();
                m_sRemoteSourceApplicationName = null;

                if (m_sRemoteSourceAddress != null) m_sRemoteSourceAddress.Dispose();
                m_sRemoteSourceAddress = null;

                if (m_sRemoteConnectionName != null) m_sRemoteConnectionName.Dispose();
                m_sRemoteConnectionName = null;

                if (m_bRemoteReadOnly != null) m_bRemoteReadOnly.Dispose();
                m_bRemoteReadOnly = null;

                if (m_bRemoteWriteEnabled != null) m_bRemoteWriteEnabled.Dispose();
                m_bRemoteWriteEnabled = null;

                if (m_sRemoteFallbackValue != null) m_sRemoteFallbackValue.Dispose();
                m_sRemoteFallbackValue = null;

                if (m_iRemoteTimeoutMs != null) m_iRemoteTimeoutMs.Dispose();
                m_iRemoteTimeoutMs = null;

                if (m_pcRemoteQualityBehavior != null) m_pcRemoteQualityBehavior.Dispose();
                m_pcRemoteQualityBehavior = null;

                // The tag's sub-properties hold ApplyPropertyValue as an on-changing callback.
                // Removing it keeps later changes to the tag from calling into this disposed
                // object. Each sub-property is null-checked separately because any of them may be
                // absent.
                if (m_Tag != null)
                {
                    if (m_Tag.Comm != null)
                    {
                        m_Tag.Comm.UnregisterOnChanging(ApplyPropertyValue);
                    }
                    if (m_Tag.Description != null)
                    {
                        m_Tag.Description.UnregisterOnChanging(ApplyPropertyValue);
                    }
                    if (m_Tag.InitialValue != null) m_Tag.InitialValue.UnregisterOnChanging(ApplyPropertyValue);
                    if (m_Tag.OPCAccess != null)
                    {
                        m_Tag.OPCAccess.UnregisterOnChanging(ApplyPropertyValue);
                    }
                    if (m_Tag.Name != null) m_Tag.Name.UnregisterOnChanging(ApplyPropertyValue);
                    if (m_Tag.RetentiveValue != null)
                    {
                        m_Tag.RetentiveValue.UnregisterOnChanging(ApplyPropertyValue);
                    }
                    if (m_Tag.ValueOnBadQuality != null)
                    {
                        m_Tag.ValueOnBadQuality.UnregisterOnChanging(ApplyPropertyValue);
                    }
                    // The tag reference is cleared only after every callback is removed, since
                    // those callbacks are reached through it.
                    m_Tag = null;
                }
            }

            //clean up the base class
            base.Dispose(disposing);
        }
    }
}
