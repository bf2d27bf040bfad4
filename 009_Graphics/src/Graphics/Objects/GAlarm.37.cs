using ConfigSuite.AttributeHelper;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using DynamicExpresso;
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Tag;
using Memento;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
#if false // repeat of GAlarm.cs
    [DataContract(Name = "GAlarm", Namespace = "Graphics.Objects")]
    [AttributeDisplayNameAttribute("DisplayName_GAlarm")]
#endif
    [KnownType(typeof(SolidColorBrush))]
    [KnownType(typeof(MatrixTransform))]
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region private members

        private DataGridFix alarmGrid;

#if false // repeat of GAlarm.cs
        private ObservableCollection<IOrderedAlarmEvent> alarmEvents;
#endif

        private ObservableCollection<IOrderedAlarmEvent> _selectedItems;

#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private CancellationTokenSource ackCancelSource;
        private CancellationToken ackCancelToken;

        private CancellationTokenSource refreshCancelSource;

        private CancellationToken eventCancelToken;
#endif
        /// <summary>
        /// A null value means no pending date is set.
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private DateTime? PendingDate = null;
        private Hashtable itemCache;
#endif
        /// <summary>
        /// Maps each subscribed tag property to its event; keys compare by reference unless
        /// ITagProperty overrides equality.
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private Dictionary<ITagProperty, IEvent> Subscriptions = new Dictionary<ITagProperty, IEvent>();
#endif
#if false // repeat of GAlarm.cs
        private IEngine engine;
        private GAlarmItemComparer itemComparer = new GAlarmItemComparer();
#endif
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private Dictionary<string, object> filterData = new Dictionary<string, object>();
        private bool clearPending = false;
        private bool IsFilterPending = false;
#endif
#if false // repeat of GAlarm.cs
        /// <summary>
        /// Not serialized, so the history filter starts empty each time the object is created or
        /// loaded.
        /// </summary>
        private AlarmHistFilter historyFilter = new AlarmHistFilter(0);
#endif
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private DispatcherTimer pollTimer;
#endif

        /// <summary>
        /// This is separate from historyFilter above, since C# names are case-sensitive; the two
        /// fields hold distinct instances.
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private AlarmHistFilter HistoryFilter = new AlarmHistFilter(0);
#endif
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private DispatcherTimer blinkTimer;
#endif

        /// <summary>
        /// Not serialized; every instance starts from 3.0.
        /// </summary>
        private double _deltadate = 3.0;

#if false // repeat of GAlarm.cs
        /// <summary>
        /// A null value means no sort direction has been chosen.
        /// </summary>
        private ListSortDirection? sortDirection;
#endif

        //proprieta private
        private bool isAlarmRunning = false;

#if false // repeat of GAlarm.cs
        /// <summary>
        /// DataMember names are the keys in saved screens; renaming one makes existing screens load
        /// without that setting even if the field name stays.
        /// </summary>
        [DataMember(Name = "AlarmType")] private GPropCombo alarmType;
#endif

#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "AlarmDates")] private GPropEditDateTime alarmDates;

        [DataMember(Name = "Config")] private GAlarmPropEdit configEditor;

        [DataMember(Name = "AlarmTags")] private GAlarmTagEdit tags;

        [DataMember(Name = "EventsFilter")] private GAlarmEventFilter eventsFilter;
#endif

#if false // repeat of GAlarm.cs
        /// <summary>
        /// The serialized name keeps this exact spelling; correcting it would stop previously saved
        /// configurations from loading into this field.
        /// </summary>
        [DataMember(Name = "AlarmConfigurarion")]
        private GAlarmPropertiesConfiguration alarmConfiguration;
#endif

        /// <summary>
        /// colore brush di riga non selezionata
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "LineStyle")]
        private GPropBrush lineStyle;
#endif

        /// <summary>
        /// colore brush di riga non selezionata alternata
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "AlternatedLineStyle")]
        private GPropBrush alternatedLineStyle;
#endif

        /// <summary>
        /// colore brush di riga selezionata
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "SelectedLineStyle")]
        private GPropBrush selectedLineStyle;
#endif

        /// <summary>
        /// colore background della tabella
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "Background")]
        private GPropBrush background;
#endif

        /// <summary>
        /// colore brush di sfondo della testa della tabella
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "HeaderBackground")]
        private GPropBrush headerBackground;
#endif

        /// <summary>
        /// colore brush del testo della testa della tabella
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "HeaderForeground")]
        private GPropBrush headerForeground;
#endif

        /// <summary>
        /// indice della row selezionata nella griglia
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "SelectedGridIndex")]
        private GExpr selectedGridIndex;
#endif

#if false // repeat of GAlarm.cs
        /// <summary>
        /// colore brush dell row se l'allarme è attivato e non riconosciuto
        /// </summary>
        [DataMember(Name = "ActiveUnackBrush")]
        private GPropBrush activeUnackBrush;
#endif

        /// <summary>
        /// colore brush dell row se l'allarme è attivato e riconosciuto
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "ActiveAckBrush")]
        private GPropBrush cellBrushActiveAndAckBrush;
#endif

