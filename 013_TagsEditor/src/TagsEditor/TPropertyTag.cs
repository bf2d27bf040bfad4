/*
 * Exposes an ITag to a property grid by keeping one editor wrapper per setting and copying its
 * value into the tag. Each setter stores the wrapper it receives and, for most properties, writes
 * the wrapper's value into the matching member of m_Tag. It then calls SetChanged with the
 * property name. m_Tag is shared by all of these setters and must be assigned before they run,
 * because most of them dereference it. DataExchange holds a settings model whose PropertyChanged
 * events reach ProcessPropertyChanged only while m_bTrackDataExchange is true. The publishing
 * properties are hidden from the grid by BrowsableAttribute(false) and HideProperty.
 */
using System.ComponentModel;
using System.Windows;
using ConfigSuite.AttributeHelper;
using Kernel.Helpers;
using Kernel.Tag;
using Editors.PropertyObjects;
using Editors;
using WPFHelpers;
using WPFHelpers.Controls;
using Kernel.DataExchange;

namespace  TagsEditor
{
  namespace PropertyObjects
  {
	/// <summary>
	/// Property tag key field object of the directory
	/// </summary>
	public partial class TPropertyTag: TProperty, ITagsSettings
	{
      /// <summary>
      /// Editor-side wrappers bound by the property grid; each property below returns its field
      /// unchanged and replaces it on set.
      /// </summary>
      protected   PropReadOnly            m_sTagName;
	  protected   object                  m_InitialValue;
      protected   PropEdit                m_Description;
      protected   PropBool                m_bRetentiveValue;
      protected   PropCombo               m_pcOpcAccess;
      protected   PropComm                m_Comm;
      protected   PropBool                m_bIsViewerTag;
      protected   PropBool                m_bValueOnBadQuality;
      protected   TagDataExchangeSettingsModel m_dataExchange;
      protected   PropBool                m_bPublishEnabled;
      protected   PropEdit                m_sNamespacePath;
      protected   PropCombo               m_pcPublishAccess;
      protected   ValidatedPropEditInt   m_iPublishIntervalMs;
      protected   PropBool                m_bPublishOnChange;
      protected   ValidatedPropEditDouble m_dPublishDeadband;
      protected   PropBool                m_bPublishQuality;
      protected   PropBool                m_bPublishTimestamp;
      protected   PropBool                m_bIsRemoteTag;
      protected   PropEdit                m_sRemoteNamespacePath;
   protected PropEdit m_sRemoteSourceApplicationName;
   protected PropEdit m_sRemoteSourceAddress;
   protected   PropEdit                m_sRemoteConnectionName;
      protected   PropBool                m_bRemoteReadOnly;
      protected   PropBool                m_bRemoteWriteEnabled;
      protected   PropEdit                m_sRemoteFallbackValue;
      protected   ValidatedPropEditInt   m_iRemoteTimeoutMs;
      protected   PropCombo               m_pcRemoteQualityBehavior;

      /// <summary>
      /// The kernel tag that receives the edited values; it is not replaced anywhere in this file.
      /// </summary>
      protected   Kernel.Tag.ITag      m_Tag;
        /// <summary>
        /// Decides whether the DataExchange setter subscribes ProcessPropertyChanged to the new
        /// model; it is read there only when a model is assigned, so changing it later does not
        /// touch an existing subscription.
        /// </summary>
        private   bool                   m_bTrackDataExchange;
      protected   bool                 m_bNotifyPropertyChanges;

