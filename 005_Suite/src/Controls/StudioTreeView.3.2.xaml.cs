/*
 * Creates the tree view's shared routed command once, when the type is first used.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Suite.Controls;

public partial class StudioTreeView : TreeView
{
	static StudioTreeView()
	{
		MyCommand = new RoutedCommand();
	}
}
