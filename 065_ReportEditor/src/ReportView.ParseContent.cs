/*
 * Collects the tables embedded in the template document's Figures and registers them in the
 * template's lookup collections. ParseContent walks the top-level paragraphs and hands each Figure
 * to GetTables. GetTables names and records tables in m_Vorlage.TableDictionary,
 * TableIDToTableVisual, DataGrids and DicDataGrids, and recurses into Figures nested inside table
 * cells. GetDataGrids walks the same nesting and gathers the RDataGrid objects whose Name matches
 * a table's Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

using Editors;

using ReportEditor.Objects;

namespace ReportEditor;

/// <summary>
/// Interaction logic for ReportView.xaml
/// </summary>
public partial class ReportView : ScrollViewer, INotifyPropertyChanged, Editors.IView, Editors.ISelectable, IDisposable
{
    /// <summary>
    /// Only Figures placed directly in top-level Paragraphs are visited here; tables nested deeper
    /// are reached through GetTables' recursion.
    /// </summary>
    private List<Table> ParseContent()
    {
        List<Table> tables = new();
        // Shared by reference across every GetTables call, which overwrite it with the count of
        // their own result list.
        int sortIndex = -1;
        var blocks = m_Vorlage.DocumentTextBox.Document.Blocks.ToList();

        foreach (var item in blocks)
        {
            if (item is Paragraph paragraph)
            {
                for (int y = 0; y <= paragraph.Inlines.Count - 1; y++)
                {
                    var inl = paragraph.Inlines.ElementAt(y);
                    if (inl is Figure fig)
                        tables.AddRange(GetTables(fig, ref sortIndex));
                }
            }
        }

        return tables;
    }

    /// <summary>
    /// Each figure is sorted into one of three cases. An own table with no Tag is registered as a
    /// new data grid. An own table with a Tag is rebuilt from the matching RDataGrid. Any other
    /// untagged table is registered as a numbered plain table and returned.
    /// </summary>
    private List<Table> GetTables(Figure figure, ref int sortIndex)
    {
        List<Table> tabellen = new List<Table>();

        if (figure == null)
            return tabellen;


        // Only the figure's first block is examined; a figure whose first block is not a Table
        // yields an empty list.
        var tbl = figure.Blocks.FirstBlock as Table;
        if (tbl == null)
        {
            sortIndex = tabellen.Count();
            return tabellen;
        }

        bool isOwnTable = false;

        // The tolerance check marks a table as an own table when its CellSpacing lies within
        // 0.00001 of 0.123456.
        if (Math.Abs(tbl.CellSpacing - 0.123456) < 0.00001)
            isOwnTable = true;


        // With no TableDictionary nothing is registered, but nested figures are still walked
        // below.
        if (m_Vorlage.TableDictionary != null)
        {
            if (isOwnTable || tbl.Tag == null)
            {
                if (isOwnTable)
                    if (tbl.Tag == null)
                    {
                        // For example, if DataGridSortIndex returns 2, the table is named and
                        // tagged "DataGrid2", and that tag becomes its DicDataGrids key; Add
                        // throws if the key already exists.
                        string datagridTitle = "DataGrid" + DataGridSortIndex().ToString();
                        tbl.Name = datagridTitle;
                        tbl.Tag = datagridTitle;

                        RDataGrid r = new(tbl);
                        r.Table.Tag = datagridTitle;
                        r.Table.Name = datagridTitle;

                        m_Vorlage.DataGrids.Add(r);
                        m_Vorlage.DicDataGrids.Add(r.Table.Tag.ToString(), r.Table);
                    }
                    else
                    {
                        // The tagged table is replaced in the figure by a fresh table that the
                        // RDataGrid with the same Name creates; if no grid matches, the table
                        // stays as it is.
                        var g = m_Vorlage.DataGrids.FirstOrDefault(x => x.Name == tbl.Tag.ToString());

                        if (g != null)
                        {
                            figure.Blocks.Remove(tbl);
                            figure.Blocks.Add(g.CreateTable(null));
                        }
                    }
                else
                {
                    //Ergänze tbl in TableReferenz
                    int tid = GetSortIndex();
                    // For example, tid 3 gives "Table3", stored under key 3 in both dictionaries,
                    // so a repeated id makes Add throw.
                    string tableTitle = "Table" + tid.ToString();

                    tbl.Name = tableTitle;
                    tbl.Tag = tableTitle;

                    m_Vorlage.TableDictionary.Add(tid, tbl);
                    m_Vorlage.TableIDToTableVisual.Add(tid, figure);

                    if (tbl.Tag != null && tbl.Tag.ToString().ToLower().StartsWith("table"))
                        tabellen.Add(tbl);
                }
            }
        }

        // Any exception while walking nested cells is swallowed, so a failure in one nested figure
        // ends the walk without reaching the caller.
        try
        {
            foreach (TableRowGroup rg in tbl.RowGroups)
            {
                foreach (TableRow tr in rg.Rows)
                {
                    foreach (TableCell tc in tr.Cells)
                    {
                        foreach (Block b in tc.Blocks)
                        {
                            if (b is Paragraph)
                            {
                                foreach (Inline inl in ((Paragraph)b).Inlines)
                                {
                                    if (inl is Figure)
                                    {
                                        GetTables(inl as Figure, ref sortIndex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch
        { }


        // After the walk, sortIndex holds this call's own result count, either 0 or 1.
        sortIndex = tabellen.Count();

        return tabellen;
    }

    /// <summary>
    /// The figure must not be null, and its first block, if it is a Table, must carry a Tag.
    /// </summary>
    private List<RDataGrid> GetDataGrids(Figure figure)
    {
        List<RDataGrid> datagrids = new();

        var tbl = figure.Blocks.FirstBlock as Table;
        if (tbl != null)
        {
            // Tag and Name are compared without regard to case, so the Tag "DataGrid1" matches a
            // grid named "datagrid1"; every matching grid is added.
            if (tbl.Tag.ToString().ToLower().StartsWith("datagrid"))
            {
                foreach (RDataGrid item in m_Vorlage.DataGrids)
                {
                    if (item.Name.ToLower() == tbl.Tag.ToString().ToLower())
                    {
                        datagrids.Add(item);
                    }
                }
            }

            // Grids from nested figures are appended after this table's own matches.
            foreach (TableRowGroup rg in tbl.RowGroups)
            {
                foreach (TableRow tr in rg.Rows)
                {
                    foreach (TableCell tc in tr.Cells)
                    {
                        foreach (Block b in tc.Blocks)
                        {
                            if (b is Paragraph)
                            {
                                foreach (Inline inl in ((Paragraph)b).Inlines)
                                {
                                    if (inl is Figure)
                                    {
                                        datagrids.AddRange(GetDataGrids(inl as Figure));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return datagrids;
    }
}