        #region Properties
        [AttributeCategory("Category_Tag"), OrderCategory(CategoryIndex.eLevel1), AttributeDisplayName("DisplayName_TagName"), AttributeDescription("Description_TagName"), AttributeTooltip("PropertyGrid_Tag_Name")]
        [OrderAttribute(10)]
        public virtual PropReadOnly TagName 
        {
			get { return this.m_sTagName; }
            set { 
                  // Unlike most setters, TagName writes nothing into m_Tag; only the wrapper and
                  // the change notification are updated.
                  m_sTagName = value;
                  SetChanged("TagName");
                }
        }
        [OrderAttribute(20)]
        [AttributeCategory("Category_Tag"), OrderCategory(CategoryIndex.eLevel1), AttributeDisplayName("DisplayName_InitialValue"), AttributeDescription("Description_InitialValue"), AttributeTooltip("PropertyGrid_Tag_InitialValue")]
        public virtual object InitialValue 
        {
			get { return this.m_InitialValue; }
            set {
                    this.m_InitialValue = value;

                    // The checks run in order and the first match wins. The two validated types
                    // are tested before PropEdit, so if either derives from PropEdit it still
                    // stores its typed Value and not its Text.
                    if (value is PropBool)
                    {
                        this.m_Tag.InitialValue.Value = ((PropBool)this.m_InitialValue).Value;
                    }
                    else if (value is PropDateTime)
                    {
                        this.m_Tag.InitialValue.Value = ((PropDateTime)this.m_InitialValue).Value;
                    }
                    else if (value is ValidatedPropEditDouble)
                    {
                        m_Tag.InitialValue.Value = ((ValidatedPropEditDouble)m_InitialValue).Value;
                    }
                    else if (value is ValidatedPropEditInt)
                    {
                        this.m_Tag.InitialValue.Value = ((ValidatedPropEditInt)this.m_InitialValue).Value;
                    }
                    else if (value is PropEdit)
                    {
                        // Plain text editors store their string as is, so the tag's initial value
                        // becomes text rather than a number.
                        this.m_Tag.InitialValue.Value = ((PropEdit)this.m_InitialValue).Text;
                    }

                    // Reached for every input, including null or an unrecognized wrapper type; in
                    // those cases the field changes but m_Tag.InitialValue keeps its previous
                    // value.
                    SetChanged("InitialValue");

                }
        }
        [OrderAttribute(25)]
        [AttributeTooltip("PropertyGrid_Tag_Description"), AttributeDescription("Description_Description"), AttributeDisplayName("DisplayName_Description"), AttributeCategory("Category_Tag"), OrderCategory(CategoryIndex.eLevel1)]
        public virtual PropEdit Description 
        {
			get { return this.m_Description; }
            set { 
                this.m_Description = value;
                // Reads Text from the incoming wrapper, so assigning null throws before SetChanged
                // runs.
                this.m_Tag.Description.ValueString = this.m_Description.Text;
                SetChanged("Description");
                }
        }
        [AttributeCategory("Category_Tag"), OrderCategory(CategoryIndex.eLevel1), AttributeDisplayName("DisplayName_RetentiveValue"), AttributeDescription("Description_RetentiveValue"), AttributeTooltip("PropertyGrid_Tag_RetentiveValue")]
        [OrderAttribute(70)]
        public virtual PropBool RetentiveValue 
        {
			get { return this.m_bRetentiveValue; }
            set { 
                this.m_bRetentiveValue  = value;
                // Written through ValueBool, while ValueOnBadQuality below writes through Value.
                this.m_Tag.RetentiveValue.ValueBool = this.m_bRetentiveValue.Value;
                SetChanged("RetentiveValue");
                }
        }
        [OrderAttribute(50)]
        [AttributeTooltip("PropertyGrid_Tag_OPCAccess"), AttributeDescription("Description_OpcAccess"), AttributeDisplayName("DisplayName_OpcAccess"), AttributeCategory("Category_Tag"), OrderCategory(CategoryIndex.eLevel1)]
        public virtual PropCombo OpcAccess 
        {
			get { return this.m_pcOpcAccess; }
            set { 
                this.m_pcOpcAccess = value;
                // Stores the combo's position rather than its label, so the item order defines the
                // stored number; selecting the second item stores 1.
                this.m_Tag.OPCAccess.ValueInt = this.m_pcOpcAccess.SelectedIndex;
                SetChanged("OpcAccess");
                }
        }
        [OrderCategory(CategoryIndex.eLevel1), AttributeCategory("Category_Tag"), AttributeDisplayName("DisplayName_Communication"), AttributeDescription("Description_Communication"), AttributeTooltip("PropertyGrid_Tag_Communication")]
        [OrderAttribute(80)]
        public virtual PropComm Comm 
        {
			get { return this.m_Comm; }
            set { 
                // Comm is kept only on this object and is not copied into m_Tag here.
                this.m_Comm = value;
                SetChanged("Comm");
                }
        }
        [AttributeTooltip("PropertyGrid_Tag_ViewerTagScope")]
        [AttributeCategory("Category_Tag"), OrderCategory(CategoryIndex.eLevel1), AttributeDisplayName("DisplayName_IsViewerTag"), AttributeDescription("Description_IsViewerTag")]
        [OrderAttribute(70)]
        public virtual PropBool IsViewerTag 
        {
			get { return this.m_bIsViewerTag; }
            set { 
                this.m_bIsViewerTag = value;
                // IsViewerTag on the tag is a plain bool, so it is assigned directly rather than
                // through a value holder.
                this.m_Tag.IsViewerTag = this.m_bIsViewerTag.Value;
                SetChanged("IsViewerTag");
                }
        }
        [AttributeCategory("Category_Tag"), OrderCategory(CategoryIndex.eLevel1), AttributeDisplayName("DisplayName_ValueOnBadQuality"), AttributeDescription("Description_ValueOnBadQuality")]
        [OrderAttribute(70)]
        [AttributeTooltip("PropertyGrid_Tag_ValueOnBadQuality")]
        public virtual PropBool ValueOnBadQuality 
        {
			get { return this.m_bValueOnBadQuality; }
            set { 
                this.m_bValueOnBadQuality  = value;
                this.m_Tag.ValueOnBadQuality.Value = this.m_bValueOnBadQuality.Value;
                SetChanged("ValueOnBadQuality");
                }
        }

