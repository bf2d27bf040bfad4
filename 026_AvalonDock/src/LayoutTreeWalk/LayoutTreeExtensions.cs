using System.Collections.Generic;
using AvalonDock;

namespace LayoutTreeWalk
{
	internal static class LayoutTreeExtensions
	{
		/// <summary>
		/// Yields descendants depth-first in pre-order, so each child comes before its own subtree.
		/// </summary>
		public static IEnumerable<LayoutModel.LayoutNode<T>> WalkDescendants<T>(this LayoutModel.LayoutNode<T> node)
		{
			foreach (LayoutModel.LayoutNode<T> child in node.GetChildren())
			{
				// A DockingManager child is skipped together with its whole subtree, because
				// recursion never reaches it.
				if (child.GetElement() is DockingManager)
				{
					continue;
				}
				yield return child;
				foreach (LayoutModel.LayoutNode<T> descendant in LayoutTreeExtensions.WalkDescendants<T>(child))
				{
					yield return descendant;
				}
			}
		}

		/// <summary>
		/// Yields only the siblings after this node, in order, and excludes the node itself.
		/// </summary>
		public static IEnumerable<LayoutModel.LayoutNode<T>> WalkSiblings<T>(this LayoutModel.LayoutNode<T> node)
		{
			LayoutModel.LayoutNode<T> sibling = node.GetNextSibling();
			while (sibling != null)
			{
				yield return sibling;
				sibling = sibling.GetNextSibling();
			}
		}

		/// <summary>
		/// Unlike WalkDescendants, this yields direct children only and does not skip
		/// DockingManager elements.
		/// </summary>
		public static IEnumerable<LayoutModel.LayoutNode<T>> WalkChildren<T>(this LayoutModel.LayoutNode<T> node)
		{
			foreach (LayoutModel.LayoutNode<T> child in node.GetChildren())
			{
				yield return child;
			}
		}
	}
}
