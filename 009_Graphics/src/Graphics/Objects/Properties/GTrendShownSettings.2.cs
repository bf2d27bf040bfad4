/*
 * Holds thirty on/off flags that choose which toolbar buttons and which pen-area columns a trend
 * display shows, each wrapped in a GPropBool that starts as true. The flags are saved and loaded
 * through data contract serialization, and a callback after loading gives any flag absent from the
 * stream the same true default. SetNotificationChanges subscribes this object to each flag's
 * change events, and the handlers raise them again as this object's own PropertyChanging and
 * PropertyChanged events, whose handler lists live in delegate fields updated by compare-and-swap.
 * Two derived properties reduce the flags to whole-toolbar and whole-pen-area visibility, and a
 * third writes the seventeen pen-area flags as braced key:value text. Clone, CompareTo and
 * SetValue copy flags, compare them, and move single flag values between instances.
 */
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using ConfigSuite.Internationalization;
using System.Drawing;
using System.Runtime.Serialization;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The contract name and namespace here, together with each DataMember name below, are the keys
    /// written to saved data. If any of them changes, existing streams no longer match, and the
    /// affected flags fall back to true when read. This class raises change events only in three
    /// places: the flag subscriptions made by SetNotificationChanges, the IsCommonPropertyEqual
    /// setter and UpdateTooltip.
    /// </summary>
    [DataContract(Name = "GTrendShownSettings", Namespace = "Graphics.Objects")]
    public class GTrendShownSettings : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        
        /// <summary>
        /// Each flag is a separate GPropBool object. ProcessPropertyChanged tells the flags apart
        /// only by object reference, so two properties must never hold the same object; otherwise a
        /// change would always be reported under the first matching name in that chain.
        /// </summary>
        [DataMember(Name = "ShowPlay")] private GPropBool _showPlay;
        [DataMember(Name = "ShowPause")] private GPropBool _showPause;
        /// <summary>
        /// Stored under "ShowAddpen" with a lower-case p, which differs from the property name. The
        /// stream key as written here, not the property name, is what saved data must contain to
        /// load into this field.
        /// </summary>
        [DataMember(Name = "ShowAddpen")] private GPropBool _showAddPen;
        [DataMember(Name = "ShowSingleMultiScale")] private GPropBool _showSingleMultiScale;
        [DataMember(Name = "ShowAdjustScale")] private GPropBool _showAdjustScale;
        [DataMember(Name = "ShowPensDatagrid")] private GPropBool _showPensDatagrid;
        [DataMember(Name = "ShowTooltipButton")] private GPropBool _showTooltipButton;
        [DataMember(Name = "ShowLockYAxis")] private GPropBool _showLockYAxis;
        [DataMember(Name = "ShowZoomPositive")] private GPropBool _showZoomPositive;
        [DataMember(Name = "ShowZoomNegative")] private GPropBool _showZoomNegative;
        [DataMember(Name = "ShowCursorColor")] private GPropBool _showCursorColor;
        [DataMember(Name = "ShowTag")] private GPropBool _showTag;
        [DataMember(Name = "ShowDescription")] private GPropBool _showDescription;
        [DataMember(Name = "ShowSample")] private GPropBool _showSample;
        [DataMember(Name = "ShowLineStyle")] private GPropBool _showLineStyle;
        [DataMember(Name = "ShowThickness")] private GPropBool _showThickness;
        [DataMember(Name = "ShowPenColor")] private GPropBool _showPenColor;
        [DataMember(Name = "ShowInterpolated")] private GPropBool _showInterpolated;
        [DataMember(Name = "ShowMin")] private GPropBool _showMin;
        [DataMember(Name = "ShowCursorValue")] private GPropBool _showCursorValue;
        [DataMember(Name = "ShowTagValue")] private GPropBool _showTagValue;
        [DataMember(Name = "ShowMax")] private GPropBool _showMax;
        [DataMember(Name = "ShowReset")] private GPropBool _showReset;
        [DataMember(Name = "ShowMarker")] private GPropBool _showMarker;
        [DataMember(Name = "ShowShowLegend")] private GPropBool _showShowLegend;
        /// <summary>
        /// Stored under "Showhide" with a lower-case h. That key must match saved data, or the
        /// field is left null on load and then set to true by OnProjectDeserializing.
        /// </summary>
        [DataMember(Name = "Showhide")] private GPropBool _showHide;
        [DataMember(Name = "ShowSPC")] private GPropBool _showSPC;
        [DataMember(Name = "ShowRemove")] private GPropBool _showRemove;
        [DataMember(Name = "ShowFitToNow")] private GPropBool _showFitToNow;
        [DataMember(Name = "ShowExportToCsv")] private GPropBool _showExportToCsv;

        #region Common Property (Tooltip + unique Id)

        /// <summary>
        /// Backing delegate for the PropertyChanged event. Null means there are no subscribers, and
        /// RaisePropertyChanged and the register and unregister helpers test this field directly
        /// instead of going through the event.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Backing delegate for PropertyChanging, with the same null-means-empty rule as the
        /// changed field above.
        /// </summary>
        private PropertyChangingEventHandler _propertyChanging;
        private bool _inUndoRedo;
        /// <summary>
        /// Set to true by the constructor. It is not a data member, and deserialization does not
        /// run the constructor, so a loaded instance holds false here until something assigns
        /// IsCommonPropertyEqual.
        /// </summary>
        private bool _isCommonPropertyEqual;

        [Browsable(false)]
        public string TooltipTrendCustomizeArea
        {
            get
            {
                // The project-wide ShowTooltip setting is read on every get. Turning it off makes
                // this return null from the next read on, and this class raises no change event
                // when that happens.
                if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip)
                    return null;

                return StringTable.PropertyGrid_Config_TrendCustomizeArea;
            }
        }

        #endregion Common Property (Tooltip + unique Id)

        /// <summary>
        /// Every flag starts true, so a new object shows all thirteen toolbar flags and all
        /// seventeen pen-area flags. OnProjectDeserializing applies the same true default to flags
        /// absent from a stream, so the two lists need the same entries when a flag is added.
        /// </summary>
        public GTrendShownSettings()
        {
            _showPlay = new GPropBool() { Value = true };
            _showPause = new GPropBool() { Value = true };
            _showAddPen = new GPropBool() { Value = true };
            _showSingleMultiScale = new GPropBool() { Value = true };
            _showAdjustScale = new GPropBool() { Value = true };
            _showPensDatagrid = new GPropBool() { Value = true };
            _showTooltipButton = new GPropBool() { Value = true };
            _showLockYAxis = new GPropBool() { Value = true };
            _showZoomPositive = new GPropBool() { Value = true };
            _showZoomNegative = new GPropBool() { Value = true };
            _showCursorColor = new GPropBool() { Value = true };
            _showTag = new GPropBool() { Value = true };
            _showDescription = new GPropBool() { Value = true };
            _showSample = new GPropBool() { Value = true };
            _showLineStyle = new GPropBool() { Value = true };
            _showThickness = new GPropBool() { Value = true };
            _showPenColor = new GPropBool() { Value = true };
            _showInterpolated = new GPropBool() { Value = true };
            _showMin = new GPropBool() { Value = true };
            _showCursorValue = new GPropBool() { Value = true };
            _showTagValue = new GPropBool() { Value = true };
            _showMax = new GPropBool() { Value = true };
            _showReset = new GPropBool() { Value = true };
            _showMarker = new GPropBool() { Value = true };
            _showShowLegend = new GPropBool() { Value = true };
            _showHide = new GPropBool() { Value = true };
            _showSPC = new GPropBool() { Value = true };
            _showRemove = new GPropBool() { Value = true };
            _showFitToNow = new GPropBool() { Value = true };
            _showExportToCsv = new GPropBool() { Value = true };
            // Assigned to the field directly rather than through IsCommonPropertyEqual, so no
            // change event fires during construction.
            _isCommonPropertyEqual = true;
        }

        /// <summary>
        /// Define if the play button is shown
        /// </summary>
        public GPropBool ShowPlay
        {
            // One of the thirteen toolbar flags ORed together by ShowToolbar. The toolbar flags
            // are not part of HtmlPenAreaParam.
            get { return _showPlay; }
            set
            {
                // Replaces the held object without raising any event. Handlers attached by
                // SetNotificationChanges stay on the old object. SetValue changes a flag's state
                // by writing Value into the existing object instead, which keeps the subscribed
                // object in place.
                _showPlay = value;

            }
        }
        /// <summary>
        /// Define if the pause button is shown
        /// </summary>
        public GPropBool ShowPause
        {
            get { return _showPause; }
            set
            {
                _showPause = value;
               
            }
        }
        /// <summary>
        /// Define if the add pen button is shown
        /// </summary>
        public GPropBool ShowAddPen
        {
            get { return _showAddPen; }
            set
            {
                _showAddPen = value;
               
            }
        }
        /// <summary>
        /// Define if the single / multi scale button is shown
        /// </summary>
        public GPropBool ShowSingleMultiScale
        {
            get { return _showSingleMultiScale; }
            set
            {
                _showSingleMultiScale = value;

            }
        }
        /// <summary>
        /// Define if the adjust scale button is shown
        /// </summary>
        public GPropBool ShowAdjustScale
        {
            get { return _showAdjustScale; }
            set
            {
                _showAdjustScale = value;

            }
        }
        /// <summary>
        /// Define if the fit to now button is shown
        /// </summary>
        public GPropBool ShowFitToNow
        {
            get { return _showFitToNow; }
            set
            {
                _showFitToNow = value;
               
            }
        }
        /// <summary>
        /// Define if the pen datagrid button is shown
        /// </summary>
        public GPropBool ShowPensDatagrid
        {
            get { return _showPensDatagrid; }
            set
            {
                _showPensDatagrid = value;

            }
        }
        /// <summary>
        /// Define if the tooltip button is shown
        /// </summary>
        public GPropBool ShowTooltipButton
        {
            get { return _showTooltipButton; }
            set
            {
                _showTooltipButton = value;
               
            }
        }
        /// <summary>
        /// Define if the lock YAxis button is shown
        /// </summary>
        public GPropBool ShowLockYAxis
        {
            get { return _showLockYAxis; }
            set
            {
                _showLockYAxis = value;
               
            }
        }
        /// <summary>
        /// Define if the zoom + button is shown
        /// </summary>
        public GPropBool ShowZoomPositive
        {
            get { return _showZoomPositive; }
            set
            {
                _showZoomPositive = value;
               
            }
        }
        /// <summary>
        /// Define if the zoom - button is shown
        /// </summary>
        public GPropBool ShowZoomNegative
        {
            get { return _showZoomNegative; }
            set
            {
                _showZoomNegative = value;
               
            }
        }
        /// <summary>
        /// Define if the exporto to csv button is shown
        /// </summary>
        public GPropBool ShowExportToCsv
        {
            // A toolbar flag. SetNotificationChanges handles it last in each list, while
            // ProcessPropertyChanged, Clone, CompareTo and SetValue handle it between
            // ShowZoomNegative and ShowCursorColor. The order has no effect on results, because
            // each branch matches a distinct object or name.
            get { return _showExportToCsv; }
            set
            {
                _showExportToCsv = value;

            }
        }
        /// <summary>
        /// Define if the Cursor color show the current color under the cursor
        /// </summary>
        public GPropBool ShowCursorColor
        {
            // Counted among the toolbar flags in ShowToolbar, not in ShowPenArea, and not written
            // out by HtmlPenAreaParam.
            get { return _showCursorColor; }
            set
            {
                _showCursorColor = value;
               
            }
        }
        /// <summary>
        /// Define is the Tag column is displayed in the pen area
        /// </summary>
        public GPropBool ShowTag
        {
            // Pen-area flag, part of ShowPenArea. HtmlPenAreaParam writes it as showTag from
            // parameter slot 0.
            get { return _showTag; }
            set
            {
                _showTag = value;
               
            }
        }
        /// <summary>
        /// Define if the Description column is displayed in the pen area
        /// </summary>
        public GPropBool ShowDescription
        {
            // Pen-area flag, written as showDescription from HtmlPenAreaParam slot 1.
            get { return _showDescription; }
            set
            {
                _showDescription = value;
               
            }
        }
        /// <summary>
        /// Define if the Sample column is displayed in the pen area
        /// </summary>
        public GPropBool ShowSample
        {
            // Pen-area flag, written as showSample from slot 2.
            get { return _showSample; }
            set
            {
                _showSample = value;

            }
        }
        /// <summary>
        /// Define if the linestyle column is shown
        /// </summary>
        public GPropBool ShowLineStyle
        {
            // Pen-area flag, written as showLineStyle from slot 3.
            get { return _showLineStyle; }
            set
            {
                _showLineStyle = value;
               
            }
        }
        /// <summary>
        /// Define if the thickness column is shown
        /// </summary>
        public GPropBool ShowThickness
        {
            // Pen-area flag, written as showThickness from slot 4. In the output this entry is
            // followed by a comma with no space.
            get { return _showThickness; }
            set
            {
                _showThickness = value;

            }
        }
        /// <summary>
        /// Define if the pen color column is shown
        /// </summary>
        public GPropBool ShowPenColor
        {
            // Pen-area flag, written as showPenColor from slot 5.
            get { return _showPenColor; }
            set
            {
                _showPenColor = value;
               
            }
        }
        /// <summary>
        /// Define if the interpolated column is shown
        /// </summary>
        public GPropBool ShowInterpolated
        {
            // Pen-area flag, written as showInterpolated from slot 6.
            get { return _showInterpolated; }
            set
            {
                _showInterpolated = value;
               
            }
        }
        /// <summary>
        /// Define if the Min column is shown
        /// </summary>
        public GPropBool ShowMin
        {
            // Pen-area flag, written as showMin from slot 7.
            get { return _showMin; }
            set
            {
                _showMin = value;
               
            }
        }
        /// <summary>
        /// Define if the Cursor value column is shown
        /// </summary>
        public GPropBool ShowCursorValue
        {
            // Pen-area flag, written as showCursorValue from slot 8.
            get { return _showCursorValue; }
            set
            {
                _showCursorValue = value;
               
            }
        }
        /// <summary>
        /// Define if the tag value column is shown
        /// </summary>
        public GPropBool ShowTagValue
        {
            // Pen-area flag, written as showTagValue from slot 9.
            get { return _showTagValue; }
            set
            {
                _showTagValue = value;
               
            }
        }
        /// <summary>
        /// Define if the Max column is shown
        /// </summary>
        public GPropBool ShowMax
        {
            // Pen-area flag, written as showMax from slot 10.
            get { return _showMax; }
            set
            {
                _showMax = value;
               
            }
        }
        /// <summary>
        /// Define if the reset button is shown
        /// </summary>
        public GPropBool ShowReset
        {
            // Although its summary calls it a button, it is counted in ShowPenArea, not
            // ShowToolbar, and is written as showReset from slot 11.
            get { return _showReset; }
            set
            {
                _showReset = value;
               
            }
        }
        /// <summary>
        /// Define if the marker column is shown
        /// </summary>
        public GPropBool ShowMarker
        {
            // Pen-area flag, written as showMarker from slot 12. In the output this entry is
            // followed by a comma with no space.
            get { return _showMarker; }
            set
            {
                _showMarker = value;
               
            }
        }
        /// <summary>
        /// Define if the show/hide legend button is shown
        /// </summary>
        public GPropBool ShowShowLegend
        {
            // Although its summary calls it a button, it is counted in ShowPenArea, not
            // ShowToolbar, and is written as showShowLegend from slot 13.
            get { return _showShowLegend; }
            set
            {
                _showShowLegend = value;
               
            }
        }
        /// <summary>
        /// Define if the show hide column is shown
        /// </summary>
        public GPropBool ShowHide
        {
            // Pen-area flag, written as showHide from slot 14. Its stream key is "Showhide".
            get { return _showHide; }
            set
            {
                _showHide = value;
               
            }
        }
        /// <summary>
        /// Define if the spc column is shown
        /// </summary>
        public GPropBool ShowSPC
        {
            // Pen-area flag, written as showSPC from slot 15.
            get { return _showSPC; }
            set
            {
                _showSPC = value;
               
            }
        }
        /// <summary>
        /// Define if the Remove column is shown
        /// </summary>
        public GPropBool ShowRemove
        {
            // Pen-area flag, written as the last entry, showRemove, from slot 16.
            get { return _showRemove; }
            set
            {
                _showRemove = value;
               
            }
        }

        /// <summary>
        /// True when at least one of the thirteen toolbar flags is on. For example, with every
        /// toolbar flag off except ShowCursorColor it gives true; only all thirteen off gives
        /// false. It is computed on each read, and no change event is ever raised under this name,
        /// so listeners see only the individual flag names.
        /// </summary>
        public bool ShowToolbar
        {
            get
            {
                // The || chain stops at the first true flag, so with ShowPlay on none of the
                // others are read. Every flag it reaches must be non-null, which the constructor
                // and OnProjectDeserializing ensure for objects they produce.
                return ShowPlay.Value ||
                       ShowPause.Value ||
                       ShowAddPen.Value ||
                       ShowSingleMultiScale.Value ||
                       ShowAdjustScale.Value ||
                       ShowFitToNow.Value ||
                       ShowPensDatagrid.Value ||
                       ShowTooltipButton.Value ||
                       ShowLockYAxis.Value ||
                       ShowZoomPositive.Value ||
                       ShowZoomNegative.Value ||
                       ShowExportToCsv.Value ||
                       ShowCursorColor.Value;
            }
        }

        /// <summary>
        /// True when any of the seventeen pen-area flags is on. Together with ShowToolbar this
        /// covers all thirty flags, each in exactly one of the two. For example, with every column
        /// off except ShowRemove this still gives true.
        /// </summary>
        public bool ShowPenArea
        {
            get
            {
                return ShowTag.Value ||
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
                       ShowRemove.Value;
            }
        }

        /// <summary>
        /// Builds a brace-wrapped list of unquoted keys with lower-case true/false values, one
        /// entry per pen-area flag in a fixed order. It is rebuilt on every read, and the toolbar
        /// flags are left out.
        /// </summary>
        public string HtmlPenAreaParam
        {
            get
            {
                // The outer braces are added outside String.Format, because a brace inside the
                // format string would be read as the start of a placeholder unless it were
                // doubled.
                string param = "{";
                // Placeholders {0} to {16} must stay in the same order as the parameters array.
                // The joined pieces have no space after showThickness or after showMarker, so
                // all-true output contains "showThickness:true,showPenColor:true".
                string paramTemplate = "showTag:{0}, showDescription:{1}, showSample:{2}, showLineStyle:{3}, showThickness:{4}," +
                                       "showPenColor:{5}, showInterpolated:{6}, showMin:{7}, showCursorValue:{8}, showTagValue:{9}, " +
                                       "showMax:{10}, showReset:{11}, showMarker:{12}," +
                                       "showShowLegend:{13}, showHide:{14}, showSPC:{15}, showRemove:{16}";
                // Sized to exactly seventeen. A placeholder without a matching slot makes
                // String.Format throw a FormatException, so adding a column means growing this
                // array and the template together.
                Object[] parameters = new Object[17];
                // The literal strings "true" and "false" are used because bool.ToString gives
                // "True" and "False". For example, with ShowMin off, slot 7 holds "false" and the
                // text contains "showMin:false".
                parameters[0] = ShowTag.Value ? "true" : "false";
                parameters[1] = ShowDescription.Value ? "true" : "false";
                parameters[2] = ShowSample.Value ? "true" : "false";
                parameters[3] = ShowLineStyle.Value ? "true" : "false";
                parameters[4] = ShowThickness.Value ? "true" : "false";
                parameters[5] = ShowPenColor.Value ? "true" : "false";
                parameters[6] = ShowInterpolated.Value ? "true" : "false";
                parameters[7] = ShowMin.Value ? "true" : "false";
                parameters[8] = ShowCursorValue.Value ? "true" : "false";
                parameters[9] = ShowTagValue.Value ? "true" : "false";
                parameters[10] = ShowMax.Value ? "true" : "false";
                parameters[11] = ShowReset.Value ? "true" : "false";
                parameters[12] = ShowMarker.Value ? "true" : "false";
                parameters[13] = ShowShowLegend.Value ? "true" : "false";
                parameters[14] = ShowHide.Value ? "true" : "false";
                parameters[15] = ShowSPC.Value ? "true" : "false";
                parameters[16] = ShowRemove.Value ? "true" : "false";

                // With every flag on, the result begins "{showTag:true, showDescription:true," and
                // ends "showSPC:true, showRemove:true}".
                return param + String.Format(paramTemplate, parameters) + "}";
            }
        }


        #region INotifyPropertyChanged & INotifyPropertyChanging implementation

        /// <summary>
        /// With register true it attaches this object's two forwarding handlers to every one of the
        /// thirty flags, and with false it detaches them. It acts on the objects the properties
        /// hold at the moment of the call. A flag replaced afterwards through a setter is not
        /// subscribed, and the old object stays subscribed, until this runs again.
        /// </summary>
        public void SetNotificationChanges(bool register)
        {
            if (register)
            {
                // While the application is being validated, the changing handlers are skipped, but
                // the changed handlers below are still attached. The unregister branch applies the
                // same test, so the validation state at the time of that call decides whether
                // changing handlers are removed.
                if (!LogicalCompiler.ValidatingApplication)
                {
                    ShowPlay.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowPause.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowAddPen.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowSingleMultiScale.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowAdjustScale.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowFitToNow.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowPensDatagrid.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowTooltipButton.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowLockYAxis.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowZoomPositive.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowZoomNegative.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowCursorColor.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowTag.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowDescription.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowSample.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowLineStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowThickness.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowPenColor.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowInterpolated.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowMin.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowCursorValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowTagValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowMax.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowReset.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowMarker.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowShowLegend.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowHide.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowSPC.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowRemove.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowExportToCsv.RegisterOnPropertyChanging(ProcessPropertyChanging);


                }

                // PropertyChanged forwarding is attached whatever the validation state.
                // ProcessPropertyChanged can therefore still run during validation, even though
                // RegisterOnPropertyChanged on this object takes no new outside subscribers then.
                ShowPlay.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowPause.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowAddPen.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowSingleMultiScale.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowAdjustScale.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowFitToNow.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowPensDatagrid.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowTooltipButton.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowLockYAxis.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowZoomPositive.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowZoomNegative.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowCursorColor.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowTag.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowDescription.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowSample.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowLineStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowThickness.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowPenColor.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowInterpolated.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowMin.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowCursorValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowTagValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowMax.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowReset.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowMarker.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowShowLegend.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowHide.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowSPC.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowRemove.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ShowExportToCsv.RegisterOnPropertyChanged(ProcessPropertyChanged);
                
            }
            else
            {
                // Mirrors the register branch, including the validation test. Both branches must
                // list the same thirty flags, or a flag left out here keeps calling this object
                // after detaching.
                if (!LogicalCompiler.ValidatingApplication)
                {
                    ShowPlay.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowPause.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowAddPen.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowSingleMultiScale.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowAdjustScale.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowFitToNow.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowPensDatagrid.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowTooltipButton.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowLockYAxis.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowZoomPositive.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowZoomNegative.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowCursorColor.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowTag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowDescription.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowSample.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowLineStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowThickness.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowPenColor.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowInterpolated.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowMin.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowCursorValue.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowTagValue.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowMax.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowReset.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowMarker.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowShowLegend.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowHide.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowSPC.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowRemove.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    ShowExportToCsv.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                }

                ShowPlay.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowPause.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowAddPen.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowSingleMultiScale.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowAdjustScale.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowFitToNow.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowPensDatagrid.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowTooltipButton.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowLockYAxis.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowZoomPositive.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowZoomNegative.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowCursorColor.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowTag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowDescription.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowSample.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowLineStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowThickness.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowPenColor.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowInterpolated.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowMin.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowCursorValue.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowTagValue.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowMax.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowReset.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowMarker.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowShowLegend.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowHide.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowSPC.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowRemove.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                ShowExportToCsv.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            }
        }




        /// <summary>
        /// Turns a change on one flag object into this object's PropertyChanged event under the
        /// matching property name. For example, a change on the object held by ShowMin is reported
        /// as "ShowMin". Because obj is typed object, == compares references and calls no GPropBool
        /// equality, and the flag's own event arguments are ignored. A sender that matches none of
        /// the thirty, such as an old flag replaced through a setter, produces no event.
        /// </summary>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Raise the PropertyChanged event so clients can react to the change.
            if (obj == ShowPlay)
                RaisePropertyChanged("ShowPlay");
            else if (obj == ShowPause)
                RaisePropertyChanged("ShowPause");
            else if (obj == ShowAddPen)
                RaisePropertyChanged("ShowAddPen");
            else if (obj == ShowSingleMultiScale)
                RaisePropertyChanged("ShowSingleMultiScale");
            else if (obj == ShowAdjustScale)
                RaisePropertyChanged("ShowAdjustScale");
            else if (obj == ShowFitToNow)
                RaisePropertyChanged("ShowFitToNow");
            else if (obj == ShowPensDatagrid)
                RaisePropertyChanged("ShowPensDatagrid");
            else if (obj == ShowTooltipButton)
                RaisePropertyChanged("ShowTooltipButton");
            else if (obj == ShowLockYAxis)
                RaisePropertyChanged("ShowLockYAxis");
            else if (obj == ShowZoomPositive)
                RaisePropertyChanged("ShowZoomPositive");
            else if (obj == ShowZoomNegative)
                RaisePropertyChanged("ShowZoomNegative");
            else if (obj == ShowExportToCsv)
                RaisePropertyChanged("ShowExportToCsv");
            else if (obj == ShowCursorColor)
                RaisePropertyChanged("ShowCursorColor");
            else if (obj == ShowTag)
                RaisePropertyChanged("ShowTag");
            else if (obj == ShowDescription)
                RaisePropertyChanged("ShowDescription");
            else if (obj == ShowSample)
                RaisePropertyChanged("ShowSample");
            else if (obj == ShowLineStyle)
                RaisePropertyChanged("ShowLineStyle");
            else if (obj == ShowThickness)
                RaisePropertyChanged("ShowThickness");
            else if (obj == ShowPenColor)
                RaisePropertyChanged("ShowPenColor");
            else if (obj == ShowInterpolated)
                RaisePropertyChanged("ShowInterpolated");
            else if (obj == ShowMin)
                RaisePropertyChanged("ShowMin");
            else if (obj == ShowCursorValue)
                RaisePropertyChanged("ShowCursorValue");
            else if (obj == ShowTagValue)
                RaisePropertyChanged("ShowTagValue");
            else if (obj == ShowMax)
                RaisePropertyChanged("ShowMax");
            else if (obj == ShowReset)
                RaisePropertyChanged("ShowReset");
            else if (obj == ShowMarker)
                RaisePropertyChanged("ShowMarker");
            else if (obj == ShowShowLegend)
                RaisePropertyChanged("ShowShowLegend");
            else if (obj == ShowHide)
                RaisePropertyChanged("ShowHide");
            else if (obj == ShowSPC)
                RaisePropertyChanged("ShowSPC");
            else if (obj == ShowRemove)
                RaisePropertyChanged("ShowRemove");
        }

        /// <summary>
        /// Passes on whatever name the flag put in e.PropertyName. Unlike ProcessPropertyChanged,
        /// it does not map the sender to one of this class's property names, so the names seen by
        /// changing and changed listeners can differ for the same edit.
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            RaisePropertyChanging(e.PropertyName);
        }
        /// <summary>
        /// The sender passed to listeners is this settings object, not the flag. With no
        /// subscribers the field is null and nothing happens.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            // Raise the PropertyChanged event, passing Name as the property name.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Adds handler after first removing every current subscriber with the same method, so
        /// calling this twice with one handler leaves a single subscription. Matching ignores the
        /// target instance. For example, with subscribers [A.OnChanged, B.OnChanged, C.Other],
        /// registering B.OnChanged removes both OnChanged entries and leaves [C.Other,
        /// B.OnChanged].
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // During application validation no handler is added, and handlers already subscribed
            // stay as they are.
            if (LogicalCompiler.ValidatingApplication) return;

            if (_propertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }
            PropertyChanged += handler;
        }

        /// <summary>
        /// Removes every subscriber whose Method equals handler.Method, whatever its target; with
        /// no subscribers it does nothing. The loop walks the array returned by GetInvocationList,
        /// which is a copy, so removing entries from the event during the loop does not change the
        /// array being walked.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_propertyChanged != null)
            {
                Delegate[] delegateArray = _propertyChanged.GetInvocationList();
                if (delegateArray != null)
                {
                    for (int i = 0; i < delegateArray.Length; i++)
                    {
                        Delegate delegateArrayItem = delegateArray[i];
                        if (delegateArrayItem.Method == handler.Method)
                        {
                            // Removes the delegate found in the list rather than the handler
                            // passed in, so a match that belongs to a different target object is
                            // removed as well.
                            PropertyChanged -= (PropertyChangedEventHandler)delegateArrayItem;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The custom accessors swap in a new handler list with compare-and-swap instead of a lock.
        /// Each pass reads the current list, builds a new one, and stores it only if no other
        /// thread changed the field in between; otherwise the loop runs again with the newer value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oPropertyChangedEventHandler;
                PropertyChangedEventHandler oOldPropertyChangedEventHandler;
                do
                {
                    oOldPropertyChangedEventHandler = _propertyChanged;
                    // Combining with a null list gives just the new handler, so the first
                    // subscription needs no special case.
                    oPropertyChangedEventHandler = (PropertyChangedEventHandler)
                                                   Delegate.Combine(oOldPropertyChangedEventHandler, value);
                } while (System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(
                    ref _propertyChanged, oPropertyChangedEventHandler, oOldPropertyChangedEventHandler)
                         != oOldPropertyChangedEventHandler);
            }
            remove
            {
                PropertyChangedEventHandler oPropertyChangedEventHandler;
                PropertyChangedEventHandler oOldPropertyChangedEventHandler;
                do
                {
                    oOldPropertyChangedEventHandler = _propertyChanged;
                    // Removing the last handler makes Delegate.Remove return null, which returns
                    // the field to the no-subscriber state that the null checks test for. Removing
                    // a handler that is not in the list leaves the list unchanged.
                    oPropertyChangedEventHandler = (PropertyChangedEventHandler)
                                                   Delegate.Remove(oOldPropertyChangedEventHandler, value);
                } while (System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(
                    ref _propertyChanged, oPropertyChangedEventHandler, oOldPropertyChangedEventHandler)
                         != oOldPropertyChangedEventHandler);
            }
        }

        /// <summary>
        /// The sender is this object. This is reached only through ProcessPropertyChanging, which
        /// in turn runs only for flags subscribed while not validating.
        /// </summary>
        private void RaisePropertyChanging(string propertyName)
        {
            // Raise the PropertyChanging event, passing Name as the property name.
            if (_propertyChanging != null)
            {
                _propertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Follows the same rules as RegisterOnPropertyChanged: nothing is added during validation,
        /// and earlier subscribers with the same method, on any target, are removed before the
        /// handler is added.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication) return;
            if (_propertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }

        /// <summary>
        /// Removes by method match alone, walking a copy of the invocation list, the same way
        /// UnregisterOnPropertyChanged does for the changed event.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChanging != null)
            {
                Delegate[] delegateArray = _propertyChanging.GetInvocationList();
                if (delegateArray != null)
                {
                    for (int i = 0; i < delegateArray.Length; i++)
                    {
                        Delegate delegateArrayItem = delegateArray[i];
                        if (delegateArrayItem.Method == handler.Method)
                        {
                            PropertyChanging -= (PropertyChangingEventHandler)delegateArrayItem;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Uses the same compare-and-swap retry loop as the PropertyChanged accessors, here on the
        /// changing delegate field.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler oPropertyChangedEventHandler;
                PropertyChangingEventHandler oOldPropertyChangingEventHandler;
                do
                {
                    oOldPropertyChangingEventHandler = _propertyChanging;
                    oPropertyChangedEventHandler = (PropertyChangingEventHandler)
                                                   Delegate.Combine(oOldPropertyChangingEventHandler, value);
                } while (System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(
                    ref _propertyChanging, oPropertyChangedEventHandler, oOldPropertyChangingEventHandler)
                         != oOldPropertyChangingEventHandler);
            }
            remove
            {
                PropertyChangingEventHandler oPropertyChangedEventHandler;
                PropertyChangingEventHandler oOldPropertyChangingEventHandler;
                do
                {
                    oOldPropertyChangingEventHandler = _propertyChanging;
                    oPropertyChangedEventHandler = (PropertyChangingEventHandler)
                                                   Delegate.Remove(oOldPropertyChangingEventHandler, value);
                } while (System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(
                    ref _propertyChanging, oPropertyChangedEventHandler, oOldPropertyChangingEventHandler)
                         != oOldPropertyChangingEventHandler);
            }
        }

        #endregion

        #region ICloneable, IComparable

        #region ICloneable

        /// <summary>
        /// Creates the new instance through the constructor, then replaces its thirty default flags
        /// with the objects returned by each flag's Clone, so the copy does not hold this object's
        /// own flag instances. Subscribers and forwarding handlers are not copied: the copy's event
        /// fields start null, and SetNotificationChanges has to be called on it separately. From
        /// construction its IsCommonPropertyEqual is true and InUndoRedo is false.
        /// </summary>
        public object Clone()
        {
            return new GTrendShownSettings
            {
                ShowPlay = ShowPlay.Clone() as GPropBool,
                ShowPause = ShowPause.Clone() as GPropBool,
                ShowAddPen = ShowAddPen.Clone() as GPropBool,
                ShowSingleMultiScale = ShowSingleMultiScale.Clone() as GPropBool,
                ShowAdjustScale = ShowAdjustScale.Clone() as GPropBool,
                ShowFitToNow = ShowFitToNow.Clone() as GPropBool,
                ShowPensDatagrid = ShowPensDatagrid.Clone() as GPropBool,
                ShowTooltipButton = ShowTooltipButton.Clone() as GPropBool,
                ShowLockYAxis = ShowLockYAxis.Clone() as GPropBool,
                ShowZoomPositive = ShowZoomPositive.Clone() as GPropBool,
                ShowZoomNegative = ShowZoomNegative.Clone() as GPropBool,
                ShowExportToCsv = ShowExportToCsv.Clone() as GPropBool,
                ShowCursorColor = ShowCursorColor.Clone() as GPropBool,
                ShowTag = ShowTag.Clone() as GPropBool,
                ShowDescription = ShowDescription.Clone() as GPropBool,
                ShowSample = ShowSample.Clone() as GPropBool,
                ShowLineStyle = ShowLineStyle.Clone() as GPropBool,
                ShowThickness = ShowThickness.Clone() as GPropBool,
                ShowPenColor = ShowPenColor.Clone() as GPropBool,
                ShowInterpolated = ShowInterpolated.Clone() as GPropBool,
                ShowMin = ShowMin.Clone() as GPropBool,
                ShowCursorValue = ShowCursorValue.Clone() as GPropBool,
                ShowTagValue = ShowTagValue.Clone() as GPropBool,
                ShowMax = ShowMax.Clone() as GPropBool,
                ShowReset = ShowReset.Clone() as GPropBool,
                ShowMarker = ShowMarker.Clone() as GPropBool,
                ShowShowLegend = ShowShowLegend.Clone() as GPropBool,
                ShowHide = ShowHide.Clone() as GPropBool,
                ShowSPC = ShowSPC.Clone() as GPropBool,
                ShowRemove = ShowRemove.Clone() as GPropBool,
            };
        }

        /// <summary>
        /// Works as an equality test, not an ordering. It returns 0 only when obj is a
        /// GTrendShownSettings whose thirty flags all compare equal through GPropBool.Equals. It
        /// returns 1 in every other case, including null or another type, and never returns a
        /// negative number.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as GTrendShownSettings;
            if (other == null) return 1;

            // The first differing flag ends the check. The order of these tests affects only how
            // many are evaluated, not the result.
            if (!other.ShowPlay.Equals(ShowPlay)) return 1;
            if (!other.ShowPause.Equals(ShowPause)) return 1;
            if (!other.ShowAddPen.Equals(ShowAddPen)) return 1;
            if (!other.ShowSingleMultiScale.Equals(ShowSingleMultiScale)) return 1;
            if (!other.ShowAdjustScale.Equals(ShowAdjustScale)) return 1;
            if (!other.ShowFitToNow.Equals(ShowFitToNow)) return 1;
            if (!other.ShowPensDatagrid.Equals(ShowPensDatagrid)) return 1;
            if (!other.ShowTooltipButton.Equals(ShowTooltipButton)) return 1;
            if (!other.ShowLockYAxis.Equals(ShowLockYAxis)) return 1;
            if (!other.ShowZoomPositive.Equals(ShowZoomPositive)) return 1;
            if (!other.ShowZoomNegative.Equals(ShowZoomNegative)) return 1;
            if (!other.ShowExportToCsv.Equals(ShowExportToCsv)) return 1;
            if (!other.ShowCursorColor.Equals(ShowCursorColor)) return 1;
            if (!other.ShowTag.Equals(ShowTag)) return 1;
            if (!other.ShowDescription.Equals(ShowDescription)) return 1;
            if (!other.ShowSample.Equals(ShowSample)) return 1;
            if (!other.ShowLineStyle.Equals(ShowLineStyle)) return 1;
            if (!other.ShowThickness.Equals(ShowThickness)) return 1;
            if (!other.ShowPenColor.Equals(ShowPenColor)) return 1;
            if (!other.ShowInterpolated.Equals(ShowInterpolated)) return 1;
            if (!other.ShowMin.Equals(ShowMin)) return 1;
            if (!other.ShowCursorValue.Equals(ShowCursorValue)) return 1;
            if (!other.ShowTagValue.Equals(ShowTagValue)) return 1;
            if (!other.ShowMax.Equals(ShowMax)) return 1;
            if (!other.ShowReset.Equals(ShowReset)) return 1;
            if (!other.ShowMarker.Equals(ShowMarker)) return 1;
            if (!other.ShowShowLegend.Equals(ShowShowLegend)) return 1;
            if (!other.ShowHide.Equals(ShowHide)) return 1;
            if (!other.ShowSPC.Equals(ShowSPC)) return 1;
            if (!other.ShowRemove.Equals(ShowRemove)) return 1;

            return 0;
        }

        /// <summary>
        /// Copies one flag's Value, chosen by name, from another settings instance into this one.
        /// For example, SetValue(other, "ShowMin") when other.ShowMin.Value is false sets
        /// this.ShowMin.Value to false and leaves the other twenty-nine flags as they were.
        /// </summary>
        public void SetValue(Object newValue, String propertyName)
        {
            // Any other type, including null, makes the call return without changing anything.
            var face = newValue as GTrendShownSettings;
            if (face == null)
                return;

            // Names are this class's property names, matched case-sensitively, and an unknown name
            // changes nothing. Each case writes Value into the flag object already held, so the
            // object reference, and every handler SetNotificationChanges attached to it, stays in
            // place.
            switch (propertyName)
            {
                case "ShowPlay":
                    ShowPlay.Value = face.ShowPlay.Value;
                    break;
                case "ShowPause":
                    ShowPause.Value = face.ShowPause.Value;
                    break;
                case "ShowAddPen":
                    ShowAddPen.Value = face.ShowAddPen.Value;
                    break;
                case "ShowSingleMultiScale":
                    ShowSingleMultiScale.Value = face.ShowSingleMultiScale.Value;
                    break;
                case "ShowAdjustScale":
                    ShowAdjustScale.Value = face.ShowAdjustScale.Value;
                    break;
                case "ShowFitToNow":
                    ShowFitToNow.Value = face.ShowFitToNow.Value;
                    break;
                case "ShowPensDatagrid":
                    ShowPensDatagrid.Value = face.ShowPensDatagrid.Value;
                    break;
                case "ShowTooltipButton":
                    ShowTooltipButton.Value = face.ShowTooltipButton.Value;
                    break;
                case "ShowLockYAxis":
                    ShowLockYAxis.Value = face.ShowLockYAxis.Value;
                    break;
                case "ShowZoomPositive":
                    ShowZoomPositive.Value = face.ShowZoomPositive.Value;
                    break;
                case "ShowZoomNegative":
                    ShowZoomNegative.Value = face.ShowZoomNegative.Value;
                    break;
                case "ShowExportToCsv":
                    ShowExportToCsv.Value = face.ShowExportToCsv.Value;
                    break;
                case "ShowCursorColor":
                    ShowCursorColor.Value = face.ShowCursorColor.Value;
                    break;
                case "ShowTag":
                    ShowTag.Value = face.ShowTag.Value;
                    break;
                case "ShowDescription":
                    ShowDescription.Value = face.ShowDescription.Value;
                    break;
                case "ShowSample":
                    ShowSample.Value = face.ShowSample.Value;
                    break;
                case "ShowLineStyle":
                    ShowLineStyle.Value = face.ShowLineStyle.Value;
                    break;
                case "ShowThickness":
                    ShowThickness.Value = face.ShowThickness.Value;
                    break;
                case "ShowPenColor":
                    ShowPenColor.Value = face.ShowPenColor.Value;
                    break;
                case "ShowInterpolated":
                    ShowInterpolated.Value = face.ShowInterpolated.Value;
                    break;
                case "ShowMin":
                    ShowMin.Value = face.ShowMin.Value;
                    break;
                case "ShowCursorValue":
                    ShowCursorValue.Value = face.ShowCursorValue.Value;
                    break;
                case "ShowTagValue":
                    ShowTagValue.Value = face.ShowTagValue.Value;
                    break;
                case "ShowMax":
                    ShowMax.Value = face.ShowMax.Value;
                    break;
                case "ShowReset":
                    ShowReset.Value = face.ShowReset.Value;
                    break;
                case "ShowMarker":
                    ShowMarker.Value = face.ShowMarker.Value;
                    break;
                case "ShowShowLegend":
                    ShowShowLegend.Value = face.ShowShowLegend.Value;
                    break;
                case "ShowHide":
                    ShowHide.Value = face.ShowHide.Value;
                    break;
                case "ShowSPC":
                    ShowSPC.Value = face.ShowSPC.Value;
                    break;
                case "ShowRemove":
                    ShowRemove.Value = face.ShowRemove.Value;
                    break;
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
        #endregion ICloneable

        #endregion ICloneable, IComparable

        #region InUndoRedo

        /// <summary>
        /// Stores the value exactly as given, and setting it raises no change event.
        /// </summary>
        public bool InUndoRedo
        {
            get { return _inUndoRedo; }
            set { _inUndoRedo = value; }
        }
        #endregion

        #region IValidable

        /// <summary>
        /// Always false, consistent with Validate below, which never reports a problem for these
        /// flags.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true and leaves errors untouched for any arguments. It is virtual, so a subclass
        /// can add checks.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }
        #endregion


        /// <summary>
        /// Raises only PropertyChanged, under the name "TooltipName", for listeners of that name;
        /// no state in this object changes.
        /// </summary>
        public void UpdateTooltip()
        {
            RaisePropertyChanged("TooltipName");
        }

        /// <summary>
        /// The setter raises PropertyChanged only when the value actually changes; assigning the
        /// current value again does nothing.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return _isCommonPropertyEqual;
            }
            set
            {
                if (_isCommonPropertyEqual != value)
                {
                    _isCommonPropertyEqual = value;
                    RaisePropertyChanged("IsCommonPropertyEqual");
                }
            }
        }
        /// <summary>
        /// Serialize callback
        /// </summary>
        /// <param name="context">OnSerializing</param>
        [OnSerializing()]
        void OnProjectSerializing(StreamingContext context)
        {
        }
        /// <summary>
        /// Deserialize callback, Adapt variable for not compatible version
        /// </summary>
        /// <param name="context">OnDeserialized</param>
        [OnDeserialized()]
        void OnProjectDeserializing(StreamingContext context)
        {
            // Despite the method name, the OnDeserialized attribute runs this after all members
            // have been read. Deserialization does not run the constructor, so any flag whose key
            // is absent from the stream is still null at this point, and each gets the
            // constructor's true default. For example, a stream saved without a ShowExportToCsv
            // entry loads with that flag on. These assignments go through the setters and raise
            // nothing, and forwarding handlers are attached only when SetNotificationChanges is
            // called after this.
            if (ShowPlay == null) ShowPlay = new GPropBool() { Value = true };
            if (ShowPause == null) ShowPause = new GPropBool() { Value = true };
            if (ShowAddPen == null) ShowAddPen = new GPropBool() { Value = true };
            if (ShowSingleMultiScale == null) ShowSingleMultiScale = new GPropBool() { Value = true };
            if (ShowAdjustScale == null) ShowAdjustScale = new GPropBool() { Value = true };
            if (ShowFitToNow == null) ShowFitToNow = new GPropBool() { Value = true };
            if (ShowPensDatagrid == null) ShowPensDatagrid = new GPropBool() { Value = true };
            if (ShowTooltipButton == null) ShowTooltipButton = new GPropBool() { Value = true };
            if (ShowLockYAxis == null) ShowLockYAxis = new GPropBool() { Value = true };
            if (ShowZoomPositive == null) ShowZoomPositive = new GPropBool() { Value = true };
            if (ShowZoomNegative == null) ShowZoomNegative = new GPropBool() { Value = true };
            if (ShowCursorColor == null) ShowCursorColor = new GPropBool() { Value = true };
            if (ShowTag == null) ShowTag = new GPropBool() { Value = true };
            if (ShowDescription == null) ShowDescription = new GPropBool() { Value = true };
            if (ShowSample == null) ShowSample = new GPropBool() { Value = true };
            if (ShowLineStyle == null) ShowLineStyle = new GPropBool() { Value = true };
            if (ShowThickness == null) ShowThickness = new GPropBool() { Value = true };
            if (ShowPenColor == null) ShowPenColor = new GPropBool() { Value = true };
            if (ShowInterpolated == null) ShowInterpolated = new GPropBool() { Value = true };
            if (ShowMin == null) ShowMin = new GPropBool() { Value = true };
            if (ShowCursorValue == null) ShowCursorValue = new GPropBool() { Value = true };
            if (ShowTagValue == null) ShowTagValue = new GPropBool() { Value = true };
            if (ShowMax == null) ShowMax = new GPropBool() { Value = true };
            if (ShowReset == null) ShowReset = new GPropBool() { Value = true };
            if (ShowMarker == null) ShowMarker = new GPropBool() { Value = true };
            if (ShowShowLegend == null) ShowShowLegend = new GPropBool() { Value = true };
            if (ShowHide == null) ShowHide = new GPropBool() { Value = true };
            if (ShowSPC == null) ShowSPC = new GPropBool() { Value = true };
            if (ShowRemove == null) ShowRemove = new GPropBool() { Value = true };
            if (ShowExportToCsv == null) ShowExportToCsv = new GPropBool() { Value = true };
        }
        
    }
}
