/*
 * Rebuilds the grid's columns and rows from a tag string. The first tag in the string is resolved
 * against the screen's tag dictionary. Its shape then sets the layout: a 1-D vector gives one row,
 * 2-D and 3-D vectors give one row per Size2 index, and any other tag gives a single cell. Each
 * cell is an object array of tag name, a "val"+column label and a null third slot. Columns bind
 * two-way to the label slot, so edits write back into those arrays.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        private void restart(string value) //Aggiorna la Datagrid in runtime
        {
            ITypeString tag = null;
            GeneralTagEnumerator tagEnumerator = null;

            // Any exception while resolving the tag ends the method early, leaving cellItems as
            // the new empty collection and adding no columns.
            try
            {
                // The collection is replaced before lookup, so every call starts with no rows.
                cellItems = new ObservableCollection<CellHelper>();

                tagEnumerator = new GeneralTagEnumerator(value, ParentDocument.ScreenTags.Dic);
                // Only the first token of the value is used. The tag stays null unless its error
                // code is OK, and a null tag matches no branch below, so nothing is added.
                if (tagEnumerator.MoveNext())
                {
                    var err = tagEnumerator.Current.ErrorCode;
                    if (err.Key == EnumTagStringErrors.OK)
                    {
                        tag = tagEnumerator.FindTag(tagEnumerator.Current);
                    }
                }
                tagEnumerator.Dispose();
                tagEnumerator = null;
            }
            catch { return; }

            void AddColumn(int index)
            {
                DataGridTextColumn column = new DataGridTextColumn();
                column.CanUserSort = false;
                column.Header = index.ToString();
                // The path reads element 1, the "val"+index label, of the index-th array in the
                // row's List. LostFocus means an edit is pushed back only when the cell loses
                // focus.
                column.Binding = new Binding("List[" + index.ToString() + "][1]")
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                    NotifyOnSourceUpdated = true,
                    NotifyOnTargetUpdated = true
                };
                dataGrid.Columns.Add(column);
            }

            if (tag is AbstractVector)
            {
                if (tag is Vector1Dim)
                {
                    Vector1Dim vector = tag as Vector1Dim;
                    // Size1 is the column count; the vector is indexed by column.
                    int columns = vector.Size1.ValueInt;
                    List<object> lItem = new List<object>();

                    for (int i = 0; i < columns; i++)
                    { // per l'intestazione delle colonne
                        AddColumn(i);
                        ITag item = vector[i] as ITag;
                        // Elements that are not ITag still get a column but add no array to the
                        // row.
                        if (item != null)
                        {
                            var values = new object[] { item.Name.ValueString, "val" + i.ToString(), null };
                            lItem.Add(values);
                        }
                    }

                    // A 1-D vector yields exactly one row, labelled "0".
                    cellItems.Add(new CellHelper(lItem, "0"));
                }
                else if (tag is Vector2Dim)
                {
                    Vector2Dim vector = tag as Vector2Dim;
                    int columns = vector.Size1.ValueInt;
                    int rows = vector.Size2.ValueInt;

                    for (int j = 0; j < rows; j++)
                    {
                        List<object> lItemby = new List<object>();
                        for (int i = 0; i < columns; i++)
                        { // per l'intestazione delle colonne
                            // Columns are added only while building the first row, so the grid
                            // gets Size1 columns once rather than once per row.
                            if (j == 0)
                                AddColumn(i);
                            var values = new object[] { (vector[i, j] as ITag).Name.ValueString, "val" + i.ToString(), null };
                            lItemby.Add(values);
                        }

                        cellItems.Add(new CellHelper(lItemby, j.ToString()));
                    }
                }
                else if (tag is Vector3Dim)
                {
                    Vector3Dim vector = tag as Vector3Dim;
                    int columns = vector.Size1.ValueInt;
                    int rows = vector.Size2.ValueInt;
                    // Clamps the displayed slice into 0..Size3-1. With Size3 = 4, currentDepth 7
                    // gives min(7, 3) = 3 and currentDepth -2 gives 0. With Size3 = 0, min(x, -1)
                    // = -1 clamps up to 0.
                    int fresh = Math.Max(0, Math.Min(currentDepth, vector.Size3.ValueInt - 1));

                    for (int j = 0; j < rows; j++)
                    {
                        List<object> lItem3D = new List<object>();

                        for (int i = 0; i < columns; i++)
                        { // per l'intestazione delle colonne
                            if (j == 0)
                                AddColumn(i);
                            var values = new object[] { (vector[i, j, fresh] as ITag).Name.ValueString, "val" + i.ToString(), null };
                            lItem3D.Add(values);
                        }

                        cellItems.Add(new CellHelper(lItem3D, j.ToString()));
                    }
                }
            }
            else if (tag is ITag)
            {
                AddColumn(0);
                var cfValue = new object[] { (tag as ITag).Name.ValueString, "val0", null };
                List<object> lItemcf = new List<object>();
                lItemcf.Add(cfValue);
                cellItems.Add(new CellHelper(lItemcf, "0"));
            }
        }
    }
}
