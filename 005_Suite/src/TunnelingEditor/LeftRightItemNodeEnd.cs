using Kernel.Tag;
using Suite.Controls;

namespace TunnelingEditor
{
    /// <summary>
    /// The left or right end of a tunnel item under a LeftRightItemNodeDocument, declared in no file under the code's
    /// own name: a leaf node named "Left Item" or "Right Item", as ReferencedNodes.TunnelItemNode is for TunnelingTreeNode.
    /// </summary>
    internal class LeftRightItemNodeEnd : LogicalTreeNodeDocument
    {
        public LeftRightItemNodeEnd(LogicalTreeNodeBase parent, TunnelingEditor.TunDocument document, IReferencedObject referencedObject, string label)
            : base(parent, document, referencedObject, label)
        {
        }

        public override void Populate()
        {
        }

        public override void Clean()
        {
        }
    }
}
