/*
 * Undo/redo snapshots for data-grid formatting: the header or cell font, the header or cell text
 * alignment, header wrapping, text wrapping, and header or cell height. Each memento stores a
 * position in the object list and, optionally, the name of a child inside a grouping. It also
 * stores the values to apply. Restore finds the grid, copies its current values into a new memento
 * of the same type, writes the stored values between setting InUndoRedo to true and then false,
 * and returns the copy. Applying that copy puts the overwritten values back, so undo and redo can
 * alternate.
 */
using Graphics.Mementos;
using Memento;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Objects = Graphics.Objects;

namespace DataGridFontMementos
{
    #region DataGfxEditColumnFont
    
    /// <summary>
    /// Holds a complete font (family, size, style, weight and decorations) for either the header
    /// format or the cell format of one grid.
    /// </summary>
    class GridFontMemento : GraphicsMemento
    {
        /// <summary>
        /// Selects HeaderFormat when true and CellFormat when false, both for reading and for
        /// writing.
        /// </summary>
        bool _IsHeader;
        /// <summary>
        /// Position of the target object in the list passed to Restore; the entry at that index
        /// must still be the same object when Restore runs.
        /// </summary>
        int _Index;
        /// <summary>
        /// Name of a child inside a grouping. It stays null when the shorter constructor is used,
        /// and then Restore uses the list entry itself.
        /// </summary>
        string _propertyelement;
        string _Family;
        double _Size;
        string _Style;
        int _Weight;
        string _TextDecorations;

        /// <summary>
        /// Use this constructor when the grid is a named child of a grouping at _Index.
        /// </summary>
        public GridFontMemento(bool isHeader, int index, string propertyelement, string family, double size, string style, int weight, string TextDecorations)
        {
            _IsHeader = isHeader;
            _Index = index;
            _propertyelement = propertyelement;
            _Family = family;
            _Size = size;
            _Style = style;
            _Weight = weight;
            _TextDecorations = TextDecorations;
        }

        /// <summary>
        /// Use this constructor when the list entry is the grid itself; it leaves _propertyelement
        /// null.
        /// </summary>
        public GridFontMemento(bool isHeader, int index, string family, double size, string style, int weight, string TextDecorations)
        {
            _IsHeader = isHeader;
            _Index = index;
            _Family = family;
            _Size = size;
            _Style = style;
            _Weight = weight;
            _TextDecorations = TextDecorations;
        }

        /// <summary>
        /// Applies the stored font and returns a memento holding the font that was replaced.
        /// </summary>
        public override IMemento<List<object>> Restore(List<object> list)
        {
            // Throws if _Index is outside the list, or if the entry is not an IGraphicObject.
            Objects.IGraphicObject ggfx = (Objects.IGraphicObject)list[_Index];
            // The code looks up the child only when the entry is a grouping and a name was stored.
            // In every other case the entry itself must be a GDataGrid, or the casts below throw.
            if (ggfx is Objects.GGrouping && !string.IsNullOrEmpty(_propertyelement))
                ggfx = ((Objects.GGrouping)ggfx).FindChildByName(_propertyelement);

            // The current font must be captured before the writes below overwrite it. Otherwise
            // the returned memento would hold the new values and could not undo anything.
            Objects.Properties.GFont elementfont = new Objects.Properties.GFont();
            elementfont.Family = _IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat.Family : ((Objects.GDataGrid)ggfx).CellFormat.Family;
            elementfont.Size = _IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat.Size : ((Objects.GDataGrid)ggfx).CellFormat.Size;
            elementfont.Style = _IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat.Style : ((Objects.GDataGrid)ggfx).CellFormat.Style;
            elementfont.Weight = _IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat.Weight : ((Objects.GDataGrid)ggfx).CellFormat.Weight;
            elementfont.TextDecorations = _IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat.TextDecorations : ((Objects.GDataGrid)ggfx).CellFormat.TextDecorations;

            IMemento<List<object>> memento_patch;
            // Reuses the same constructor form as this memento, so the inverse finds the same
            // target. For example, a grouping child keeps its name instead of resolving to the
            // grouping itself.
            if (string.IsNullOrEmpty(_propertyelement))
                memento_patch = new GridFontMemento(_IsHeader, _Index, elementfont.Family, elementfont.Size, elementfont.Style, elementfont.Weight, elementfont.TextDecorations);
            else
                memento_patch = new GridFontMemento(_IsHeader, _Index, _propertyelement, elementfont.Family, elementfont.Size, elementfont.Style, elementfont.Weight, elementfont.TextDecorations);

            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat : ((Objects.GDataGrid)ggfx).CellFormat).InUndoRedo = true;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat : ((Objects.GDataGrid)ggfx).CellFormat).Family = _Family;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat : ((Objects.GDataGrid)ggfx).CellFormat).Size = _Size;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat : ((Objects.GDataGrid)ggfx).CellFormat).Style = _Style;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat : ((Objects.GDataGrid)ggfx).CellFormat).Weight = _Weight;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat : ((Objects.GDataGrid)ggfx).CellFormat).TextDecorations = _TextDecorations;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderFormat : ((Objects.GDataGrid)ggfx).CellFormat).InUndoRedo = false;

            // Example: the cell size is 12 and this memento holds 14. Restore sets the size to 14
            // and returns a memento holding 12. Restoring that memento sets 12 again and returns
            // one holding 14.
            return memento_patch;
        }
    }
    #endregion DataGfxEditColumnFont
}

