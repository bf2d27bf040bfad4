/*
 * Value record pairing a cell's row, column and depth with its Rect.
 */
using Layout;
using System.Windows;

namespace LayoutData
{
	internal struct GridCell
	{
		public int Row;

		public int Column;

		public int Depth;

		public CellBounds Start;

		public CellBounds End;

		public Rect Bounds;
	}
}
