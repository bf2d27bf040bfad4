/*
 * A WPF control for choosing which graphic documents (.gra files under Paths.GraphicsPath) become
 * tabs of the owner document named by OwnerName. Setting Initialize to true, or changing
 * TabConfiguration while Initialize is true, runs CreateGroupEditor. That method disposes the
 * cached documents, reopens the owner and refills lsbAllGraphics with every other graphic. Items
 * enter lsbSelectedTabs by drag and drop or by button, but only after ExistItem has checked that
 * the candidate document never leads back to the owner. A move is done as a remove followed by an
 * insert, wrapped in TabConfiguration.IsMoving and the OnItemMoving/OnItemMoved calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors.Controls;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

#pragma warning disable 1591

namespace Suite.Controls.GridProperty.UserControls
{
	/// <summary>
	///     Interaction logic for TabConfig.xaml
	/// </summary>
	[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
	public partial class TabConfig : System.Windows.Controls.UserControl, IPGUserControl
	{
		#region Static Properties

		#region OwnerName

		/// <summary>
		/// Name of the document whose tabs are being edited; it binds two-way by default and is
		/// coerced to an empty string instead of null.
		/// </summary>
		public static readonly DependencyProperty
			OwnerNameProperty = 	DependencyProperty.Register(
                "OwnerName",
                typeof(string),
                typeof(TabConfig),
                new FrameworkPropertyMetadata(
                    "",
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OwnerName_PropertyChange,
                    OwnerName_Coerce));

		private static object OwnerName_Coerce(DependencyObject d, object baseValue)
		{
			return baseValue != null ? baseValue : "";
		}

		/// <summary>
		/// Removes the owner's own entry from the available list so a document cannot be added as a
		/// tab of itself. The source is a plain List with no change notification, so ItemsSource is
		/// cleared and reassigned to make the ListBox redraw.
		/// </summary>
		private static void OwnerName_PropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			var oTabConfig = d as TabConfig;
			if (oTabConfig == null)
			{
				return;
			}

			var oItems = oTabConfig.lsbAllGraphics.ItemsSource as List<ListBoxItem>;
			if (oItems == null)
			{
				return;
			}

			// Content is compared with object Equals, so only an entry whose content is the same
			// string as OwnerName matches.
			var oOwnerItem = oItems.FirstOrDefault(oListBoxItem => oListBoxItem.Content.Equals(oTabConfig.OwnerName));

			if (oOwnerItem == null)
			{
				return;
			}

			oItems.Remove(oOwnerItem);

			oTabConfig.lsbAllGraphics.ItemsSource = null;
			oTabConfig.lsbAllGraphics.ItemsSource = oItems;
		}

		#endregion

		#region TabConfiguration

		public static readonly DependencyProperty
			TabConfigurationProperty =
				DependencyProperty.Register("TabConfiguration",
					typeof(GTabConfig), typeof(TabConfig),
					new FrameworkPropertyMetadata(new GTabConfig(),
						FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
						TabConfiguration_PropertyChange,
						TabConfiguration_Coerce));

		/// <summary>
		/// A null value becomes a new GTabConfig, so the TabConfiguration getter can be
		/// dereferenced without a null check.
		/// </summary>
		private static object TabConfiguration_Coerce(DependencyObject d, object baseValue)
		{
			return baseValue ?? new GTabConfig();
		}

		/// <summary>
		/// The rebuild only runs once Initialize is true, so setting the configuration before that
		/// opens no documents.
		/// </summary>
		private static void TabConfiguration_PropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			var oTabConfig = d as TabConfig;
			if (oTabConfig != null && oTabConfig.Initialize)
			{
				oTabConfig.CreateGroupEditor();
			}
		}

		#endregion

		#endregion

		#region Private Properties

		private bool _initialize;
		private ItemsControl _itemsControl;

		/// <summary>
		/// Opened documents keyed by the name relative to GraphicsPath without extension; the owner
		/// is stored here under OwnerName.
		/// </summary>
		private Dictionary<string, GDocument> _tabsGrapDocs;
		/// <summary>
		/// Loop-check state per document name: null means not checked yet, true means no path back
		/// to the owner was found, false means it leads back to the owner.
		/// </summary>
		private Dictionary<string, bool?> _visited;
		private GDocument _currentTabGDocument;
		/// <summary>
		/// Each assignment of true rebuilds everything, even when the value was already true.
		/// </summary>
		public bool Initialize { get => _initialize; set { _initialize = value; if (_initialize) CreateGroupEditor(); } }

		/// <summary>
		/// Names of the available graphics; LoopVerification only follows references that appear in
		/// this list.
		/// </summary>
		private List<string> _docs;
		private GEditor _tabGroupEditor;

		#endregion

		#region Properties

		public string OwnerName
		{
			get => this.GetValue(OwnerNameProperty) as string ?? this.TabConfiguration.Owner;
			set => this.SetValue(OwnerNameProperty, value);
		}

		public GTabConfig TabConfiguration
		{
			get => (GTabConfig)this.GetValue(TabConfigurationProperty);
			set => this.SetValue(TabConfigurationProperty, value);
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Both lists take drops and start drags on mouse press; only the selected-tabs list
		/// handles the Delete key.
		/// </summary>
		public TabConfig()
		{
			InitializeComponent();
            this._itemsControl = new ItemsControl();
			this._tabsGrapDocs = new Dictionary<string, GDocument>();
			this._visited = new Dictionary<string, bool?>();
			_docs = new List<string>();
			_tabGroupEditor = new GEditor();

			this.lsbAllGraphics.Drop += this.List_OnDrop;
			this.lsbAllGraphics.PreviewMouseLeftButtonDown += this.ListMouseDown;
			this.lsbSelectedTabs.Drop += this.List_OnDrop;
			this.lsbSelectedTabs.PreviewMouseLeftButtonDown += this.ListMouseDown;
			this.lsbSelectedTabs.PreviewKeyDown += this.lsb_KeyDown;
		}

		#endregion

		#region Methods

		#region Internal Methods

		/// <summary>
		/// Starts a fresh session: every cached document is disposed and the loop-check state is
		/// cleared before the owner is reopened, because results from the previous owner would be
		/// wrong for a new one.
		/// </summary>
		private void CreateGroupEditor( )
		{
			if (this.lsbAllGraphics.ItemsSource != null)
			{
				this.lsbAllGraphics.ItemsSource = null;
			}

			if (this._currentTabGDocument != null)
			{
				this._currentTabGDocument.Dispose();
				this._currentTabGDocument = null;
			}

			foreach (var oDoc in this._tabsGrapDocs)
			{
				if (oDoc.Value != null)
				{
					oDoc.Value.Dispose();
				}
			}

			this._tabsGrapDocs.Clear();
			this._visited.Clear();
			this._docs.Clear();

			// For example, owner "Main" opens GraphicsPath + "Main.gra".
			this._currentTabGDocument =
				this._tabGroupEditor.CreateDocument(Paths.GraphicsPath + this.OwnerName + ".gra") as GDocument;
			
			this._tabsGrapDocs.Add(this.OwnerName, this._currentTabGDocument);

			var aDocuments = new List<string>();
			var oItems = new List<ListBoxItem>();

			// Collects the document names in GraphicsPath and its subfolders; the loop below skips
			// the owner's own name.
			Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, aDocuments, "*.gra", "");

			foreach (var oDocument in aDocuments)
			{
				if (oDocument == this.OwnerName)
				{
					continue;
				}

				this._docs.Add(oDocument);

				var oListItem = new ListBoxItem();
				oListItem.Content = oDocument;
				oItems.Add(oListItem);
			}

			this.lsbAllGraphics.ItemsSource = oItems;
		}

		/// <summary>
		/// The while loop ends with break after one pass, so each Delete press removes one selected
		/// item, and only when something is selected.
		/// </summary>
		private void lsb_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete)
			{
				while (this.lsbSelectedTabs.SelectedItem != null)
				{
					this.ReloadItems();
					break;
				}
			}
		}

		/// <summary>
		/// Removes the selected tab from the collection behind lsbSelectedTabs, which must be a
		/// PHIObservableCollectionWpf&lt;GTabItem&gt;, then refreshes the view.
		/// </summary>
		private void ReloadItems()
		{
			var oItems = this.lsbSelectedTabs.ItemsSource as PHIObservableCollectionWpf<GTabItem>;
			
			oItems.Remove(this.lsbSelectedTabs.SelectedItem as GTabItem);

			this.lsbSelectedTabs.ItemsSource = oItems;
			this.lsbSelectedTabs.Items.Refresh();
		}

		#endregion

		#region Events

		/// <summary>
		/// Handles four cases: a graphic dropped on lsbAllGraphics is ignored; a graphic dropped on
		/// lsbSelectedTabs becomes a new tab after the loop check; a tab dropped on lsbAllGraphics
		/// is removed; a tab dropped on lsbSelectedTabs is moved to the drop position.
		/// </summary>
		private void List_OnDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetData(typeof(ListBoxItem)) != null && sender.Equals(this.lsbAllGraphics))
			{
				return;
			}

			var oItems = this.lsbSelectedTabs.ItemsSource as PHIObservableCollectionWpf<GTabItem>;
			// The list entry under the drop point; it is null when the drop lands on empty space,
			// and the item is then appended.
			var oTargetItem = WPFHelper.GetVisualParent<ListBoxItem>(e.OriginalSource as Visual);

			if (e.Data.GetData(typeof(ListBoxItem)) is ListBoxItem oListItem)
			{
				if (!ExistItem(oListItem.Content.ToString()))
				{
					Logger.Log(MessageSeverity.Error, string.Format(StringTable.AddTabItemError, oListItem.Content.ToString()));
					return;
				}

				var oItem = new GTabItem();
				oItem.Path = oListItem.Content.ToString();
				oItem.PHeader.Text = oListItem.Content.ToString();
				oItem.IsVisible.Expression = "true";
				oItem.IsEnabled.Expression = "true";

				if (oTargetItem == null)
				{
					// Index records the position at the end, e.g. with three tabs present the new
					// one gets Index 3.
					oItem.Index = oItems.Count;
					oItems.Add(oItem);
					return;
				}

				//Getting the position of the Item for insertion in way to put the item on the desired position. 
				var oPosition = this.lsbSelectedTabs.Items.IndexOf(oTargetItem.Content);
				if (oPosition == -1)
				{
					oItem.Index = oItems.Count;
					oItems.Add(oItem);
					return;
				}

				oItem.Index = oPosition;
				oItems.Insert(oPosition, oItem);
				return;
			}

			var oTabItem = e.Data.GetData(typeof(GTabItem)) as GTabItem;

			// IsMoving is cleared first so no earlier drag leaves it set, whichever branch
			// follows.
			this.TabConfiguration.IsMoving = false;

			if (oTabItem == null)
			{
				return;
			}

			if (!sender.Equals(this.lsbSelectedTabs))
			{
				if (sender.Equals(this.lsbAllGraphics))
				{
					// A tab dragged back to the graphics list is removed after CleanContainer is
					// called on it.
					oTabItem.CleanContainer();
					oItems.Remove(oTabItem);
				}

				return;
			}

			//Creating copy of oItem for insertion in new position on the List
			var oTemporaryItem = new GTabItem(oTabItem);

			// -1 means the item is appended.
			var oNewPosition = -1;
			if (oTargetItem != null)
			{
				// The target position is taken before the removal below. For example, dragging
				// item 0 onto item 2 gives position 2; after the removal, inserting at 2 places it
				// after what was item 2.
				oNewPosition = this.lsbSelectedTabs.Items.IndexOf(oTargetItem.Content);
			}

			// IsMoving is true only while the old entry is removed; OnItemMoving follows the
			// removal and OnItemMoved follows the insertion. MoveItemListBox uses the same order.
			this.TabConfiguration.IsMoving = true;
			oItems.Remove(oTabItem);
			this.TabConfiguration.OnItemMoving();
			this.TabConfiguration.IsMoving = false;

			if (oNewPosition == -1)
			{
				oTemporaryItem.Index = oItems.Count;
				oItems.Add(oTemporaryItem);
			}
			else
			{
				oTemporaryItem.Index = oNewPosition;
				oItems.Insert(oNewPosition, oTemporaryItem);
			}

			this.TabConfiguration.OnItemMoved();
		}

		/// <summary>
		/// A drag can only start from the item text. A press anywhere else turns off drops on the
		/// pressed list; a press on text turns on drops for both lists and hooks MouseMove to start
		/// the drag.
		/// </summary>
		private void ListMouseDown(object sender, MouseButtonEventArgs e)
		{
			this._itemsControl = sender as ItemsControl;

			if (!(e.OriginalSource is TextBlock))
			{
				this._itemsControl.AllowDrop = false;
				return;
			}

			this._itemsControl.AllowDrop = true;
			this._itemsControl.MouseMove += this.lst_MouseMove;

			if (this._itemsControl == this.lsbSelectedTabs)
			{
				this.lsbAllGraphics.AllowDrop = true;
				return;
			}

			if (this._itemsControl != this.lsbAllGraphics)
			{
				return;
			}

			this.lsbSelectedTabs.AllowDrop = true;
		}

		/// <summary>
		/// Starts the drag with the selected item while the left button is held, and unhooks itself
		/// once the list refuses drops or there is nothing to drag. DragDrop.DoDragDrop blocks
		/// until the drop has finished.
		/// </summary>
		private void lst_MouseMove(object sender, MouseEventArgs e)
		{
			DataObject oData = null;

			if (sender is ItemsControl && !((ItemsControl)sender).AllowDrop)
			{
				this._itemsControl.MouseMove -= this.lst_MouseMove;
				return;
			}

			if (e.LeftButton != MouseButtonState.Pressed)
			{
				return;
			}

			if (sender is ListBox)
			{
				if (((ListBox)sender).SelectedItem is ListBoxItem)
				{
					// lsbAllGraphics holds ListBoxItem objects and lsbSelectedTabs holds GTabItem
					// objects, so the type of the selected item tells which kind of drag this is.
					oData = new DataObject(((ListBox)sender).SelectedItem as ListBoxItem);
				}
				else
				{
					if (((ListBox)sender).SelectedItem is GTabItem)
					{
						oData = new DataObject(((ListBox)sender).SelectedItem as GTabItem);
					}
				}
			}

			if (oData != null)
			{
				DragDrop.DoDragDrop(sender as ItemsControl, oData, DragDropEffects.Link);
				return;
			}

			this._itemsControl.MouseMove -= this.lst_MouseMove;
		}

		/// <summary>
		/// Returns true when the document at path can be added without creating a loop; an unknown
		/// path is opened and cached first. For example, with owner A, adding B that has a tab
		/// pointing at A returns false.
		/// </summary>
		private bool ExistItem(string path)
		{
			if (!this._tabsGrapDocs.ContainsKey(path))
			{
				GDocument oDoc = this._tabGroupEditor.CreateDocument(Paths.GraphicsPath + path + ".gra") as GDocument;

				this._tabsGrapDocs.Add(path, oDoc);
				this._visited.Add(path, null);
			}

			var oVisited = this._visited[path];

			if (oVisited == null)
			{
				oVisited = LoopVerification(this._tabsGrapDocs[path], this._currentTabGDocument);

				// A document met again while it was still being checked counted as loop-free, so
				// after a walk that found a loop the documents it marked loop-free are checked again.
				if (oVisited == false)
				{
					foreach (var key in this._visited.Keys.ToList())
					{
						if (this._visited[key] == true)
						{
							this._visited[key] = null;
						}
					}
				}
			}

			// Only a proven loop (false) rejects the document; true is accepted.
			return oVisited != false;
		}

		/// <summary>
		/// Depth-first walk over the documents reachable from tabDoc through tab items and
		/// group-screen initial screens. It returns false when any of them references the owner
		/// currentTabDoc. A document that could not be opened counts as loop-free. Direct
		/// references are checked before any recursion, so a direct loop is found without opening
		/// more documents.
		/// </summary>
		private bool? LoopVerification(GDocument tabDoc, GDocument currentTabDoc)
		{
			if (tabDoc == null)
			{
				return true;
			}

			var currentTabsGroup = tabDoc.Items.Where(oObject => oObject is GTab).ToList();
			var currentScreensGroup = tabDoc.Items.Where(oObject => oObject is GGroupScreen).ToList();

			// Both paths are reduced to names relative to GraphicsPath so they compare directly
			// with GTabItem.Path and with the screen option strings.
			var currTabDocPath = Paths.GetDocumentFullNameFromPath(currentTabDoc.Path, Paths.GraphicsPath, currentTabDoc.Editor.Extention);
			var tabDocPath = Paths.GetDocumentFullNameFromPath(tabDoc.Path, Paths.GraphicsPath, tabDoc.Editor.Extention);
			// The document is marked while it is being checked, so a cycle back to it stops here.
			this._visited[tabDocPath] = true;
			// A document with no tabs and no group screens cannot reach the owner.
			if (currentTabsGroup.Count == 0 && currentScreensGroup.Count == 0)
			{
				this._visited[tabDocPath] = true;
				return this._visited[tabDocPath];
			}

			foreach (GTab tab in currentTabsGroup)
			{
				if (tab.TabConfig.ColumnsFields.Count == 0)
				{
					this._visited[tabDocPath] = true;
				}

				foreach (GTabItem tabItem in tab.TabConfig.ColumnsFields)
				{
					if (!tabItem.Path.Equals(currTabDocPath))
					{
						continue;
					}

					this._visited[tabDocPath] = false;
					return this._visited[tabDocPath];
				}
			}

			foreach (GTab tab in currentTabsGroup)
			{
				foreach (GTabItem tabItem in tab.TabConfig.ColumnsFields)
				{
					// References outside the available list, including the owner itself, are not
					// opened or followed.
					if (!this._docs.Contains(tabItem.Path))
					{
						continue;
					}

					if (!this._tabsGrapDocs.ContainsKey(tabItem.Path))
					{
						var tabItemPath = Paths.GraphicsPath + tabItem.Path + ".gra";
						var tabItemDoc = this._tabGroupEditor.CreateDocument(tabItemPath) as GDocument;

						this._tabsGrapDocs.Add(tabItem.Path, tabItemDoc);
						this._visited.Add(tabItem.Path, null);
					}

					// A cached result is used when present; a document still being walked is
					// already marked true, so recursion stops there. For example, with owner A,
					// B→C→A: C is walked and returns false, and B takes that result.
					this._visited[tabDocPath] = this._visited[tabItem.Path] ?? this.LoopVerification(this._tabsGrapDocs[tabItem.Path], currentTabDoc);
					if (this._visited[tabDocPath] == false) return this._visited[tabDocPath];
				}
			}

			foreach (GGroupScreen oObject in currentScreensGroup)
			{

				// Index 0 or below counts as no initial screen, so it cannot close a loop.
				if (oObject.InitialScreenList.SelectedIndex <= 0)
				{
					this._visited[tabDocPath] = true;
					continue;
				}

				// The selected initial screen option is compared with the owner's name.
				if (oObject.InitialScreenList.Options[oObject.InitialScreenList.SelectedIndex].Equals(currTabDocPath))
				{
					this._visited[tabDocPath] = false;
					return this._visited[tabDocPath];
				}
			}

			// Second pass over the group screens: recurses into each selected initial screen, as
			// the tab pass does for tab items.
			foreach (GGroupScreen oObject in currentScreensGroup)
			{
				if (oObject.InitialScreenList.SelectedIndex <= 0)
				{
					continue;
				}

				var oItem = oObject.InitialScreenList.Options[oObject.InitialScreenList.SelectedIndex];
				if (!this._docs.Contains(oItem))
				{
					continue;
				}

				if (!this._tabsGrapDocs.ContainsKey(oItem))
				{
					var tabItemPath = Paths.GraphicsPath + oItem + ".gra";
					var tabItemDoc = this._tabGroupEditor.CreateDocument(tabItemPath) as GDocument;

					this._tabsGrapDocs.Add(oItem, tabItemDoc);
					this._visited.Add(oItem, null);
				}

				this._visited[tabDocPath] = this._visited[oItem] ?? this.LoopVerification(this._tabsGrapDocs[oItem], currentTabDoc);
				if (this._visited[tabDocPath] == false) return this._visited[tabDocPath];
			}

			// No reference led back to the owner.
			this._visited[tabDocPath] = true;
			return this._visited[tabDocPath];
		}

		/// <summary>
		/// A double click on a selected tab switches the enclosing TabControl to its second page
		/// (index 1).
		/// </summary>
		private void lsbselectedTabs_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var oControl = WPFHelper.GetVisualParent<TabControl>(sender as Visual);

			if (oControl == null)
			{
				return;
			}

			oControl.SelectedIndex = 1;
		}

		/// <summary>
		/// Captures one key name in the expression box instead of typed text. Presses with Alt,
		/// Ctrl or Shift are ignored and not handled. The listed keys (letters, digits, F keys,
		/// numpad, arrows and editing keys) store their name, e.g. "A" or "NumPad5"; every other
		/// key is swallowed.
		/// </summary>
		private void oExpressionBox_onKeyDown(object sender, KeyEventArgs e)
		{
			var oExpressionBox = (PhiTextBox)sender;

			string valor;
			Key key;

			if ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt ||
				(e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
				(e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
			{
				return;
			}

			if ((e.Key >= Key.D0 && e.Key <= Key.Z) ||
				(e.Key >= Key.F1 && e.Key <= Key.F24) || (e.Key == Key.System && e.SystemKey == Key.F10) ||
				(e.Key >= Key.NumPad0 && e.Key <= Key.Subtract) || e.Key == Key.Divide ||
				(e.Key >= Key.Left && e.Key <= Key.Down) ||
				e.Key == Key.Insert || e.Key == Key.Delete || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.PageUp ||
				e.Key == Key.PageDown || e.Key == Key.Back || e.Key == Key.Enter || e.Key == Key.Space || e.Key == Key.Escape)
			{
				key = e.Key;
				valor = key.ToString();

				// F10 arrives as Key.System with the real key in SystemKey, so the name is taken
				// from SystemKey.
				if (e.Key == Key.System)
				{
					key = e.SystemKey;
					valor = key.ToString();
				}

				// Key.PageDown shares its value with Key.Next, so ToString may return either name;
				// the stored text is fixed to "PageDown".
				if (e.Key == Key.PageDown)
				{
					valor = "PageDown";
				}

				oExpressionBox.Valor = valor;
			}

			// Marking the key handled keeps the key from being typed into the box, whether or not
			// a name was stored.
			e.Handled = true;
		}

		private void btnEraseKey_Click(object sender, RoutedEventArgs e)
		{
			this.tbKey.Valor = "";
		}

		/// <summary>
		/// Copy, cut and paste commands are marked handled and the copy and paste data operations
		/// are cancelled, so the key box only changes through key capture.
		/// </summary>
		private void Cmd_Clipboard(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
			{
				e.Handled = true;
			}
		}

		private void CopyingCmd_Clipboard(object sender, DataObjectCopyingEventArgs e)
		{
			e.CancelCommand();
		}

		private void PastingCmd_Clipboard(object sender, DataObjectPastingEventArgs e)
		{
			e.CancelCommand();
		}

		/// <summary>
		/// Selects the tab whose ItemID matches id in the combo box and focuses its enable or
		/// visible expression box, depending on aux; any other aux only selects the tab. Every path
		/// returns null.
		/// </summary>
		public FrameworkElement FocusTag(Guid id, string aux)
		{
			this.tbiConfig.Focus();
			foreach (var tab in oComboBox.Items.SourceCollection)
			{
				var oTab = (GTabItem) tab;
				if (oTab.ItemID != id)
				{
					continue;
				}


				this.oComboBox.SelectedItem = oTab;
				switch (aux)
				{
					case "Config - Enable":
						this.epbEnable.Focus();
						break;
					case "Config - Visible":
						this.epbVisible.Focus();
						break;
				}
				return null;
			}
			
			return null;
		}


		/// <summary>
		/// Moves the selected tab one step up (Anterior) or down (Posterior) and keeps it selected.
		/// A move past either end does nothing; e.g. with three tabs, moving index 2 down gives 3,
		/// which is not below the count, so the method returns.
		/// </summary>
		private void MoveItemListBox(EnumDestinationItem destino)
		{
			var tabItem = this.lsbSelectedTabs.SelectedValue as GTabItem;
			var indexItemInicial = this.lsbSelectedTabs.SelectedIndex;
			var newIndex = indexItemInicial + 1;

			if (destino == EnumDestinationItem.Anterior)
			{
				newIndex = indexItemInicial - 1;
			}

			var oItems = this.lsbSelectedTabs.ItemsSource as PHIObservableCollectionWpf<GTabItem>;

			if (tabItem == null)
			{
				return;
			}

			if (newIndex >= oItems.Count)
			{
				return;
			}

			if (newIndex <= -1)
			{
				return;
			}

			this.TabConfiguration.IsMoving = true;
			oItems.Remove(tabItem);
			this.TabConfiguration.OnItemMoving();
			this.TabConfiguration.IsMoving = false;

			oItems.Insert(newIndex, tabItem);
			this.TabConfiguration.OnItemMoved();

			this.lsbSelectedTabs.SelectedIndex = newIndex;
		}
		/// <summary>
		/// Appends the selected graphic as a new visible, enabled tab after the same loop check
		/// that drop uses; a rejected document is logged as a warning.
		/// </summary>
		private void btSendLeftToRight_Click(object sender, RoutedEventArgs e)
		{
			var selectedListBoxItem = this.lsbAllGraphics.SelectedItem as ListBoxItem;
			var items = this.lsbSelectedTabs.ItemsSource as PHIObservableCollectionWpf<GTabItem>;

			if (selectedListBoxItem == null)
			{
				return;
			}

			if (!ExistItem(selectedListBoxItem.Content.ToString()))
			{
				Logger.Log(MessageSeverity.Warning, string.Format(StringTable.AddTabItemError, selectedListBoxItem.Content.ToString()));
				
				return;
			}

			var tabItem = new GTabItem();
			tabItem.Path = selectedListBoxItem.Content.ToString();
			tabItem.PHeader.Text = selectedListBoxItem.Content.ToString();
			tabItem.IsVisible.Expression = "true";
			tabItem.IsEnabled.Expression = "true";
			items.Add(tabItem);
			lsbSelectedTabs.Focus();
			lsbSelectedTabs.SelectedItem = tabItem;
		}

		/// <summary>
		/// Removes the selected tab and selects the one before it; e.g. removing index 2 selects 1,
		/// and removing index 0 selects the tab that moved into index 0.
		/// </summary>
		private void btSendRightToLeft_Click(object sender, RoutedEventArgs e)
		{
			var oIndex = this.lsbSelectedTabs.SelectedIndex;

			this.ReloadItems();

			if(oIndex > 0)
			{
				this.lsbSelectedTabs.SelectedIndex = oIndex - 1;
				return;
			}

			this.lsbSelectedTabs.SelectedIndex = 0;

		}
		private void btSendItemUp_Click(object sender, RoutedEventArgs e)
		{
			MoveItemListBox(EnumDestinationItem.Anterior);
		}

		private void btSendItemDown_Click(object sender, RoutedEventArgs e)
		{
			MoveItemListBox(EnumDestinationItem.Posterior);
		}

		#endregion
		#endregion
	}
}
