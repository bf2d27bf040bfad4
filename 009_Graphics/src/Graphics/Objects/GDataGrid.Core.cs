using System.Runtime.Serialization;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// GDataGrid's header and cell format settings, which the core slice's undo steps (GDataGfxs.cs) read
    /// and write and no piece declares, written from those callers. The fields carry the names
    /// the grid's pieces give them (its defaults after deserialization, its handlers, its clone).
    /// </summary>
    public partial class GDataGrid
    {
        [DataMember(Name = "HeaderFormat")]
        private GFont headerFont;
        [DataMember(Name = "CellFormat")]
        private GFont cellFont;
        [DataMember(Name = "HeaderTextAlignment")]
        private GPropCombo headerTextAlignment;
        [DataMember(Name = "CellTextAlignment")]
        private GPropCombo cellTextAlignment;
        [DataMember(Name = "HeaderHeight")]
        private GPropEditDoubleMinMax headerHeight;
        [DataMember(Name = "CellHeight")]
        private GPropEditDoubleMinMax cellHeight;
        [DataMember(Name = "HeaderWrapping")]
        private GPropCombo headerWrapping;
        [DataMember(Name = "TextWrapping")]
        private GPropCombo textWrapping;

        public GFont HeaderFormat { get { return headerFont; } set { headerFont = value; } }
        public GFont CellFormat { get { return cellFont; } set { cellFont = value; } }
        public GPropCombo HeaderTextAlignment { get { return headerTextAlignment; } set { headerTextAlignment = value; } }
        public GPropCombo CellTextAlignment { get { return cellTextAlignment; } set { cellTextAlignment = value; } }
        public GPropEditDoubleMinMax HeaderHeight { get { return headerHeight; } set { headerHeight = value; } }
        public GPropEditDoubleMinMax CellHeight { get { return cellHeight; } set { cellHeight = value; } }
        public GPropCombo HeaderWrapping { get { return headerWrapping; } set { headerWrapping = value; } }
        public GPropCombo TextWrapping { get { return textWrapping; } set { textWrapping = value; } }
    }
}
