/*
 * Holds the editable settings of a chart configuration as properties that report edits through the
 * SetChanging and SetChanged hooks of the base container. Most setters call SetChanging only when
 * no undo or redo is in progress, store the value, and then call SetChanged. SeriesIndex and
 * SelectedSerie are linked: an index of -1 clears the selected series, and selecting a series
 * refreshes the series and color visibility state. CategoriesCount adds up, for each category
 * header, the count that GetChartValueCount gets by resolving the header through the tag system.
 */
using ConfigSuite;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using WPFHelpers.Collections;
using TagManager = Kernel.Tag.TagManager;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig
    : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IDataErrorInfo, IScreenTagProperty
    {

		public PropBool ShowHorizontalLines
        {
            get
            {
                return m_bShowHorizontalLines;
            }
            set
            {
                // SetChanging is skipped while m_bInUndoRedo is set, but SetChanged still runs, so
                // listeners see the new value even when the change is being replayed. The setters
                // below follow the same order.
                if (!m_bInUndoRedo)
                {
                    SetChanging("ShowHorizontalLines");
                }
                m_bShowHorizontalLines = value;
                SetChanged("ShowHorizontalLines");
            }
        }

        public PropBool ShowMarkers
        {
            get
            {
                return showMarkers;
            }
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("ShowMarkers");
                }
                showMarkers = value;
                SetChanged("ShowMarkers");
            }
        }

        public PropEditDateTime HistoricalDataDates
        {
            get
            {
                return _historicalDataDates;
            }
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("HistoricalDataDates");
                }
                _historicalDataDates = value;
                SetChanged("HistoricalDataDates");                
            }
        }

        public PropBrush AxisColor
        {
            get
            {
                return axisColor;
            }
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("AxisColor");
                }
                axisColor = value;
                SetChanged("AxisColor");
            }
        }

        /// <summary>
        /// The background color.
        /// </summary>
        public PropBrush BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("BackgroundColor");
                }
                backgroundColor = value;
                SetChanged("BackgroundColor");
            }
        }

        /// <summary>
        /// The plot area color.
        /// </summary>
        public PropBrush PlotAreaColor
        {
            get
            {
                return plotAreaColor;
            }
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("PlotAreaColor");
                }
                plotAreaColor = value;
                SetChanged("PlotAreaColor");
            }
        }

        /// <summary>
        /// The title color.
        /// </summary>
        public PropBrush TitleColor
        {
            get
            {
                return titleColor;
            }
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("TitleColor");
                }
                titleColor = value;
                SetChanged("TitleColor");
            }
        }
		
		/// <summary>
		/// The legend color.
		/// </summary>
        public PropBrush LegendColor
        {
            get
            {
                return legendColor;
            }
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("LegendColor");
                }
                legendColor = value;
                SetChanged("LegendColor");
            }
        }


        public int SeriesIndex
        {
            get
            {
                return _seriesIndex;
            }
            set
            {
                // The index and its own notification change only when the value differs, so
                // setting 2 when it is already 2 raises nothing for SeriesIndex.
                if (_seriesIndex != value)
                {
                    _seriesIndex = value;

                    // -1 means no series is chosen, so the selection is cleared through the
                    // SelectedSerie setter, which raises its own notifications.
                    if (_seriesIndex == -1)
                        SelectedSerie = null;

                    SetChanged("SeriesIndex");
                }

                // This is outside the equality check, so ConfigIsEnabled is raised on every
                // assignment, including one that repeats the current index.
                SetChanged("ConfigIsEnabled");
            }
        }

        
        public List<object> ToLog 
        { 
            get 
            { 
                return _toLog; 
            } 
            
            // The setter is internal, so only code in this assembly can replace the list; others
            // can still change its contents through the getter.
            internal set 
            { 
                _toLog = value; 
            } 
        }

        public Serie SelectedSerie
        {
            get
            {
                return editSerie;
            }
            set
            {
                // Assigning the same instance returns early, so no notifications fire and
                // UpdateColorVisibility is not called.
                if (editSerie == value)
                    return;
                editSerie = value;

                SetChanged("SelectedSerie");
                SetChanged("SerieVisibility");

                UpdateColorVisibility();
            }
        }


        #region Properties accessors/modifiers

        /// <summary>
        /// The categories.
        /// </summary>
        public PHIObservableCollectionWpf<ChartValue> Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                // The collection is replaced only when IsCategoriesEquals reports a difference; an
                // equal collection leaves the old instance and raises nothing.
                if (!this.IsCategoriesEquals(value))
                {
                    if (!InUndoRedo)
                        SetChanging("Categories");

                    _categories = value;

                    SetChanged("Categories");
                }
            }
        }

        public PropBool ShowLine
        {
            get
            {
                return m_bShowLine;
            }
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("ShowLine");
                }
                
                m_bShowLine = value;

                SetChanged("ShowLine");
            }
        }

        public PropBool HistoricalData
        {
            get
            {
                return m_bHistoricalData;
            }
            set
            {
                if (!m_bInUndoRedo)
                {
                    SetChanging("m_bHistoricalData");
                }
                m_bHistoricalData = value;
                SetChanged("HistoricalData");
            }
        }
        #endregion

        
        /// <summary>
        /// Gets or sets a value indicating whether can changing.
        /// </summary>
        public bool CanChanging
        {
            get
            {
                return this.isGood;
            }

            set
            {
                this.isGood = value;
            }
        }

        public int CategoriesCount
        {
            get
            {
                int iSum = 0;
                foreach (ChartValue cv in Categories)
                {
                    iSum += GetChartValueCount(cv.Header);
                }
                return iSum;
            }
        }


        /// <summary>
        /// Returns 1 for a quoted literal, otherwise the number of tags found under the first entry
        /// the vector enumerator yields for the name, or 0 when that entry is missing, has an
        /// error, or has no tag. It is virtual, so derived classes can count differently.
        /// </summary>
        public virtual int GetChartValueCount(string name)
        {
            int iMultiples = 0;
            VectorGeneralTagEnumerator name_enum;

            // A name wrapped in double quotes is treated as one literal value and is not looked up
            // as a tag.
            if (name.StartsWith("\"") && name.EndsWith("\""))
            {
                iMultiples++;
                return iMultiples;
            }

            // The enumerator gets names with a leading "@": "Temp" becomes "@Temp", and "@Temp" is
            // kept as is so the prefix is not doubled.
            string vector_name = "@" + name;

            if (name.StartsWith("@"))
            {
                vector_name = name;
            }
            name_enum = new VectorGeneralTagEnumerator(vector_name, null);

            // Only the first entry is examined; later entries of the enumeration do not add to the
            // count.
            if (name_enum.MoveNext())
            {
                var ec = name_enum.Current.ErrorCode;
                if (ec.Key == EnumTagStringErrors.NoError)
                {
                    // FindTag can return null, in which case the count stays 0.
                    ITypeString v = name_enum.FindTag(name_enum.Current);
                    if (v != null)
                    {
                        List<ITag> vectors = new List<ITag>();
                        // GetAllITags fills the list from the found tag, and the list's size is
                        // the count.
                        TagManager.GetAllITags(v, vectors);
                        iMultiples += vectors.Count;
                    }
                }
            }
            // The enumerator is disposed on every path that reaches the end of the lookup, whether
            // or not a tag was found.
            name_enum.Dispose();
            return iMultiples;
        }

	}
}
