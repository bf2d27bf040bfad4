/*
 * Runs the given document's ShowDialog on a thread-pool thread, and the returned task finishes
 * only when that call returns.
 */
using System;
using System.Threading.Tasks;

using Kernel.Tag;
using Kernel.Engine;

using ConfigSuite;

namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine : Kernel.Engine.AbstractEngine
    {
        #region Engine Methods

        public async Task RunEditor(OPCUAClientEditor.OPCUADocument docOpcUa)
        {
            // Exceptions thrown by ShowDialog reach the caller through this await.
            await Task.Run(() => docOpcUa.ShowDialog());
        }

        #endregion
    }
}
