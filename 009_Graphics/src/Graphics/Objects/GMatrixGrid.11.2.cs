/*
 * Turns a property-changing event raised by one of the grid's child property objects into a single
 * named change notice on the grid. The sender is checked against each stored field in turn, and
 * the first match passes its fixed name to SetChanging and stops. A sender that matches no field
 * is handed to the base class's own handling.
 */
using Kernel.Tag;
using Graphics.Objects.Properties;
using System;
using System.ComponentModel;
namespace Graphics.Objects
{
	#region Class GMatrixGrid : AbstractObject
	//-------------------------------------------------------------------------
	public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
	{
		//---------------------------------------------------------------------
		protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
		{
			// The == here compares object references, so only the very instance held in a field
			// matches. A sender that merely equals it does not match, and a field that is null
			// matches only a null sender.
			if (obj == this.dataSource) { base.SetChanging("MGDataSource"); return; }
			if (obj == this.columnIndex) { base.SetChanging("ColumnIndex"); return; }
			if (obj == this.rowIndex) { base.SetChanging("RowIndex"); return; }
			if (obj == this.depthIndex) { base.SetChanging("DepthIndex"); return; }
			if (obj == this.selectedValue) { base.SetChanging("SelectedValue"); return; }
			if (obj == this.inputEnable) { base.SetChanging("MGInputEnable"); return; }
			if (obj == this.cellAutoSize) { base.SetChanging("CellAutoSize"); return; }
			if (obj == this.columnHeaderBackground) { base.SetChanging("ColumnHeaderBgd"); return; }
			if (obj == this.columnHeaderFgd) { base.SetChanging("ColumnHeaderFgd"); return; }
			if (obj == this.rowHeaderBackground) { base.SetChanging("RowHeaderBgd"); return; }
			if (obj == this.rowHeaderForeground) { base.SetChanging("RowHeaderFgd"); return; }
			if (obj == this.background) { base.SetChanging("MGBackground"); return; }
			if (obj == this.foreground) { base.SetChanging("MGForeground"); return; }
			if (obj == this.lineColor) { base.SetChanging("MGLineColor"); return; }
			if (obj == this.alternatedLineColor) { base.SetChanging("MGAltLineColor"); return; }
			if (obj == this.selectedLine) { base.SetChanging("MGSelectedLine"); return; }
			if (obj == this.rowHeight) { base.SetChanging("MGRowHeight"); return; }
			if (obj == this.columnWidth) { base.SetChanging("MGColumnWidth"); return; }
			if (obj == this.showGridLines) { base.SetChanging("MGShowGridLines"); return; }
			if (obj == this.font) { base.SetChanging("MGFont"); return; }
			if (obj == this.numberOfDecimals) { base.SetChanging("INumberOfDecimals"); return; }
			if (obj == this.esignConfig) { base.SetChanging("MGEsign"); return; }
			
			// Only senders that matched none of the checks above reach the base handler. A matched
			// sender returns early, so it never gets the base class's handling.
			base.ProcessPropertyChanging(obj, e);
		}

	}
	#endregion
}
