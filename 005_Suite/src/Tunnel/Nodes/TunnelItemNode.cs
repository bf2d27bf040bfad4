/*
 * Builds a tunnel document node whose Source is one tag of a TunItem: a node named exactly "Left
 * Item" gets TagLeft, while any other name gets TagRight. When the object is not a TunItem, this
 * constructor leaves Source unset. Populate and Clean are empty here.
 */
using System.Windows;
using System.Windows.Controls;

using Kernel;
using Kernel.Tag;

using TunnelingEditor;

using RecipeEditor;

namespace Tunnel.Nodes
{
    class TunnelItemNode : App.Tunneling.Views.TunnelDocumentNode
    {
        #region Constructors

        public TunnelItemNode(Suite.Controls.LogicalTreeNodeBase parent, TunnelingEditor.TunDocument eDocument, Kernel.Tag.IReferencedObject eObject, string sName)
            : base(parent, eDocument, eObject, sName)
        {
            // Matching is exact and case-sensitive, so "left item" would take TagRight instead.
            if (sName == "Left Item" && eObject is TunnelingEditor.TunItem)
            {
                
                TunnelingEditor.TunItem eItem = eObject as TunnelingEditor.TunItem;
                Source = eItem.TagLeft;
                // Returning here keeps the TagRight branch below from overwriting the left tag.
                return;

            }

            // Reached for every other name, and for "Left Item" when the object is not a TunItem,
            // in which case this test also fails.
            if (eObject is TunnelingEditor.TunItem)
            {
                TunnelingEditor.TunItem eItem = eObject as TunnelingEditor.TunItem;
                Source = eItem.TagRight;
                return;
            }


        }

        #endregion

        #region LogicalTreeNodeBase Members

        public override void Populate()
        {
        }

        public override void Clean()
        {
        }

        #endregion
    }
}
