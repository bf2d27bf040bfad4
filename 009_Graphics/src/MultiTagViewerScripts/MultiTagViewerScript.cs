/*
 * Script-facing wrapper around a MultiTagViewer that scripts call to read and change selection,
 * column visibility, counts and filters. Most members forward straight to the viewer. Selection
 * and column visibility branch on IsSubscribed: when it is true they change live expressions and
 * the grid; when false they store values in OnOpenValue or ColVisOnOpenValue instead. Remove and
 * both Add overloads change nothing and only log a warning.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Kernel;
using Kernel.Messages;
using Kernel.Helpers;

using Editors;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;

namespace MultiTagViewerScripts
{
    class MultiTagViewerScript : ScriptAbstracGObject, IMultitagViewer
    {
        /// <summary>
        /// The constructor stores the MultiTagViewer here as object, so every member casts it back
        /// to MultiTagViewer, AbstractPropertyContainer or AbstractGObject as needed.
        /// </summary>
        object curser;

        public MultiTagViewerScript(MultiTagViewer obj) : base(obj)
        {
            curser = obj;
        }

        public int SelectedGridIndex
        {
            get
            { 
                int value = new int();
                // Any exception from parsing the expression, such as non-numeric text or a value
                // outside the Int32 range, makes the getter return -1.
                try { value = Convert.ToInt32(((MultiTagViewer)curser).SelectedGridIndex.Expression);  }
                catch (Exception e) { value = -1; }
                return value;
            }
            set
            {
                // Setting 3 writes the text "3" either to the live expression or, before
                // subscription, to OnOpenValue.
                if(((AbstractPropertyContainer)curser).IsSubscribed)
                    ((MultiTagViewer)curser).SelectedGridIndex.Expression = value.ToString();
                else
                    ((MultiTagViewer)curser).SelectedGridIndex.OnOpenValue = value.ToString();
            }
        }

        public int SelectedArrayIndex
        {
            get
            {
                // Walks Component to AdornedControl, then DataGrid, then the selected
                // MultiTagViewerRow, returning -1 as soon as a link is missing or of another type;
                // the result is the row's own Index, not its position in the grid.
                if ((((AbstractGObject)curser).Component as AdornedControl) == null)
                    return -1;
                if ((((AdornedControl)((AbstractGObject)curser).Component).Content as DataGrid) != null)
                {
                    if ((((DataGrid)((AdornedControl)((AbstractGObject)curser).Component).Content).SelectedItem as MultiTagViewerRow) == null)
                        return -1;
                    return ((MultiTagViewerRow)((DataGrid)((AdornedControl)((AbstractGObject)curser).Component).Content).SelectedItem).Index;
                }
                return -1;
            }
            set
            {
                // The setter does nothing at all while the viewer is not subscribed.
                if (!((AbstractPropertyContainer)curser).IsSubscribed)
                    return;

                // Unlike the getter, this uses direct casts, so the component must be an
                // AdornedControl holding a DataGrid. With 5 items, 0 to 4 update the expression
                // and call UpdateSelectedIndex, while 5 or -1 skip both; LastSelectedGridIndex is
                // set in every case.
                if (value > -1 && value < ((DataGrid)((AdornedControl)((AbstractGObject)curser).Component).Content).Items.Count)
                {
                    ((MultiTagViewer)curser).SelectedIndex.Expression = value.ToString();
                    ((MultiTagViewer)curser).UpdateSelectedIndex(value);
                }
                ((MultiTagViewer)curser).LastSelectedGridIndex = value;
            }
        }

        public void ChangeImageSource(int index,string Propertyname, string m_Source)
        {
            ((MultiTagViewer)curser).ChangeImageSource(index,Propertyname, m_Source);
        }

        public void ChangeBackground(int index, string Propertyname, string m_Source)
        {
            ((MultiTagViewer)curser).ChangeBackground(index, Propertyname, m_Source);
        }

        /// <summary>
        /// Count can be read and written, while the three Config properties are read-only; all of
        /// them pass through to the viewer.
        /// </summary>
        public int Count
        {
            get { return ((MultiTagViewer)curser).Count; }
            set { ((MultiTagViewer)curser).Count = value; }
        }

        public int ConfigCount
        {
            get { return ((MultiTagViewer)curser).ConfigCount; }
        }

        public int ConfigStartIndex
        {
            get { return ((MultiTagViewer)curser).ConfigStartIndex; }
        }

        public bool ConfigUseCount
        {
            get { return ((MultiTagViewer)curser).ConfigUseCount; }
        }

        /// <summary>
        /// Logs a warning to the runtime logger under the GScript source and leaves the viewer
        /// unchanged; the Add overloads behave the same way.
        /// </summary>
        public void Remove()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.GScript, StringTable.MTV_Script_Remove_Deprecated);
        }

        public void Add(string property, object value)
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.GScript, StringTable.MTV_Script_Add_Deprecated);
        }

        public void Add(Dictionary<string, object> properties)
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.GScript, StringTable.MTV_Script_Add_Deprecated);
        }

        /// <summary>
        /// Both Filter overloads and RefreshIndex forward without checking IsSubscribed.
        /// </summary>
        public void Filter(string p, object value)
        {
            ((MultiTagViewer)curser).Filter(p, value);
        }

        public void Filter(Dictionary<string, object> p)
        {
            ((MultiTagViewer)curser).Filter(p);
        }

        public void RefreshIndex()
        {
            ((MultiTagViewer)curser).RefreshIndex();
        }

        public void HideColumn(int index)
        {
            if (((AbstractPropertyContainer)curser).IsSubscribed)
            {
                // Indexes at or past the column count are ignored; negative indexes are not
                // checked here.
                if (index >= ((MultiTagViewer)curser).Config.ColumnsFields.Count)
                    return;

                ((MultiTagViewer)curser).SetColumnVisibility(index, false);

                // get Column (object)
                MultiTagViewerItem col = ((MultiTagViewer)curser).Config.ColumnsFields[index];

                // verify if the column is using an expression
                if (col.IsVisible.LogicalExpr != null)
                    col.IsVisible.Expression = "0";
            }
            else
            {
                // Before subscription the dictionary is created lazily, and an existing key is
                // removed before the add, so the last call wins: HideColumn(2) followed by
                // ShowColumn(2) leaves {2: true}.
                if (((MultiTagViewer)curser).ColVisOnOpenValue == null)
                    ((MultiTagViewer)curser).ColVisOnOpenValue = new Dictionary<int, bool>();
                if (((MultiTagViewer)curser).ColVisOnOpenValue.ContainsKey(index))
                    ((MultiTagViewer)curser).ColVisOnOpenValue.Remove(index);

                ((MultiTagViewer)curser).ColVisOnOpenValue.Add(index, false);
            }

        }

        /// <summary>
        /// Mirrors HideColumn, using true and the expression "1".
        /// </summary>
        public void ShowColumn(int index)
        {
            if (((AbstractPropertyContainer)curser).IsSubscribed)
            {
                if (index >= ((MultiTagViewer)curser).Config.ColumnsFields.Count)
                    return;

                ((MultiTagViewer)curser).SetColumnVisibility(index, true);

                // get Column (object)
                MultiTagViewerItem col = ((MultiTagViewer)curser).Config.ColumnsFields[index];

                // verify if the column is using an expression
                if (col.IsVisible.LogicalExpr != null)
                    col.IsVisible.Expression = "1";
            }
            else
            {
                if (((MultiTagViewer)curser).ColVisOnOpenValue == null)
                    ((MultiTagViewer)curser).ColVisOnOpenValue = new Dictionary<int, bool>();
                if (((MultiTagViewer)curser).ColVisOnOpenValue.ContainsKey(index))
                    ((MultiTagViewer)curser).ColVisOnOpenValue.Remove(index);
                ((MultiTagViewer)curser).ColVisOnOpenValue.Add(index, true);
            }
        }

        /// <summary>
        /// Delegates without a bounds check of its own.
        /// </summary>
        public bool IsColumnVisible(int index)
        {
            return ((MultiTagViewer)curser).IsColumnVisible(index);
        }
    }
}