        /// <summary>
        /// These attributes pass literal text from System.ComponentModel instead of the resource
        /// keys used by the properties above.
        /// </summary>
        [OrderCategory(CategoryIndex.eLevel1)]
        [Category("Data Exchange")]
        [DisplayName("Data Exchange")]
        [OrderAttribute(200)]
        [Description("Configure Data Exchange mode and bindings.")]
        public virtual TagDataExchangeSettingsModel DataExchange
        {
            get { return m_dataExchange; }
            set
            {
                // Unsubscribes from the model being replaced first, so it stops triggering
                // ProcessPropertyChanged and repeated assignments do not stack handlers.
                if (m_dataExchange != null)
                    m_dataExchange.PropertyChanged -= ProcessPropertyChanged;

                // Null is replaced with a fresh model built from m_Tag, so after any set the
                // getter returns a model.
                m_dataExchange = value ?? new TagDataExchangeSettingsModel(m_Tag);
                // Runs for both a passed-in model and a freshly created one, before any
                // subscription is made.
                FillConnectionNames(m_dataExchange);

                // When tracking is off, edits made inside the model do not reach
                // ProcessPropertyChanged, but SetChanged below still reports the swap itself.
                if (m_bTrackDataExchange && m_dataExchange != null)
                    m_dataExchange.PropertyChanged += ProcessPropertyChanged;

                SetChanged("DataExchange");
            }
        }

        /// <summary>
        /// Hidden by both BrowsableAttribute(false) and HideProperty, so it can still be set from
        /// code but is not shown as its own grid row.
        /// </summary>
        [BrowsableAttribute(false)]
        [OrderCategory(CategoryIndex.eLevel1)]
        [OrderAttribute(200)]
        [Category("Data Exchange")]
        [HideProperty]
        [DisplayName("Publish")]
        [Description("Enable publishing this local tag through the SmartView Data Exchange broker.")]
        public virtual PropBool PublishEnabled
        {
            get { return m_bPublishEnabled; }
            set
            {
                m_bPublishEnabled = value;
                // Copies the checkbox state into the tag's publish flag right away.
                m_Tag.PublishEnabled = m_bPublishEnabled.Value;
                SetChanged("PublishEnabled");
            }
        }

