using Kernel.Helpers;

namespace GrpcService.Services
{
    /// <summary>
    /// Members the MasterListenerService pieces call and none declares.
    /// </summary>
    public partial class MasterListenerService
    {
        /// <summary>Removes a handler from the activate-runtime list (as the other lists' Remove*Handler do).</summary>
        private static void RemoveActivateRuntimeHandler(ActivateRuntimeHandler value)
        {
            activateRuntimeCallbacks -= value;
        }

        /// <summary>
        /// Forgets the master this server was set to follow (SetMasterServer), so HasMasterConfigured
        /// reports none until a master is set again.
        /// </summary>
        private static void ClearRedundancy_()
        {
            RedundancyHelper.MasterInfo = null;
        }
    }
}
