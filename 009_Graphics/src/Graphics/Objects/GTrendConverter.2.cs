/*
 * Turns an existing GTrend into a GTrendScottPlot and, after the user confirms, hands both to the
 * enclosing GView to swap them. The converter holds the trend given at construction. ConvertTrend
 * drives the user-facing flow and calls ConvertToNewTrend, which builds the new object by cloning
 * the layout, state, naming, data-definition and appearance properties one by one. Disposing
 * clears the held trend, after which both conversion methods return without doing anything.
 */
using ConfigSuite;
using ConfigSuite.Common;
using ConfigSuite.Internationalization;
using ConfigSuite.Objects;
using ConfigSuite.Security;
using Graphics.Objects.Properties;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using WPFHelpers;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Graphics.Objects;

namespace Graphics.Objects
{
    public class GTrendConverter : IDisposable
    {
        private GTrend mTrend;
        private bool disposedValue;

        public GTrendConverter(GTrend trend)
        {
            mTrend = trend;
        }

        public void ConvertTrend()
        {
            if (mTrend == null)
                return;

            // Any answer other than Yes, including closing the dialog, cancels before any copy is
            // built.
            if (MessageBox.Show(StringTable.GTrend_Convert_Ask, StringTable.Category_Converter, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            // The owning view is found by walking up the visual tree from the trend's component;
            // if none is found, nothing is converted.
            GView view = WPFHelper.GetVisualParent<GView>((Visual)mTrend.Component);
            if (view == null)
                return;

            view.ConvertOldTrend(mTrend, ConvertToNewTrend());
        }

        public GTrendScottPlot ConvertToNewTrend()
        {
            if (this.mTrend == null)
                return null;

            GTrendScottPlot newTrend = new GTrendScottPlot();

            // Each property is cloned rather than assigned directly, and the 'as' cast yields null
            // if a clone is not of the expected type.
            newTrend.Location = this.mTrend.Location.Clone() as GLocation;
            newTrend.Size = this.mTrend.Size.Clone() as GSize;
            newTrend.Draggable = this.mTrend.Draggable.Clone() as GPropBool;
            newTrend.IsEnabled = this.mTrend.IsEnabled.Clone() as GBool;
            newTrend.IsVisible = this.mTrend.IsVisible.Clone() as GBool;
            newTrend.Name = this.mTrend.Name.Clone() as GValidatedPropEdit;
            newTrend.Tooltip = this.mTrend.Tooltip.Clone() as GExpr;

            // The security parent and graphic full name are copied only when the parent is a
            // GDocument; otherwise these two properties are not set here.
            if (this.mTrend.ParentSecurity != null && this.mTrend.ParentSecurity as GDocument != null)
            {
                newTrend.GraphicFullName = (this.mTrend.ParentSecurity as GDocument).FullName.ToString();
                newTrend.ParentSecurity = this.mTrend.ParentSecurity as GDocument;
            }

            newTrend.TrendDefinitions = this.mTrend.TrendDefinitions.Clone() as GTrendDefinitions;
            newTrend.Background = this.mTrend.Background.Clone() as GPropBrush;
            newTrend.PlotAreaBrush = this.mTrend.PlotAreaBrush.Clone() as GPropBrush;
            newTrend.NumberOfDecimals = this.mTrend.NumberOfDecimals.Clone() as GNumberOfDecimals;
            newTrend.TrendShownSettings = this.mTrend.TrendShownSettings.Clone() as GTrendShownSettings;

            return newTrend;
        }

        public void Dispose()
        {
            // Non modificare questo codice. Inserire il codice di pulizia nel metodo 'Dispose(bool disposing)'
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dropping the reference makes later ConvertTrend and ConvertToNewTrend calls
                    // return early.
                    mTrend = null;
                }

                disposedValue = true;
            }
        }
    }
}
