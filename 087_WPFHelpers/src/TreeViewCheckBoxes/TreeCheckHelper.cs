/*
 * Works out check-box layout and check-state changes for the items of a tree view whose containers
 * are ExtendedTreeViewItem. Each method looks only at containers that the ItemContainerGenerator
 * has already produced for the items of the current level. ItemsHaveCheckBoxes decides whether a
 * level reserves check-box space. CollectCheckChanges and RefreshItemsRecursive sort items into
 * shared check and uncheck lists. The refresh hands those lists to the tree's InvokeCheckEvent
 * once a node counter kept on the tree falls to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using WPFHelpers.Controls;
using WPFHelpers.Utils;
namespace TreeViewCheckBoxes
{
	internal abstract class TreeCheckHelper
	{
		#region ----------------------------- Public Methods -----------------------------

		/// <summary>
		/// Check if the items of the container show a check box.
		/// </summary>
		internal static bool ItemsHaveCheckBoxes(object container, bool showSpace)
		{
			// Check and update the CheckBox property's value.
			bool check = showSpace;
			// Items are buffered only while the answer is still unknown, because a later item with
			// a check box changes the space needed by the earlier ones.
			List<ExtendedTreeViewItem> uncheck = null;
			
			if (check == false)
			{
				uncheck = new List<ExtendedTreeViewItem>();
			}
			
			IEnumerator subenum = ((IEnumerable)((ItemsControl)container).Items).GetEnumerator();
			
			try
			{
				while (subenum.MoveNext())
				{
					object value = subenum.Current;
					ExtendedTreeViewItem item = ((ItemsControl)container).ItemContainerGenerator.ContainerFromItem(value)
						as ExtendedTreeViewItem;
					
					if (item != null)
					{
						// For example, with items A (no box), B (box) and C, A and B are buffered,
						// check turns true at B, C is set directly, and A and B get true at the
						// end.
						if (check == true)
						{
							item.ShowCheckBoxSpace = true;
						}
						else
						{
							uncheck.Add(item);
							check = check || item.ShowCheckBox;
						}
					}
				}
			}
			finally
			{
				// Disposes the enumerator the way a foreach loop would.
				IDisposable disposable = subenum as IDisposable;
				
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			
			if (uncheck != null)
			{
				uncheck.ForEach(item => item.ShowCheckBoxSpace = check);
			}
			
			return check;
		}

		/// <summary>
		/// Collect the child items whose check state changes when the item's check box is toggled.
		/// </summary>
		internal static void CollectCheckChanges(object parent, bool? isChecked, ItemCheckBehavior checkBehavior, List<object> checkList, List<object> uncheckList)
		{
			if (((ItemsControl)parent).Items.Count > 0)
			{
				if (checkBehavior == ItemCheckBehavior.UserWithChildToggle)
				{
					foreach (object item in ((ItemsControl)parent).Items)
					{
						ExtendedTreeViewItem obj = ((ItemsControl)parent).ItemContainerGenerator.ContainerFromItem(item) as ExtendedTreeViewItem;
						
						if (checkList != null && uncheckList != null)
						{
							bool hideNode = obj != null;
							
							// An item with no generated container is always recorded, while a
							// realized one is recorded only if its state differs and CanUncheck
							// allows it.
							if (obj == null || (obj.IsChecked.Equals(isChecked) == false && obj.CanUncheck() == true))
							{
								if (isChecked == true)
								{
									checkList.Add(item);
								}
								else
								{
									// A null isChecked also lands in the uncheck list.
									uncheckList.Add(item);
								}
							}
							
							if (hideNode == true)
							{
								// Lets the child carry on collecting with the same two lists.
								obj.CheckItem(isChecked, checkList, uncheckList);
							}
						}
						else if (obj != null)
						{
							// Without both lists, the change is applied at once, using the parent
							// item's behavior rather than the child's.
							PropagateCheck(isChecked, obj, ((ExtendedTreeViewItem)parent).CheckBehavior);
						}
					}
				}
			}
		}

		internal static void PropagateCheck(bool? isChecked, object node, ItemCheckBehavior checkBehavior)
		{
			// Any other behavior leaves the node unchanged.
			if (checkBehavior == ItemCheckBehavior.UserWithChildToggle)
			{
				((ExtendedTreeViewItem)node).CheckItem(isChecked);
			}
		}

		/// <summary>
		/// Refresh the check states of all items in the tree-view.
		/// </summary>
		/// <param name="nodes">
		/// The enumerable collection which contains values to check.
		/// </param>
		internal static void RefreshCheckStates(object treeView, Dictionary<object, bool> nodes, bool asEvent, bool byValues)
		{
			// These lists are shared by the whole walk and passed to the final event.
			List<object> checkList = new List<object>();
			List<object> uncheckList = new List<object>();
			((ExtendedTreeView)treeView).SetAllNodeCount(1);
			
			RefreshItemsRecursive(treeView, treeView, nodes, checkList, uncheckList, asEvent, byValues);
		}

		internal static void RefreshItemsRecursive(object item, object parent, Dictionary<object, bool> nodes, List<object> checkList, List<object> uncheckList, bool asEvent, bool byValues)
		{
			((ExtendedTreeView)item).SetAllNodeCount(((ExtendedTreeView)item).GetAllNodeCount() + ((ItemsControl)parent).Items.Count);
			((ExtendedTreeView)item).SetAllNodeCount(((ExtendedTreeView)item).GetAllNodeCount() - 1);
			foreach (object value in ((ItemsControl)parent).Items)
			{
				ExtendedTreeViewItem container = ((ItemsControl)parent).ItemContainerGenerator.ContainerFromItem(value) as ExtendedTreeViewItem;
				
				object check = value;
				if (byValues == true)
				{
					// By values, the key looked up in nodes is the item's value at the tree's
					// SelectedValuePath, not the item itself.
					check = BindingHelper.Eval<object>(value, ((TreeView)item).SelectedValuePath);
				}
				
				bool isChecked = nodes.ContainsKey(check) ||
					(container.CheckBehavior == ItemCheckBehavior.UserWithChildToggle && container.CheckForChecked() == true);
				
				if (container.CanUncheck() == true)
				{
					if (container.IsChecked.Equals(isChecked) == false)
					{
						if (isChecked == true)
						{
							checkList.Add(value);
						}
						else
						{
							uncheckList.Add(value);
						}
					}
				}
				
				// Called even when no change was recorded for this item.
				container.CheckAll(new bool?(isChecked), nodes, checkList, uncheckList, asEvent,
					byValues);
			}
			
			// The check event fires only at a level without items once the count has reached zero.
			if (((ExtendedTreeView)item).GetAllNodeCount() == 0 && ((ItemsControl)parent).Items.Count == 0)
			{
				CheckAllFinal(item, checkList, uncheckList);
			}
		}

		private static void CheckAllFinal (object item, List<object> checkList, List<object> uncheckList)
		{
			((ExtendedTreeView)item).InvokeCheckEvent(checkList, uncheckList);
		}

		#endregion
	}
}