#if false // repeat of GAlarm.cs
        /// <summary>
        /// colore brush dell row se l'allarme non è attivato e non è riconosciuto
        /// </summary>
        [DataMember(Name = "ReturnedUnackBrush")]
        private GPropBrush returnedUnackBrush;

        /// <summary>
        /// colore brush dell row se l'allarme è un evento
        /// </summary>
        [DataMember(Name = "EventBrush")]
        private GPropBrush eventBrush;
#endif

        /// <summary>
        /// mostra le linee di separazione tra le righe
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "ShowGridLines")]
        private GPropBool showGridLines;
#endif

#if false // repeat of GAlarm.cs
        /// <summary>
        /// Saved under the key "GFont", not "Font", so the public property name and the stored key
        /// differ.
        /// </summary>
        [DataMember(Name = "GFont")]
        private GFont font;

        /// <summary>
        /// configurazione per la firma
        /// </summary>
        [DataMember(Name = "Esign")]
        private GEsignConfig esignConfig;
#endif

        /// <summary>
        /// Saved under the key "Order", which shares the public property name.
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "Order")]
        private GPropCombo order;
#endif

        /// <summary>
        /// abilita autoscroll
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        [DataMember(Name = "AutoScroll")]
        private GPropBool autoScroll;
#endif

#if false // repeat of GAlarm.cs
        /// <summary>
        /// Not a DataMember, so it is never saved with the screen and is rebuilt on demand by the
        /// _Brushes getter.
        /// </summary>
        private GBrushes brushes;

        private Dispatcher dispatcher;
#endif
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private CollectionView view;
#endif

#if false // repeat of GAlarm.cs
        private Dictionary<string, List<string>> groupTagCache;
#endif

#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private ScrollViewer alarmScrollViewer;
#endif

        private bool isAttached = false;
        /// <summary>
        /// Starts at DateTime.MaxValue so that any comparison against a real time treats the object
        /// as not yet updated.
        /// </summary>
#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private DateTime lastUpdate = DateTime.MaxValue;
#endif

#if false // repeat of GAlarm.cs
        /// <summary>
        /// A null value means no refresh interval has been set.
        /// </summary>
        private TimeSpan? refreshInterval = null;
#endif

#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private bool hasPendingChanges = false;
#endif

#if false // repeat of GAlarm.cs
        private AlarmServiceClients alarmServiceClient;
#endif

#if false // field of GAlarm.cs under another name (GAlarm.Fields.cs)
        private ObservableCollection<IOrderedAlarmEvent> pendingAlarms;
#endif

        private bool isUpdating = false;

        #endregion

        #region properties
