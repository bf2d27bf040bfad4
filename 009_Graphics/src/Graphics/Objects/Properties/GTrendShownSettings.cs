/*
 * Holds thirty persisted on/off flags for a trend view's toolbar buttons and pen-area columns,
 * each wrapped in a GPropBool so that it can raise its own change events. SetNotificationChanges
 * hooks every flag's changed event, and its changing event outside application validation, to
 * handlers that re-raise them from this object, so a single subscriber on the settings hears about
 * any flag. ShowToolbar, ShowPenArea and HtmlPenAreaParam derive summary values for the HTML part
 * from the flag values. After construction or deserialization every flag is non-null, and any flag
 * not otherwise set is true. Clone, CompareTo and SetValue copy or compare the flags one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The contract Name and Namespace, together with the Name on each DataMember below, are the
    /// keys used in saved data. A C# field can be renamed freely, but changing a Name string stops
    /// existing data from loading into that field, and OnDeserialized then resets the field to
    /// true.
    /// </summary>
    [DataContract(Namespace = "Graphics.Objects", Name = "GTrendShownSettings")]
    public class GTrendShownSettings : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        #region Fields

        /// <summary>
        /// Each flag is a GPropBool rather than a plain bool so that it carries its own changed and
        /// changing events. Its Value feeds ShowToolbar or ShowPenArea and, for pen-area flags,
        /// HtmlPenAreaParam.
        /// </summary>
        [DataMember(Name = "ShowPlay")]
        private GPropBool _showPlay;
        [DataMember(Name = "ShowPause")]
        private GPropBool _showPause;
        [DataMember(Name = "ShowAddpen")]
        private GPropBool _showAddPen;
        [DataMember(Name = "ShowSingleMultiScale")]
        private GPropBool _showSingleMultiScale;
        [DataMember(Name = "ShowAdjustScale")]
        private GPropBool _showAdjustScale;
        [DataMember(Name = "ShowPensDatagrid")]
        private GPropBool _showPensDatagrid;
        [DataMember(Name = "ShowTooltipButton")]
        private GPropBool _showTooltipButton;
        [DataMember(Name = "ShowLockYAxis")]
        private GPropBool _showLockYAxis;
        [DataMember(Name = "ShowZoomPositive")]
        private GPropBool _showZoomPositive;
        [DataMember(Name = "ShowZoomNegative")]
        private GPropBool _showZoomNegative;
        [DataMember(Name = "ShowCursorColor")]
        private GPropBool _showCursorColor;
        [DataMember(Name = "ShowTag")]
        private GPropBool _showTag;
        [DataMember(Name = "ShowDescription")]
        private GPropBool _showDescription;
        [DataMember(Name = "ShowSample")]
        private GPropBool _showSample;
        [DataMember(Name = "ShowLineStyle")]
        private GPropBool _showLineStyle;
        [DataMember(Name = "ShowThickness")]
        private GPropBool _showThickness;
        [DataMember(Name = "ShowPenColor")]
        private GPropBool _showPenColor;
        [DataMember(Name = "ShowInterpolated")]
        private GPropBool _showInterpolated;
        [DataMember(Name = "ShowMin")]
        private GPropBool _showMin;
        [DataMember(Name = "ShowCursorValue")]
        private GPropBool _showCursorValue;
        [DataMember(Name = "ShowTagValue")]
        private GPropBool _showTagValue;
        [DataMember(Name = "ShowMax")]
        private GPropBool _showMax;
        [DataMember(Name = "ShowReset")]
        private GPropBool _showReset;
        [DataMember(Name = "ShowMarker")]
        private GPropBool _showMarker;
        [DataMember(Name = "ShowShowLegend")]
        private GPropBool _showShowLegend;
        /// <summary>
        /// The stored key is "Showhide" with a lowercase h, unlike the property name ShowHide.
        /// Saved data can only be read back if the key stays exactly as written.
        /// </summary>
        [DataMember(Name = "Showhide")]
        private GPropBool _showHide;
        [DataMember(Name = "ShowSPC")]
        private GPropBool _showSPC;
        [DataMember(Name = "ShowRemove")]
        private GPropBool _showRemove;
        [DataMember(Name = "ShowFitToNow")]
        private GPropBool _showFitToNow;
        [DataMember(Name = "ShowExportToCsv")]
        private GPropBool _showExportToCsv;
        /// <summary>
        /// Not a DataMember, so it is not persisted. Clone does not copy it either, so a clone
        /// starts with false.
        /// </summary>
        private bool _inUndoRedo;
        #endregion Fields

        #region ICommonProperty Members
        /// <summary>
        /// Browsable(false) keeps this out of the property grid.
        /// </summary>
        [Browsable(false)]
        public string TooltipTrendCustomizeArea
        {
            // Returns null when tooltips are switched off in project settings, so no tooltip text
            // is offered at all rather than an empty one.
            get { return ProjectSettingsHandler.ShowTooltip ? StringTable.PropertyGrid_Config_TrendCustomizeArea : null; }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Every Show* property hands out the GPropBool instance itself, not a copy of its value. A
        /// setter swaps the instance but does not move the subscriptions made by
        /// SetNotificationChanges. ProcessPropertyChanged matches the sender against the current
        /// field, so a newly assigned flag reports changes only after SetNotificationChanges(true)
        /// has run for it.
        /// </summary>
        public GPropBool ShowPlay
        {
            get { return _showPlay; }
            set { _showPlay = value; }
        }

        public GPropBool ShowPause
        {
            get { return _showPause; }
            set { _showPause = value; }
        }

        public GPropBool ShowAddPen
        {
            get { return _showAddPen; }
            set
            {
                _showAddPen = value;
            }
        }

        public GPropBool ShowSingleMultiScale
        {
            get { return _showSingleMultiScale; }
            set { _showSingleMultiScale = value; }
        }

        public GPropBool ShowAdjustScale
        {
            get { return _showAdjustScale; }
            set { _showAdjustScale = value; }
        }

        public GPropBool ShowFitToNow
        {
            get { return _showFitToNow; }
            set { _showFitToNow = value; }
        }

        public GPropBool ShowPensDatagrid
        {
            get { return _showPensDatagrid; }
            set { _showPensDatagrid = value; }
        }

        public GPropBool ShowTooltipButton
        {
            get { return _showTooltipButton; }
            set { _showTooltipButton = value; }
        }

        public GPropBool ShowLockYAxis
        {
            get { return _showLockYAxis; }
            set
            {
                _showLockYAxis = value;
            }
        }

        public GPropBool ShowZoomPositive
        {
            get { return _showZoomPositive; }
            set { _showZoomPositive = value; }
        }

        public GPropBool ShowZoomNegative
        {
            get { return _showZoomNegative; }
            set
            {
                _showZoomNegative = value;
            }
        }

        public GPropBool ShowExportToCsv
        {
            get { return _showExportToCsv; }
            set
            {
                _showExportToCsv = value;
            }
        }

        public GPropBool ShowCursorColor
        {
            get { return _showCursorColor; }
            set { _showCursorColor = value; }
        }

        public GPropBool ShowTag
        {
            get { return _showTag; }
            set
            {
                _showTag = value;
            }
        }

        public GPropBool ShowDescription
        {
            get { return _showDescription; }
            set { _showDescription = value; }
        }

        public GPropBool ShowSample
        {
            get { return _showSample; }
            set { _showSample = value; }
        }

        public GPropBool ShowLineStyle
        {
            get { return _showLineStyle; }
            set { _showLineStyle = value; }
        }

        public GPropBool ShowThickness
        {
            get { return _showThickness; }
            set { _showThickness = value; }
        }

        public GPropBool ShowPenColor
        {
            get { return _showPenColor; }
            set { _showPenColor = value; }
        }

        public GPropBool ShowInterpolated
        {
            get { return _showInterpolated; }
            set { _showInterpolated = value; }
        }

        public GPropBool ShowMin
        {
            get { return _showMin; }
            set
            {
                _showMin = value;
            }
        }

        public GPropBool ShowCursorValue
        {
            get { return _showCursorValue; }
            set
            {
                _showCursorValue = value;
            }
        }

        public GPropBool ShowTagValue
        {
            get { return _showTagValue; }
            set
            {
                _showTagValue = value;
            }
        }

        public GPropBool ShowMax
        {
            get { return _showMax; }
            set { _showMax = value; }
        }

        public GPropBool ShowReset
        {
            get { return _showReset; }
            set { _showReset = value; }
        }

        public GPropBool ShowMarker
        {
            get { return _showMarker; }
            set
            {
                _showMarker = value;
            }
        }

        public GPropBool ShowShowLegend
        {
            get { return _showShowLegend; }
            set
            {
                _showShowLegend = value;
            }
        }

        public GPropBool ShowHide
        {
            get { return _showHide; }
            set
            {
                _showHide = value;
            }
        }

        public GPropBool ShowRemove
        {
            get { return _showRemove; }
            set
            {
                _showRemove = value;
            }
        }

        public GPropBool ShowSPC
        {
            get { return _showSPC; }
            set
            {
                _showSPC = value;
            }
        }

        #region Properties for HTML part

        /// <summary>
        /// True when at least one of the thirteen toolbar flags is on. For example, if all thirteen
        /// are false and ShowTag is true, this returns false, because ShowTag belongs to the
        /// pen-area group.
        /// </summary>
        public bool ShowToolbar
        {
            get
            {
                return (ShowPlay.Value ||
                        ShowPause.Value ||
                        ShowAddPen.Value ||
                        ShowTooltipButton.Value ||
                        ShowLockYAxis.Value ||
                        ShowPensDatagrid.Value ||
                        ShowSingleMultiScale.Value ||
                        ShowAdjustScale.Value ||
                        ShowFitToNow.Value ||
                        ShowZoomPositive.Value ||
                        ShowZoomNegative.Value ||
                        ShowExportToCsv.Value ||
                        ShowCursorColor.Value);
            }
        }

        /// <summary>
        /// True when at least one of the seventeen pen-area flags is on. Together with the thirteen
        /// flags read by ShowToolbar, each of the thirty flags falls into exactly one of the two
        /// groups, so a new flag must be added to one of these expressions.
        /// </summary>
        public bool ShowPenArea
        {
            get
            {
                return
                        (ShowTag.Value ||
                        ShowDescription.Value ||
                        ShowSample.Value ||
                        ShowLineStyle.Value ||
                        ShowThickness.Value ||
                        ShowPenColor.Value ||
                        ShowInterpolated.Value ||
                        ShowMin.Value ||
                        ShowCursorValue.Value ||
                        ShowTagValue.Value ||
                        ShowMax.Value ||
                        ShowReset.Value ||
                        ShowMarker.Value ||
                        ShowShowLegend.Value ||
                        ShowHide.Value ||
                        ShowSPC.Value ||
                        ShowRemove.Value);
            }
        }

        /// <summary>
        /// Builds a brace-wrapped list of key:value pairs for the seventeen pen-area flags only;
        /// toolbar flags are not included. With the constructor defaults the result starts
        /// "{showTag:true, showDescription:true," and ends "showRemove:true}".
        /// </summary>
        public string HtmlPenAreaParam
        {
            get
            {
                // The opening and closing braces are added outside string.Format because literal
                // braces inside a format string would have to be escaped as {{ and }}.
                var oSplayTagParam = "{";
                // Placeholders {0} to {16} map by position to the arguments below, so a new flag
                // needs a new index and an argument in the matching place. Values are written as
                // lowercase "true"/"false" literals, whereas bool.ToString() would produce
                // "True"/"False". The spacing between pairs is written exactly as in this literal.
                oSplayTagParam += string.Format("showTag:{0}, showDescription:{1}, showSample:{2}, showLineStyle:{3}, showThickness:{4}," +
                    "showPenColor:{5}, showInterpolated:{6}, showMin:{7}, showCursorValue:{8}, showTagValue:{9}, showMax:{10}," +
                    " showReset:{11}, showMarker:{12},showShowLegend:{13}, showHide:{14}, showSPC:{15}, showRemove:{16}",
                    _showTag.Value ? "true" : "false",
                    _showDescription.Value ? "true" : "false",
                    _showSample.Value ? "true" : "false",
                    _showLineStyle.Value ? "true" : "false",
                    _showThickness.Value ? "true" : "false",
                    _showPenColor.Value ? "true" : "false",
                    _showInterpolated.Value ? "true" : "false",
                    _showMin.Value ? "true" : "false",
                    _showCursorValue.Value ? "true" : "false",
                    _showTagValue.Value ? "true" : "false",
                    _showMax.Value ? "true" : "false",
                    _showReset.Value ? "true" : "false",
                    _showMarker.Value ? "true" : "false",
                    _showShowLegend.Value ? "true" : "false",
                    _showHide.Value ? "true" : "false",
                    _showSPC.Value ? "true" : "false",
                    _showRemove.Value ? "true" : "false");
                // Appends the closing brace that matches the one placed in oSplayTagParam at the
                // start.
                return (oSplayTagParam + "}");
            }
        }

        #endregion

        #endregion

        #region Internal methods
        /// <summary>
        /// With true, attaches this object's handlers to all thirty flags; with false, detaches
        /// them. Both branches touch the same flags in the same order, so a register followed by an
        /// unregister leaves nothing of this object attached.
        /// </summary>
        public void SetNotificationChanges(bool register)
        {
            if (register)
            {
                _showPlay.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showPause.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showAddPen.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showSingleMultiScale.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showAdjustScale.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // ShowFitToNow and ShowExportToCsv are reached through their properties here and
                // below; the getters return the backing fields directly, so the same instances are
                // used.
                ShowFitToNow.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showPensDatagrid.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showTooltipButton.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showLockYAxis.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showZoomPositive.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showZoomNegative.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowExportToCsv.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showCursorColor.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showTag.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showDescription.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showSample.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showLineStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showThickness.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showPenColor.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showInterpolated.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showMin.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showCursorValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showTagValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showMax.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showReset.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showMarker.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showShowLegend.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showHide.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showSPC.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _showRemove.RegisterOnPropertyChanged(ProcessPropertyChanged);

                // While the application is being validated, only the changed handlers are attached
                // and the changing subscriptions are skipped.
                if (LogicalCompiler.ValidatingApplication)
                    return;

                _showPlay.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showPause.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showAddPen.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showSingleMultiScale.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showAdjustScale.RegisterOnPropertyChanging(ProcessPropertyChanging);
                ShowFitToNow.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showPensDatagrid.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showTooltipButton.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showLockYAxis.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showZoomPositive.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showZoomNegative.RegisterOnPropertyChanging(ProcessPropertyChanging);
                ShowExportToCsv.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showCursorColor.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showTag.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showDescription.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showSample.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showLineStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showThickness.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showPenColor.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showInterpolated.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showMin.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showCursorValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showTagValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showMax.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showReset.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showMarker.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showShowLegend.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showHide.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showSPC.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _showRemove.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }
            else
            {
                _showPlay.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showPause.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showAddPen.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showSingleMultiScale.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showAdjustScale.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowFitToNow.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showPensDatagrid.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showTooltipButton.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showLockYAxis.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showZoomPositive.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showZoomNegative.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowExportToCsv.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showCursorColor.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showTag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showDescription.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showSample.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showLineStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showThickness.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showPenColor.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showInterpolated.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showMin.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showCursorValue.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showTagValue.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showMax.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showReset.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showMarker.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showShowLegend.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showHide.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showSPC.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _showRemove.UnregisterOnPropertyChanged(ProcessPropertyChanged);

                // Mirrors the early return in the register branch, so unregistering during
                // validation touches only the changed handlers that registration attached.
                if (LogicalCompiler.ValidatingApplication)
                    return;

                _showPlay.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showPause.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showAddPen.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showSingleMultiScale.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showAdjustScale.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                ShowFitToNow.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showPensDatagrid.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showTooltipButton.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showLockYAxis.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showZoomPositive.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showZoomNegative.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                ShowExportToCsv.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showCursorColor.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showTag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showDescription.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showSample.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showLineStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showThickness.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showPenColor.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showInterpolated.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showMin.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showCursorValue.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showTagValue.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showMax.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showReset.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showMarker.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showShowLegend.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showHide.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showSPC.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _showRemove.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            }
        }
        #endregion Internal methods

        #region Event propagation

        /// <summary>
        /// Turns a change on one inner flag into a PropertyChanged event on this object, named
        /// after the outer property. For example, a change raised by _showMin becomes "ShowMin".
        /// The cast to object makes each test a reference comparison even if GPropBool defines its
        /// own ==. The incoming e is ignored, and a sender that is not one of the current field
        /// instances raises nothing.
        /// </summary>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (obj == (object)_showPlay)
                RaisePropertyChanged("ShowPlay");
            else if (obj == (object)_showPause)
                RaisePropertyChanged("ShowPause");
            else if (obj == (object)_showAddPen)
                RaisePropertyChanged("ShowAddPen");
            else if (obj == (object)_showSingleMultiScale)
                RaisePropertyChanged("ShowSingleMultiScale");
            else if (obj == (object)_showAdjustScale)
                RaisePropertyChanged("ShowAdjustScale");
            else if (obj == (object)ShowFitToNow)
                RaisePropertyChanged("ShowFitToNow");
            else if (obj == (object)_showPensDatagrid)
                RaisePropertyChanged("ShowPensDatagrid");
            else if (obj == (object)_showTooltipButton)
                RaisePropertyChanged("ShowTooltipButton");
            else if (obj == (object)_showLockYAxis)
                RaisePropertyChanged("ShowLockYAxis");
            else if (obj == (object)_showZoomPositive)
                RaisePropertyChanged("ShowZoomPositive");
            else if (obj == (object)_showZoomNegative)
                RaisePropertyChanged("ShowZoomNegative");
            else if (obj == (object)ShowExportToCsv)
                RaisePropertyChanged("ShowExportToCsv");
            else if (obj == (object)_showCursorColor)
                RaisePropertyChanged("ShowCursorColor");
            else if (obj == (object)_showTag)
                RaisePropertyChanged("ShowTag");
            else if (obj == (object)_showDescription)
                RaisePropertyChanged("ShowDescription");
            else if (obj == (object)_showSample)
                RaisePropertyChanged("ShowSample");
            else if (obj == (object)_showLineStyle)
                RaisePropertyChanged("ShowLineStyle");
            else if (obj == (object)_showThickness)
                RaisePropertyChanged("ShowThickness");
            else if (obj == (object)_showPenColor)
                RaisePropertyChanged("ShowPenColor");
            else if (obj == (object)_showInterpolated)
                RaisePropertyChanged("ShowInterpolated");
            else if (obj == (object)_showMin)
                RaisePropertyChanged("ShowMin");
            else if (obj == (object)_showCursorValue)
                RaisePropertyChanged("ShowCursorValue");
            else if (obj == (object)_showTagValue)
                RaisePropertyChanged("ShowTagValue");
            else if (obj == (object)_showMax)
                RaisePropertyChanged("ShowMax");
            else if (obj == (object)_showReset)
                RaisePropertyChanged("ShowReset");
            else if (obj == (object)_showMarker)
                RaisePropertyChanged("ShowMarker");
            else if (obj == (object)_showShowLegend)
                RaisePropertyChanged("ShowShowLegend");
            else if (obj == (object)_showHide)
                RaisePropertyChanged("ShowHide");
            else if (obj == (object)_showSPC)
                RaisePropertyChanged("ShowSPC");
            else if (obj == (object)_showRemove)
                RaisePropertyChanged("ShowRemove");
        }

        /// <summary>
        /// Unlike ProcessPropertyChanged, this does not map the sender to an outer property name.
        /// It forwards the inner flag's own PropertyName unchanged and never checks which flag sent
        /// it.
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            RaisePropertyChanging(e.PropertyName);
        }
        /// <summary>
        /// The field: target puts NonSerialized on the compiler-generated delegate field behind the
        /// event, so subscribers are not written by formatters that honour that attribute.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Ignored entirely during application validation. Otherwise, any earlier entries for the
        /// same method are removed before the handler is added, so registering the same handler
        /// twice leaves one subscription instead of two.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        /// <summary>
        /// Removes every entry in the invocation list whose Method equals handler.Method. The
        /// target is not compared, so a delegate for the same method on a different object is
        /// removed as well.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;
            // GetInvocationList returns a separate array, so removing entries from the event
            // inside the loop does not change the array being walked.
            var handlers = PropertyChanged.GetInvocationList();
            for (var i = 0; i < handlers.Length; i++)
            {
                var oHandler = handlers[i];
                if (oHandler.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)oHandler;
            }
        }

        [field: NonSerialized]
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        private void RaisePropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
                PropertyChanging.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// Same rules as RegisterOnPropertyChanged: skipped during validation and deduplicated by
        /// method before adding.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (PropertyChanging != null)
                UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        /// <summary>
        /// Same method-only matching as UnregisterOnPropertyChanged.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;
            var handlers = PropertyChanging.GetInvocationList();
            for (var i = 0; i < handlers.Length; i++)
            {
                var oHandler = handlers[i];
                if (oHandler.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)oHandler;
            }
        }

        #endregion Event propagation

        #region Constructors and factory methods
        /// <summary>
        /// Every flag starts true. No notifications are wired here, so SetNotificationChanges(true)
        /// has to be called before flag changes are re-raised from this object.
        /// </summary>
        public GTrendShownSettings()
        {
            _showPlay = new GPropBool { Value = true };
            _showPause = new GPropBool { Value = true };
            _showAddPen = new GPropBool { Value = true };
            _showSingleMultiScale = new GPropBool { Value = true };
            _showAdjustScale = new GPropBool { Value = true };
            _showPensDatagrid = new GPropBool { Value = true };
            _showTooltipButton = new GPropBool { Value = true };
            _showLockYAxis = new GPropBool { Value = true };
            _showZoomPositive = new GPropBool { Value = true };
            _showZoomNegative = new GPropBool { Value = true };
            _showCursorColor = new GPropBool { Value = true };
            _showTag = new GPropBool { Value = true };
            _showDescription = new GPropBool { Value = true };
            _showSample = new GPropBool { Value = true };
            _showLineStyle = new GPropBool { Value = true };
            _showThickness = new GPropBool { Value = true };
            _showPenColor = new GPropBool { Value = true };
            _showInterpolated = new GPropBool { Value = true };
            _showMin = new GPropBool { Value = true };
            _showCursorValue = new GPropBool { Value = true };
            _showTagValue = new GPropBool { Value = true };
            _showMax = new GPropBool { Value = true };
            _showReset = new GPropBool { Value = true };
            _showMarker = new GPropBool { Value = true };
            _showShowLegend = new GPropBool { Value = true };
            _showHide = new GPropBool { Value = true };
            _showSPC = new GPropBool { Value = true };
            _showRemove = new GPropBool { Value = true };
            _showFitToNow = new GPropBool { Value = true };
            _showExportToCsv = new GPropBool { Value = true };
            // Set through the field so that construction raises no IsCommonPropertyEqual change
            // event.
            _isCommonPropertyEqual = true;
        }
        /// <summary>
        /// Produces a deep copy whose flags are clones of this instance's flags, so changing a flag
        /// on the clone leaves the original untouched. Subscribers, InUndoRedo and
        /// IsCommonPropertyEqual are not copied: the clone has no listeners, InUndoRedo is false
        /// and IsCommonPropertyEqual is true from the constructor.
        /// </summary>
        public object Clone()
        {
            // The constructor's default flags are created and then replaced one by one below.
            // Because the new object has no subscriptions yet, swapping instances through the
            // setters loses nothing.
            GTrendShownSettings clone = new GTrendShownSettings();
            // The as cast yields null if GPropBool.Clone returns some other type, which would
            // leave that flag null on the clone.
            clone.ShowPlay = ShowPlay.Clone() as GPropBool;
            clone.ShowPause = ShowPause.Clone() as GPropBool;
            clone.ShowAddPen = ShowAddPen.Clone() as GPropBool;
            clone.ShowSingleMultiScale = ShowSingleMultiScale.Clone() as GPropBool;
            clone.ShowAdjustScale = ShowAdjustScale.Clone() as GPropBool;
            clone.ShowFitToNow = ShowFitToNow.Clone() as GPropBool;
            clone.ShowPensDatagrid = ShowPensDatagrid.Clone() as GPropBool;
            clone.ShowTooltipButton = ShowTooltipButton.Clone() as GPropBool;
            clone.ShowLockYAxis = ShowLockYAxis.Clone() as GPropBool;
            clone.ShowZoomPositive = ShowZoomPositive.Clone() as GPropBool;
            clone.ShowZoomNegative = ShowZoomNegative.Clone() as GPropBool;
            clone.ShowExportToCsv = ShowExportToCsv.Clone() as GPropBool;
            clone.ShowCursorColor = ShowCursorColor.Clone() as GPropBool;
            clone.ShowTag = ShowTag.Clone() as GPropBool;
            clone.ShowDescription = ShowDescription.Clone() as GPropBool;
            clone.ShowSample = ShowSample.Clone() as GPropBool;
            clone.ShowThickness = ShowThickness.Clone() as GPropBool;
            clone.ShowPenColor = ShowPenColor.Clone() as GPropBool;
            clone.ShowInterpolated = ShowInterpolated.Clone() as GPropBool;
            clone.ShowMin = ShowMin.Clone() as GPropBool;
            clone.ShowCursorValue = ShowCursorValue.Clone() as GPropBool;
            clone.ShowTagValue = ShowTagValue.Clone() as GPropBool;
            clone.ShowMax = ShowMax.Clone() as GPropBool;
            clone.ShowReset = ShowReset.Clone() as GPropBool;
            clone.ShowMarker = ShowMarker.Clone() as GPropBool;
            clone.ShowShowLegend = ShowShowLegend.Clone() as GPropBool;
            clone.ShowHide = ShowHide.Clone() as GPropBool;
            clone.ShowSPC = ShowSPC.Clone() as GPropBool;
            clone.ShowRemove = ShowRemove.Clone() as GPropBool;
            // ShowLineStyle is copied last, but each assignment is independent, so the order does
            // not affect the result.
            clone.ShowLineStyle = ShowLineStyle.Clone() as GPropBool;
            return clone;
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Empty hook; nothing is prepared before the fields are written.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
        }

        /// <summary>
        /// The data contract serializer does not run the constructor, so a flag whose key is
        /// missing from the stream stays null. Each null flag is replaced with a new flag set to
        /// true, matching the constructor default, so the getters and SetNotificationChanges never
        /// meet a null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_showPlay == null)
                _showPlay = new GPropBool { Value = true };
            if (_showPause == null)
                _showPause = new GPropBool { Value = true };
            if (_showAddPen == null)
                _showAddPen = new GPropBool { Value = true };
            if (_showSingleMultiScale == null)
                _showSingleMultiScale = new GPropBool { Value = true };
            if (_showAdjustScale == null)
                _showAdjustScale = new GPropBool { Value = true };
            // Checked and assigned through the ShowFitToNow and ShowExportToCsv properties, which
            // read and write the same backing fields.
            if (ShowFitToNow == null)
                ShowFitToNow = new GPropBool { Value = true };
            if (_showPensDatagrid == null)
                _showPensDatagrid = new GPropBool { Value = true };
            if (_showTooltipButton == null)
                _showTooltipButton = new GPropBool { Value = true };
            if (_showLockYAxis == null)
                _showLockYAxis = new GPropBool { Value = true };
            if (_showZoomPositive == null)
                _showZoomPositive = new GPropBool { Value = true };
            if (_showZoomNegative == null)
                _showZoomNegative = new GPropBool { Value = true };
            if (ShowExportToCsv == null)
                ShowExportToCsv = new GPropBool { Value = true };
            if (_showCursorColor == null)
                _showCursorColor = new GPropBool { Value = true };
            if (_showTag == null)
                _showTag = new GPropBool { Value = true };
            if (_showDescription == null)
                _showDescription = new GPropBool { Value = true };
            if (_showSample == null)
                _showSample = new GPropBool { Value = true };
            if (_showLineStyle == null)
                _showLineStyle = new GPropBool { Value = true };
            if (_showThickness == null)
                _showThickness = new GPropBool { Value = true };
            if (_showPenColor == null)
                _showPenColor = new GPropBool { Value = true };
            if (_showInterpolated == null)
                _showInterpolated = new GPropBool { Value = true };
            if (_showMin == null)
                _showMin = new GPropBool { Value = true };
            if (_showCursorValue == null)
                _showCursorValue = new GPropBool { Value = true };
            if (_showTagValue == null)
                _showTagValue = new GPropBool { Value = true };
            if (_showMax == null)
                _showMax = new GPropBool { Value = true };
            if (_showReset == null)
                _showReset = new GPropBool { Value = true };
            if (_showMarker == null)
                _showMarker = new GPropBool { Value = true };
            if (_showShowLegend == null)
                _showShowLegend = new GPropBool { Value = true };
            if (_showHide == null)
                _showHide = new GPropBool { Value = true };
            if (_showRemove == null)
                _showRemove = new GPropBool { Value = true };
            if (_showSPC == null)
                _showSPC = new GPropBool { Value = true };
        }

        #endregion

        #region IComparable

        /// <summary>
        /// Acts as an equality test rather than an ordering: the result is 0 when all thirty flags
        /// are equal under GPropBool.Equals, and 1 otherwise. It never returns a negative value, so
        /// it cannot be used to sort.
        /// </summary>
        public int CompareTo(object obj)
        {
            var toCompare = obj as GTrendShownSettings;

            // A null argument or an object of another type counts as different.
            if (toCompare == null) return 1;

            // Stops at the first flag that differs. For example, two instances that differ only in
            // ShowRemove pass every check down to the last one and then return 1.
            if (!ShowPlay.Equals(toCompare.ShowPlay)) return 1;
            if (!ShowPause.Equals(toCompare.ShowPause)) return 1;
            if (!ShowAddPen.Equals(toCompare.ShowAddPen)) return 1;
            if (!ShowSingleMultiScale.Equals(toCompare.ShowSingleMultiScale)) return 1;
            if (!ShowAdjustScale.Equals(toCompare.ShowAdjustScale)) return 1;
            if (!ShowFitToNow.Equals(toCompare.ShowFitToNow)) return 1;
            if (!ShowPensDatagrid.Equals(toCompare.ShowPensDatagrid)) return 1;
            if (!ShowTooltipButton.Equals(toCompare.ShowTooltipButton)) return 1;
            if (!ShowLockYAxis.Equals(toCompare.ShowLockYAxis)) return 1;
            if (!ShowZoomPositive.Equals(toCompare.ShowZoomPositive)) return 1;
            if (!ShowZoomNegative.Equals(toCompare.ShowZoomNegative)) return 1;
            if (!ShowExportToCsv.Equals(toCompare.ShowExportToCsv)) return 1;
            if (!ShowCursorColor.Equals(toCompare.ShowCursorColor)) return 1;
            if (!ShowTag.Equals(toCompare.ShowTag)) return 1;
            if (!ShowDescription.Equals(toCompare.ShowDescription)) return 1;
            if (!ShowSample.Equals(toCompare.ShowSample)) return 1;
            if (!ShowLineStyle.Equals(toCompare.ShowLineStyle)) return 1;
            if (!ShowThickness.Equals(toCompare.ShowThickness)) return 1;
            if (!ShowPenColor.Equals(toCompare.ShowPenColor)) return 1;
            if (!ShowInterpolated.Equals(toCompare.ShowInterpolated)) return 1;
            if (!ShowMin.Equals(toCompare.ShowMin)) return 1;
            if (!ShowCursorValue.Equals(toCompare.ShowCursorValue)) return 1;
            if (!ShowTagValue.Equals(toCompare.ShowTagValue)) return 1;
            if (!ShowMax.Equals(toCompare.ShowMax)) return 1;
            if (!ShowReset.Equals(toCompare.ShowReset)) return 1;
            if (!ShowMarker.Equals(toCompare.ShowMarker)) return 1;
            if (!ShowShowLegend.Equals(toCompare.ShowShowLegend)) return 1;
            if (!ShowHide.Equals(toCompare.ShowHide)) return 1;
            if (!ShowSPC.Equals(toCompare.ShowSPC)) return 1;
            if (!ShowRemove.Equals(toCompare.ShowRemove)) return 1;

            // Reached only when every one of the thirty flag comparisons above matched.
            return 0;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies a single flag, named by propertyName, from another GTrendShownSettings into this
        /// one. For example, SetValue(other, "ShowMin") with other.ShowMin.Value false sets this
        /// ShowMin.Value to false and leaves every other flag as it was.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            var objValue = newValue as GTrendShownSettings;
            // A null value or one of another type is ignored without error.
            if (objValue == null)
                return;
            if (propertyName == null)
                return;
            // Case labels match the public property names exactly. An unknown or misspelled name
            // falls through without changing anything.
            switch (propertyName)
            {
                case "ShowPlay":
                    // Writes Value into this object's existing GPropBool instead of replacing the
                    // instance, so subscriptions made by SetNotificationChanges stay attached to
                    // it.
                    ShowPlay.Value = objValue.ShowPlay.Value;
                    break;
                case "ShowPause":
                    ShowPause.Value = objValue.ShowPause.Value;
                    break;
                case "ShowAddPen":
                    ShowAddPen.Value = objValue.ShowAddPen.Value;
                    break;
                case "ShowSingleMultiScale":
                    ShowSingleMultiScale.Value = objValue.ShowSingleMultiScale.Value;
                    break;
                case "ShowAdjustScale":
                    ShowAdjustScale.Value = objValue.ShowAdjustScale.Value;
                    break;
                case "ShowFitToNow":
                    ShowFitToNow.Value = objValue.ShowFitToNow.Value;
                    break;
                case "ShowPensDatagrid":
                    ShowPensDatagrid.Value = objValue.ShowPensDatagrid.Value;
                    break;
                case "ShowTooltipButton":
                    ShowTooltipButton.Value = objValue.ShowTooltipButton.Value;
                    break;
                case "ShowLockYAxis":
                    ShowLockYAxis.Value = objValue.ShowLockYAxis.Value;
                    break;
                case "ShowZoomPositive":
                    ShowZoomPositive.Value = objValue.ShowZoomPositive.Value;
                    break;
                case "ShowZoomNegative":
                    ShowZoomNegative.Value = objValue.ShowZoomNegative.Value;
                    break;
                case "ShowExportToCsv":
                    ShowExportToCsv.Value = objValue.ShowExportToCsv.Value;
                    break;
                case "ShowCursorColor":
                    ShowCursorColor.Value = objValue.ShowCursorColor.Value;
                    break;
                case "ShowTag":
                    ShowTag.Value = objValue.ShowTag.Value;
                    break;
                case "ShowDescription":
                    ShowDescription.Value = objValue.ShowDescription.Value;
                    break;
                case "ShowSample":
                    ShowSample.Value = objValue.ShowSample.Value;
                    break;
                case "ShowLineStyle":
                    ShowLineStyle.Value = objValue.ShowLineStyle.Value;
                    break;
                case "ShowThickness":
                    ShowThickness.Value = objValue.ShowThickness.Value;
                    break;
                case "ShowPenColor":
                    ShowPenColor.Value = objValue.ShowPenColor.Value;
                    break;
                case "ShowInterpolated":
                    ShowInterpolated.Value = objValue.ShowInterpolated.Value;
                    break;
                case "ShowMin":
                    ShowMin.Value = objValue.ShowMin.Value;
                    break;
                case "ShowCursorValue":
                    ShowCursorValue.Value = objValue.ShowCursorValue.Value;
                    break;
                case "ShowTagValue":
                    ShowTagValue.Value = objValue.ShowTagValue.Value;
                    break;
                case "ShowMax":
                    ShowMax.Value = objValue.ShowMax.Value;
                    break;
                case "ShowReset":
                    ShowReset.Value = objValue.ShowReset.Value;
                    break;
                case "ShowMarker":
                    ShowMarker.Value = objValue.ShowMarker.Value;
                    break;
                case "ShowShowLegend":
                    ShowShowLegend.Value = objValue.ShowShowLegend.Value;
                    break;
                case "ShowHide":
                    ShowHide.Value = objValue.ShowHide.Value;
                    break;
                case "ShowSPC":
                    ShowSPC.Value = objValue.ShowSPC.Value;
                    break;
                case "ShowRemove":
                    ShowRemove.Value = objValue.ShowRemove.Value;
                    break;
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
            // Not necessary
        }

        /// <summary>
        /// Indicates if this instance has errors (this is a read only property)
        /// </summary>
        [Browsable(false)]
        public bool HasError { get { return false; } }

        /// <summary>
        /// Indicates if the current item is in use in undo redo (hasn validation implications)
        /// </summary>
        public bool InUndoRedo
        {
            get { return _inUndoRedo; }
            set { _inUndoRedo = value; }
        }

        /// <summary>
        /// Always reports success and never adds to errors; none of the parameters are read.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        /// <summary>
        /// Raises a change for the name "TooltipName" so that listeners bound to that name read the
        /// tooltip again.
        /// </summary>
        public void UpdateTooltip()
        {
            RaisePropertyChanged("TooltipName");
        }
        /// <summary>
        /// Not a DataMember, so it is not persisted. The constructor sets it to true.
        /// </summary>
        private bool _isCommonPropertyEqual;
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return _isCommonPropertyEqual; }
            set
            {
                // Returns early when the value is unchanged, so IsCommonPropertyEqual is raised
                // only on a real change.
                if (_isCommonPropertyEqual == value)
                    return;

                _isCommonPropertyEqual = value;
                RaisePropertyChanged("IsCommonPropertyEqual");
            }
        }
        #endregion Public Methods
    }
}
