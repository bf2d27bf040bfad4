using System;

using System.Windows.Media;

namespace WPFHelpers.Controls.ColorPicker
{
    /// <summary>
    /// A swatch in the basic colour grid, holding its colour, hex text and grid position.
    /// </summary>
    public class BasicColorMark
    {
        private Color markColor;
        private Int32 row, column;
        private String strHexColor;

        /// <summary>
        /// Initializes new instance of BasicColorMark
        /// </summary>
        /// <param name="R">Red value</param>
        /// <param name="G">Green value</param>
        /// <param name="B">Blue value</param>
        public BasicColorMark (Int32 R, Int32 G, Int32 B)
        {
            // Alpha is always 255, so every swatch is fully opaque.
            markColor = Color.FromArgb ( 255, (Byte)R, (Byte)G, (Byte)B );

            // Each channel is padded to two hex digits. Example: (255, 10, 0) gives "#FFFF0A00".
            strHexColor = "#FF" + (R.ToString ( "X" ).Length == 2 ? R.ToString ( "X" ) : "0" + R.ToString ( "X" )) +
                (G.ToString ( "X" ).Length == 2 ? G.ToString ( "X" ) : "0" + G.ToString ( "X" )) + (B.ToString ( "X" ).Length == 2 ? B.ToString ( "X" ) : "0" + B.ToString ( "X" ));
        }

        /// <summary>
        /// Mark color
        /// </summary>
        public Color MarkColor
        {
            get { return markColor; }
        }

        /// <summary>
        /// Row
        /// </summary>
        public Int32 Row
        {
            // Row and Column are only stored here; nothing in this class computes them.
            set { row = value; }
            get { return row; }
        }

        /// <summary>
        /// Column
        /// </summary>
        public Int32 Column
        {
            set { column = value; }
            get { return column; }
        }

        /// <summary>
        /// Hex color value
        /// </summary>
        public String HexColor
        {
            get { return strHexColor; }
        }
    }
}
