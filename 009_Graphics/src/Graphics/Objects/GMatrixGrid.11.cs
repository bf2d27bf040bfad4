using System;
using System.ComponentModel;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    /// <summary>
    /// The header of item A Mathrix Grid (Table)
    /// </summary>
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {

/// <summary>
/// Processes the property changing.
/// </summary>
/// <remarks>This method reports the change under the name of the exposed property that owns the changing value</remarks>
/// <param name="obj">The obj.</param>
/// <param name="e">The <see cref="PropertyChangingEventArgs"/> instance containing the event data.</param>
protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e) {
    // Each test is a reference comparison, because obj is typed as object, so a change is matched
    // only when the sender is the very instance held in the field. If two fields share one
    // instance, only the earlier test reports it. Decimals are reported under the name
    // INumberOfDecimals, not under a property name. Any sender not listed here is passed on to the
    // base class.
    if (obj == columnWidth) SetChanging(nameof(MGColumnWidth));
    else if (obj == rowHeight) SetChanging(nameof(MGRowHeight));
    else if (obj == lineColor) SetChanging(nameof(MGLineColor));
    else if (obj == alternatedLineColor) SetChanging(nameof(MGAltLineColor));
    else if (obj == selectedLine) SetChanging(nameof(MGSelectedLine));
    else if (obj == showGridLines) SetChanging(nameof(MGShowGridLines));
    else if (obj == rowHeaderFgd)  SetChanging(nameof(RowHeaderFgd));
    else if (obj == rowHeaderBgd) SetChanging(nameof(RowHeaderBgd));
    else if (obj == columnHeaderFgd) SetChanging(nameof(ColumnHeaderFgd));
    else if (obj == columnHeaderBgd) SetChanging(nameof(ColumnHeaderBgd));
    else if (obj == background) SetChanging(nameof(MGBackground));
    else if (obj == foreground) SetChanging(nameof(MGForeground));

    //  Simple Presentation
    else if (obj == inputEnable) SetChanging(nameof(MGInputEnable));
    else if (obj == cellAutoSize) SetChanging(nameof(CellAutoSize));


    //  Font
    else if (obj == gFont) SetChanging(nameof(MGFont));

    else if (obj == dataSource) SetChanging(nameof(MGDataSource));
    //  N. of Decimals
    else if (obj == numberOfDecimals) SetChanging(nameof(INumberOfDecimals));
    //  ESignature
    else if (obj == esign) SetChanging(nameof(MGEsign));

    //  Items
    else if (obj == columnIndex) SetChanging(nameof(ColumnIndex));
    else if (obj == rowIndex) SetChanging(nameof(RowIndex));
    else if (obj == depthIndex) SetChanging(nameof(DepthIndex));
    else if (obj == selectedValue) SetChanging(nameof(SelectedValue));
    else base.ProcessPropertyChanging(obj, e);
}
    }
}
