/*
 * Turns an old GTrend into a GTrendScottPlot. ConvertTrend asks the user to confirm, looks up the
 * GView that contains the trend's component, and hands that view both the old trend and a
 * replacement built by ConvertToNewTrend. ConvertToNewTrend clones each listed property onto the
 * new trend and carries over the parent security document and its full name. After Dispose clears
 * the held trend, ConvertTrend does nothing and ConvertToNewTrend returns null.
 */
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public class GTrendConverter : IDisposable
    {
        #region Variables
        private GTrend _trend;
        private bool _disposed = false;
        #endregion
        #region Constructors
        public GTrendConverter(GTrend trend)
        {
            this._trend = trend;
        }
        #endregion
        #region Methods
        public void ConvertTrend()
        {
            if (this._trend == null)
                return;
            // Any answer other than Yes cancels the conversion, including closing the dialog.
            if (MessageBox.Show(StringTable.GTrend_Convert_Ask, StringTable.Category_Converter, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            GView visualParent = WPFHelpers.WPFHelper.GetVisualParent<GView>(this._trend.Component);
            // If no GView ancestor is found, the conversion is skipped without any message.
            if (visualParent == null)
                return;

            visualParent.ConvertOldTrend(this._trend, ConvertToNewTrend());
        }

        public GTrendScottPlot ConvertToNewTrend()
        {
            if (this._trend == null)
                return null;
            // Each clone is cast with "as", so a clone of an unexpected type becomes null on the
            // new trend instead of throwing.
            GTrendScottPlot gtrendScottPlot = new()
            {
                Name = this._trend.Name.Clone() as GValidatedPropEdit,
                Location = this._trend.Location.Clone() as GLocation,
                Size = this._trend.Size.Clone() as GSize,
                IsVisible = this._trend.IsVisible.Clone() as GBool,
                Background = this._trend.Background.Clone() as GPropBrush,
                PlotAreaBrush = this._trend.PlotAreaBrush.Clone() as GPropBrush,
                NumberOfDecimals = this._trend.NumberOfDecimals.Clone() as GNumberOfDecimals,
                TrendShownSettings = this._trend.TrendShownSettings.Clone() as GTrendShownSettings,
                TrendDefinitions = this._trend.TrendDefinitions.Clone() as GTrendDefinitions,
                Tooltip = this._trend.Tooltip.Clone() as GExpr,
                IsEnabled = this._trend.IsEnabled.Clone() as GBool,
                Draggable = this._trend.Draggable.Clone() as GPropBool,
            };
            // Without a parent security object, GraphicFullName and ParentSecurity keep the new
            // trend's initial values.
            if (this._trend.ParentSecurity != null)
            {
                gtrendScottPlot.GraphicFullName = ((GDocument)(object)this._trend.ParentSecurity).FullName.ToString();
                gtrendScottPlot.ParentSecurity = (GDocument)(object)this._trend.ParentSecurity;
            }
            return gtrendScottPlot;
        }

        #region Dispose Pattern Calls
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (this._disposed)
                return;
            // When disposing is false, only the flag is set and the trend reference stays.
            if (disposing)
                _trend = null;
            this._disposed = true;
        }
        #endregion
        #endregion 
    }
}
