using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Kernel.Tag;
using WPFHelpers.Converters;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        private void UpdateCells()
        {
            if (disposed)
                return;

            // Needs at least one selected cell, because index 0 is read without a count check.
            var gc1 = dataGrid.SelectedCells[0];
            int ii1 = 0;
            int jj1 = dataGrid.Columns.IndexOf(gc1.Column);

            // The row index comes from the row's Title parsed as an integer. Rows that are not
            // CellHelper, or whose Title does not parse, fall back to row 0.
            if (dataGrid.SelectedCells[0].Item is CellHelper)
                int.TryParse((dataGrid.SelectedCells[0].Item as CellHelper).Title, out ii1);

            var dataGridCell = GetCell(ii1, jj1);

            if (dataGridCell != null && dataGridCell.Content is System.Windows.Controls.TextBlock)
                (dataGridCell.Content as System.Windows.Controls.TextBlock).Text = selectedValue.Expression;

            CellKey frange = new CellKey { I = ii1, J = jj1 };

            // The dictionary indexer throws KeyNotFoundException when no binding exists for this
            // (row, column), so every editable cell needs an entry.
            CellBinding gTag = cellEntries[frange];

            // The value is written to the bound point before the cell checks below. A cell that
            // GetCell cannot return still updates its point.
            if (gTag.Tag != null)
                gTag.Tag.ValueString = selectedValue.Expression;

            if (dataGridCell == null)
                return;

            var textBlock = (dataGridCell.Content as System.Windows.Controls.TextBlock);

            if (textBlock == null)
                return;

            if (gTag.Tag == null)
            {
                textBlock.Text = selectedValue.Expression;
            }
            else if (gTag.Tag.Type == Kernel.Tag.EnumTagType.DOUBLE)
            {
                // DOUBLE points show the entered text formatted to NumberOfDecimals, which is
                // passed as the converter parameter.
                ExponentialToDoubleConverter converter = new ExponentialToDoubleConverter();

                textBlock.Text =
                    (converter.Convert(selectedValue.Expression,
                    gTag.Tag.GetType(),
                    NumberOfDecimals.Value,
                    System.Globalization.CultureInfo.CurrentCulture)).ToString();
            }
            else
            {
                textBlock.Text = selectedValue.Expression;

            }

        }
    }

    [DataContract(Name = "CellHelper", Namespace = "Graphics.Objects")]
    public class CellHelper : IDisposable
    {
#if false // repeat of CellHelper.cs
        [DataMember(Name = "List")]
        private List<object> list;

        [DataMember(Name = "Title")]
        private string title;
#endif

        private bool disposedValue = false;

#if false // repeat of CellHelper.cs
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {

        }

        public CellHelper(List<object> list, string title)
        {
            this.List = list;
            this.Title = title;
        }

        public List<object> List
        {
            get => list;
            set => list = value;
        }

        public string Title
        {
            get => title;
            set => title = value;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            // A second Dispose call does nothing.
            if (disposedValue)
                return;

            if (disposing)
            {
                if (list != null)
                {
                    if (list.Count > 0)
                    {
                        // Items are disposed and removed from the front until the list is empty.
                        // Each disposable item is disposed once, and the caller's list object ends
                        // up empty.
                        while (list.Count > 0)
                        {
                            if (list[0] is IDisposable val)
                            {
                                val.Dispose();
                            }
                            list.RemoveAt(0);
                        }
                    }
                }

                title = null;
            }

            disposedValue = true;
        }
#endif
    }
}
