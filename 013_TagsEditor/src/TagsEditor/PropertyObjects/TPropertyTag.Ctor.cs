/*
 * Builds the editable property objects for one tag, each seeded from the tag's current values. The
 * initial-value editor is picked from the runtime type of the stored value. Several text and
 * numeric editors get accept-value callbacks: one timeout check and one path check are each shared
 * by two fields. The communication property is hidden when the tag belongs to a UDT. After every
 * property exists, a data-exchange model built from the same tag supplies connection names, and
 * SetNotificationChanges runs as the final step.
 */
using System;
using System.Collections.Generic;
using Editors.PropertyObjects;

namespace TagsEditor.PropertyObjects;

public partial class TPropertyTag : TProperty, ITagsSettings
{
    public TPropertyTag(
        string sTagName,
        Kernel.Tag.ITag tag,
        bool IsUDT)
    {
        m_bNotifyPropertyChanges = true;
        m_Tag = tag;

        m_sTagName   = new PropReadOnly() { PropertyName = "Tagname"   ,    Text            = sTagName, };
        m_Description = new() { PropertyName = "Description", ShowAcPopup =false, Text = m_Tag.Description.ValueString};
        // The OPC access list starts with only the None entry, and the other three are appended
        // below. Its final order is None, Read, Write, ReadWrite, so a stored ValueInt of 2 points
        // at the third entry, Write.
        m_pcOpcAccess = new PropCombo
        {
            PropertyName   = "OPCAccess"   ,
            Options        = new List<string> { ConfigSuite.Internationalization.StringTable.OpcAccess_None }   ,
            SelectedIndex  = m_Tag.OPCAccess.ValueInt,
        };
       
        m_pcOpcAccess.Options.Add(ConfigSuite.Internationalization.StringTable.OpcAccess_Read);
        m_pcOpcAccess.Options.Add(ConfigSuite.Internationalization.StringTable.OpcAccess_Write);
        m_pcOpcAccess.Options.Add(ConfigSuite.Internationalization.StringTable.OpcAccess_ReadWrite);     

            // The editor type follows the exact runtime type of the boxed value, and int is tested
            // before double. A boxed 3.5 gets ValidatedPropEditDouble. A long or float matches
            // none of the tests and falls through to the plain text editor.
            object initialValue = m_Tag.InitialValue.Value;

            if (initialValue is bool)
            {
                m_InitialValue = new PropBool() { PropertyName = "InitialValue", Value = (bool)initialValue };
            }
            else if (initialValue is int)
            {
                m_InitialValue = new ValidatedPropEditInt() { PropertyName = "InitialValue", Value = (int)initialValue };
            }
            else if (initialValue is double)
            {
                m_InitialValue = new ValidatedPropEditDouble { PropertyName = "InitialValue", Value = (double)initialValue };
            }
            else if (initialValue is DateTime)
            {
                m_InitialValue = new PropDateTime() { PropertyName = "InitialValue", Value = (DateTime)initialValue };
            }
            else
            {
                // For any other type the value is shown as text. A null value becomes an empty
                // string rather than throwing on ToString.
                m_InitialValue = new PropEdit() { PropertyName = "InitialValue", Text = (initialValue == null) ? "" : initialValue.ToString(), ShowAcPopup = false };
            }
        

        m_bRetentiveValue = new PropBool()
        {
            PropertyName = "RetentiveValue",
            Value        = m_Tag.RetentiveValue.ValueBool
        };

        m_bValueOnBadQuality = new PropBool()
        {
            PropertyName = "ValueOnBadQuality",
            Value        = m_Tag.ValueOnBadQuality.ValueBool
        };

        // --- Publication ---
        m_pcPublishAccess = new Editors.PropertyObjects.PropCombo
        {
            PropertyName  = "PublishAccess",
            Options       = new List<string> { "ReadOnly", "ReadWrite" },
            SelectedIndex = (int)m_Tag.PublishAccess,
        };
        m_bPublishOnChange = new PropBool()
        {
            PropertyName = "PublishOnChange",
            Value        = m_Tag.PublishOnChange,
        };
        m_bPublishQuality = new PropBool()
        {
            PropertyName = "PublishQuality",
            Value        = m_Tag.PublishQuality,
        };
        m_bPublishTimestamp = new PropBool()
        {
            PropertyName = "PublishTimestamp",
            Value        = m_Tag.PublishTimestamp,
        };
        m_iPublishIntervalMs = new ValidatedPropEditInt()
        {
            Name         = "PublishIntervalMs",
            Value        = m_Tag.PublishIntervalMs,
        };
        // The same ValidateTimeoutMs callback is registered again for RemoteTimeoutMs further
        // down, so both millisecond fields accept the same values.
        m_iPublishIntervalMs.RegisteAcceptValueIntEvent(ValidateTimeoutMs);
        // This editor is built with acceptNullValue set, unlike the integer interval editor above.
        m_dPublishDeadband = new ValidatedPropEditDouble(acceptNullValue:true)
        {
            Name         = "PublishDeadband",
            Value        = m_Tag.PublishDeadband,
        };
        m_dPublishDeadband.RegisteAcceptValueDoubleEvent(ValidatePublishDeadband);
        m_bPublishEnabled = new PropBool()
        {
            PropertyName = "PublishEnabled",
            Value        = m_Tag.PublishEnabled
        };

        m_Comm = new PropComm(m_Tag);
                
        m_sNamespacePath = new PropEdit()
        {
            PropertyName = "NamespacePath",
            Text         = m_Tag.NamespacePath,
            ShowAcPopup  = false,
        };
        // ValidateConnectionPath also checks RemoteNamespacePath, so both path fields follow one
        // rule.
        m_sNamespacePath.RegisteAcceptValueEvent(ValidateConnectionPath);

        // Visibility is set explicitly in both branches, so the communication property shows for
        // ordinary tags and is collapsed for UDT members.
        if (IsUDT)
        {
            m_Comm.IsVisible = System.Windows.Visibility.Collapsed;
        }
        else
        {
            m_Comm.IsVisible = System.Windows.Visibility.Visible;
        }

        m_bIsViewerTag = new PropBool()
        {
            PropertyName = "IsViewerTag",
            Value        = m_Tag.IsViewerTag
        };

        m_bIsRemoteTag = new PropBool()
        {
            PropertyName = "IsRemoteTag",
            Value        = m_Tag.IsRemoteTag
        };

        m_sRemoteSourceAddress = new PropEdit()
        {
            PropertyName = "RemoteSourceAddress",
            Text         = m_Tag.RemoteSourceAddress,
            ShowAcPopup  = false
        };

        m_sRemoteNamespacePath = new PropEdit()
        {
            PropertyName = "RemoteNamespacePath",
            Text         = m_Tag.RemoteNamespacePath,
            ShowAcPopup  = false
        };
        m_sRemoteNamespacePath.RegisteAcceptValueEvent(ValidateConnectionPath);

        m_sRemoteConnectionName = new PropEdit()
        {
            PropertyName = "RemoteConnectionName",
            Text         = m_Tag.RemoteConnectionName,
            ShowAcPopup  = false
        };
        // Only the connection name gets the ValidateRemoteConnectionRequired check. The source
        // address and application name below have no accept callback.
        m_sRemoteConnectionName.RegisteAcceptValueEvent(ValidateRemoteConnectionRequired);

        m_sRemoteSourceApplicationName = new PropEdit()
        {
            PropertyName = "RemoteSourceApplicationName",
            Text         = m_Tag.RemoteSourceApplicationName,
            ShowAcPopup  = false
        };

        m_bRemoteReadOnly = new PropBool()
        {
            PropertyName = "RemoteReadOnly",
            Value = m_Tag.RemoteReadOnly
        };

        m_bRemoteWriteEnabled = new PropBool()
        {
            PropertyName = "RemoteWriteEnabled",
            Value = m_Tag.RemoteWriteEnabled
        };

        // As with PublishAccess, the cast enum value is the list index. A behavior of 2 selects
        // UseFallbackValue, the third entry, so the strings must keep the enum's order.
        m_pcRemoteQualityBehavior = new PropCombo()
        {
            PropertyName = "RemoteQualityBehavior",
            Options = new List<string>()
            {
                "KeepLastValue",
                "SetBadQuality",
                "UseFallbackValue"
            },
             SelectedIndex = (int)m_Tag.RemoteQualityBehavior
        };

        m_sRemoteFallbackValue = new PropEdit()
        {
            PropertyName = "RemoteFallbackValue",
            Text         = m_Tag.RemoteFallbackValue,
            ShowAcPopup  = false
        };
        m_iRemoteTimeoutMs = new ValidatedPropEditInt()
        {
            Name = "RemoteTimeoutMs",
            Value = m_Tag.RemoteTimeoutMs
        };
        m_iRemoteTimeoutMs.RegisteAcceptValueIntEvent(ValidateTimeoutMs);


        // This runs after all property objects are assigned. FillConnectionNames receives a model
        // built from the same tag, and SetNotificationChanges comes last so it sees every field
        // already created.
        m_dataExchange = new Kernel.DataExchange.TagDataExchangeSettingsModel(m_Tag);
        FillConnectionNames(m_dataExchange);
        SetNotificationChanges();
    }



}
