using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Messages;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace MultiTagViewerScripts
{
    /// <summary>
    /// MultitagViewer scripting class
    /// </summary>
    internal class MultiTagViewerScript : ScriptAbstracGObject, IMultitagViewer
    {
        /// <summary>
        /// Held as object and cast at each use, so every member assumes it is the MultiTagViewer
        /// passed to the constructor.
        /// </summary>
        private object sourceComponent;

        /// <summary>
        /// Constructor
        /// </summary>
        public MultiTagViewerScript(MultiTagViewer multiTagViewer) : base(multiTagViewer) {
            this.sourceComponent = multiTagViewer;
        }

        /// <summary>
        /// The index of the grid row that is currently selected
        /// </summary>
        public int SelectedGridIndex { get {
            // Any failure to parse the expression, such as a non-numeric or empty value, yields -1
            // instead of throwing to the script.
            int result;
            try
            {
                result = Convert.ToInt32(((MultiTagViewer)sourceComponent).SelectedGridIndex.Expression);
            }
            catch (Exception)
            {
                result = -1;
            }
            return result;
        } set {
            // Once subscribed the live expression is written; before that the value is kept as the
            // on-open value to apply when the screen opens.
            if (((AbstractPropertyContainer)sourceComponent).IsSubscribed)
				((MultiTagViewer)sourceComponent).SelectedGridIndex.Expression = value.ToString();
			else
				((MultiTagViewer)sourceComponent).SelectedGridIndex.OnOpenValue = value.ToString();
        } }
        /// <summary>
        /// The index of the primary datasource element that is currently selected
        /// </summary>
        public int SelectedArrayIndex { 
            get {
                // Returns -1 unless the component is an AdornedControl wrapping a DataGrid whose
                // selected item is a MultiTagViewerRow, including when nothing is selected.
                if (((AbstractGObject)sourceComponent).Component is AdornedControl && ((AdornedControl)((AbstractGObject)sourceComponent).Component).Content is DataGrid && ((DataGrid)((AdornedControl)((AbstractGObject)sourceComponent).Component).Content).SelectedItem is MultiTagViewerRow)
                {
                    // Index is the row's position in the primary data source, not its grid
                    // position, so filtering can make the two differ.
                    return ((MultiTagViewerRow)((DataGrid)((AdornedControl)((AbstractGObject)sourceComponent).Component).Content).SelectedItem).Index;
                }
                return -1;
            } 
            set {
                // Writes made before subscription are silently dropped; unlike SelectedGridIndex
                // there is no on-open fallback.
                if (((AbstractPropertyContainer)sourceComponent).IsSubscribed)
                {
                    // Only indices within the grid's current item count change the selection; an
                    // out-of-range value such as -1 or Count leaves it as is.
                    if (value > -1 && value < ((DataGrid)((AdornedControl)((AbstractGObject)sourceComponent).Component).Content).Items.Count)
                    {
                        ((MultiTagViewer)sourceComponent).SelectedIndex.Expression = value.ToString();
                        ((MultiTagViewer)sourceComponent).UpdateSelectedIndex(value);
                    }
                    ((MultiTagViewer)sourceComponent).LastSelectedGridIndex = value;
                }
		    }
        }

        /// <summary>
        /// Changes the external source of the selected grayscale image, only for Url Image
        /// Mode -1: Don't change, 0: right, 1: left, 2:right-low, 3:left-low, 4: low)
        /// </summary>
        /// <param name="index">Index frame to change image</param>
        /// <param name="url">The image path</param>
        public void ChangeImageSource(int index, string url, string mode)
        {
            ((MultiTagViewer)sourceComponent).ChangeImageSource(index, url, mode);
        }

        /// <summary>
        /// Changes the external source of the selected grayscale or colored image
        /// Mode: 0: right, 1: left, 2:right-low, 3:left-low, 4: low)
        /// </summary>
        /// <param name="index">Index frame to change image</param>
        /// <param name="url">The image path</param>
        public void ChangeBackground(int index, string url, string mode)
        {
            ((MultiTagViewer)sourceComponent).ChangeBackground(index, url, mode);
        }

        /// <summary>
        /// Returns the complete number of lines from the data source (datatable)
        /// </summary>
        public int Count { get{
            return ((MultiTagViewer)sourceComponent).Count;
        } set {
            ((MultiTagViewer)sourceComponent).Count = value;
        } }

        /// <summary>
        /// Returns the number of lines configured in multitagviewer
        /// </summary>
        public int ConfigCount { get {
            return ((MultiTagViewer)sourceComponent).ConfigCount;
        } }

        /// <summary>
        /// Returns the StartIndex configured in multitagviewer
        /// </summary>
        public int ConfigStartIndex { get {
            return ((MultiTagViewer)sourceComponent).ConfigStartIndex;
        } }

        /// <summary>
        /// Exposes the viewer's configured use-count flag unchanged.
        /// </summary>
        public bool ConfigUseCount { get {
            return ((MultiTagViewer)sourceComponent).ConfigUseCount;
        } }

        /// <summary>
        /// Deprecated, only logs a warning.
        /// </summary>
        public void Remove()
        {
            // Kept so old scripts still run; the call has no effect beyond the warning.
            RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Runtime, StringTable.MTV_Script_Remove_Deprecated);
        }

        /// <summary>
        /// Deprecated, only logs a warning.
        /// </summary>
        public void Add(string property, object value)
        {
            RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Runtime, StringTable.MTV_Script_Add_Deprecated);
        }

        /// <summary>
        /// Deprecated, only logs a warning.
        /// </summary>
        public void Add(Dictionary<string, object> properties)
        {
            RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Runtime, StringTable.MTV_Script_Add_Deprecated);
        }

        /// <summary>
        /// Adds a filter with a specific value for a column to the system configuration.
        /// </summary>
        /// <param name="property">PropertyName of the column</param>
        /// <param name="value">String value, can be a number or a string value</param>
        public void Filter(string property, object value)
        {
            ((MultiTagViewer)sourceComponent).Filter(property, value);
        }

        /// <summary>
        /// Adds a filter with multiple parameters for a single column
        /// </summary>
        public void Filter(Dictionary<string, object> properties)
        {
            ((MultiTagViewer)sourceComponent).Filter(properties);
        }

        /// <summary>
        /// Force reevaluation of internal index of the multitagviewer.
        /// Typically used after an add or filter operation
        /// </summary>
        public void RefreshIndex()
        {
            ((MultiTagViewer)sourceComponent).RefreshIndex();
        }

        /// <summary>
        /// Hide specific column by index
        /// </summary>
        /// <param name="colIndex">Value of the column index to be hidden</param>
        public void HideColumn(int colIndex)
        {
            // Before subscription the requested visibility is stored for the open step instead of
            // touching the grid.
            if (((AbstractPropertyContainer)sourceComponent).IsSubscribed)
            {
                // Indices past the configured columns are ignored; a negative index is not checked
                // here and reaches the list indexer.
                if (colIndex >= ((MultiTagViewer)sourceComponent).Config.ColumnsFields.Count)
                    return;
                MultiTagViewerItem item = ((MultiTagViewer)sourceComponent).Config.ColumnsFields[colIndex];

                ((MultiTagViewer)sourceComponent).SetColumnVisibility(colIndex, false);
                // A column driven by a logical expression has that expression forced to "0",
                // otherwise its next evaluation could show it again.
                if (item.IsVisible.LogicalExpr != null)
                {
                    item.IsVisible.Expression = "0";
                }
                return;
            }
            // Remove then Add keeps one entry per column, so the last call before opening wins.
            if (((MultiTagViewer)sourceComponent).ColVisOnOpenValue == null)
                ((MultiTagViewer)sourceComponent).ColVisOnOpenValue = new Dictionary<int, bool>();
            if (((MultiTagViewer)sourceComponent).ColVisOnOpenValue.ContainsKey(colIndex))
                ((MultiTagViewer)sourceComponent).ColVisOnOpenValue.Remove(colIndex);
            ((MultiTagViewer)sourceComponent).ColVisOnOpenValue.Add(colIndex, value: false);
        }

        /// <summary>
        /// Show specific column by index
        /// </summary>
        /// <param name="colIndex">Value of the column index to be displayed</param>
        public void ShowColumn(int colIndex)
        {
            if (((AbstractPropertyContainer)sourceComponent).IsSubscribed)
            {
                // Same bounds rule as HideColumn: only the upper bound is checked.
                if (colIndex >= ((MultiTagViewer)sourceComponent).Config.ColumnsFields.Count)
                    return;
                MultiTagViewerItem item = ((MultiTagViewer)sourceComponent).Config.ColumnsFields[colIndex];

                ((MultiTagViewer)sourceComponent).SetColumnVisibility(colIndex, true);
                // Forces an expression-driven column to "1" so its own evaluation does not hide it
                // again.
                if (item.IsVisible.LogicalExpr != null)
                {
                    item.IsVisible.Expression = "1";
                }
                return;
            }
            // Stores the pending state; a later HideColumn for the same index replaces it.
            if (((MultiTagViewer)sourceComponent).ColVisOnOpenValue == null)
                ((MultiTagViewer)sourceComponent).ColVisOnOpenValue = new Dictionary<int, bool>();
            if (((MultiTagViewer)sourceComponent).ColVisOnOpenValue.ContainsKey(colIndex))
                ((MultiTagViewer)sourceComponent).ColVisOnOpenValue.Remove(colIndex);
            ((MultiTagViewer)sourceComponent).ColVisOnOpenValue.Add(colIndex, value: true);
        }

        /// <summary>
        /// Gets a bool value indicating if a specific column is visible
        /// </summary>
        /// <param name="colIndex">Value of the column index thats state will be queried</param>
        /// <returns>True if the column is visible, false otherwise</returns>
        public bool IsColumnVisible(int colIndex)
        {
            return ((MultiTagViewer)sourceComponent).IsColumnVisible(colIndex);
        }
    }
}
