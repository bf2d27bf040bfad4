/*
 * Repairs item columns whose graphic objects report errors, starts a background data refresh on
 * each polling tick, and prepares the grid once it has loaded. VerifyColumnsFields only works on
 * columns whose object is both in error and an item object. BindColumnsOnLoad defers itself to the
 * grid's Loaded event until the grid has loaded. It then restores the selected index, sizes the
 * last column and colours each column.
 */
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        public void VerifyColumnsFields()
        {
            try
            {
                if (config == null) return;
                foreach (var column in config.ColumnsFields)
                {
                    if (column.GraphicObject == null) continue;

                    // Columns without errors are left untouched, so a healthy column is never
                    // reloaded.
                    if (!column.GraphicObject.HasError) continue;

                    if (!(column.GraphicObject is AbstractItemGraphicObject itemObject)) continue;

                    column.GraphicObject.ParentDocument = ParentDocument;
                    column.GraphicObject.ParentObject = this;

                    column.GraphicObject.CleanContainer();
                    column.GraphicObject.LoadContainer();

                    // Only mouse handlers still flagged with errors are revalidated.
                    if (itemObject.MouseDown != null && itemObject.MouseDown.HasError)
                        itemObject.MouseDown.ValidateCodeByEvent();

                    if (itemObject.MouseUp != null && itemObject.MouseUp.HasError)
                        itemObject.MouseUp.ValidateCodeByEvent();

                    if (itemObject.MouseWhile != null && itemObject.MouseWhile.HasError)
                        itemObject.MouseWhile.ValidateCodeByEvent();

                    if (itemObject.MouseDoubleClick != null && itemObject.MouseDoubleClick.HasError)
                        itemObject.MouseDoubleClick.ValidateCodeByEvent();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here and are logged only in runtime mode.
                if (Program.IsRuntime)
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.GRAPHICSOBJECTS, ex);
            }
        }

        private void OnPollingTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (Program.AbortAllGraphicsThreads)
                return;

            // Each tick starts a new refresh and replaces the task held in pollingTask.
            pollingTask = Task.Run(new Action(RefreshDataSource));
        }

        private void BindColumnsOnLoad(object sender, EventArgs e)
        {
            if (disposed)
                return;

            if (!dataGrid.IsLoaded)
            {
                // Removing the handler before adding it keeps exactly one subscription if this
                // runs repeatedly before the grid loads.
                dataGrid.Loaded -= MultiTagViewer_Loaded;
                dataGrid.Loaded += MultiTagViewer_Loaded;
                return;
            }

            // If the expression is not an integer, TryParse sets lastSelectedGridIndex to 0.
            int.TryParse(selectedArrayIndex.Expression, out lastSelectedGridIndex);

            FitLastColumnToWidth();

            for (int index = 0; index < Config.ColumnsFields.Count; index++)
            {
                ApplyItemColors(Config.ColumnsFields[index], index);
            }
        }

        /// <summary>
        /// This property is hidden from designer property browsers.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int LastSelectedGridIndex
        {
            get { return lastSelectedGridIndex; }
            set { lastSelectedGridIndex = value; }
        }
    }
}
