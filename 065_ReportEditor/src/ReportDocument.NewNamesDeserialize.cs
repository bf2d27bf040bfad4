/*
 * Gives report objects unique default names and repairs a document after deserialization.
 * GetNewImageName and GetNewDataGridName try numbered names until they find one no item uses.
 * OnDeserialized replaces null collections with empty ones and names any unnamed chart, image or
 * data grid.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Editors;
using Kernel.Tag;
using ReportEditor.Objects;
using WPFHelpers.Collections;

namespace ReportEditor
{
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// Tries Image0, Image1 and so on, returning the first unused name; if Image0 and Image1
        /// exist, it returns Image2.
        /// </summary>
        public string GetNewImageName()
        {
            var candidate = "";
            var i = 0;
            List<string> forbidden;
            do
            {
                candidate = $"Image{i}";
                forbidden = images.Cast<RImage>().Select(fi => fi.Name).ToList();
                i++;
            } while (forbidden.Contains(candidate));
            return candidate;
        }
        
        public string GetNewDataGridName()
        {
            var candidate = "";
            var i = 0;
            List<string> forbidden;
            do
            {
                candidate = $"DataGrid{i}";
                forbidden = dataGrids.Cast<RDataGrid>().Select(fi => fi.Name).ToList();
                i++;
            } while (forbidden.Contains(candidate));
            return candidate;
        }
        
        #region OnDeserialized

        /// <summary>
        /// Runs once deserialization completes, so null fields here mean nothing was read for them.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            if (printerSettings == null)
                printerSettings = new ReportPrinterSettings();

            if (charts == null)
                charts = new PHIObservableCollectionWpf<RChart>();

            if ((charts != null))
                foreach (var chart in charts)
                {
                    if (string.IsNullOrEmpty(chart.Name))
                        chart.Name = GetNewChartName();
                }

            if (images == null)
                images = new PHIObservableCollectionWpf<RImage>();

            if ((images != null))
                foreach (var image in images)
                {
                    // Each assigned name counts for the next call, because the used-name list is
                    // rebuilt from the collection, so two unnamed images get different names.
                    if (string.IsNullOrEmpty(image.Name))
                        image.Name= GetNewImageName();
                }

            if (dataGrids == null)
                dataGrids = new PHIObservableCollectionWpf<RDataGrid>();

            if ((dataGrids != null))
                foreach (var datagrid in dataGrids)
                {
                    // Each grid gets an empty table built from an empty row list.
                    datagrid.CreateTable(new List<List<dynamic>>());

                    if (string.IsNullOrEmpty(datagrid.Name))
                        datagrid.Name = GetNewDataGridName();
                }
        }

        #endregion
    }
}
