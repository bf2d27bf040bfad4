/*
 * Produces new OPC HDA item property objects, returned through the item interface.
 */
using OPCHDAClientEditor.OPCHDAKernel;

namespace OPCHDAClientEditor
{
    public class OPCHDAFactory
    {
        public IOPCHDAItem Create()
        {
            return new OPCHDAItemProperties();
        }
    }
}
