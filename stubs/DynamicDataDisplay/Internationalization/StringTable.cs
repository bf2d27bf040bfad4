// Stands in for DynamicDataDisplay (the vendor's fork): the texts of the trend's toolbar (English).
namespace Microsoft.Research.DynamicDataDisplay.Internationalization
{
    public static class StringTable
    {
        public static string Trend_Menu_Play => "Play";

        public static string Trend_Menu_Pause => "Pause";

        public static string Trend_Menu_AddPen => "Add pen";

        public static string Trend_Menu_SingleScale => "Single scale";

        public static string Trend_Menu_MultipleScales => "Multiple scales";

        public static string Trend_Menu_AutoScale => "Auto scale";

        public static string Trend_Show_DataGrid_Pens => "Show pens";

        public static string Trend_ZoomIn => "Zoom in";

        public static string Trend_ZoomOut => "Zoom out";
    }
}