        [HideProperty]
        [BrowsableAttribute(false)]
        [OrderCategory(CategoryIndex.eLevel1)]
        [OrderAttribute(210)]
        [Category("Data Exchange")]
        [DisplayName("Namespace Path")]
        [Description("Global namespace path used when this tag is published.")]
        public virtual PropEdit NamespacePath
        {
            get { return m_sNamespacePath; }
            set
            {
                m_sNamespacePath = value;
                // The namespace text is copied verbatim, and assigning null throws on Text before
                // m_Tag changes.
                m_Tag.NamespacePath = m_sNamespacePath.Text;
                SetChanged("NamespacePath");
            }
        }

        [OrderCategory(CategoryIndex.eLevel1)]
        [OrderAttribute(220)]
        [Category("Data Exchange")]
        [HideProperty]
        [BrowsableAttribute(false)]
        [DisplayName("Publish Access")]

        [Description("Remote access mode exposed for this published tag.")]
        public virtual PropCombo PublishAccess
        {
            get { return m_pcPublishAccess; }
            set
            {
                m_pcPublishAccess = value;
                // The combo index is cast to the PublishAccess enum, giving the member whose
                // numeric value equals the index, so the combo items must follow those numeric
                // values; index 0 maps to the member with value 0.
                m_Tag.PublishAccess = (ServiceCommonTypes.DataExchange.PublishAccess)m_pcPublishAccess.SelectedIndex;
                SetChanged("PublishAccess");
            }
        }

        [OrderCategory(CategoryIndex.eLevel1)]
        [HideProperty]
        [DisplayName("Publish Interval (ms)")]
        [OrderAttribute(230)]
        [Description("Periodic publish interval in milliseconds.")]
        [BrowsableAttribute(false)]
        [Category("Data Exchange")]
        public virtual ValidatedPropEditInt PublishIntervalMs
        {
            get { return m_iPublishIntervalMs; }
            set
            {
                m_iPublishIntervalMs = value;
                // Copies the validated integer as milliseconds, so an entry of 500 sets a 500 ms
                // publish interval on the tag.
                m_Tag.PublishIntervalMs = m_iPublishIntervalMs.Value;
                SetChanged("PublishIntervalMs");
            }
        }

        [BrowsableAttribute(false)]
        [OrderCategory(CategoryIndex.eLevel1)]
        [OrderAttribute(240)]
        [HideProperty]
        [Category("Data Exchange")]
        [DisplayName("Publish On Change")]
        [Description("Publish immediately when the local value changes.")]
        public virtual PropBool PublishOnChange
        {
            get { return m_bPublishOnChange; }
            set
            {
                m_bPublishOnChange = value;
                // Stored separately from PublishIntervalMs; the setter sets only this flag and
                // does not change the interval.
                m_Tag.PublishOnChange = m_bPublishOnChange.Value;
                SetChanged("PublishOnChange");
            }
        }

        [OrderCategory(CategoryIndex.eLevel1)]
        [BrowsableAttribute(false)]
        [DisplayName("Publish Deadband")]
        [OrderAttribute(250)]
        [HideProperty]
        [Description("Numeric deadband applied before publishing changes.")]
        [Category("Data Exchange")]
        public virtual ValidatedPropEditDouble PublishDeadband
        {
            get { return m_dPublishDeadband; }
            set
            {
                m_dPublishDeadband = value;
                // Copies the deadband as a double, and the setter applies no range check of its
                // own.
                m_Tag.PublishDeadband = m_dPublishDeadband.Value;
                SetChanged("PublishDeadband");
            }
        }
        #endregion
    }
  }
}
