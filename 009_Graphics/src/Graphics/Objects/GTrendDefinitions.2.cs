using Graphics.Objects.Trend;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using WPFHelpers.Collections;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class GTrendDefinitions : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Unset reads as 3; the value is stored only once assigned, so an explicit 3 and an unset
        /// position are kept apart.
        /// </summary>
        public int LegendPosition
        {
            get
            {
                if (!legendPosition.HasValue)
                {
                    return 3;
                }

                return legendPosition.Value;
            }
            set
            {
                int newValue = value;
                int? _temp = legendPosition;
                // The HasValue test makes the first assignment count as a change even when it
                // equals the default of GetValueOrDefault. For example, assigning 0 while unset
                // still stores 0 and raises notices.
                if (_temp.GetValueOrDefault() != newValue || !_temp.HasValue)
                {
                    // During undo/redo the changing notice is skipped so replaying a value does
                    // not record a new undo step. The changed notice is still raised so bindings
                    // refresh.
                    if (!InUndoRedo)
                        SetChanging("LegendPosition");
                    legendPosition = newValue;
                    SetChanged("LegendPosition");
                }
            }
        }

        public bool ShowCursorValueInLegend
        {
            get
            {
                return cursorValueInLegend;
            }
            set
            {
                bool v = value;
                if (cursorValueInLegend != v)
                {
                    if (!InUndoRedo)
                        SetChanging("ShowCursorValueInLegend");

                    cursorValueInLegend = v;
                    SetChanged("ShowCursorValueInLegend");
                }
            }
        }


        public bool ShowTagValueInLegend
        {
            get
            {
                return _ShowTagValueInLegend;
            }
            set
            {
                bool v = value;
                if (_ShowTagValueInLegend != v)
                {
                    if (!InUndoRedo)
                        SetChanging("ShowTagValueInLegend");

                    _ShowTagValueInLegend = v;
                    SetChanged("ShowTagValueInLegend");
                }
            }
        }


        public int ZoomMouseWheelType
        {
            get
            {
                // Unset reads as 0.
                if (!zoomMouseWheelType.HasValue)
                {
                    return 0;
                }

                return zoomMouseWheelType.Value;
            }
            set
            {
                int newValue = value;
                int? _temp = zoomMouseWheelType;
                // Same rule as LegendPosition: the first assignment of 0 while unset still counts
                // as a change.
                if (_temp.GetValueOrDefault() != newValue || !_temp.HasValue)
                {
                    if (!InUndoRedo)
                        SetChanging("ZoomMouseWheelType");
                    zoomMouseWheelType = newValue;
                    SetChanged("ZoomMouseWheelType");
                }
            }
        }

#if false // repeat of GTrendDefinitions.8.cs
        public double SpcThickness
        {
            get
            {
                return spcThickness;
            }
            set
            {
                if (spcThickness != value)
                {
                    if (!InUndoRedo)
                        SetChanging("SpcThickness");

                    spcThickness = value;
                    SetChanged("SpcThickness");
                }
            }
        }
        public int SpcIndexLineStyle
        {
            get
            {
                return nSpcIndexLineStyle;
            }
            set
            {
                if (nSpcIndexLineStyle != value)
                {
                    if (!InUndoRedo)
                        SetChanging("SpcIndexLineStyle");

                    nSpcIndexLineStyle = value;
                    SetChanged("SpcIndexLineStyle");
                }
            }
        }

        public List<string> LineStyleSource
        {
            get
            {
                // Built on first read, and again after null is assigned, with five line-pattern
                // labels.
                if (extraPenNames == null)
                {
                    extraPenNames = new List<string>()
                    {
                        "___",
                        "- -",
                        "_.",
                        "_..",
                        "..."
                    };
                }
                return extraPenNames;
            }
            // Raises only a changed notice, so no undo step is recorded for replacing the list.
            set
            {
                extraPenNames = value;
                SetChanged("LineStyleSource");
            }
        }

        public TimeSpan InitialDuration
        {
            get
            {
                return initialDuration;
            }
            set
            {
                if (initialDuration != value)
                {
                    if (!InUndoRedo)
                        SetChanging("InitialDuration");

                    initialDuration = value;
                    SetChanged("InitialDuration");
                }
            }
        }
        public string TagInitialDate
        {
            get
            {
                return strTagInitialDate;
            }
            set
            {
                if (strTagInitialDate != value)
                {
                    if (!InUndoRedo)
                        SetChanging("TagInitialDate");

                    // Only values beginning with "@" are checked as tag references; other text,
                    // and null, is stored as given.
                    if (value != null && value.StartsWith("@"))
                        ValidationHelper.ValidateTag(value);

                    strTagInitialDate = value;
                    SetChanged("TagInitialDate");
                }
            }
        }

        public string TagEndDate
        {
            get
            {
                return tagEndDate;
            }
            set
            {
                if (tagEndDate != value)
                {
                    if (!InUndoRedo)
                        SetChanging("TagEndDate");

                    // Same rule as TagInitialDate.
                    if (value != null && value.StartsWith("@"))
                        ValidationHelper.ValidateTag(value);

                    tagEndDate = value;
                    SetChanged("TagEndDate");
                }
            }
        }


        public Pena SelectedItem
        {
            get
            {
                return selectedPen;
            }
            set
            {
                // Equality goes through Pena.CompareTo rather than reference identity. While
                // nothing is selected, any assignment raises notices, including null.
                if (selectedPen == null || selectedPen.CompareTo(value) != 0)
                {
                    // Selection is not undoable: no changing notice is raised.
                    selectedPen = value;
                    SetChanged("SelectedItem");
                    // GroupBoxVisibility is derived from SelectedItem, so it must be re-announced
                    // with it.
                    SetChanged("GroupBoxVisibility");
                }
            }
        }

        public bool AllowColumnConfig
        {
            get
            {
                // Column configuration is offered only while there is at least one initial pen.
                if (InitialPens.Count != 0)
                {
                    return true;
                }

                return false;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    SetChanged("SelectedIndex");
                }
            }
        }

        public System.Windows.Visibility GroupBoxVisibility
        {
            get
            {
                if (SelectedItem != null)
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }

        public PHIObservableCollectionWpf<Pena> InitialPens
        {
            get
            {
                return initialPens;
            }
            set
            {
                // Change detection is left to IsInitialPensEquals. Storing the collection and
                // announcing it are left to SetInitialPens.
                if (!IsInitialPensEquals(value))
                {
                    if (!InUndoRedo)
                        SetChanging("InitialPens");
                    SetInitialPens(value);
                }
            }
        }

        public List<string> AdditionalPens
        {
            get
            {
                return additionalPens;
            }
            set
            {
                // There is no equality check, so assigning the same list still raises both
                // notices.
                if (!InUndoRedo)
                    SetChanging("AdditionalPens");
                additionalPens = value;
                SetChanged("AdditionalPens");
            }
        }

        public bool LimitAdditionalPens
        {
            get
            {
                return limitAdditionalPens;
            }
            set
            {
                if (limitAdditionalPens != value)
                {
                    if (!InUndoRedo)
                        SetChanging("LimitAdditionalPens");

                    limitAdditionalPens = value;
                    SetChanged("LimitAdditionalPens");
                }
            }
        }
#endif

        public bool UseDownsampling
        {
            get
            {
                return useDownsampling;
            }
            set
            {
                if (useDownsampling != value)
                {
                    if (!InUndoRedo)
                        SetChanging("UseDownsampling");

                    useDownsampling = value;
                    SetChanged("UseDownsampling");
                }
            }
        }
    }
}
