using System.Collections.Generic;

namespace LayoutModel
{
	/// <summary>
	/// A node of a layout tree: the layout element it holds, its children in order and, through its
	/// parent, its next sibling. LayoutTreeWalk's extensions walk these nodes.
	/// </summary>
	internal class LayoutNode<T>
	{
		private readonly T element;
		private readonly List<LayoutNode<T>> children = new List<LayoutNode<T>>();
		private LayoutNode<T> parent;

		public LayoutNode(T element)
		{
			this.element = element;
		}

		/// <summary>
		/// Appends a child, taking it from its former parent.
		/// </summary>
		public void Add(LayoutNode<T> child)
		{
			if (child.parent != null)
				child.parent.children.Remove(child);
			child.parent = this;
			children.Add(child);
		}

		/// <summary>
		/// The children, in order.
		/// </summary>
		public IEnumerable<LayoutNode<T>> GetChildren()
		{
			return children.ToArray();
		}

		/// <summary>
		/// The layout element this node holds.
		/// </summary>
		public T GetElement()
		{
			return element;
		}

		/// <summary>
		/// The next child of the same parent; null for the last one and for a root.
		/// </summary>
		public LayoutNode<T> GetNextSibling()
		{
			if (parent == null)
				return null;
			int index = parent.children.IndexOf(this);
			return index + 1 < parent.children.Count ? parent.children[index + 1] : null;
		}
	}
}