namespace DataGridAlignmentMementos
{
    #region DataGfxEditColumnTextAlignment

    /// <summary>
    /// Holds the SelectedIndex of the header or cell text-alignment selector of one grid.
    /// </summary>
    class GridAlignmentMemento : GraphicsMemento
    {
        bool _IsHeader;
        int _Index;
        string _propertyelement;
        /// <summary>
        /// A selector index, not an alignment value; it is written back to SelectedIndex unchanged.
        /// </summary>
        int _TextAlignment;

        public GridAlignmentMemento(bool isHeader, int index, string propertyelement, int textAlignment)
        {
            _IsHeader = isHeader;
            _Index = index;
            _propertyelement = propertyelement;
            _TextAlignment = textAlignment;
        }

        /// <summary>
        /// Form for a grid that is the list entry itself; _propertyelement stays null.
        /// </summary>
        public GridAlignmentMemento(bool isHeader, int index, int textAlignment)
        {
            _IsHeader = isHeader;
            _Index = index;
            _TextAlignment = textAlignment;
        }

        /// <summary>
        /// Same lookup and swap as the font memento, but for a single integer.
        /// </summary>
        public override IMemento<List<object>> Restore(List<object> list)
        {
            Objects.IGraphicObject ggfx = (Objects.IGraphicObject)list[_Index];
            if (ggfx is Objects.GGrouping && !string.IsNullOrEmpty(_propertyelement))
                ggfx = ((Objects.GGrouping)ggfx).FindChildByName(_propertyelement);

            // Reads the index that is about to be replaced, choosing the header or cell selector
            // with the same flag used for the write.
            int selected_index = (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderTextAlignment : ((Objects.GDataGrid)ggfx).CellTextAlignment).SelectedIndex;
            IMemento<List<object>> memento_patch;
            if (string.IsNullOrEmpty(_propertyelement))
                memento_patch = new GridAlignmentMemento(_IsHeader, _Index, selected_index);
            else
                memento_patch = new GridAlignmentMemento(_IsHeader, _Index, _propertyelement, selected_index);

            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderTextAlignment : ((Objects.GDataGrid)ggfx).CellTextAlignment).InUndoRedo = true;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderTextAlignment : ((Objects.GDataGrid)ggfx).CellTextAlignment).SelectedIndex = _TextAlignment;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderTextAlignment : ((Objects.GDataGrid)ggfx).CellTextAlignment).InUndoRedo = false;
            
            // The returned memento holds the old index. For example, if it was 0 and this memento
            // holds 2, the selector becomes 2 and the inverse holds 0.
            return memento_patch;
        }
    }
    #endregion DataGfxEditColumnTextAlignment
}

namespace DataGridWrappingMementos
{
    #region DataGfxEditHeaderWrapping

    /// <summary>
    /// Covers only the header wrapping selector, so it has no header/cell flag.
    /// </summary>
    class GridWrappingMemento : GraphicsMemento
    {
        int _Index;
        string _propertyelement;
        int _TextWrapping;

        /// <summary>
        /// Constructor for a grid named inside a grouping.
        /// </summary>
        public GridWrappingMemento(int index, string propertyelement, int textWrapping)
        {
            _Index = index;
            _propertyelement = propertyelement;
            _TextWrapping = textWrapping;
        }

        public GridWrappingMemento(int index, int textWrapping)
        {
            _Index = index;
            _TextWrapping = textWrapping;
        }

        /// <summary>
        /// Swaps HeaderWrapping.SelectedIndex with the stored value and returns the old value in a
        /// new memento.
        /// </summary>
        public override IMemento<List<object>> Restore(List<object> list)
        {
            Objects.IGraphicObject ggfx = (Objects.IGraphicObject)list[_Index];
            if (ggfx is Objects.GGrouping && !string.IsNullOrEmpty(_propertyelement))
                ggfx = ((Objects.GGrouping)ggfx).FindChildByName(_propertyelement);

            // Captured before the write, so the inverse can restore it.
            int selected_index = ((Objects.GDataGrid)ggfx).HeaderWrapping.SelectedIndex;
            IMemento<List<object>> memento_patch;
            if (string.IsNullOrEmpty(_propertyelement))
                memento_patch = new GridWrappingMemento(_Index, selected_index);
            else
                memento_patch = new GridWrappingMemento(_Index, _propertyelement, selected_index);

            ((Objects.GDataGrid)ggfx).HeaderWrapping.InUndoRedo = true;
            ((Objects.GDataGrid)ggfx).HeaderWrapping.SelectedIndex = _TextWrapping;
            ((Objects.GDataGrid)ggfx).HeaderWrapping.InUndoRedo = false;

            // The writes above set InUndoRedo before changing the index and clear it afterwards,
            // on the same selector.
            return memento_patch;
        }
    }
    #endregion DataGfxEditHeaderWrapping
}

