/*
 * Flag values for tree nodes: None is 0 and IsExpanded is 4.
 */
namespace TreeNodes
{
	internal enum NodeFlags
	{
		None,

		IsExpanded = 4
	}
}
