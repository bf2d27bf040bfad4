using System.Collections.Generic;
using System.Threading.Tasks;
using Kernel.Engine;
using OPCUAClientEditor;

namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine : AbstractEngine
    {
        /// <summary>
        /// A document's enable expression changed (doc_activated): its channel's connection and items follow it on a
        /// worker, so the tag change that raised the event is not held up by the connection.
        /// </summary>
        private Task EnableChangedAsync(OPCUADocument document)
        {
            DocumentContext context = new DocumentContext { Document = document, Engine = this };
            return Task.Run(context.RunSubscriptionSync);
        }

        /// <summary>The documents of one channel (its name as key), connected by one worker thread.</summary>
        private sealed partial class DocumentGroupContext
        {
            public OPCUAClientEngine Engine;
            public KeyValuePair<string, List<OPCUADocument>> DocumentGroup;
        }
    }
}
