using System.Collections.Generic;

namespace Kernel.Alarm
{
    /// <summary>
    /// An item that can be written as a CSV line, one field a header.
    /// </summary>
    public interface IExportToCsv
    {
        object[] ConvertToCsvLineFields(List<string> lHeaders);
    }
}
