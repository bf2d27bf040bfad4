/*
 * Runs a driver document's property loading against this engine on a thread-pool thread.
 */
using System.Threading.Tasks;
using Kernel.Engine;

namespace DriverEngine;

public partial class DriverEngine : AbstractEngine
{
    public async Task LoadDocumentAsync(DriverEditor.DriverDocument doc, bool tryReconnect = false, bool isAutoReadEnabledChanged = false)
    {
        // Exceptions thrown by LoadProperties surface to the caller at this await.
        await Task.Run(() => doc.LoadProperties(this, tryReconnect, isAutoReadEnabledChanged));
    }
}
