/*
 * A WPF editor control that sorts its tab control's tabs into script tabs and object tabs by name,
 * and remembers the last tab of each kind through two filtered properties. The completion handler
 * is registered when the control loads and removed when it unloads, and it stores each completed
 * text in completionText. Tree collapse events are passed on to the bound GraphicItem models. A
 * static helper tells whether a text prefix ends inside an open quoted string.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Rendering;
using System.ComponentModel;
using WPFHelpers;
using WPFHelpers.Controls;
using System.Windows.Input;

namespace Graphics
{
	/// <summary>
	/// Interaction logic for ScriptObject.xaml
	/// </summary>
	public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
	{
		#region C'tor

		public ScriptObject()
		{
			InitializeComponent();

			// Tabs whose name contains "tabItemSCR" go to scriptTabs, and every other tab goes to
			// objectTabs.
			foreach (TabItem tabItem in tabControl1.Items)
			{
				if (tabItem.Name.Contains("tabItemSCR"))
				{
					scriptTabs.Add(tabItem);
				}
				else
				{
					objectTabs.Add(tabItem);
				}
			}

			this.PreviewMouseRightButtonDown += new MouseButtonEventHandler(OnEditorMouseUp2);

			// This is a deferred LINQ query, so the filter runs again against the current Items
			// each time it is enumerated.
			filteredTabs = tabControl1.Items.Cast<TabItem>().Where(TabVisibilityFilter.IsVisibleTab);

			LastGrapTabItem = this.tabItemSCR_OnOpen;
			LastObjTabItem = this.tabItemOBJ_MouseUp;
			isTabSwitching = true;
		}

		#endregion

		#region Properties

		public TabItem LastObjTabItem
		{
			get { return currentObjTab; }
			set
			{
				// Stores any tab except the three script event tabs; null or the current tab
				// leaves it unchanged.
				if (
					value != null &&
                    value.Name != "tabItemSCR_OnWhile" &&
                    value.Name != "tabItemSCR_OnClose" &&
                    value.Name != "tabItemSCR_OnOpen" &&
					currentObjTab != value)
				{
					currentObjTab = value;
				}
			}
		}

		public TabItem LastGrapTabItem
		{
			get { return currentScrTab; }
			set
			{
				// Accepts only the three script event tabs, the opposite of LastObjTabItem.
				if (
					value != null &&
					(value.Name == "tabItemSCR_OnWhile" ||
                    value.Name == "tabItemSCR_OnClose" ||
                    value.Name == "tabItemSCR_OnOpen") &&
					currentScrTab != value)
				{
					currentScrTab = value;
				}
			}
		}
		public bool UseTagInitiator
		{
			get { return isTabSwitching; }
			set { isTabSwitching = value; }
		}

		public bool Reloading
		{
			get { return isTextChanging; }
			set { isTextChanging = value; }
		}
		#endregion

		#region Events

		void HandleUnloaded(object sender, RoutedEventArgs e)
		{
			// A new delegate for the same method on the same instance compares equal, so this
			// removes the handler added in HandleLoaded.
			WPFHelpers.MyCompletionData.UnregisterOnCompleteMyCompletionDataEvent(new WPFHelpers.MyCompletionData.CompleteMyCompletionDataHandler(OnCompletionReceived));
		}

		void OnTreeItemCollapsed(object sender, RoutedEventArgs e)
		{
			GraphicItem graphicItem;

			if ((e.OriginalSource as WPFHelpers.Controls.ExtendedTreeViewItem) != null)
			{
				var ele = e.OriginalSource as WPFHelpers.Controls.ExtendedTreeViewItem;

				if ((ele != null))
				{
					if ((graphicItem = ele.DataContext as GraphicItem) != null)
					{
						// An item not yet updated gets OnItemExpanded even on collapse; otherwise
						// the item, its visual subtree and its direct children are collapsed.
						if (graphicItem.AlreadyUpdated == false)
						{
							graphicItem.OnItemExpanded(e);
						}
						else
						{
							graphicItem.OnItemCollapsed(e);
							WPFHelpers.Utils.TreeViewHelper.CollapsAll(ele);
							foreach (GraphicItem child in graphicItem.Children)
							{
								child.OnItemCollapsed(e);
							}
						}
					}
				}
			}
		}
		void HandleLoaded(object sender, RoutedEventArgs e)
		{
			WPFHelpers.MyCompletionData.RegisterOnCompleteMyCompletionDataEvent(new WPFHelpers.MyCompletionData.CompleteMyCompletionDataHandler(OnCompletionReceived));
		}
        #region CompleteTextEditor

		void OnCompletionReceived(string item)
		{
			completionText = item;
		}

		/// <summary>
		/// Scans the first length characters, with ch holding the open quote or a space. For "say
		/// 'hi" with length 7, the quote opens and never closes, so the result is true. Text
		/// shorter than 2 characters, or length 0, gives false.
		/// </summary>
		private static bool EndsInsideToken(object in1, int length)
		{
			if (((string)in1).Length >= 2 && length != 0)
			{
				char lastChar = '\0';
				char ch = ' ';
				var subText = ((string)in1).Substring(0, length);

				for (int i = 0; i < subText.Length; i++)
				{
					char currentChar = subText[i];

					if (ch == ' ' && currentChar == '\'')
					{
						ch = currentChar;
						lastChar = currentChar;
						continue;
					}
					if (ch == ' ' && currentChar == '"')
					{
						ch = currentChar;
						lastChar = currentChar;
						continue;
					}
					if (ch != currentChar)
					{
						lastChar = currentChar;
						continue;
					}

					// A quote after a backslash is escaped, so the string stays open.
					if (lastChar == '\\') { lastChar = currentChar; continue; }

					ch = ' ';
					lastChar = currentChar;
				}

				bool reg = ch != ' ';

				return reg;
			}
			else
			{
				return false;
			}
		}
		#endregion
		#endregion Events
	}
}
