using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Alarm;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Kernel.Tag;
using Kernel.Engine;
using Kernel.Clients;
using WPFHelpers.Controls;
using System.Threading;
using System.Collections;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace Graphics.Objects
{
    // Screen object for the alarm list. Only fields marked DataMember are saved with the screen;
    // every other field is runtime state and is not written or read back.
    [AttributeDisplayName("DisplayName_GAlarm")]
    [DataContract(Name = "GAlarm", Namespace = "Graphics.Objects")]
    #region KnownType
    #region KnownTypes
    [KnownType(typeof(SolidColorBrush))]
    [KnownType(typeof(MatrixTransform))]
    #endregion
    #endregion
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Variables
        /// <summary>
        /// Runtime list state. It is rebuilt at run time rather than saved, which also applies to
        /// the null initializers in this block after deserialization.
        /// </summary>
#if false // field of GAlarm.37.cs under another name (GAlarm.Fields.cs)
        DataGridFix alarmsListView = null;
#endif
        ObservableCollection<IOrderedAlarmEvent> alarmEvents = null;
        ObservableCollection<IOrderedAlarmEvent> historyAlarmEvents = null;
        /// <summary>
        /// This is a single static reference shared by every GAlarm in the process, so only the
        /// most recently assigned object is reachable through it.
        /// </summary>
        internal static GAlarm Instance;
        /// <summary>
        /// Each of the two token sources has its own token. Cancelling one source does not cancel
        /// the other token.
        /// </summary>
        private CancellationTokenSource blinkTokenSource;
        private CancellationToken alarmCancelToken;
        private CancellationTokenSource cancelSource;
        private CancellationToken cancellationToken;
        DateTime? alarmDateFilter = null;
        /// <summary>
        /// Hashtable is untyped, so keys and values must be cast on every read.
        /// </summary>
        Hashtable itemTable = null;
        Dictionary<ITagProperty, IEvent> subscriptions = null;

        #region Alarm Engine

        private IEngine engine = null;

        #endregion

        private GAlarmItemComparer itemComparer = null;
        Dictionary<string, object> activeFilters = null;
        bool filtersCleared = false;
        bool hasScriptFilter = false;
        AlarmHistFilter historyFilter = null;

        DispatcherTimer alarmTimer = null;

        AlarmHistFilter eventFilter = null;
        DispatcherTimer cleanupTimer = null;

        double lastVerticalOffset = 0;
        ListSortDirection? sortDirection = null;

        bool isSorted = false;

        /// <summary>
        /// The combo selection is saved with the screen under the name AlarmType.
        /// </summary>
        [DataMember(Name = "AlarmType")]
        private GPropCombo alarmType;

        [DataMember(Name = "AlarmDates")]
        private GPropEditDateTime alarmDatesEdit;

        [DataMember(Name = "Config")]
        private GAlarmPropEdit configEdit;

        [DataMember(Name = "AlarmTags")]
        private GAlarmTagEdit alarmTagsEdit;

        [DataMember(Name = "EventsFilter")]
        private GAlarmEventFilter eventsFilterEdit;

        /// <summary>
        /// The Name values on these DataMember attributes are the keys in saved screens. Renaming
        /// one, including this one spelled as it stands, leaves existing screens unable to restore
        /// that member.
        /// </summary>
        [DataMember(Name = "AlarmConfigurarion")]
        private GAlarmPropertiesConfiguration alarmConfiguration;

        [DataMember(Name = "LineStyle")]
        private GPropBrush lineStyleBrush;

        [DataMember(Name = "AlternatedLineStyle")]
        private GPropBrush alternatedLineStyleBrush;

        [DataMember(Name = "SelectedLineStyle")]
        private GPropBrush selectedLineStyleBrush;

        [DataMember(Name = "Background")]
        private GPropBrush backgroundBrush;

        [DataMember(Name = "HeaderBackground")]
        private GPropBrush headerBackgroundBrush;

        [DataMember(Name = "HeaderForeground")]
        private GPropBrush headerForegroundBrush;

        /// <summary>
        /// This expression is saved as configured and is not a computed index.
        /// </summary>
        [DataMember(Name = "SelectedGridIndex")]
        private GExpr selectedGridIndexExpr;

        [DataMember(Name = "ActiveUnackBrush")]
        private GPropBrush activeUnackBrush;

        [DataMember(Name = "ActiveAckBrush")]
        private GPropBrush activeAckBrush;

        [DataMember(Name = "ReturnedUnackBrush")]
        private GPropBrush returnedUnackBrush;

        [DataMember(Name = "EventBrush")]
        private GPropBrush eventBrush;

        [DataMember(Name = "ShowGridLines")]
        private GPropBool showGridLinesProp;

        /// <summary>
        /// Saved under GFont. The Font property below is the only setter in this class that reports
        /// a change.
        /// </summary>
        [DataMember(Name = "GFont")]
        private GFont font;

        [DataMember(Name = "Esign")]
        private GEsignConfig esignConfig;

        [DataMember(Name = "Order")]
        private GPropCombo orderCombo;

        [DataMember(Name = "AutoScroll")]
        private GPropBool autoScrollProp;

        /// <summary>
        /// These fields are runtime state. DataContract deserialization does not run constructors
        /// or field initializers, so after a screen is loaded they hold default values until
        /// something assigns them.
        /// </summary>
        private GBrushes brushes;
        private Dispatcher dispatcher;
        private CollectionView alarmView;
        private Dictionary<string, List<string>> groupTagCache;
        private ScrollViewer scrollViewer;
        private bool isBusy;
        private DateTime lastUpdated;
        private TimeSpan? refreshInterval;
        private bool ReloadPending;
        private AlarmServiceClients alarmServiceClient;
        private ObservableCollection<IOrderedAlarmEvent> newAlarms;
        private bool isDirty;

        #endregion
        #region Properties

        /// <summary>
        /// Hidden from the property grid. The prefix comes from the localized string table, so it
        /// follows the UI language.
        /// </summary>
        [BrowsableAttribute(false)]
        public override string NamePrefix
        {
            get { return StringTable.GAlarm_NamePrefix; }
        }



        /// <summary>
        /// ExpandableObjectConverter together with ExpandableObject lets the grid open the
        /// configuration's own properties in place instead of showing a single value.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        [AttributeDisplayName("DisplayName_AlarmConfiguration")]
        [AttributeDescription("Description_AlarmConfiguration")]
        [IsChildCategorized(false)]
        [AttributeTooltip("PropertyGrid_Config_AlarmConfiguration")]
        [ExpandableObject]
        public GAlarmPropertiesConfiguration AlarmConfiguration
        {
            get
            {
                return alarmConfiguration;
            }
            set
            {
                this.alarmConfiguration = value;
            }
        }

        /// <summary>
        /// The category position comes from the shared CategoryIndex constants, while neighbouring
        /// properties use literal short values. Both kinds of value sort together.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Configuration)]
        [AttributeDisplayName("DisplayName_Order")]
        [AttributeDescription("Description_Order")]
        [AttributeTooltip("PropertyGrid_Config_Order")]
        public GPropCombo Order
        {
            get
            {
                return orderCombo;
            }
            set
            {
                this.orderCombo = value;
            }
        }

        #region Alarm colors

        /// <summary>
        /// Browsable(false) keeps these colour properties out of the grid even though they carry
        /// grid attributes. Their Order values of 0 to 9 only affect ordering when they are shown.
        /// ActiveUnackBrush and Font both use Order(6).
        /// </summary>
        [Order(6)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_ActiveUnackBrush")]
        [AttributeDescription("Description_ActiveUnackBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_AlarmActivated")]
        [Browsable(false)]
        public GPropBrush ActiveUnackBrush
        {
            get
            {
                return activeUnackBrush;
            }
            set
            {
                this.activeUnackBrush = value;
            }
        }


        [Order(7)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_ActiveAckBrush")]
        [AttributeDescription("Description_ActiveAckBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_AlarmAcked")]
        [Browsable(false)]
        public GPropBrush ActiveAckBrush
        {
            get
            {
                return activeAckBrush;
            }
            set
            {
                this.activeAckBrush = value;
            }
        }

        [Order(8)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_ReturnedUnackBrush")]
        [AttributeDescription("Description_ReturnedUnackBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_AlarmNormalized")]
        [Browsable(false)]
        public GPropBrush ReturnedUnackBrush
        {
            get
            {
                return returnedUnackBrush;
            }
            set
            {
                this.returnedUnackBrush = value;
            }
        }


        [Order(9)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_EventBrush")]
        [AttributeDescription("Description_EventBrush")]
        [Browsable(false)]
        public GPropBrush EventBrush
        {
            get
            {
                return eventBrush;
            }
            set
            {
                this.eventBrush = value;
            }
        }

        [Order(3)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_LineColor")]
        [AttributeDescription("Description_LineColor")]
        [AttributeTooltip("PropertyGrid_Brushes_LineColor")]
        [Browsable(false)]
        public GPropBrush LineStyle
        {
            get
            {
                return lineStyleBrush;
            }
            set
            {
                this.lineStyleBrush = value;
            }
        }

        [Order(5)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_SelectedLineColor")]
        [AttributeDescription("Description_SelectedLineColor")]
        [AttributeTooltip("PropertyGrid_Brushes_SelectedLine")]
        [Browsable(false)]
        public GPropBrush SelectedLineStyle
        {
            get
            {
                return selectedLineStyleBrush;
            }
            set
            {
                this.selectedLineStyleBrush = value;
            }
        }

        [Order(4)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_AlternatedLineColor")]
        [AttributeDescription("Description_AlternatedLineColor")]
        [AttributeTooltip("PropertyGrid_Brushes_AlternatedLine")]
        [Browsable(false)]
        public GPropBrush AlternatedLineStyle
        {
            get
            {
                return alternatedLineStyleBrush;
            }
            set
            {
                this.alternatedLineStyleBrush = value;
            }
        }

        [Order(0)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get
            {
                return backgroundBrush;
            }
            set
            {
                this.backgroundBrush = value;
            }
        }
        [Order(1)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_HeaderBackground")]
        [AttributeDescription("Description_HeaderBackground")]
        [AttributeTooltip("PropertyGrid_Brushes_HeaderBackground")]
        [Browsable(false)]
        public GPropBrush HeaderBackground
        {
            get
            {
                return headerBackgroundBrush;
            }
            set
            {
                this.headerBackgroundBrush = value;
            }
        }

        [Order(2)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_HeaderForeground")]
        [AttributeDescription("Description_HeaderForeground")]
        [AttributeTooltip("PropertyGrid_Brushes_HeaderForeground")]
        [Browsable(false)]
        public GPropBrush HeaderForeground
        {
            get
            {
                return headerForegroundBrush;
            }
            set
            {
                this.headerForegroundBrush = value;
            }
        }




        /// <summary>
        /// This property is read only and is not a DataMember. It is built lazily on first access,
        /// passes this object to GBrushes, and is not saved with the screen.
        /// </summary>
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Category_Appearance)]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        public GBrushes _Brushes
        {
            get
            {
                // Once the object is disposed, this returns null and does not create a new
                // GBrushes. Callers must handle null here.
                if (disposed)
                    return null;

                // The instance is created at most once while the object is live. Later reads
                // return the same GBrushes.
                if (brushes == null)
                    brushes = new GBrushes(this);
                return brushes;
            }
        }

        #endregion

        #region Alarm appearance

        [OrderCategory((short)3)]
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_ShowGridLines")]
        [AttributeDescription("Description_ShowGridLines")]
        [AttributeTooltip("PropertyGrid_Config_ShowGridLines")]
        public GPropBool ShowGridLines
        {
            get
            {
                return showGridLinesProp;
            }
            set
            {
                this.showGridLinesProp = value;
            }
        }

        /// <summary>
        /// The Order value only ranks properties inside the Brushes category, even though the grid
        /// category name is Configuration.
        /// </summary>
        [Order(6)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        public GFont Font
        {
            get
            {
                return this.font;
            }
            set
            {
                this.font = value;
                // Listeners are notified of font changes. The other setters in this class only
                // store the value and raise nothing.
                this.SetChanged("Font");
            }
        }

        [OrderCategory((short)3)]
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_Esign")]
        [AttributeDescription("Description_Esign")]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        public GEsignConfig Esign
        {
            get
            {
                return esignConfig;
            }
            set
            {
                this.esignConfig = value;
            }
        }

        /// <summary>
        /// Saved under AutoScroll. The same OrderCategory value of 3 is used by ShowGridLines and
        /// Esign, so these three properties share one group.
        /// </summary>
        [OrderCategory((short)3)]
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_AutoScroll")]
        [AttributeDescription("Description_AutoScroll")]
        [AttributeTooltip("PropertyGrid_Config_AutoScroll")]
        public GPropBool AutoScroll
        {
            get
            {
                return autoScrollProp;
            }
            set
            {
                this.autoScrollProp = value;
            }
        }

        #endregion






        #endregion
    }
}
