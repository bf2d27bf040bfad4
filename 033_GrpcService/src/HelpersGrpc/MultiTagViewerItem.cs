/*
 * Carries one requested column path into the multi-tag viewer row builder.
 */
using Kernel.Logic;

namespace GrpcService.HelpersGrpc
{
    public class MultiTagViewerItem
    {
        public string Path { get; set; }
        private EnumLogicalExprItemReferenceType ReferenceType { get; set; }
    }
}
