using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Tag;
using System.Windows.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// The names GMatrixGrid's pieces give the fields of GMatrixGrid.21.cs (whose constructor the callers
    /// use; each value kept once), and the closure its Subscribe queues.
    /// </summary>
    public partial class GMatrixGrid
    {
        // The data source (the matrix tag).
        private ref GPropEditTag tagDataSource => ref dataSource;
        private ref GPropEditTag matrixSource => ref dataSource;
        private ref GPropEditTag screenTag => ref dataSource;

        // The brushes.
        private ref GPropBrush columnHeaderBgd => ref columnHeaderBackground;
        private ref GPropBrush rowHeaderBgd => ref rowHeaderBackground;
        private ref GPropBrush rowHeaderFgd => ref rowHeaderForeground;
        private ref GPropBrush altLineColor => ref alternatedLineColor;
        private ref GPropBrush secondaryLineColor => ref alternatedLineColor;
        private ref GPropBrush alternateLineColor => ref alternatedLineColor;
        private ref GPropBrush borderColor => ref alternatedLineColor;
        private ref GPropBrush backgroundColor => ref background;

        private ref GFont gFont => ref font;
        private ref GEsignConfig esign => ref esignConfig;

        // The runtime state.
        private ref StackPanel footerPanel => ref ToolbarPanel;
        private ref int currentIndex => ref currentDepth;
        private ref bool isRefreshing => ref IsLocked;
        private ref bool isLoading => ref hasIndexedPath;
        private ref bool hasDynamicVector => ref isDynamicVector;
        private ref string tagNameCache => ref tagName;
        private ref System.Collections.Generic.Dictionary<CellKey, CellBinding> cellTags => ref cellEntries;

        /// <summary>
        /// Subscribe's activation, run on the grid's dispatcher once the cells are built: each cell's
        /// tag is subscribed.
        /// </summary>
        private sealed class EngineRefreshClosure
        {
            public GMatrixGrid owner;
            public IEngine engine;
            public bool refresh;

            public void InvokeEngineRefresh()
            {
                owner.SetCellsSubscription(engine, refresh);
            }
        }
    }

    /// <summary>
    /// The place of a matrix grid's cell: its column and row (the pieces name them also J and I).
    /// </summary>
    public struct CellKey
    {
        public int Column { get; set; }
        public int Row { get; set; }

        public int J { get => Column; set => Column = value; }
        public int I { get => Row; set => Row = value; }
    }

    /// <summary>
    /// A matrix grid cell bound to a tag property: the grid writes an edited cell to it and its
    /// events update the cell. The pieces read the property and the place under several names.
    /// </summary>
    public class CellBinding
    {
        public ITagProperty TagProperty { get; set; }
        public CellKey Key { get; set; }

        public ITagProperty Property { get => TagProperty; set => TagProperty = value; }
        public ITagProperty Tag { get => TagProperty; set => TagProperty = value; }
        public ITagProperty Value { get => TagProperty; set => TagProperty = value; }
        public CellKey Position { get => Key; set => Key = value; }
    }
}
