/*
 * Turns a property-changing notification from one of the tag's member objects into the name of the
 * matching tag property, and reports that name through SetChanging. The handler is public and
 * virtual, so a derived class can override it to extend or replace the mapping.
 */
using Editors.PropertyObjects;
using Kernel.DataExchange;
using System.ComponentModel;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertyTag : TProperty, ITagsSettings
    {
        /// <summary>
        /// Each sender leads to at most one SetChanging call, because the first matching branch
        /// ends the chain. A sender that matches no branch produces no call, and so does a null
        /// sender unless one of the compared members is itself null.
        /// </summary>
        public virtual void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			// The cast to object forces a reference comparison, so only the exact instance held in
			// the member matches; an equal but separate value does not. Most reported names are
			// the member name without its prefix, but m_Comm reports CommUri.
			if(sender == (object)m_sTagName)
				SetChanging("TagName");
			else if(sender == (object)m_bRetentiveValue)
				SetChanging("RetentiveValue");
			else if (sender == (object)m_bIsViewerTag)
				SetChanging("IsViewerTag");
			else if(sender == (object)m_bValueOnBadQuality)
				SetChanging("ValueOnBadQuality");
			else if(sender == (object)m_dataExchange)
				SetChanging("DataExchange");
			else if(sender == (object)m_bPublishEnabled)
				SetChanging("PublishEnabled");
			else if(sender == (object)m_sNamespacePath)
				SetChanging("NamespacePath");
			else if(sender == (object)m_pcPublishAccess)
				SetChanging("PublishAccess");
			else if(sender == (object)m_iPublishIntervalMs)
				SetChanging("PublishIntervalMs");
			else if(sender == (object)m_bPublishOnChange)
				SetChanging("PublishOnChange");
			else if(sender == (object)m_dPublishDeadband)
				SetChanging("PublishDeadband");
			else if(sender == (object)m_bPublishQuality)
				SetChanging("PublishQuality");
			else if(sender == (object)m_bPublishTimestamp)
				SetChanging("PublishTimestamp");
			else if(sender == (object)m_bIsRemoteTag)
				SetChanging("IsRemoteTag");
			else if(sender == (object)m_sRemoteNamespacePath)
				SetChanging("RemoteNamespacePath");
			else if(sender == (object)m_sRemoteSourceApplicationName)
				SetChanging("RemoteSourceApplicationName");
			else if(sender == (object)m_sRemoteSourceAddress)
				SetChanging("RemoteSourceAddress");
			else if(sender == (object)m_sRemoteConnectionName)
				SetChanging("RemoteConnectionName");
			else if(sender == (object)m_bRemoteReadOnly)
				SetChanging("RemoteReadOnly");
			else if(sender == (object)m_bRemoteWriteEnabled)
				SetChanging("RemoteWriteEnabled");
			else if(sender == (object)m_sRemoteFallbackValue)
				SetChanging("RemoteFallbackValue");
			else if(sender == (object)m_iRemoteTimeoutMs)
				SetChanging("RemoteTimeoutMs");
			else if(sender == (object)m_pcRemoteQualityBehavior)
				SetChanging("RemoteQualityBehavior");
			else if(sender == (object)m_InitialValue)
				SetChanging("InitialValue");
			else if(sender == (object)m_Description)
				SetChanging("Description");
			else if(sender == (object)m_pcOpcAccess)
				SetChanging("OpcAccess");
			else if(sender == (object)m_Comm)
				SetChanging("CommUri");
		}
	}
}
