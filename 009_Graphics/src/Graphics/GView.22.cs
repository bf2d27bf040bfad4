using Editors;
using System.Windows.Controls;

namespace Graphics
{
    public partial class GView : Grid, IView
    {
        public delegate void ClearReferenceEventHandler(string GraphicName);
        public delegate void MsgHandler(object oSelectedObject);
#if false // repeat of GView.25.xaml.cs
        /// <summary>
        /// Invokers may omit finalize, which then arrives as false.
        /// </summary>
        public delegate void UpdateSaveHTMLDocsHandler(string documentName, string obejctName, bool finalize = false);
        public delegate void StartSaveHTMLDocsHandler(int numberOfDocuments);
#endif
        public delegate void UpdateImagesFolderHandler(string path);

        /// <summary>
        /// Each member carries an explicit value, so reordering or inserting members never shifts
        /// the others. None is 0, which is also what an unset field of this type holds.
        /// </summary>
        public enum GraphicsObjects
        {
            None = 0,
            Button = 1,
            TextBox = 2,
            CheckBox = 3,
            ComboBox = 4,
            Bitmap = 5,
            MultitagViewer = 6,
            MatrixGrid = 7,
            RadioButton = 8,
            Alarm = 9,
            Line = 10,
            Rectangle = 11,
            Ellipse = 12,
            PolyLine = 13,
            Polygon = 14,
            Label = 15,
            Grouping = 16,
            NetControl = 17,
            GroupBox = 18,
            Tab = 19,
            Menu = 20,
            GroupScreen = 21,
            Trend = 22,
            TrendScottPlot = 23,
            BarGraph = 24,
            ScatterGraph = 25,
            PieGraph = 26,
            Symbol = 27,
            UserObject = 28,
            DataGrid = 29,
            Dashboard =30,
            Slider=31,
            VideoPlayer=32,
            Browser =33,
            ListBox =34,
            DateTimePicker =35,
            SmartMessage=36
        }

        protected delegate void OnMouseWhile();
        public delegate bool UnCheckRibbon();
        public delegate void SelectDocPropertiesHandler();
        public delegate bool LogicObjectsHasErrorHandler();
    }
}