#if false // repeat of GAlarm.cs
        /// <summary>
        /// Hidden from the property panel; the prefix comes from the localized string table, so it
        /// follows the current UI language.
        /// </summary>
        [BrowsableAttribute(false)]
        public override string NamePrefix { get { return StringTable.GAlarm_NamePrefix; } }


        /// <summary>
        /// This setting is placed first in the Configuration category by OrderCategory(1).
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(1)]
        [AttributeDescription("Description_AlarmConfiguration")]
        [AttributeDisplayName("DisplayName_AlarmConfiguration")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject]
        [AttributeTooltip("PropertyGrid_Config_AlarmConfiguration")]
        [IsChildCategorized(false)]
        public GAlarmPropertiesConfiguration AlarmConfiguration
        {
            get
            {
                return alarmConfiguration;
            }
            set
            {
                alarmConfiguration = value;
            }
        }

        /// <summary>
        /// Unlike the brush settings this one has no BrowsableAttribute(false), so it stays visible
        /// in the property panel.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Configuration)]
        [AttributeDescription("Description_Order")]
        [AttributeDisplayName("DisplayName_Order")]
        [AttributeTooltip("PropertyGrid_Config_Order")]
        public GPropCombo Order
        {
            get { return order; }
            set
            {
                order = value;
            }
        }

        /// <summary>
        /// Hidden from the property panel, yet still saved with the screen and reachable through
        /// code.
        /// </summary>
        [OrderAttribute(6)]
        [BrowsableAttribute(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_ActiveUnackBrush")]
        [AttributeDescription("Description_ActiveUnackBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_AlarmActivated")]
        public GPropBrush ActiveUnackBrush
        {
            get { return activeUnackBrush; }
            set
            {
                activeUnackBrush = value;
            }
        }

        [OrderAttribute(7)]
        [BrowsableAttribute(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_ActiveAckBrush")]
        [AttributeDescription("Description_ActiveAckBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_AlarmAcked")]
        public GPropBrush ActiveAckBrush
        {
            get { return cellBrushActiveAndAckBrush; }
            set
            {
                cellBrushActiveAndAckBrush = value;
            }
        }

        [OrderAttribute(8)]
        [BrowsableAttribute(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_ReturnedUnackBrush")]
        [AttributeDescription("Description_ReturnedUnackBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_AlarmNormalized")]
        public GPropBrush ReturnedUnackBrush
        {
            get { return returnedUnackBrush; }
            set
            {
                returnedUnackBrush = value;
            }
        }

        [OrderAttribute(9)]
        [BrowsableAttribute(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_EventBrush")]
        [AttributeDescription("Description_EventBrush")]
        public GPropBrush EventBrush
        {
            get { return eventBrush; }
            set
            {
                eventBrush = value;
            }
        }

        /// <summary>
        /// OrderAttribute values 0 to 9 fix the display order of the brush settings within the
        /// Brushes group; keep them unique when adding a new one.
        /// </summary>
        [OrderAttribute(3)]
        [BrowsableAttribute(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_LineColor")]
        [AttributeDescription("Description_LineColor")]
        [AttributeTooltip("PropertyGrid_Brushes_LineColor")]
        public GPropBrush LineStyle
        {
            get { return lineStyle; }
            set
            {
                lineStyle = value;
            }
        }

        /// <summary>
        /// Like the other brush settings, this one is saved but hidden from the property panel.
        /// </summary>
        [OrderAttribute(2)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_HeaderForeground")]
        [AttributeDescription("Description_HeaderForeground")]
        [AttributeTooltip("PropertyGrid_Brushes_HeaderForeground")]
        [BrowsableAttribute(false)]
        public GPropBrush HeaderForeground
        {
            get { return headerForeground; }
            set
            {
                headerForeground = value;
            }
        }

        [OrderAttribute(5)]
        [BrowsableAttribute(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_SelectedLineColor")]
        [AttributeDescription("Description_SelectedLineColor")]
        [AttributeTooltip("PropertyGrid_Brushes_SelectedLine")]
        public GPropBrush SelectedLineStyle
        {
            get { return selectedLineStyle; }
            set
            {
                selectedLineStyle = value;
            }
        }

        [OrderAttribute(4)]
        [BrowsableAttribute(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_AlternatedLineColor")]
        [AttributeDescription("Description_AlternatedLineColor")]
        [AttributeTooltip("PropertyGrid_Brushes_AlternatedLine")]
        public GPropBrush AlternatedLineStyle
        {
            get { return alternatedLineStyle; }
            set
            {
                alternatedLineStyle = value;
            }
        }

        [OrderAttribute(0)]
        [BrowsableAttribute(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        public GPropBrush Background
        {
            get { return background; }
            set
            {
                background = value;
            }
        }

        [OrderAttribute(1)]
        [BrowsableAttribute(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_HeaderBackground")]
        [AttributeDescription("Description_HeaderBackground")]
        [AttributeTooltip("PropertyGrid_Brushes_HeaderBackground")]
        public GPropBrush HeaderBackground
        {
            get { return headerBackground; }
            set
            {
                headerBackground = value;
            }
        }
#endif
        #endregion

        #region brushes

#if false // repeat of GAlarm.cs
        /// <summary>
        /// gestione brush background, alternated, sortedcolumn, selected
        /// </summary>
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.ActionsMaster)]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        public GBrushes _Brushes
        {
            get
            {
                // Once the object has been disposed this getter returns null rather than
                // rebuilding the helper, so callers must handle null after disposal.
                if (disposed)
                {
                    return null;
                }
                // The brushes helper is created lazily on first read and then reused, so every
                // later read returns the same instance bound to this object.
                if (brushes == null)
                {
                    brushes = new GBrushes(this);
                }
                return brushes;
            }
        }
#endif

        #endregion

        #region Font
#if false // repeat of GAlarm.cs
        /// <summary>
        /// gestione font, forecolor, backcolor
        /// </summary>
        [OrderCategory(CategoryIndex.Brushes)]
        [OrderAttribute(6)]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        [AttributeCategory("Category_Configuration")]
        public GFont Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
                // Font is the only setting here that raises a change notification when assigned;
                // the other setters only store the value.
                SetChanged("Font");
            }
        }

        /// <summary>
        /// OrderCategory(3) is a literal; the setting sits beside ShowGridLines and AutoScroll
        /// rather than in a named CategoryIndex group.
        /// </summary>
        [OrderCategory(3)]
        [AttributeDisplayName("DisplayName_Esign")]
        [AttributeDescription("Description_Esign")]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        public GEsignConfig Esign
        {
            get
            {
                return esignConfig;
            }
            set
            {
                esignConfig = value;
            }
        }
#endif

        #endregion Font

        #region visualization

#if false // repeat of GAlarm.cs
        [AttributeTooltip("PropertyGrid_Config_ShowGridLines")]
        [OrderCategory(3)]
        [AttributeDescription("Description_ShowGridLines")]
        [AttributeDisplayName("DisplayName_ShowGridLines")]
        [AttributeCategory("Category_Configuration")]
        public GPropBool ShowGridLines
        {
            get
            {
                return showGridLines;
            }
            set
            {
                showGridLines = value;
            }
        }

        [OrderCategory(3)]
        [AttributeTooltip("PropertyGrid_Config_AutoScroll")]
        [AttributeDescription("Description_AutoScroll")]
        [AttributeDisplayName("DisplayName_AutoScroll")]
        [AttributeCategory("Category_Configuration")]
        public GPropBool AutoScroll
        {
            get
            {
                return autoScroll;
            }
            set
            {
                autoScroll = value;
            }
        }
#endif

        #endregion
    }
}
