using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    public partial class GTrendDefinitions : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        private PropertyChangedEventHandler changedHandler;
        private PropertyChangingEventHandler propertyChanging;

#if false // repeat of GTrendDefinitions.8.cs
        /// <summary>
        /// Not browsable, just to create the propertyGrid section name
        /// </summary>
        [Browsable(false)]
        public string TooltipTrend
        {
            get
            {
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip)
                    return ConfigSuite.Internationalization.StringTable.PropertyGrid_Config_TrendConfiguration;
                else
                    return null;
            }
        }
#endif



        // Internal helpers
        bool inUndoRedoFlag = false;
#if false // repeat of GTrendDefinitions.8.cs
        public bool InUndoRedo
        {
            get
            {
                return inUndoRedoFlag;
            }

            set
            {
                inUndoRedoFlag = value;

                foreach (Pena pena in initialPens)
                    pena.InUndoRedo = inUndoRedoFlag;
            }
        }
#endif

        bool isInitialized;
        List<string> extraPenNames = null;
        private Pena selectedPen;
        private int selectedIndex = 0;
        private bool initialShowMultipleScales;
        private bool isCommonPropertyEqual;
        private bool isDirty;

        internal static GTrendDefinitions CachedInstance;


#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(TrendGridIndex))]
        private int trendGridIndex = 1;
        public int TrendGridIndex
        {
            get => trendGridIndex;
            set
            {
                if (trendGridIndex == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("TrendGridIndex");

                trendGridIndex = value;
                SetChanged("TrendGridIndex");
            }
        }
#endif

#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(PenAreaGridIndex))]
        private int penAreaGridIndex = 2;
        public int PenAreaGridIndex
        {
            get => penAreaGridIndex;
            set
            {
                if (penAreaGridIndex == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("PenAreaGridIndex");

                penAreaGridIndex = value;
                SetChanged("PenAreaGridIndex");
            }
        }
#endif

#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(ToolbarGridIndex))]
        private int _toolbarGridIndex = 3;
        public int ToolbarGridIndex
        {
            get => _toolbarGridIndex;
            set
            {
                if (_toolbarGridIndex == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("ToolbarGridIndex");

                _toolbarGridIndex = value;
                SetChanged("ToolbarGridIndex");
            }
        }
#endif

#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(TimestampAreaGridIndex))]
        private int timestampAreaGridIndex = 4;
        public int TimestampAreaGridIndex
        {
            get => timestampAreaGridIndex;
            set
            {
                if (timestampAreaGridIndex == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("TimestampAreaGridIndex");

                timestampAreaGridIndex = value;
                SetChanged("TimestampAreaGridIndex");
            }
        }
#endif



#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(StartPaused))]
        private bool startPaused = false;
        public bool StartPaused
        {
            get
            {
                return startPaused;
            }

            set
            {
                if (startPaused == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("StartPaused");

                startPaused = value;
                SetChanged("StartPaused");
            }
        }
#endif

#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(StartCursor))]
        private bool startCursor = false;
        public bool StartCursor
        {
            get
            {
                return startCursor;
            }

            set
            {
                if (startCursor == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("StartCursor");

                startCursor = value;
                SetChanged("StartCursor");
            }
        }
#endif

#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(ShowPenArea))]
        private bool showPenArea = true;
        public bool ShowPenArea
        {
            get
            {
                return showPenArea;
            }

            set
            {
                if (showPenArea == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("ShowPenArea");

                showPenArea = value;
                SetChanged("ShowPenArea");
            }
        }
#endif

#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(ShowToolbar))]
        private bool showToolbar = true;
        public bool ShowToolbar
        {
            get
            {
                return showToolbar;
            }

            set
            {
                if (showToolbar == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("ShowToolbar");

                showToolbar = value;
                SetChanged("ShowToolbar");
            }
        }
#endif

#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(ShowTimestampArea))]
        private bool showTimestampArea = true;
        public bool ShowTimestampArea
        {
            get
            {
                return showTimestampArea;
            }

            set
            {
                if (showTimestampArea == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("ShowTimestampArea");

                showTimestampArea = value;
                SetChanged("ShowTimestampArea");
            }
        }
#endif

#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(ShowMultipleScales))]
        private bool showMultipleScales = false;
        public bool ShowMultipleScales
        {
            get
            {
                return showMultipleScales;
            }

            set
            {
                if (showMultipleScales == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("ShowMultipleScales");

                showMultipleScales = value;
                SetChanged("ShowMultipleScales");
            }
        }
#endif

        [DataMember(Name = nameof(LockYAxis))]
        private bool lockYAxis = false;
        public bool LockYAxis
        {
            get
            {
                return lockYAxis;
            }

            set
            {
                if (lockYAxis == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("LockYAxis");

                lockYAxis = value;
                SetChanged("LockYAxis");
            }
        }

        [DataMember(Name = nameof(ShowTooltip))]
        private bool showTooltip = false;
        public bool ShowTooltip
        {
            get
            {
                return showTooltip;
            }

            set
            {
                if (showTooltip == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("ShowTooltip");

                showTooltip = value;
                SetChanged("ShowTooltip");
            }
        }

        [DataMember(Name = nameof(LegendPosition))]
        private int? legendPosition = (int)ConfigSuite.TrendOptions.TrendLegendPosition.TOPLEFT;

        [DataMember(Name = nameof(ShowCursorValueInLegend))]
        private bool cursorValueInLegend = false;

        [DataMember(Name = nameof(ShowTagValueInLegend))]
        private bool _ShowTagValueInLegend = true;

        [DataMember(Name = nameof(ZoomMouseWheelType))]
        private int? zoomMouseWheelType = (int)ConfigSuite.TrendOptions.TrendZoomMouseWheelType.XY_AXIS;

#if false // repeat of GTrendDefinitions.8.cs
        [DataMember(Name = nameof(SpcThickness))]
        private double spcThickness;

        [DataMember(Name = nameof(SpcIndexLineStyle))]
        private int _spcIndexLineStyle;

        [DataMember(Name = nameof(InitialDuration))]
        private TimeSpan initialDuration = new TimeSpan(0, 10, 0);

        [DataMember(Name = nameof(TagInitialDate))]
        private string _InitialDate;

        [DataMember(Name = nameof(TagEndDate))]
        private string tagEndDate;

        [DataMember(Name = nameof(InitialPens))]
        private PHIObservableCollectionWpf<Pena> initialPens = new PHIObservableCollectionWpf<Pena>();

        [DataMember(Name = nameof(AdditionalPens))]
        private List<string> additionalPens = new List<string>();

        [DataMember(Name = nameof(LimitAdditionalPens))]
        private bool limitAdditionalPens = true;
#endif

        [DataMember(Name = nameof(UseDownsampling))]
        private bool useDownsampling = false;

        [DataMember(Name = nameof(SamplingFactor))]
        private double? samplingFactor = 1;

        ScreenTags screenTagHandler;
        private DictionaryOfScreenTags _ordinaryTags;
    }
}
