/*
 * A tunneling tree node showing one side's tag of a tunnel item, chosen by its label; populating
 * and cleaning do nothing.
 */
using Kernel.Tag;
using TunnelingEditor;

namespace ReferencedNodes
{
    internal class TunnelItemNode : Tunneling.TunnelingTreeNode
    {
        public TunnelItemNode(Suite.Controls.LogicalTreeNodeBase parent, TunnelingEditor.TunDocument document, Kernel.Tag.IReferencedObject referencedObject, string label) : base(parent, document, referencedObject, label)
		{
            if (referencedObject is TunItem)
			{
				TunItem item=referencedObject as TunItem;
				// Exactly "Left Item" picks the left tag; any other label picks the right.
				if(label=="Left Item")
				{
                    Item = item.TagLeft;
                }
				else
				{
                    Item = item.TagRight;
                }			
			}
		}

        public override void Populate()
        {
        }

        public override void Clean()
        {
        }

    }
}
