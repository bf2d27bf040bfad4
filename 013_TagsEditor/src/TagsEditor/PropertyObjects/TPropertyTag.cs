/*
 * Exposes the tag's data exchange settings, covering publishing of quality and timestamp plus the
 * remote broker proxy options, as property-editor wrappers that satisfy ITagsSettings. Each
 * property keeps its wrapper in a backing field. On set, it pushes the unwrapped value (Value,
 * Text or SelectedIndex) into m_Tag before calling SetChanged with the property's own name, so the
 * underlying tag is updated before the change is reported. Browsable(false) hides every one of
 * these properties from a standard property grid, and the Order values 260 to 380 fix their
 * sequence within the external-access category.
 */
using System.ComponentModel;
using System.Linq;
using Editors;
using Editors.PropertyObjects;
using ConfigSuite;
using Kernel;
using ServiceCommonTypes.DataExchange;


namespace TagsEditor.PropertyObjects
{
    public partial class TPropertyTag : TProperty, ITagsSettings
    {
		#region ITagsSettings Members
		[Category("Data Exchange"), DisplayName("Include Quality"), Description("Include quality in published payloads."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(260)]
		public virtual PropBool PublishQuality
		{
			get { return m_bPublishQuality; }
			set 
			{ 
				// The field is replaced first, then its unwrapped bool is copied to m_Tag; a null
				// wrapper would throw at the .Value read with the field already changed and
				// SetChanged never reached.
				m_bPublishQuality = value;
				m_Tag.PublishQuality = m_bPublishQuality.Value; 
				// Called last, after both the field and m_Tag hold the new value, with this
				// property's own name; every setter below follows the same order.
				SetChanged("PublishQuality"); 
			}
		}

		[Category("Data Exchange"), DisplayName("Include Timestamp"), Description("Include timestamp in published payloads."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(270)]
		public virtual PropBool PublishTimestamp
		{
			get { return m_bPublishTimestamp; }
			set 
			{ 
				m_bPublishTimestamp = value; 
				m_Tag.PublishTimestamp = m_bPublishTimestamp.Value;
				SetChanged("PublishTimestamp"); 
			}
		}

		[Category("Data Exchange"), DisplayName("Remote Tag"), Description("Treat this tag as a broker-backed remote tag proxy."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(300)]
		public virtual PropBool IsRemoteTag
		{
			get { return m_bIsRemoteTag; }
			set 
			{ 
				m_bIsRemoteTag = value; 
				// IsRemoteTag only stores the flag; none of the Remote* setters below read it, so
				// each remote option is copied to m_Tag whether or not the tag is marked remote.
				m_Tag.IsRemoteTag = m_bIsRemoteTag.Value;
				SetChanged("IsRemoteTag"); 
			}
		}

		[Category("Data Exchange"), DisplayName("Remote Namespace"), Description("Namespace path consumed from the broker."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(310)]
		public virtual PropEdit RemoteNamespacePath
		{
			get { return m_sRemoteNamespacePath; }
			set 
			{ 
				m_sRemoteNamespacePath = value; 
				// m_Tag receives the wrapper's Text string as it is at assignment time; this code
				// updates m_Tag again only when a wrapper is assigned through this setter.
				m_Tag.RemoteNamespacePath = m_sRemoteNamespacePath.Text;
				SetChanged("RemoteNamespacePath");
			}
		}

		[Category("Data Exchange"), DisplayName("Remote Source App"), Description("Preferred source application name when known."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(320)]
		public virtual PropEdit RemoteSourceApplicationName
		{
			get { return m_sRemoteSourceApplicationName; }
			set 
			{ 
				m_sRemoteSourceApplicationName = value; 
				m_Tag.RemoteSourceApplicationName = m_sRemoteSourceApplicationName.Text;
				SetChanged("RemoteSourceApplicationName"); 
			}
		}

		/// <summary>
		/// Order 325 slots this property between RemoteSourceApplicationName (320) and
		/// RemoteConnectionName (330) without renumbering either.
		/// </summary>
		[Category("Data Exchange"), DisplayName("Remote Source Address"), Description("Protocol-specific source address used for remote writes."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(325)]
		public virtual PropEdit RemoteSourceAddress
		{
			get { return m_sRemoteSourceAddress; }
			set 
			{ 
				m_sRemoteSourceAddress = value;
				m_Tag.RemoteSourceAddress = m_sRemoteSourceAddress.Text;
				SetChanged("RemoteSourceAddress");
			}
		}

		[Category("Data Exchange"), DisplayName("Connection Name"), Description("Project Data Exchange connection used by this remote tag."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(330)]
		public virtual PropEdit RemoteConnectionName
		{
			get { return m_sRemoteConnectionName; }
			set 
			{
				m_sRemoteConnectionName = value;
				m_Tag.RemoteConnectionName = m_sRemoteConnectionName.Text;
				SetChanged("RemoteConnectionName");
			}
		}

		[Category("Data Exchange"), DisplayName("Remote Read Only"), Description("Prevents local writes against this remote proxy."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(340)]
		public virtual PropBool RemoteReadOnly
		{
			get { return m_bRemoteReadOnly; }
			set 
			{ 
				m_bRemoteReadOnly = value; 
				// RemoteReadOnly and RemoteWriteEnabled are copied independently; this setter
				// neither checks nor adjusts the other flag, so m_Tag can hold both as true at
				// once.
				m_Tag.RemoteReadOnly = m_bRemoteReadOnly.Value;
				SetChanged("RemoteReadOnly"); 
			}
		}

		[Category("Data Exchange"), DisplayName("Remote Write Enabled"), Description("Allow writes through the broker when the source tag is read/write."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(350)]
		public virtual PropBool RemoteWriteEnabled
		{
			get { return m_bRemoteWriteEnabled; }
			set 
			{ 
				m_bRemoteWriteEnabled = value; 
				m_Tag.RemoteWriteEnabled = m_bRemoteWriteEnabled.Value;
				SetChanged("RemoteWriteEnabled"); 
			}
		}

		[Category("Data Exchange"), DisplayName("Fallback Value"), Description("Fallback value used when timeout behavior requires it."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(360)]
		public virtual PropEdit RemoteFallbackValue
		{
			get { return m_sRemoteFallbackValue; }
			set 
			{ 
				m_sRemoteFallbackValue = value; 
				m_Tag.RemoteFallbackValue = m_sRemoteFallbackValue.Text;
				SetChanged("RemoteFallbackValue"); 
			}
		}

		[Category("Data Exchange"), DisplayName("Remote Timeout (ms)"), Description("Timeout before the remote quality behavior is applied."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(370)]
		public virtual ValidatedPropEditInt RemoteTimeoutMs
		{
			get { return m_iRemoteTimeoutMs; }
			set
			{
				m_iRemoteTimeoutMs = value;
				// The integer Value is copied as is into m_Tag.RemoteTimeoutMs; for example a
				// wrapper holding 5000 sets a 5000 ms timeout.
				m_Tag.RemoteTimeoutMs = m_iRemoteTimeoutMs.Value;
				SetChanged("RemoteTimeoutMs"); 
			}
		}

		[Category("Data Exchange"), DisplayName("Remote Quality Behavior"), Description("Behavior applied when the remote source times out or disconnects."), Browsable(false), HideProperty]
		[AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.CAT_EXT_ACCESS), AttributeHelper.Order(380)]
		public virtual PropCombo RemoteQualityBehavior
		{
			get { return m_pcRemoteQualityBehavior; }
			set 
			{ 
				m_pcRemoteQualityBehavior = value;
				// SelectedIndex is cast straight to the RemoteQualityBehavior enum, so the combo's
				// item order must match the enum's numeric values: selecting the third item (index
				// 2) stores the member whose value is 2.
				m_Tag.RemoteQualityBehavior = (RemoteQualityBehavior)m_pcRemoteQualityBehavior.SelectedIndex;
				SetChanged("RemoteQualityBehavior");
			}
		}
		#endregion ITagsSettings Members
    }
}
