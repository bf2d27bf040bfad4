using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using TagsEditor.Controls.TagsList;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;

namespace TagsEditor.Controls;

public partial class TagsObject : UserControl, IDisposable, IComponentConnector, IStyleConnector
{
	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "9.0.8.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IStyleConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 2:
			{
				EventSetter eventSetter = new EventSetter();
				eventSetter.Event = ButtonBase.ClickEvent;
				eventSetter.Handler = new RoutedEventHandler(SelectColumn_Click);
				((Style)target).Setters.Add(eventSetter);
				break;
			}
		case 3:
			((MenuItem)target).Loaded += MenuItem_Loaded;
			break;
		case 4:
			((MenuItem)target).Click += OnAddButtonClick;
			((MenuItem)target).Loaded += OnSortAscendingClick;
			break;
		case 5:
			((MenuItem)target).Click += ResetSorting;
			((MenuItem)target).Loaded += DescendingMenuItem_Loaded;
			break;
		case 6:
			((PhiTextBox)target).PreviewKeyUp += OnTagsKeyDown;
			break;
		case 7:
			((Button)target).Click += ClearValueButton_Click;
			break;
		case 8:
			((Button)target).Click += OnSaveClick;
			break;
		case 9:
			((Button)target).Click += OnLoadTranslationClick;
			break;
		case 10:
			((System.Windows.Controls.ComboBox)target).SelectionChanged += ComboBox_SelectionChanged;
			break;
		case 11:
			((System.Windows.Controls.ComboBox)target).SelectionChanged += ComboBox_SelectionChanged;
			break;
		case 12:
			((CheckBox)target).Click += DynamicCheckBox_Click;
			break;
		case 13:
			((CheckBox)target).Click += DynamicCheckBox_Click;
			break;
		}
	}

	[Serializable]
	private sealed class DelegateCache
	{
		public static readonly DelegateCache Singleton;

		public static Func<MenuItem, bool> SubmenuOpenFilter;

		public static Func<DataGridCellInfo, int> CellIndexSelector;

		public static Predicate<string> EmptyTextPredicate;

		static DelegateCache()
		{
			Singleton = new DelegateCache();
		}

		public DelegateCache()
		{
		}

		internal bool TestSubmenuOpen(MenuItem m)
		{
			return m.IsSubmenuOpen;
		}

		internal int GetCellIndex(DataGridCellInfo cell)
		{
			return ((DataWrapper<TagWrapper>)cell.Item).Index;
		}

		internal bool IsEmptyString(string oItem)
		{
			return oItem.CompareTo("") == 0;
		}
	}
}
