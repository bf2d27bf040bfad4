using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Helpers;
using WPFHelpers.Collections;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// A set of configuration values for the chart graph
    /// </summary>
    public partial class PropChartConfig : AbstractPropertyContainer, IScreenTagProperty
    {
        // Categories collection changing event handler
        private void CategoriesChanging(object sender, PropertyChangingEventArgs e)
        {
            // Tag picker toggles are ignored so that showing or hiding the picker does not mark
            // the categories as changed.
            if (e.PropertyName != "ShowTagPicker")
            {
                SetChanging("Categories");
            }
        }

        // Piechart collection changing event handler
        private void PieConfigChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName != "ShowTagPicker")
            {
                SetChanging("PieConfig");
            }
        }

        // Piechart collection changed event handler
        private void PieConfigChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ShowTagPicker")
            {
                SetChanged("PieConfig");
            }
        }

        /// <summary>
        /// Calls the setchanged function which will update the pie color
        /// </summary>
        public void UpdateColorVisibility()
        {
            SetChanged("PieVisibility");
        }

        /// <summary>
        /// Calls the setchanged function which will update the show line visibility
        /// </summary>
        public void UpdateShowLineVisibility()
        {
            SetChanged("ShowLineVisibility");
            // ScatterVisibility is raised here too because it depends on the same selected index
            // as the line settings.
            SetChanged("ScatterVisibility");
        }


        /// <summary>
        /// Get the visibility of the PieCollection
        /// </summary>
        public Visibility PieVisibility
        {
            // Index 1 of the chart type list is the only one that shows the pie collection.
            get { return _chartType.SelectedIndex == 1 ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Get the visibility of the scatter settings
        /// </summary>
        public virtual Visibility ScatterVisibility
        {
            // Scatter options are shared by chart types at index 2 and 5; every other index
            // collapses them.
            get { return _chartType.SelectedIndex == 2 ? Visibility.Visible : _chartType.SelectedIndex == 5 ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Get the visibility of the settings that are neither pie nor chart type related
        /// </summary>
        public Visibility NotPieGraphicsVisibility
        {
            // Shown only when neither the chart type selector nor the pie options are visible, so
            // these settings never appear alongside the pie collection.
            get { return ShowChartType == Visibility.Collapsed && PieVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Get the visibility of the linegraph
        /// </summary>
        public Visibility ShowLineVisibility
        {
            // Line options need both conditions: the chart type selector is not visible and index
            // 4 is selected.
            get { return ShowChartType != Visibility.Visible && _chartType.SelectedIndex == 4 ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// sets whether the chart type shows
        /// </summary>
        public Visibility ShowChartType
        {
            get => m_vShowChartType;
            set
            {
                // Raising only on a real change avoids redundant notifications when the same
                // visibility is set again.
                if (m_vShowChartType != value)
                {
                    m_vShowChartType = value;
                    SetChanged("ShowChartType");
                }
            }
        }
    }
}
