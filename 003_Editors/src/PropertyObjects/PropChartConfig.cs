/*
 * Holds the editable configuration of a chart: chart type, series, categories, styling flags, a
 * historical-data date range and the bookkeeping for subscribed tags and events. Fields marked
 * DataMember are written under fixed names through DataContract serialization, and the rest live
 * only in memory. Categories are edited as one semicolon-separated string: the StrCategories
 * setter splits it into ChartValue entries, checks entries starting with "@" via
 * ValidationHelper.ValidateTag, logs any errors and then refreshes every series through
 * UpdateSerie. Most setters call SetChanging (skipped during undo/redo) before assigning and
 * SetChanged after it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

using WPFHelpers.Collections;

namespace Editors.PropertyObjects
{
    [DataContract(
      Name = "PropChartConfig",
      Namespace = "Editors.PropertyObjects")]
    public partial class PropChartConfig 
        : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IDataErrorInfo, IScreenTagProperty
    {
        /// <summary>
        /// The Name given in each DataMember is the serialized element name, so changing it stops
        /// previously saved data from mapping onto this field, while renaming the C# field itself
        /// does not.
        /// </summary>
        [DataMember(Name = "ChartType")]
        protected PropCombo _chartType;

        [DataMember(Name = "Series")]
        protected PHIObservableCollectionWpf<Serie> _series;

        [DataMember(Name = "ShowChartType")]
        protected Visibility m_vShowChartType;

        /// <summary>
        /// Public string constants naming column roles; any caller matching on these exact texts is
        /// affected if they change.
        /// </summary>
        public const string COLUMN_CATEGORY_DYNAMIC_TYPE = "Category_Dynamic";
        public const string COLUMN_CATEGORY_TYPE = "Category";
        public const string COLUMN_VALUES_TYPE = "Values";
        public const string COLUMN_LEGEND_TYPE = "Legend";
        public const string COLUMN_VECTOR_INDEX_VALUES = "Vector_Index_Values";
        public const string COLUMN_VECTOR_INDEX_CATEGORY = "Vector_Index_Category";
        public const string COLUMN_VECTOR_INDEX_LEGEND = "Vector_Index_Legend";

        [DataMember(Name = "Categories")]
        protected PHIObservableCollectionWpf<ChartValue> _categories;

        /// <summary>
        /// Starts at -1 and carries no DataMember, so it is not serialized.
        /// </summary>
        private int mSubTypeIndex = -1;
        /// <summary>
        /// Cache for the joined category text; the getter rebuilds it on every read and the setter
        /// compares incoming text against it.
        /// </summary>
        private string strCategories;

        [DataMember(Name = "ShowLine")]
        protected PropBool m_bShowLine = new PropBool() { Value = false };

        [DataMember(Name = "HistoricalData")]
        protected PropBool m_bHistoricalData = new PropBool() { Value = false };

        [DataMember(Name = "Error")]
        protected string error = string.Empty;

        /// <summary>
        /// Defaults to -1 until a value is set.
        /// </summary>
        [DataMember(Name = "InitialPointsCount")]
        protected PropEditInt m_iInitialPointsCount = new PropEditInt() { Value = -1 };

        // editors
        [DataMember(Name = "BackgroundColorEditors")]
        private PropBrush backgroundColor = new PropBrush { SelectedBrush = Brushes.Transparent };

        [DataMember(Name = "PlotAreaColorEditors")]
        private PropBrush plotAreaColor = new PropBrush { SelectedBrush = Brushes.Transparent };

        [DataMember(Name = "TitleColorEditors")]
        private PropBrush titleColor = new PropBrush { SelectedBrush = Brushes.Black };

        [DataMember(Name = "LegendColorEditors")]
        private PropBrush legendColor = new PropBrush { SelectedBrush = Brushes.Black };

        [DataMember(Name = "ShowGridBorderEditors")]
        protected PropBool m_bShowGridBorder = new PropBool() { Value = false };

        [DataMember(Name = "ShowVerticalLines")]
        protected PropBool m_bShowVerticalLines = new PropBool() { Value = false };

        [DataMember(Name = "ShowHorizontalLines")]
        protected PropBool m_bShowHorizontalLines = new PropBool() { Value = true };

        [DataMember(Name = "AxisColorEditors")]
        private PropBrush axisColor = new PropBrush { SelectedBrush = Brushes.Black };

        [DataMember(Name = "ShowMarkers")]
        private PropBool showMarkers = new PropBool() { Value = true };

        // HD
        [DataMember(Name = "HistoricalDataDates")]
        private PropEditDateTime _historicalDataDates = new PropEditDateTime { StartDate = DateTime.Now.AddHours(-1), EndDate = DateTime.Now, IndexCBStart = 0, IndexCBEnd = 0, TagNameStartDate = string.Empty, TagNameEndDate = string.Empty };

        /// <summary>
        /// The fields from here down carry no DataMember and are not serialized.
        /// </summary>
        private List<object> _selectedItems = new List<object>();
        private Serie editSerie = null;
        private bool isGood = true;
        protected Dictionary<string, ITagProperty> m_dTagsToSubscribe = new Dictionary<string, ITagProperty>();
        protected Dictionary<string, ITagProperty> m_dSubscribedTags = new Dictionary<string, ITagProperty>();
        protected Dictionary<string, IEvent> m_dSubscribedEvents = new Dictionary<string, IEvent>();

        /// <summary>
        /// Nested map keyed by a string, then two integer keys, down to lists of strings.
        /// </summary>
        private Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>> subscribedChartValues = new Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>>();
        private List<ChartVectorIndexItem> vectorIndexValue = new List<ChartVectorIndexItem>();
        private List<string> tagNamesToSubscribe = new List<string>();

        private bool initialized = false;
        private Dictionary<string, Dictionary<string, ITagProperty>> subscribedTagGroups = new Dictionary<string, Dictionary<string, ITagProperty>>();

        public virtual string EditorName => StringTable.DisplayName_ReportDocument;

        /// <summary>
        /// The category collection is seeded with one ChartValue built from an empty string, so a
        /// new instance never starts with zero categories.
        /// </summary>
        public PropChartConfig()
            : base()
        {
            _chartType = new PropCombo();
            _series = new PHIObservableCollectionWpf<Serie>();
            m_vShowChartType = Visibility.Collapsed;
            _categories = new PHIObservableCollectionWpf<ChartValue>();

            _categories.Add(new ChartValue(""));
        }

        /// <summary>
        /// Returns the live dictionary itself, so callers that modify it change this object's
        /// state.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>> SubscribedChartValues => subscribedChartValues;

        public Dictionary<string, ITagProperty> SubscribedTags => m_dSubscribedTags;

        public Dictionary<string, IEvent> SubscribedEvents => m_dSubscribedEvents;

        public string StrCategories
        {
            get
            {
                // Rebuilt from scratch on each read: headers "A" and "B" give "A;B;", and the last
                // character is cut to give "A;B"; an empty collection yields "".
                strCategories = "";

                // Categories
                foreach (var category in _categories)
                {
                    strCategories += category.Header + ";";
                }
                strCategories = !string.IsNullOrEmpty(strCategories) ? strCategories.Substring(0, strCategories.Length - 1) : "";
                return strCategories;
            }
            set
            {
                // Only the incoming value is trimmed before the comparison; a null value throws at
                // Trim. Equal text returns without notifications.
                if (value.Trim().CompareTo(strCategories) != 0)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("Categories");
                    }

                    // The old categories and error text are discarded before rebuilding, so the
                    // result reflects only the new string.
                    _categories.Clear();
                    Error = "";

                    StringBuilder sb = new StringBuilder();

                    // Split keeps empty pieces: "A;;B" gives three entries, and the empty middle
                    // one still becomes a ChartValue.
                    string[] categoriesArray = value.Trim().Split(';');

                    for (int i = 0; i < categoriesArray.Length; i++)
                    {
                        string tempCateg = categoriesArray[i];
                        // Only entries beginning with "@" after trimming are treated as tag
                        // references and validated; plain text categories are never checked.
                        if (!string.IsNullOrEmpty(tempCateg) && tempCateg.Trim().StartsWith("@"))
                        {
                            string strToCheck;
                            if (ValidationHelper.ValidateTag(tempCateg.Trim()))
                            {
                                strToCheck = "";
                            }
                            else
                            {
                                strToCheck = string.Format(StringTable.Graphics_Chart_InvalidTagInCategory, tempCateg.Trim());
                            }

                            if (!string.IsNullOrEmpty(strToCheck))
                            {
                                // Each invalid tag adds one message line, so several bad tags
                                // produce a multi-line Error.
                                sb.AppendLine(strToCheck);
                            }
                        }

                        _categories.Add(new ChartValue(tempCateg.Trim()));
                    }

                    Error = sb.ToString();

                    // AppendLine leaves a trailing line break; this loop strips every trailing \r
                    // and \n so Error ends with the last message text.
                    while (Error.EndsWith("\n") || Error.EndsWith("\r"))
                    {
                        Error = Error.Substring(0, Error.Length - 1);
                    }

                    if (!string.IsNullOrEmpty(Error))
                        Logger.Log(LogLevel.MessageSeverity.ERROR, Error);

                    // The cache stores the untrimmed value as given.
                    strCategories = value;

                    // Runs only after the category list is complete, so each series is updated
                    // against the new categories.
                    foreach (Serie serie in Series)
                    {
                        UpdateSerie(serie);
                    }

                    // Two notifications are raised, one for the collection name and one for the
                    // string property bound to it.
                    SetChanged("Categories");
                    SetChanged("StrCategories");
                }
                else return;
            }
        }

        /// <summary>
        /// Base implementation returns null; subclasses may override.
        /// </summary>
        public virtual Dictionary<string, string> item_getScreenTag()
        {
            return null;
        }

        /// <summary>
        /// Base implementation always returns -1, independent of mSubTypeIndex.
        /// </summary>
        public virtual int getSubTypeIndex()
        {
            return -1;
        }

        public PropCombo ChartType
        {
            get
            {
                return _chartType;
            }
            // Assigns directly, with no SetChanging or SetChanged call, unlike the other setters
            // here.
            set
            {
                _chartType = value;
            }
        }

        public PHIObservableCollectionWpf<Serie> Series
        {
            get
            {
                return _series;
            }

            set
            {
                // IsSeriesEquals decides whether this counts as a change; an equal collection
                // leaves the field and notifications untouched.
                if (!IsSeriesEquals(value))
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("Series");
                    }

                    _series = value;
                    SetChanged("Series");
                }
                else
                {
                    return;
                }
            }
        }

        public PropEditInt InitialPointsCount
        {
            get
            {
                return m_iInitialPointsCount;
            }
            set
            {
                // Equality is by reference: a different PropEditInt holding the same Value still
                // counts as a change.
                if (!ReferenceEquals(m_iInitialPointsCount, value))
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("InitialPointsCount");
                    }
                    m_iInitialPointsCount = value;
                    SetChanged("InitialPointsCount");
                }
                else return;
            }
        }

        #region Editors
        // Editors
        public PropBool ShowGridBorder
        {
            get
            {
                return m_bShowGridBorder;
            }
            set
            {
                // No equality check here, so assigning the same object still raises SetChanged.
                if (!m_bInUndoRedo)
                {
                    SetChanging("ShowGridBorder");
                }
                m_bShowGridBorder = value;
                SetChanged("ShowGridBorder");
            }
        }

        public PropBool ShowVerticalLines
        {
            get
            {
                return m_bShowVerticalLines;
            }
            // Same pattern as ShowGridBorder: SetChanging only outside undo/redo, SetChanged on
            // every assignment.
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("ShowVerticalLines");
                }
                m_bShowVerticalLines = value;
                SetChanged("ShowVerticalLines");
            }
        }
        #endregion
    }
}
