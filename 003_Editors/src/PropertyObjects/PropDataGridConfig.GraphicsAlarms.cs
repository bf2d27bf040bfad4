namespace Editors.PropertyObjects
{
    public partial class PropDataGridConfig
    {
        /// <summary>
        /// The values of GridLinesVisibility, as the screen's data grid (009 GDataGrid) compares them through
        /// GPropDataGridConfig.GridLinesVisibilityType and its other piece by number: 0 all lines, 1 the
        /// horizontal ones, 2 the vertical ones, 3 none. Written from those callers.
        /// </summary>
        public static class GridLinesVisibilityType
        {
            public const int All = 0;
            public const int HorizontalOnly = 1;
            public const int VerticalOnly = 2;
            public const int None = 3;
        }
    }
}
