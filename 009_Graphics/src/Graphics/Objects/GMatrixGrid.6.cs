/*
 * Builds the rows and columns of a WPF DataGrid from the tag that a tag expression resolves to.
 * BuildGrid looks the expression up in the parent document's screen tags and then branches on the
 * result's shape: one-dimensional, two-dimensional or three-dimensional vector, or a single tag.
 * Each branch adds one DataGridTextColumn per column index and one CellHelper per row to
 * cellItems. Each row entry is an array of tag name, a "val" placeholder and null, and the column
 * bindings edit the placeholder slot.
 */
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Printing;
using System.Windows.Controls;

namespace Graphics.Objects;

public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
{
    #region Handlers


    /// <summary>
    /// Enable is parsed as a tag expression against the screen tag dictionary, and only the first
    /// enumerated item is used, and only when its error code is NoError.
    /// </summary>
    private void BuildGrid(string Enable)
    {
        ITypeString? value = null;
        try
        {
            // cellItems is replaced before the lookup, so a failed or unmatched lookup leaves the
            // grid with no rows.
            cellItems = new ObservableCollection<CellHelper>();
            GeneralTagEnumerator generalEnumerator = new(Enable, ParentDocument.ScreenTags.Dic);
            if (generalEnumerator.MoveNext())
            {
                var res = generalEnumerator.Current.ErrorCode;
                if (res.Key == EnumTagStringErrors.NoError)
                    value = generalEnumerator.FindTag(generalEnumerator.Current);
            }
            generalEnumerator.Dispose();
        }
        catch 
        {
            // Any exception during the lookup ends the build quietly, with cellItems left empty.
            return;
        }

        if (value is AbstractVector)
        {
            if (value is Vector1Dim vect1Dim)
            {
                // A one-dimensional vector becomes a single row labelled "0"; for example, Size1 =
                // 3 gives columns "0" to "2" and up to three entries in that row.
                int charNames = vect1Dim.Size1.ValueInt;

                List<object> stringList = new();
                for (int i = 0; i < charNames; i++)
                {
                    // The path List[i][1] binds to index 1 of the i-th entry, which starts as
                    // "val" + i; TwoWay with LostFocus writes an edit back when the cell loses
                    // focus, and the Notify flags raise the SourceUpdated and TargetUpdated
                    // events.
                    dataGrid.Columns.Add(new DataGridTextColumn
                    {
                        CanUserSort = false,
                        Header = i.ToString(),
                        Binding = new System.Windows.Data.Binding("List[" + i + "][1]")
                        {
                            Mode = System.Windows.Data.BindingMode.TwoWay,
                            UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.LostFocus,
                            NotifyOnSourceUpdated = true,
                            NotifyOnTargetUpdated = true
                        }
                    });
                    // Elements that are not ITag still get a column but add no entry to the row.
                    if (vect1Dim[i] is not ITag count) continue;
                    object[] line = new object[] { count.Name.ValueString, "val" + i, null };
                    stringList.Add(line);
                }
                cellItems.Add(new CellHelper(stringList, "0"));
                return;
            }

            if (value is Vector2Dim vect2Dim)
            {
                // Size2 gives the rows and Size1 the columns, read as [column, row]. For example,
                // Size2 = 3 and Size1 = 4 gives columns "0" to "3" and rows "0" to "2".
                int lines = vect2Dim.Size2.ValueInt;
                int charNames = vect2Dim.Size1.ValueInt;

                for (int j = 0; j < charNames; j++)
                {
                    dataGrid.Columns.Add(new DataGridTextColumn
                    {
                        CanUserSort = false,
                        Header = j.ToString(),
                        Binding = new System.Windows.Data.Binding("List[" + j + "][1]")
                        {
                            Mode = System.Windows.Data.BindingMode.TwoWay,
                            UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.LostFocus,
                            NotifyOnSourceUpdated = true,
                            NotifyOnTargetUpdated = true
                        }
                    });
                }

                List<object> line;
                for (int l = 0; l < lines; l++)
                {
                    line = new();
                    for (int j = 0; j < charNames; j++)
                    {
                        // Each entry holds the element's tag name at index 0, the bound
                        // placeholder at index 1 and null at index 2, in column order.
                        line.Add(new object[] { (vect2Dim[j, l] as ITag).Name.ValueString, "val" + j, null });
                    }
                    // Each row is labelled with its row index as a string.
                    cellItems.Add(new CellHelper(line, l.ToString()));
                }
                return;
            }

            if (value is Vector3Dim vect3Dim)
            {
                int lines = vect3Dim.Size2.ValueInt;
                int charNames = vect3Dim.Size1.ValueInt;
                // currentIndex is clamped into the third dimension's range; for example, Size3 = 3
                // with currentIndex = 5 gives 2, and currentIndex = -1 gives 0. When Size3 is 0,
                // Min yields -1 and Max lifts it to 0.
                int z_axis = Math.Max(0, Math.Min(currentIndex, vect3Dim.Size3.ValueInt - 1));

                for (int j = 0; j < charNames; j++)
                {
                    dataGrid.Columns.Add(new DataGridTextColumn
                    {
                        CanUserSort = false,
                        Header = j.ToString(),
                        Binding = new System.Windows.Data.Binding("List[" + j + "][1]")
                        {
                            Mode = System.Windows.Data.BindingMode.TwoWay,
                            UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.LostFocus,
                            NotifyOnSourceUpdated = true,
                            NotifyOnTargetUpdated = true
                        }
                    });
                }
                List<object> line;
                for (int l = 0; l < lines; l++)
                {
                    line = new();
                    for (int j = 0; j < charNames; j++)
                    {
                        // Only the layer at z_axis is read; the grid shows one two-dimensional
                        // slice of the three-dimensional vector.
                        line.Add(new object[] { (vect3Dim[j, l, z_axis] as ITag).Name.ValueString, "val" + j, null });
                    }
                    cellItems.Add(new CellHelper(line, l.ToString()));
                }
                return;
            }
            // Any other kind of vector adds no columns and no rows.
            return;
        }

        // A single tag becomes a one-cell grid: one column "0" and one row "0".
        if (value is ITag tag)
        {
            List<object> singleList = new();
            dataGrid.Columns.Add(new DataGridTextColumn
            {
                CanUserSort = false,
                Header = "0",
                Binding = new System.Windows.Data.Binding("List[0][1]")
                {
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                    UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.LostFocus,
                    NotifyOnSourceUpdated = true,
                    NotifyOnTargetUpdated = true
                }
            });
            object[] line = new object[] { tag.Name.ValueString, "val0", null };
            singleList.Add(line);
            cellItems.Add(new CellHelper(singleList, "0"));
        }
    }
    #endregion
}