namespace DataGridTextWrappingMementos
{
    #region DataGfxEditTextWrapping

    /// <summary>
    /// Like GridWrappingMemento, but it targets the grid's TextWrapping selector instead of
    /// HeaderWrapping.
    /// </summary>
    class GridTextWrappingMemento : GraphicsMemento
    {
        int _Index;
        string _propertyelement;
        int _TextWrapping;

        /// <summary>
        /// Constructor for a grid named inside a grouping.
        /// </summary>
        public GridTextWrappingMemento(int index, string propertyelement, int textWrapping)
        {
            _Index = index;
            _propertyelement = propertyelement;
            _TextWrapping = textWrapping;
        }

        public GridTextWrappingMemento(int index, int textWrapping)
        {
            _Index = index;
            _TextWrapping = textWrapping;
        }

        /// <summary>
        /// Resolves the grid, records its current wrapping index, applies the stored index and
        /// returns the recorded one.
        /// </summary>
        public override IMemento<List<object>> Restore(List<object> list)
        {
            Objects.IGraphicObject ggfx = (Objects.IGraphicObject)list[_Index];
            if (ggfx is Objects.GGrouping && !string.IsNullOrEmpty(_propertyelement))
                ggfx = ((Objects.GGrouping)ggfx).FindChildByName(_propertyelement);

            // Read before the write; changing this order would make the inverse hold the new
            // value.
            int selected_index = ((Objects.GDataGrid)ggfx).TextWrapping.SelectedIndex;
            IMemento<List<object>> memento_patch;
            if (string.IsNullOrEmpty(_propertyelement))
                memento_patch = new GridTextWrappingMemento(_Index, selected_index);
            else
                memento_patch = new GridTextWrappingMemento(_Index, _propertyelement, selected_index);

            ((Objects.GDataGrid)ggfx).TextWrapping.InUndoRedo = true;
            ((Objects.GDataGrid)ggfx).TextWrapping.SelectedIndex = _TextWrapping;
            ((Objects.GDataGrid)ggfx).TextWrapping.InUndoRedo = false;

            // Returning the prior index lets undo and redo alternate through the same code.
            return memento_patch;
        }
    }
    #endregion DataGfxEditTextWrapping
}

namespace DataGridHeightMementos
{
    #region DataGfxEditColumnHeight

    /// <summary>
    /// Holds the Value of either the header height or the cell height of one grid, as a double.
    /// </summary>
    class GridHeightMemento : GraphicsMemento
    {

        /// <summary>
        /// Selects HeaderHeight when true and CellHeight when false.
        /// </summary>
        bool _IsHeader;
        int _Index;
        string _propertyelement;
        double _Height;

        /// <summary>
        /// Constructor for a grid named inside a grouping.
        /// </summary>
        public GridHeightMemento(bool isHeader, int index, string propertyelement, double height)
        {
            _IsHeader = isHeader;
            _Index = index;
            _propertyelement = propertyelement;
            _Height = height;
        }

        /// <summary>
        /// Constructor for a grid that is the list entry itself.
        /// </summary>
        public GridHeightMemento(bool isHeader, int index, double height)
        {
            _IsHeader = isHeader;
            _Index = index;
            _Height = height;
        }

        /// <summary>
        /// Swaps the chosen height Value with _Height and returns a memento holding the replaced
        /// height.
        /// </summary>
        public override IMemento<List<object>> Restore(List<object> list)
        {
            Objects.IGraphicObject ggfx = (Objects.IGraphicObject)list[_Index];
            if (ggfx is Objects.GGrouping && !string.IsNullOrEmpty(_propertyelement))
                ggfx = ((Objects.GGrouping)ggfx).FindChildByName(_propertyelement);

            // Current height, read from the same header or cell property that is written below.
            double dHight = (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderHeight : ((Objects.GDataGrid)ggfx).CellHeight).Value;
            IMemento<List<object>> memento_patch;
            if (string.IsNullOrEmpty(_propertyelement))
                memento_patch = new GridHeightMemento(_IsHeader, _Index, dHight);
            else
                memento_patch = new GridHeightMemento(_IsHeader, _Index, _propertyelement, dHight);

            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderHeight : ((Objects.GDataGrid)ggfx).CellHeight).InUndoRedo = true;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderHeight : ((Objects.GDataGrid)ggfx).CellHeight).Value = _Height;
            (_IsHeader ? ((Objects.GDataGrid)ggfx).HeaderHeight : ((Objects.GDataGrid)ggfx).CellHeight).InUndoRedo = false;
            
            // Example: the header height is 20 and this memento holds 30. The header becomes 30
            // and the returned memento holds 20.
            return memento_patch;
        }
    }
    #endregion DataGfxEditColumnHeight
}
