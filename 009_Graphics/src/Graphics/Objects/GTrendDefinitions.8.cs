/*
 * Holds the serialized settings of a trend display: grid positions for its areas, start and
 * visibility flags, SPC line settings, initial duration, start and end date tags, the initial pens
 * and the names of additional pens. Each setter ignores equal values, raises PropertyChanging
 * unless InUndoRedo is set, writes the field, then raises PropertyChanged. Changes inside the pen
 * collection, each pen and each pen's GPenColor are forwarded as changes of InitialPens, once
 * SetNotificationChanges has wired the handlers. Clone, CompareTo, HasChanged and SetValue copy or
 * compare values between two instances. Validation and serialization hooks delegate to the pens,
 * using a screen-tag dictionary obtained through the getScreenTag event.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Windows; 
using System.Linq;

using Graphics.Objects.Properties; 
using Graphics.Objects.Trend;

using WPFHelpers.Collections; 
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;

namespace Graphics.Objects
{
	[DataContract(Name = "GTrendDefinitions", Namespace="Graphics.Objects")]
    public partial class GTrendDefinitions : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, Graphics.Objects.Properties.IGraphicProperty, ICommonProperty, ITooltip
    {
        #region Var
        
        /// <summary>
        /// Grid index of the trend area; SetDefaultValues puts the toolbar at 0, the trend at 1,
        /// the timestamp area at 2 and the pen area at 3.
        /// </summary>
        [DataMember(Name = "TrendGridIndex")]
        int nTrendGridIndex = 0;
        [DataMember(Name = "PenAreaGridIndex")]
        int nPenAreaGridIndex = 0;
        [DataMember(Name = "ToolbarGridIndex")]
        int nToolbarGridIndex = 0;
        [DataMember(Name = "TimestampAreaGridIndex")]
        int nTimestampAreaGridIndex = 0; 
        [DataMember(Name = "StartPaused")]
        bool bStartPaused = false;  
        [DataMember(Name = "StartCursor")]
        bool bStartCursor;  
        [DataMember(Name = "ShowPenArea")]
        bool bShowPenArea;
        [DataMember(Name = "ShowToolbar")]
        bool bShowToolbar;
        [DataMember(Name = "ShowTimestampArea")]
        bool bShowTimestampArea;
        [DataMember(Name = "ShowMultipleScales")]
        bool bShowMultipleScales;
        /// <summary>
        /// Despite the b prefix this is a double; a value of 0 after deserialization is replaced by
        /// 1.0 in Execute.
        /// </summary>
        [DataMember(Name = "SpcThickness")] 
        double bSpcThickness;
        [DataMember(Name = "SpcIndexLineStyle")]
        int nSpcIndexLineStyle = 0; 

        /// <summary>
        /// Thirty seconds by default, the same value SetDefaultValues assigns.
        /// </summary>
        [DataMember(Name = "InitialDuration")]
        TimeSpan tsInitialDuration = new TimeSpan(0, 0, 30);       

        /// <summary>
        /// Either plain text or, when it starts with '@', a tag reference that the setter
        /// validates; the same applies to the end date below.
        /// </summary>
        [DataMember(Name = "TagInitialDate")]
        string strTagInitialDate;

        [DataMember(Name = "TagEndDate")]
        string strTagEndDate;

        /// <summary>
        /// The pens shown at start; this object listens to the collection and to every pen in it
        /// and re-raises their changes as InitialPens.
        /// </summary>
        [DataMember(Name = "InitialPens")]
        PHIObservableCollectionWpf<Pena> initPenas = new PHIObservableCollectionWpf<Pena>();

        /// <summary>
        /// Names of additional pens; comparisons elsewhere only test that each entry is contained
        /// in the other list, so order is ignored.
        /// </summary>
        [DataMember(Name = "AdditionalPens")]
        List<string> lstAdditionalPens = new List<string>();

        [DataMember(Name = "LimitAdditionalPens")]
        bool blimitAdditionalPens = false;

        /// <summary>
        /// Not a data member, so it is not restored from serialized data; the LineStyleSource
        /// getter rebuilds the same five entries whenever it finds the field null.
        /// </summary>
        List<string> _lstLineStyle = new List<string>() { "___", "- -", "_.", "_..", "..." };

        /// <summary>
        /// When false, the pen wiring code also subscribes to changing events of the collection,
        /// the pens and their colours; when true only the changed handlers are added.
        /// </summary>
        bool _bEventsRegistered = false;

        /// <summary>
        /// While true, setters skip PropertyChanging but still raise PropertyChanged; the value is
        /// also pushed to each pen through the InUndoRedo property.
        /// </summary>
        bool _bInUndoRedo = false;       

        /// <summary>
        /// Selection state for editing the pen list; neither field is serialized.
        /// </summary>
        Pena itemSelected = null;
        int nSelectedIndex = 0;

        /// <summary>
        /// Copy of ShowMultipleScales taken at deserialization; later setter calls do not update
        /// it, so InitialShowMultipleScales keeps the loaded value.
        /// </summary>
        bool _bInitialShowMultipleScales = false;

        #endregion

        #region Property

        /// <summary>
        /// Returns null when tooltips are switched off in the project settings, otherwise the
        /// localized trend-configuration text.
        /// </summary>
        [Browsable(false)]
        public string TooltipTrend
        {
            get
            {
                if (ProjectSettingsHandler.ShowTooltip)
                {
                    return StringTable.PropertyGrid_Config_TrendConfiguration;
                }
                return null;
            }
        }

        /// <summary>
        /// The setter copies the flag to the pens in the collection at that moment; pens added
        /// afterwards keep whatever flag they already had.
        /// </summary>
        public bool InUndoRedo
        {
            get { return _bInUndoRedo; }
            set
            {
                _bInUndoRedo = value;
                foreach (Pena pena in InitialPens)
                    pena.InUndoRedo = _bInUndoRedo;
            }
        }
        
        /// <summary>
        /// This and the grid-index and flag setters that follow share one pattern: an equal value
        /// returns with no event; otherwise PropertyChanging is raised only outside undo/redo, the
        /// field is written, and PropertyChanged is always raised.
        /// </summary>
        public int TrendGridIndex
		{
			get { return nTrendGridIndex; }
			set
			{
				if(nTrendGridIndex == value)
					return;

				if(!InUndoRedo)
					SetChanging("TrendGridIndex");
				
				nTrendGridIndex = value;
				SetChanged("TrendGridIndex");
			}
		} 
        public int PenAreaGridIndex
		{
			get { return nPenAreaGridIndex; }
			set
			{
				if(nPenAreaGridIndex == value)
					return;

				if(!InUndoRedo)
					SetChanging("PenAreaGridIndex");
				nPenAreaGridIndex = value;
				SetChanged("PenAreaGridIndex");
			}
		}

        public int ToolbarGridIndex
		{
			get { return nToolbarGridIndex; }
			set
			{
				if(nToolbarGridIndex == value)
					return;

                if(!InUndoRedo)
					SetChanging("ToolbarGridIndex");

				nToolbarGridIndex = value;
				SetChanged("ToolbarGridIndex");
			}
		}

        public int TimestampAreaGridIndex
		{
			get { return nTimestampAreaGridIndex; }
			set
			{
				if(nTimestampAreaGridIndex == value)
					return;

				if(!InUndoRedo)
					SetChanging("TimestampAreaGridIndex");
				nTimestampAreaGridIndex = value;
				SetChanged("TimestampAreaGridIndex");
			}
		} 

        public bool StartPaused
		{
			get { return bStartPaused; }
			set
			{
                if (bStartPaused == value)
                    return;
				if(!InUndoRedo)
					SetChanging("StartPaused");
				bStartPaused = value;
				SetChanged("StartPaused");
			}
		} 


        public bool StartCursor
		{
			get { return bStartCursor; }
			set
			{
				if(bStartCursor == value)
					return;
				
				if(!InUndoRedo)
					SetChanging("StartCursor");				
				bStartCursor = value;
				SetChanged("StartCursor");
			}
		} 

        public bool ShowPenArea
		{
			get { return bShowPenArea; }
			set
			{
				if(bShowPenArea == value) 
					return;
				
				if(!InUndoRedo)
					SetChanging("ShowPenArea");
				bShowPenArea = value;
				SetChanged("ShowPenArea");
			}
		} 

        public bool ShowToolbar
		{
			get { return bShowToolbar; }
			set
			{
				if(bShowToolbar == value)
					return;
				
				if(!InUndoRedo)
					SetChanging("ShowToolbar");
				
				bShowToolbar = value;
				SetChanged("ShowToolbar");
			}
		} 

        public bool ShowTimestampArea
		{
			get { return bShowTimestampArea; }
			set
			{
				if(bShowTimestampArea == value)
					return;
				
				if(!InUndoRedo)
					SetChanging("ShowTimestampArea");
				bShowTimestampArea = value;
				SetChanged("ShowTimestampArea");
			}
		} 

        public bool ShowMultipleScales
		{
			get { return bShowMultipleScales; }
			set
			{
				if(bShowMultipleScales == value)
					return;
				
				if(!InUndoRedo)
					SetChanging("ShowMultipleScales");
				bShowMultipleScales = value;   
				SetChanged("ShowMultipleScales");
			} 
		} 

        /// <summary>
        /// Compared with exact double equality, so 1.0 followed by 1.0000001 counts as a change and
        /// raises both events.
        /// </summary>
        public double SpcThickness
		{
			get { return bSpcThickness; }
			set
			{
				if(bSpcThickness == value)
					return;
				
				if(!InUndoRedo)
					SetChanging("SpcThickness");

				bSpcThickness = value;
				SetChanged("SpcThickness");
			}
		} 

        public int SpcIndexLineStyle
		{
			get { return nSpcIndexLineStyle; }
			set
			{
				if(nSpcIndexLineStyle == value)
					return;

                if(!InUndoRedo)
					SetChanging("SpcIndexLineStyle");

				nSpcIndexLineStyle = value;
                SetChanged("SpcIndexLineStyle");
			}
		} 

        /// <summary>
        /// Unlike the serialized properties, the setter has no equality check and raises only
        /// PropertyChanged.
        /// </summary>
        public List<string> LineStyleSource
        {
            get
            {
                if (_lstLineStyle == null)
                    _lstLineStyle = new List<string>() { "___", "- -", "_.", "_..", "..." };
                return _lstLineStyle;
            }
            set
            {
                _lstLineStyle = value;
                SetChanged("LineStyleSource");
            }
        }

        public TimeSpan InitialDuration
        {
            get { return tsInitialDuration; }
            set
            {
                if (tsInitialDuration == value)
                    return;
                if (!InUndoRedo)
                    SetChanging("InitialDuration");

                tsInitialDuration = value;

                SetChanged("InitialDuration");
            }
        }

        public string TagInitialDate
        {
            get { return strTagInitialDate; }
            set
            {
                // Validation, when it applies, runs after PropertyChanging has been raised and
                // before the field is written.
                if (strTagInitialDate == value)
                    return;
                if (!InUndoRedo)
                    SetChanging("TagInitialDate");

                // Values starting with @ are tag references and are checked by the tag validator;
                // other text is stored as is. A null value is stored without validation.
                if (value != null && value.StartsWith(char.ToString('@')))
                    ValidationHelper.ValidateTag(value);

                strTagInitialDate = value;

                SetChanged("TagInitialDate");
            }
        }

        public string TagEndDate
        {
            get { return strTagEndDate; }
            set
            {
                // Same rules as TagInitialDate: equal values are ignored and only values starting
                // with '@' go through the tag validator.
                if (strTagEndDate == value)
                    return;
                if (!InUndoRedo)
                    SetChanging("TagEndDate");
                
                if (value != null && value.StartsWith(char.ToString('@')))
                    ValidationHelper.ValidateTag(value);

                strTagEndDate = value;

                SetChanged("TagEndDate");
            }
        }

        /// <summary>
        /// An equal item according to Pena.CompareTo is ignored, but only when an item is already
        /// selected; with nothing selected any value, null included, is stored and notified.
        /// GroupBoxVisibility is derived from this property, so its change is raised as well.
        /// </summary>
        public Pena SelectedItem
        {
            get
            {
                return itemSelected;
            }
            set
            {
                if (itemSelected != null && itemSelected.CompareTo(value) == 0)
                    return;

                itemSelected = value;
                SetChanged("SelectedItem");
                SetChanged("GroupBoxVisibility");
            }
        }

        /// <summary>
        /// False for an empty pen list; HandleInitialPensCollectionChanged re-raises this property
        /// on every collection change so bindings refresh.
        /// </summary>
        public bool AllowColumnConfig
        {
            get
            {
                if (InitialPens.Count == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Raises only PropertyChanged, so selection moves are not announced through
        /// PropertyChanging.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return nSelectedIndex;
            }
            set
            {
                if (nSelectedIndex == value)
                    return;

                nSelectedIndex = value;

                SetChanged("SelectedIndex");
            }
        }

        public Visibility GroupBoxVisibility
        {
            get
            {
                if (SelectedItem == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The setter compares pen by pen and only on a difference hands the new pens to
        /// SetInitialPens; the collection object held in initPenas is kept, so handlers registered
        /// on it stay attached.
        /// </summary>
        public PHIObservableCollectionWpf<Pena> InitialPens
        {
            get
            {
                return initPenas;
            }
            set
            {
                if (!IsInitialPensEquals(value))
                {
                    if (!InUndoRedo)
                        SetChanging("InitialPens");
                    SetInitialPens(value);
                }
            }
        }

        /// <summary>
        /// No equality check: every assignment replaces the list reference and raises both events
        /// outside undo/redo.
        /// </summary>
        public List<string> AdditionalPens
        {
            get
            {
                return lstAdditionalPens;
            }
            set
            {
                if (!InUndoRedo)
                    SetChanging("AdditionalPens");
                lstAdditionalPens = value;
                SetChanged("AdditionalPens");
            }
        }

        /// <summary>
        /// No equality check, so each assignment raises the events even for the same value;
        /// SetAdditionalPens relies on this to force a refresh.
        /// </summary>
        public bool LimitAdditionalPens
        {
            get
            {
                return blimitAdditionalPens;
            }
            set
            {
                if (!InUndoRedo)
                    SetChanging("LimitAdditionalPens");
                blimitAdditionalPens = value;
                SetChanged("LimitAdditionalPens"); 
            }
        }

        #endregion

        #region Col

        /// <summary>
        /// Wires the empty pen collection at construction so that pens added later are hooked up by
        /// HandleInitialPensCollectionChanged.
        /// </summary>
        public GTrendDefinitions()
        {
            SetNotificationChanges(false);
        }

        /// <summary>
        /// Records the subscribed flag, then registers the collection and every current pen.
        /// Passing true adds only the changed handlers; passing false also adds the changing
        /// handlers. Each pen's own SetNotificationChanges runs between its registration and its
        /// colour's registration.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {      
            _bEventsRegistered = subscribed;

            if (!_bEventsRegistered)
                InitialPens.RegisterOnPropertyChanging(HandleInitialPensChanging);

            InitialPens.RegisterOnCollectionChanged(HandleInitialPensCollectionChanged);

            foreach (Pena pena in InitialPens)
            {
                if (!_bEventsRegistered)
                {
                    pena.RegisterOnPropertyChanging(HandlePenaPropertyChanging);
                    pena.GPenColor.RegisterOnPropertyChanging(HandlePenaPropertyChanging);
                }
                pena.RegisterOnPropertyChanged(HandlePenaPropertyChanged);

                pena.SetNotificationChanges();

                pena.GPenColor.RegisterOnPropertyChanged(HandlePenaPropertyChanged);
            }
        }

        /// <summary>
        /// Reports any changing notification from the collection itself as InitialPens changing;
        /// unlike the setters it does not check InUndoRedo.
        /// </summary>
        void HandleInitialPensChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("InitialPens");
        }

        /// <summary>
        /// Every collection change raises InitialPens and AllowColumnConfig. Only Add actions go on
        /// to wire handlers, and only for the first entry of NewItems; a plain Add(pen) call
        /// carries exactly one item.
        /// </summary>
        void HandleInitialPensCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("InitialPens");

            SetChanged("AllowColumnConfig");

            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            if (e.NewItems.Count <= 0)
                return;

            Pena pen = e.NewItems[0] as Pena;
            if (pen == null)
                return;
            if (!_bEventsRegistered)
            {
                pen.RegisterOnPropertyChanging(HandlePenaPropertyChanging);
                pen.GPenColor.RegisterOnPropertyChanging(HandlePenaPropertyChanging);
            }
            pen.RegisterOnPropertyChanged(HandlePenaPropertyChanged);

            pen.SetNotificationChanges();

            pen.GPenColor.RegisterOnPropertyChanged(HandlePenaPropertyChanged);
        }

        /// <summary>
        /// Shared by pens and their GPenColor objects, so a changing colour is reported as
        /// InitialPens changing.
        /// </summary>
        void HandlePenaPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("InitialPens");
        }

        /// <summary>
        /// Changes of the listed pen properties are dropped; any other pen or pen-colour property
        /// change is re-raised as a change of InitialPens.
        /// </summary>
        void HandlePenaPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Nro" || e.PropertyName == "ShowDynamic" || e.PropertyName == "SelectedBrushDesc" ||
                e.PropertyName == "ShowTagPicker" || e.PropertyName == "Min" || e.PropertyName == "Max" ||
                e.PropertyName == "CursorValue")
                return;

            SetChanged("InitialPens");
        }

        /// <summary>
        /// Equal means same count and CompareTo == 0 at every position; the same pens in a
        /// different order count as different. Two empty collections are equal.
        /// </summary>
        public bool IsInitialPensEquals(PHIObservableCollectionWpf<Pena> penas)
        {
            if (InitialPens.Count != penas.Count)
                return false;
            for (int i = 0; i < penas.Count; i++)
            {
                if (InitialPens[i].CompareTo(penas[i]) != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the pen contents in the existing collection and wires every pen. SelectedIndex
        /// is read first and assigned back at the end; its setter raises PropertyChanged only if
        /// the value differs at that point.
        /// </summary>
        public void SetInitialPens(PHIObservableCollectionWpf<Pena> penas)
        {
            if (IsInitialPensEquals(penas))
                return;

            int nSelecteIndex = SelectedIndex;

            if (!InUndoRedo)
                SetChanging("InitialPens");

            InitialPens.SetCollection(penas);

            foreach (Pena pena in InitialPens)
            {
                if (!_bEventsRegistered)
                {
                    pena.RegisterOnPropertyChanging(HandlePenaPropertyChanging);
                    pena.GPenColor.RegisterOnPropertyChanging(HandlePenaPropertyChanging);
                }
                pena.RegisterOnPropertyChanged(HandlePenaPropertyChanged);
                pena.SetNotificationChanges();
                pena.GPenColor.RegisterOnPropertyChanged(HandlePenaPropertyChanged);
            }

            SelectedIndex = nSelecteIndex;

        }

        /// <summary>
        /// Refills the existing list instead of replacing it, so code already holding the
        /// AdditionalPens reference sees the new entries.
        /// </summary>
        public void SetAdditionalPens(List<string> pens)
        {
            if (!InUndoRedo)
                SetChanging("AdditionalPens");
            AdditionalPens.Clear();

            foreach (string pen in pens)
                AdditionalPens.Add(pen);

            SetChanged("AdditionalPens");
            // Toggling twice leaves LimitAdditionalPens as it was, but each setter call raises a
            // changing and a changed notification, so listeners refresh from the new
            // AdditionalPens list.
            LimitAdditionalPens = !LimitAdditionalPens;
            LimitAdditionalPens = !LimitAdditionalPens;
        }

        /// <summary>
        /// Returns true at the first difference found. Pens must match in count and then pass
        /// Pena.HasChanged position by position. For additional pens it only checks that each of
        /// this object's names appears in def's list; this {A} against def {A, B} passes that
        /// check.
        /// </summary>
        public bool HasChanged(GTrendDefinitions def)
        {
            if (TrendGridIndex != def.TrendGridIndex)
                return true;
            if (PenAreaGridIndex != def.PenAreaGridIndex)
                return true;
            if (ToolbarGridIndex != def.ToolbarGridIndex)
                return true;
            if (TimestampAreaGridIndex != def.TimestampAreaGridIndex)
                return true; 
            if (StartPaused != def.StartPaused)
                return true;             
            if(StartCursor != def.StartCursor)
                return true;                       
            if(ShowPenArea != def.ShowPenArea)
                return true;                
            if(ShowToolbar != def.ShowToolbar)
                return true;                
            if(ShowTimestampArea != def.ShowTimestampArea)
                return true;                
            if(ShowMultipleScales != def.ShowMultipleScales)
                return true;
            if (InitialDuration != def.InitialDuration)
                return true;
            if (TagInitialDate != def.TagInitialDate)
                return true;
            if (TagEndDate != def.TagEndDate)
                return true;
            if (InitialPens.Count != def.InitialPens.Count)
                return true;
            for (int i = 0; i < InitialPens.Count; i++)
            {
                if (InitialPens[i].HasChanged(def.InitialPens[i]))
                    return true;
            }

            foreach (string pen in AdditionalPens)
            {
                if (!def.AdditionalPens.Contains(pen))
                    return true;
            }

            if (LimitAdditionalPens != def.LimitAdditionalPens)
                return true;

            return false;
        }

        #endregion

        #region PropChanged

        public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged directly, independent of InUndoRedo.
		/// </summary>
		public void SetChanged(string prop)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
		}
		/// <summary>
		/// Does nothing while LogicalCompiler.ValidatingApplication is set. Otherwise it removes
		/// earlier subscriptions of the same method and adds the handler, so repeated registration
		/// leaves one subscription.
		/// </summary>
		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{           
			if(LogicalCompiler.ValidatingApplication)
				return;
			UnregisterOnPropertyChanged(handler);
			PropertyChanged += handler;
		}

		/// <summary>
		/// Matches on the delegate's Method only, so a subscription of the same method bound to
		/// another target instance is removed as well; the loop walks a snapshot of the invocation
		/// list, so removing entries during it is allowed.
		/// </summary>
		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if(PropertyChanged == null)
				return;

			var invocations = PropertyChanged.GetInvocationList();
			for(int i = 0; i < invocations.Length; i++)
			{
				var invocation = invocations[i];
				if(invocation.Method == handler.Method)
					PropertyChanged -= (PropertyChangedEventHandler)invocation;
			}
		}

        #endregion

        #region PropChanging

        public event PropertyChangingEventHandler PropertyChanging;
		/// <summary>
		/// Raises PropertyChanging directly; setters call it only outside undo/redo.
		/// </summary>
		public void SetChanging(string prop)
		{
			if(PropertyChanging != null)
				PropertyChanging(this, new PropertyChangingEventArgs(prop));
		}
		/// <summary>
		/// Same rules as RegisterOnPropertyChanged: skipped while the application is being
		/// validated, and existing subscriptions of the same method are dropped first.
		/// </summary>
		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{           
			if(LogicalCompiler.ValidatingApplication)
				return;
			UnregisterOnPropertyChanging(handler);
			PropertyChanging += handler;
		}

		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if(PropertyChanging == null)
				return;

			var invocations = PropertyChanging.GetInvocationList();
			for(int i = 0; i < invocations.Length; i++)
			{
				var invocation = invocations[i];
				if(invocation.Method == handler.Method)
					PropertyChanging -= (PropertyChangingEventHandler)invocation;
			}
		}

        #endregion

        #region Events

        /// <summary>
        /// Callback that supplies the screen's tag dictionary on request; subscribers act as
        /// providers rather than listeners.
        /// </summary>
        public delegate DictionaryOfScreenTags ScreenTags();

        public event ScreenTags getScreenTag;

        /// <summary>
        /// Keeps at most one subscription per method, like the property-change registrations, but
        /// without the validation check.
        /// </summary>
        public void RegisterOnGetScreenTag(ScreenTags handler)
        {
            UnregisterOnGetScreenTag(handler);
            getScreenTag += handler;
        }

        public void UnregisterOnGetScreenTag(ScreenTags handler)
        {
            if (getScreenTag == null)
                return;

            var invocations = getScreenTag.GetInvocationList();
            for (int i = 0; i < invocations.Length; i++)
            {
                var invocation = invocations[i];
                if (invocation.Method == handler.Method)
                    getScreenTag -= (ScreenTags)invocation;
            }
        }

        private DictionaryOfScreenTags screenTagDic;

        /// <summary>
        /// With a provider subscribed, every read calls it and caches the result; with several
        /// subscribers the value of the last one invoked is used. Without a provider the last
        /// assigned or cached value is returned, and an assigned value is overwritten by the next
        /// read when a provider exists.
        /// </summary>
        public DictionaryOfScreenTags ScreenTagDic
        {
            get
            {
                if (getScreenTag != null) 
                    screenTagDic = getScreenTag();
                
                return screenTagDic;
            }
            set
            {
                screenTagDic = value;
            }
        }  
        #endregion

        #region Methods

        /// <summary>
        /// Goes through the setters, so each value that differs raises the usual events. Pens,
        /// additional pens and the SPC settings are left as they are, and the empty date tags skip
        /// tag validation.
        /// </summary>
        public void SetDefaultValues()
        {
            TrendGridIndex = 1;          
            PenAreaGridIndex = 3;
            ToolbarGridIndex = 0;
            TimestampAreaGridIndex = 2;            
            StartPaused = false;          
            StartCursor = true;
            ShowPenArea = true;
            ShowToolbar = true;
            ShowTimestampArea = true;
            ShowMultipleScales = true;
            InitialDuration = new TimeSpan(0, 0, 30);
            TagInitialDate = "";
            TagEndDate = "";
            LimitAdditionalPens = false;
        }

        /// <summary>
        /// Full copy through CloneObj, including a clone of every pen.
        /// </summary>
        public object Clone()
        {
            GTrendDefinitions def = new GTrendDefinitions();
            CloneObj(def, this);
            return def;
        }

        /// <summary>
        /// Builds a new instance that takes only the values this object and obj agree on; any other
        /// value keeps its new-instance default. For example, StartCursor true here and false in
        /// obj leaves the result's StartCursor false. Pens are copied only when IsInitialPensEquals
        /// holds, and additional pens only when every name here is contained in obj's list.
        /// </summary>
        public object Clone(object obj)
        {
            GTrendDefinitions def = new GTrendDefinitions();
            GTrendDefinitions other = (GTrendDefinitions)obj;
            if (TrendGridIndex == other.TrendGridIndex)
                def.TrendGridIndex = TrendGridIndex;
            if (PenAreaGridIndex == other.PenAreaGridIndex)
                def.PenAreaGridIndex = PenAreaGridIndex;
            if (TimestampAreaGridIndex == other.TimestampAreaGridIndex)
                def.TimestampAreaGridIndex = TimestampAreaGridIndex;
            if (StartPaused == other.StartPaused)
                def.StartPaused = StartPaused;
            if (StartCursor == other.StartCursor)
                def.StartCursor = StartCursor;
            if (ShowPenArea == other.ShowPenArea)
                def.ShowPenArea = ShowPenArea;
            if (ShowToolbar == other.ShowToolbar)
                def.ShowToolbar = ShowToolbar;
            if (ShowTimestampArea == other.ShowTimestampArea)
                def.ShowTimestampArea = ShowTimestampArea;
            if (ShowMultipleScales == other.ShowMultipleScales)
                def.ShowMultipleScales = ShowMultipleScales;
            if (SpcThickness == other.SpcThickness)
                def.SpcThickness = SpcThickness;
            if (SpcIndexLineStyle == other.SpcIndexLineStyle)
                def.SpcIndexLineStyle = SpcIndexLineStyle;
            if (InitialDuration == other.InitialDuration)
                def.InitialDuration = InitialDuration;
            if (TagInitialDate == other.TagInitialDate)
                def.TagInitialDate = TagInitialDate;
            if (TagEndDate == other.TagEndDate)
                def.TagEndDate = TagEndDate;
            if (IsInitialPensEquals(other.InitialPens))
                def.SetInitialPens(InitialPens);
            if (LimitAdditionalPens == other.LimitAdditionalPens)
                def.LimitAdditionalPens = LimitAdditionalPens;
            List<string> pens = new List<string>();
            foreach (string pen in AdditionalPens)
            {
                pens.Add(pen);
            }
            if (CompareAdditionalPens(other.AdditionalPens))
                def.AdditionalPens = pens;
            return def;
        }

        /// <summary>
        /// Shallow copy: a new list holding the same strings.
        /// </summary>
        public List<string> CloneAdditionalPens()
        {
            List<string> pens = new List<string>();
            foreach (string pen in AdditionalPens)
            {
                pens.Add(pen);
            }
            return pens;
        }

        /// <summary>
        /// Copies from def into def1. Assigning an empty collection passes it to SetInitialPens,
        /// which keeps def1's own collection object, so each pen clone added next raises that
        /// collection's change event and is wired by HandleInitialPensCollectionChanged.
        /// </summary>
        void CloneObj(GTrendDefinitions def1, GTrendDefinitions def)
        {
            def1.TrendGridIndex = def.TrendGridIndex;
            def1.PenAreaGridIndex = def.PenAreaGridIndex;
            def1.ToolbarGridIndex = def.ToolbarGridIndex;
            def1.TimestampAreaGridIndex = def.TimestampAreaGridIndex;
            def1.StartPaused = def.StartPaused;
            def1.StartCursor = def.StartCursor;
            def1.ShowPenArea = def.ShowPenArea;
            def1.ShowToolbar = def.ShowToolbar;
            def1.ShowTimestampArea = def.ShowTimestampArea;
            def1.ShowMultipleScales = def.ShowMultipleScales;
            def1.SpcThickness = def.SpcThickness;
            def1.SpcIndexLineStyle = def.SpcIndexLineStyle;
            def1.InitialDuration = def.InitialDuration;
            def1.TagInitialDate = def.TagInitialDate;
            def1.TagEndDate = def.TagEndDate;
            def1.ZoomMouseWheelType = def.ZoomMouseWheelType;
            def1.InitialPens = new PHIObservableCollectionWpf<Pena>();
            def1.LimitAdditionalPens = def.LimitAdditionalPens;
            foreach (Pena pena in def.InitialPens)
            {
                def1.InitialPens.Add(pena.Clone() as Pena);
            }
            // The new list is assigned before it is filled, so the AdditionalPens notifications
            // fire while it is still empty.
            def1.AdditionalPens = new List<string>();
            foreach (string pen in def.AdditionalPens)
            {
                def1.AdditionalPens.Add(pen);
            }
        }

        /// <summary>
        /// Overwrites this instance's values with copies of baseDefs' values, pens included.
        /// </summary>
        public void copyDefs(GTrendDefinitions baseDefs)
        {
            CloneObj(this, baseDefs);
        }

        public bool InitialShowMultipleScales
        {
            get { return _bInitialShowMultipleScales; }
        }

        #endregion

        #region Compare

        /// <summary>
        /// Returns 0 when equal and 1 for any difference or for an argument that is not a
        /// GTrendDefinitions; it never returns a negative value, so it only serves as an equality
        /// test.
        /// </summary>
        public int CompareTo(object obj)
        {
            GTrendDefinitions gTrendTmp = obj as GTrendDefinitions;
            if (gTrendTmp == null)
                return 1;
            if (gTrendTmp.TrendGridIndex != TrendGridIndex ||
                                    gTrendTmp.PenAreaGridIndex != PenAreaGridIndex ||
                                    gTrendTmp.TimestampAreaGridIndex != TimestampAreaGridIndex ||
                                    gTrendTmp.StartPaused != StartPaused ||
                                    gTrendTmp.StartCursor != StartCursor ||
                                    gTrendTmp.ShowPenArea != ShowPenArea ||
                                    gTrendTmp.ShowToolbar != ShowToolbar ||
                                    gTrendTmp.ShowTimestampArea != ShowTimestampArea)
                return 1;
            if (gTrendTmp.InitialDuration != InitialDuration)
                return 1;
            if (gTrendTmp.TagInitialDate != TagInitialDate)
                return 1;
            if (gTrendTmp.TagEndDate != TagEndDate)
                return 1;
            if (!gTrendTmp.IsInitialPensEquals(InitialPens))
                return 1;
            if (gTrendTmp.LimitAdditionalPens != LimitAdditionalPens)
                return 1;
            if (!gTrendTmp.CompareAdditionalPens(AdditionalPens))
                return 1;

            return 0;
        }

        /// <summary>
        /// Containment in one direction only: this {A} against {A, B} gives true, this {A, C}
        /// against {A} gives false, and an empty list here always gives true.
        /// </summary>
        public bool CompareAdditionalPens(List<string> pensToCompare)
        {
            foreach (string pen in AdditionalPens)
            {
                if (!pensToCompare.Contains(pen))
                    return false;
            }
            return true;
        }

        #endregion

        #region SetValue

        /// <summary>
        /// Null or non-GTrendDefinitions values are ignored. An empty property name copies the main
        /// settings and the pens; a known name copies that one property; any other name does
        /// nothing.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GTrendDefinitions def = newValue as GTrendDefinitions;

            if (def == null)
                return;

            if (string.IsNullOrEmpty(propertyName))
            {
                TrendGridIndex = def.TrendGridIndex;
                PenAreaGridIndex = def.PenAreaGridIndex;
                TimestampAreaGridIndex = def.TimestampAreaGridIndex;
                StartPaused = def.StartPaused;
                StartCursor = def.StartCursor;
                ShowPenArea = def.ShowPenArea;
                ShowToolbar = def.ShowToolbar;
                ShowTimestampArea = def.ShowTimestampArea;
                ShowMultipleScales = def.ShowMultipleScales;
                InitialDuration = def.InitialDuration;
                TagInitialDate = def.TagInitialDate;
                TagEndDate = def.TagEndDate;
                SetInitialPens(def.InitialPens);
                return;
            }

            switch (propertyName)
            {
                case "TagEndDate":
                    TagEndDate = def.TagEndDate;
                    break;
                case "StartCursor":
                    StartCursor = def.StartCursor;
                    break;
                case "StartPaused":
                    StartPaused = def.StartPaused;
                    break;
                case "InitialPens":
                    SetInitialPens(def.InitialPens);
                    break;
                case "ShowPenArea":
                    ShowPenArea = def.ShowPenArea;
                    break;
                case "ShowToolbar":
                    ShowToolbar = def.ShowToolbar;
                    break;
                case "TagInitialDate":
                    TagInitialDate = def.TagInitialDate;
                    break;
                case "AdditionalPens":
                    AdditionalPens = def.AdditionalPens;
                    break;
                case "TrendGridIndex":
                    TrendGridIndex = def.TrendGridIndex;
                    break;
                case "InitialDuration":
                    InitialDuration = def.InitialDuration;
                    break;
                case "PenAreaGridIndex":
                    PenAreaGridIndex = def.PenAreaGridIndex;
                    break;
                case "ShowTimestampArea":
                    ShowTimestampArea = def.ShowTimestampArea;
                    break;
                case "ShowMultipleScales":
                    ShowMultipleScales = def.ShowMultipleScales;
                    break;
                case "LimitAdditionalPens":
                    LimitAdditionalPens = def.LimitAdditionalPens;
                    break;
                case "TimestampAreaGridIndex":
                    TimestampAreaGridIndex = def.TimestampAreaGridIndex;
                    break;
            }
        }

        #endregion

        #region ICommonProperty

        /// <summary>
        /// Starts true; IsCommonPropertyEqual raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        bool _bIsEqual = true;

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return _bIsEqual; }
            set
            {
                if (_bIsEqual == value)
                    return;
                _bIsEqual = value;

                SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
            return;
        }

        /// <summary>
        /// True as soon as one pen reports an error; an empty pen list gives false.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                foreach (Pena pena in InitialPens)
                {
                    if (pena.HasError)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Runs before serialization; when a pen has errors it revalidates the pens and discards
        /// the collected messages. Serialization continues either way.
        /// </summary>
        [OnSerializing()]
        private void DataContractOnSerializing(StreamingContext sc)
        {
            if (HasError)
            {
                List<MessageData> lstErrors = new List<MessageData>();
                Validate("", ref lstErrors);
                lstErrors.Clear();
            }
        }

        /// <summary>
        /// Uses the non-short-circuit &amp; so every pen is validated and adds its messages to
        /// errors, even after one has failed. For pens [bad, good] both run and the result is
        /// false. A missing tag dictionary is passed to the pens as null.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool retVal = true;

            foreach (Pena pena in InitialPens)
                retVal = retVal & pena.Validate(ref errors, ScreenTagDic?.Dic, propertyName, objectName, fileName);

            return retVal;
        }

        /// <summary>
        /// Raises PropertyChanged for TooltipName so bindings read the tooltip again.
        /// </summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        #endregion

        #region Serialization

        /// <summary>
        /// DataContractSerializer creates instances without running constructors or field
        /// initializers, so the handler wiring done by the constructor does not happen here and
        /// must come from SetNotificationChanges. The method records the loaded ShowMultipleScales,
        /// supplies an empty AdditionalPens list when none was read, and replaces a zero
        /// SpcThickness with 1.0.
        /// </summary>
        [OnDeserializedAttribute]
        void Execute(StreamingContext c)
        {
            _bInitialShowMultipleScales = ShowMultipleScales;

            if (AdditionalPens == null)
                AdditionalPens = new List<string>();

            if (SpcThickness == 0)
                SpcThickness = 1.0;
        }

        #endregion

        /// <summary>
        /// Releases the pens and handlers, then suppresses finalization for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once; later calls return at the disposed check. The collection handlers are removed
        /// first, so nulling and clearing the entries below raises no InitialPens notifications
        /// from this object. Each pen and its colour are unsubscribed and disposed. Afterwards
        /// InitialPens returns null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            int i;

            if(disposing && InitialPens != null)
            {
                initPenas.UnregisterOnCollectionChanged(HandleInitialPensCollectionChanged);
                initPenas.UnregisterOnPropertyChanging(HandleInitialPensChanging);

                for(i = 0; i < InitialPens.Count; i++)
                {
                    if((InitialPens[i]) != null)
                    {
                        if ((InitialPens[i].GPenColor) != null)
                        {
                            InitialPens[i].GPenColor.UnregisterOnPropertyChanged(HandlePenaPropertyChanged);
                            InitialPens[i].GPenColor.UnregisterOnPropertyChanging(HandlePenaPropertyChanging);
                        }
                        InitialPens[i].UnregisterOnPropertyChanged(HandlePenaPropertyChanged);
                        InitialPens[i].UnregisterOnPropertyChanging(HandlePenaPropertyChanging);

                        InitialPens[i].Dispose();
                        InitialPens[i] = null;
                    }
                }   
                InitialPens.Clear();
                initPenas = null;

                if(_lstLineStyle != null)
                {
                    for(i = 0; _lstLineStyle.Count > i; i++)
                    {
                        _lstLineStyle[i] = null;
                    }
                    _lstLineStyle.Clear();
                    _lstLineStyle = null;
                }
            }

            disposed = true;
        }
        #region Bool 

        /// <summary>
        /// Set at the end of Dispose(bool) so repeated disposal does nothing.
        /// </summary>
        private bool disposed = false;


        #endregion        
    }
}
