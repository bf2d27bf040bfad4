/*
 * Edits the tab list of a GTabConfig: the left list shows the .gra screens found under the
 * graphics path except the owner, and the right list is bound to a collection of GTabItem entries
 * that this control adds, removes and reorders. Items move between the lists through buttons, the
 * Delete key or drag and drop: a left press on item text arms the drag, mouse movement starts it,
 * and the Drop handler acts on the payload type. Before a screen is added, HasCircReference loads
 * screen documents on demand and walks their tab columns and group initial screens, caching a
 * result per screen name, so a screen that leads back to the owner is refused and logged.
 * LoadAllGraphics rebuilds the left list and clears those caches when Initialize is set to true
 * or, after that, when TabConfiguration changes. A key-capture text box stores the name of the
 * pressed key and blocks clipboard commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AvalonDock;
using Editors;
using Editors.Controls;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Ookii.Dialogs.Wpf;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;
using Kernel.Helpers;
using Paths = Kernel.Helpers.Paths;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

namespace Suite.Controls.GridProperty.UserControls
{
	public partial class TabConfig : IPGUserControl
	{
        #region Members

        /// <summary>
        /// List where the latest left press happened; Handle_Mouse_Move detaches itself from this
        /// list when a drag cannot start.
        /// </summary>
        private ItemsControl _dragSource = new ItemsControl();
        /// <summary>
        /// Screen name to loaded document, with the owner stored under OwnerName; every document
        /// here is disposed and the map cleared on each reload.
        /// </summary>
        private Dictionary<string, GDocument> _graphicDocuments = new Dictionary<string, GDocument>();
        /// <summary>
        /// Screen name to walk result: null means not yet checked, true means no path back to the
        /// owner was found (or the screen is still being walked), false means it leads back to the
        /// owner.
        /// </summary>
        private Dictionary<string, bool?> _referenceResults = new Dictionary<string, bool?>();
        /// <summary>
        /// Names of every listed screen except the owner; HasReference only follows references
        /// whose name is in this list.
        /// </summary>
        private List<string> _compareList = new List<string>();
        /// <summary>
        /// Document of the owner screen; every walk checks references against its name.
        /// </summary>
        private GDocument _rootDoc;
        /// <summary>
        /// Creates the documents from .gra file paths; CreateDocument's result is cast with "as",
        /// so a non-GDocument result is stored as null.
        /// </summary>
        private GEditor _editor = new GEditor();
        
        #endregion

        #region Dependency properties

        /// <summary>
        ///		Gets or sets the owner for TabConfiguration.
        /// </summary>
        public string OwnerName
        {
            // The ?? fallback to TabConfiguration.Owner only applies when the stored value is
            // null; an empty string, which the coerce callback gives for a null assignment, is
            // returned as is.
            get { return GetValue(OwnerNameProperty) as string ?? TabConfiguration.Owner; }
            set { SetValue(OwnerNameProperty, value); }
        }

        /// <summary>
        ///		Identifies the OwnerName dependency property.
        /// </summary>
        public static readonly DependencyProperty OwnerNameProperty = DependencyProperty.Register("OwnerName", typeof(string), typeof(TabConfig),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, OwnerNamePropertyChangedCallBack, OwnerNameCoerceValueCallback));

        private static object OwnerNameCoerceValueCallback(DependencyObject d, object e)
        {
            // Turns a null assignment into an empty string so the property never holds null.
            return e == null ? "" : e;
        }

        /// <summary>
        /// Takes the new owner's own entry out of the left list so a screen cannot be added as a
        /// tab of itself; the list is not reloaded.
        /// </summary>
        private static void OwnerNamePropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oControl = d as TabConfig;
            if (oControl != null)
            {
                // The null-conditional covers a control whose list has not been loaded yet, where
                // ItemsSource is null.
                var lsbAllGraphicsCollection = oControl.lsbAllGraphics.ItemsSource as List<ListBoxItem>;
                var oItem = lsbAllGraphicsCollection?.FirstOrDefault(oListBoxItem => oListBoxItem.Content.Equals(oControl.OwnerName));
                if (oItem != null)
                {
                    lsbAllGraphicsCollection.Remove(oItem);
                    // The source is a plain List, which raises no change notifications, so
                    // ItemsSource is set to null and back to make the ListBox read it again.
                    oControl.lsbAllGraphics.ItemsSource = null;
                    oControl.lsbAllGraphics.ItemsSource = lsbAllGraphicsCollection;
                }
            }
        }

        /// <summary>
        /// Backing field for Initialize; until it is set to true, TabConfiguration changes do not
        /// load the list.
        /// </summary>
        private bool _initialize;

        public bool Initialize
        {
            get => _initialize;
            set
            {
                // Setting true loads at once; setting false only stops later TabConfiguration
                // changes from reloading.
                _initialize = value;
                if (_initialize)
                    LoadAllGraphics();
            }
        }
        
        /// <summary>
        ///		Gets or sets the TabConfiguration value.
        /// </summary>
        public GTabConfig TabConfiguration
        {
            // The default GTabConfig is created once at registration and is the value for every
            // TabConfig that has none set.
            get { return (GTabConfig) GetValue(TabConfigurationProperty); }
            set { SetValue(TabConfigurationProperty, value); }
        }

        /// <summary>
        ///		Identifies the TabConfiguration dependency property.
        /// </summary>
        public static readonly DependencyProperty TabConfigurationProperty = DependencyProperty.Register("TabConfiguration", typeof(GTabConfig), typeof(TabConfig),
            new FrameworkPropertyMetadata(new GTabConfig(), FrameworkPropertyMetadataOptions.AffectsRender, TabConfigurationPropertyChangedCallBack, TabConfigurationCoerceValueCallback));

        private static object TabConfigurationCoerceValueCallback(DependencyObject d, object e)
        {
            // Replaces a null assignment with a new empty GTabConfig so callers can dereference
            // TabConfiguration without a null check.
            return e ?? new GTabConfig();
        }

        private static void TabConfigurationPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reloads only after Initialize has been set, so setting TabConfiguration before that
            // does not touch the lists.
            if (d is TabConfig oControl && oControl.Initialize)
                oControl.LoadAllGraphics();
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public TabConfig()
        {
            InitializeComponent();

            // Both lists share the same press and drop handlers; the handlers tell them apart by
            // sender.
            lsbAllGraphics.PreviewMouseLeftButtonDown += lsb_PreviewMouseLeftButtonDown;
            lsbAllGraphics.Drop += lsb_Drop;

            lsbSelectedTabs.Drop += lsb_Drop;
            lsbSelectedTabs.PreviewMouseLeftButtonDown += lsb_PreviewMouseLeftButtonDown;
            // Only the right list reacts to Delete, removing the selected tab.
            lsbSelectedTabs.PreviewKeyDown += lsb_PreviewKeyDown;
        }
        #endregion

        #region Private properties and methods
        
        private void LoadAllGraphics()
        {
            // The list is detached first so the ListBox drops its reference to the old items
            // before they are rebuilt.
            if (lsbAllGraphics.ItemsSource != null)
                lsbAllGraphics.ItemsSource = null;

            // Documents from the previous load are disposed and every cache cleared, since cached
            // results depend on the owner and on the screens on disk.
            _rootDoc?.Dispose();
            _rootDoc = null;

            foreach (var oGraphicDocument in _graphicDocuments)
                oGraphicDocument.Value?.Dispose();

            _graphicDocuments.Clear();
            _referenceResults.Clear();
            _compareList.Clear();

            // The owner document is loaded first and stored under OwnerName so later walks can
            // compare against it.
            var oDoc = _editor.CreateDocument(Paths.GraphicsPath + OwnerName + ".gra") as GDocument;
            _rootDoc = oDoc;
            _graphicDocuments.Add(OwnerName, _rootDoc);

            var lsbAllDocsFullPath = new List<string>();
            var oListBoxItem = new List<ListBoxItem>();

            // Collects the screen names under the graphics path and its subfolders; they are
            // turned back into files as GraphicsPath + name + ".gra", so they are compared with
            // OwnerName and tab paths in that form.
            Kernel.Helpers.Paths.GetDocumentsWithSubFolders(Kernel.Helpers.Paths.GraphicsPath, lsbAllDocsFullPath, "*.gra", "");

            foreach (var sDoc in lsbAllDocsFullPath)
            {
                // The owner is left out of both the left list and _compareList.
                if (sDoc != OwnerName)
                {
                    _compareList.Add(sDoc);
                    var lbi = new ListBoxItem
                    {
                        Content = sDoc
                    };
                    oListBoxItem.Add(lbi);
                }
            }
            
            // Each entry is a ListBoxItem whose Content is the screen name; lsb_Drop and
            // btSendLeftToRight_Click read that name back.
            lsbAllGraphics.ItemsSource = oListBoxItem;
        }

        private void lsb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Delete only acts when a tab is selected.
            if (e.Key == Key.Delete && lsbSelectedTabs.SelectedItem != null)
                RemoveSelectedItem();
        }

        private void RemoveSelectedItem()
        {
            // Expects the right list to be bound to a PHIObservableCollectionWpf of GTabItem; the
            // collection is set back and refreshed to redraw the list.
            var oList = lsbSelectedTabs.ItemsSource as PHIObservableCollectionWpf<GTabItem>;
            oList.Remove(lsbSelectedTabs.SelectedItem as GTabItem);

            lsbSelectedTabs.ItemsSource = oList;
            lsbSelectedTabs.Items.Refresh();
        }

        /// <summary>
        /// Handles drops on both lists: a ListBoxItem payload is a screen from the left list and a
        /// GTabItem payload is a tab from the right list.
        /// </summary>
        private void lsb_Drop(object sender, DragEventArgs e)
        {
            // A screen dragged from the left list and dropped back on it changes nothing.
            if (e.Data.GetData(typeof(ListBoxItem)) != null && sender == lsbAllGraphics)
                return;

            var oSelectedList = lsbSelectedTabs.ItemsSource as PHIObservableCollectionWpf<GTabItem>;
            // Finds the item under the drop point by walking up the visual tree; null when the
            // drop lands on empty space in the list.
            var oTargetItem = WPFHelper.GetVisualParent<ListBoxItem>(e.OriginalSource as Visual);
            var oItem = e.Data.GetData(typeof(ListBoxItem)) as ListBoxItem;

            if (oItem != null)
            {
                // HasCircReference returns true when the screen may be added; a false result is
                // logged as an error instead.
                if (HasCircReference($"{oItem.Content}"))
                {
                    var oGTabItem = new GTabItem();

                    oGTabItem.Path = $"{oItem.Content}";
                    oGTabItem.PHeader.Text = $"{oItem.Content}";
                    // New tabs start visible and enabled through their expressions.
                    oGTabItem.IsVisible.Expression = "true";
                    oGTabItem.IsEnabled.Expression = "true";

                    if (oTargetItem != null)
                    {
                        // The index is read before inserting, so the new tab goes in front of the
                        // target: with [T0, T1, T2] and a drop on T1, iIndex is 1 and the list
                        // becomes [T0, new, T1, T2].
                        var iIndex = lsbSelectedTabs.Items.IndexOf(oTargetItem.Content);

                        if (iIndex != -1)
                        {
                            oGTabItem.Index = iIndex;

                            oSelectedList.Insert(iIndex, oGTabItem);
                        }
                        else
                        {
                            // A target that is not in the right list appends the new tab at the
                            // end.
                            oGTabItem.Index = oSelectedList.Count;
                                
                            oSelectedList.Add(oGTabItem);
                        }
                    }
                    else
                    {
                        oGTabItem.Index = oSelectedList.Count;

                        oSelectedList.Add(oGTabItem);
                    }
                }
                else
                {
                    Logger.Log(LogLevel.MessageSeverity.Error, string.Format(StringTable.AddTabItemError, $"{oItem.Content}"));
                }
                
            }
            else
            {
                // A drop without a ListBoxItem is treated as a GTabItem dragged from the right
                // list.
                var oOldItem = e.Data.GetData(typeof(GTabItem)) as GTabItem;
                TabConfiguration.IsMoving = false;

                if (oOldItem != null)
                {
                    if (sender.Equals(lsbSelectedTabs))
                    {
                        // A copy of the dragged tab is inserted and the original removed, rather
                        // than moving the same instance.
                        var oNewItem = new GTabItem(oOldItem);
                        // IsMoving is true while the old tab is removed and is cleared before the
                        // copy is inserted, with OnItemMoving and OnItemMoved called around the
                        // insert; MoveTabItem keeps the same order.
                        TabConfiguration.IsMoving = true;

                        if (oTargetItem != null)
                        {
                            // The index is read before removing the old tab: dragging T0 onto T2
                            // in [T0, T1, T2] gives iIndex 2, removal leaves [T1, T2], and the
                            // insert gives [T1, T2, T0]; dragging T2 onto T0 gives [T2, T0, T1].
                            var iIndex = lsbSelectedTabs.Items.IndexOf(oTargetItem.Content);
                            if (iIndex != -1)
                            {
                                oSelectedList.Remove(oOldItem);

                                TabConfiguration.OnItemMoving();
                                TabConfiguration.IsMoving = false;

                                oNewItem.Index = iIndex;
                                oSelectedList.Insert(iIndex, oNewItem);

                                TabConfiguration.OnItemMoved();
                            }
                            else
                            {
                                oSelectedList.Remove(oOldItem);
                                TabConfiguration.OnItemMoving();

                                TabConfiguration.IsMoving = false;

                                oNewItem.Index = oSelectedList.Count;
                                oSelectedList.Add(oNewItem);

                                TabConfiguration.OnItemMoved();
                            }
                        }
                        else
                        {
                            oSelectedList.Remove(oOldItem);

                            TabConfiguration.OnItemMoving();

                            TabConfiguration.IsMoving = false;

                            oNewItem.Index = oSelectedList.Count;
                            oSelectedList.Add(oNewItem);

                            TabConfiguration.OnItemMoved();
                        }
                    }
                    else if (sender.Equals(lsbAllGraphics))
                    {
                        // Dropping a tab on the left list removes it, calling CleanContainer on it
                        // first.
                        oOldItem.CleanContainer();
                        oSelectedList.Remove(oOldItem);
                    }
                } 
            }
        }

        private void lsb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records which list the press came from for Handle_Mouse_Move.
            _dragSource = sender as ItemsControl;
            // Only a press on item text arms a drag: it enables drop on the source and the other
            // list and attaches the mouse-move handler.
            if (e.OriginalSource is TextBlock)
            {
                _dragSource.AllowDrop = true;
                _dragSource.MouseMove += Handle_Mouse_Move;
                if (_dragSource == lsbSelectedTabs)
                {
                    lsbAllGraphics.AllowDrop = true;
                }
                else if (_dragSource == lsbAllGraphics)
                {
                    lsbSelectedTabs.AllowDrop = true;
                }
            }
            else
            {
                // A press elsewhere disables drop on the source, which makes Handle_Mouse_Move
                // detach itself on the next move.
                _dragSource.AllowDrop = false;
            }
        }        

        private void Handle_Mouse_Move(object sender, MouseEventArgs e)
        {
            // A source whose drop was disabled by a press outside item text stops listening for
            // moves.
            if (sender is ItemsControl control && !control.AllowDrop)
            {
                _dragSource.MouseMove -= Handle_Mouse_Move;
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DataObject data = null;

                // The left list's selected items are ListBoxItem objects and the right list's are
                // GTabItem objects, so the payload type tells lsb_Drop where the drag began.
                if (sender is ListBox)
                {
                    if ((sender as ListBox).SelectedItem is ListBoxItem && (sender as ListBox).SelectedItem != null)
                    {
                        data = new DataObject((sender as ListBox).SelectedItem as ListBoxItem);
                    }

                    if ((sender as ListBox).SelectedItem is GTabItem && (sender as ListBox).SelectedItem != null)
                    {
                        data = new DataObject((sender as ListBox).SelectedItem as GTabItem);
                    }
                }

                // Nothing selected means nothing to drag, so the handler detaches.
                if (data == null)
                {
                    _dragSource.MouseMove -= Handle_Mouse_Move;
                    return;
                }

                // DoDragDrop runs until the drop ends, so lsb_Drop has already run when this
                // returns.
                DragDrop.DoDragDrop(sender as ItemsControl, data, DragDropEffects.Link);

            }
        }

        /// <summary>
        /// Returns true when the screen named sNewScreen may be added: cached false refuses it,
        /// cached true allows it, and null runs a walk. With owner A, dragging B whose tab columns
        /// list A marks B false and refuses it; if B only lists C and C has no tabs or group
        /// screens, C and B are stored true and B is added.
        /// </summary>
        private bool HasCircReference(string sNewScreen)
        {
            if (!_graphicDocuments.ContainsKey(sNewScreen))
            {
                // The screen's document is loaded once and cached, with a null result entry
                // meaning not yet checked.
                var oDoc = _editor.CreateDocument(Kernel.Helpers.Paths.GraphicsPath + sNewScreen + ".gra") as GDocument;
                _graphicDocuments.Add(sNewScreen, oDoc);
                _referenceResults.Add(sNewScreen, null);
            }

            if (_referenceResults[sNewScreen] != null)
            {
                if (_referenceResults[sNewScreen] == false)
                    return false;
            }
            else
            {
                var bResult = HasReference(_graphicDocuments[sNewScreen], _rootDoc);

                if (bResult == false)
                {
                    // A screen met again while it was still being walked counted as allowed, so
                    // after a walk that found a loop the screens it marked allowed are walked again.
                    foreach (var key in _referenceResults.Keys.ToList())
                    {
                        if (_referenceResults[key] == true)
                            _referenceResults[key] = null;
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks the references of sNewScreen and returns false if any path reaches oDocument;
        /// oDocument is passed down unchanged, so every level compares against the root screen.
        /// Direct references are checked before any are followed, so a direct link ends the walk
        /// without loading more documents.
        /// </summary>
        private bool? HasReference(GDocument sNewScreen, GDocument oDocument)
        {
            // A screen whose document could not be loaded as a GDocument counts as allowed.
            if (sNewScreen == null)
                return true;

                var lsbTabGraphics = sNewScreen.Items.Where(oObject => oObject is GTab).ToList();
                var lsbGroupScreens = sNewScreen.Items.Where(oObject => oObject is GGroupScreen).ToList();

                // The two names are built from the document paths in the same form as the
                // dictionary keys and tab paths.
                var sOwnerScreen = Paths.GetDocumentFullNameFromPath(oDocument.Path, Paths.GraphicsPath, oDocument.Editor.Extention);
                var sRootScreen = Paths.GetDocumentFullNameFromPath(sNewScreen.Path, Paths.GraphicsPath, sNewScreen.Editor.Extention);

                // Marked before the walk, so a path that comes back to this screen stops here.
                _referenceResults[sRootScreen] = true;

                // A screen with no tabs and no group screens cannot lead anywhere and is allowed.
                if (lsbTabGraphics.Count == 0 && lsbGroupScreens.Count == 0)
                {
                    _referenceResults[sRootScreen] = true;
                    return _referenceResults[sRootScreen];
                }

                // First pass: any tab column that points straight at the owner marks this screen
                // false and ends the walk.
                foreach (var oObject in lsbTabGraphics)
                {
                    if (((GTab) oObject).TabConfig.ColumnsFields.Count == 0)
                        _referenceResults[sRootScreen] = true;

                    foreach (var item in ((GTab)oObject).TabConfig.ColumnsFields)
                    {
                        if (item.Path.Equals(sOwnerScreen))
                        {
                            _referenceResults[sRootScreen] = false;
                            return _referenceResults[sRootScreen];
                        }
                    }
                }

                // Second pass follows each tab column into the screens it names, loading and
                // caching documents on demand.
                foreach (var oObject in lsbTabGraphics)
                {
                        foreach (var item in ((GTab)oObject).TabConfig.ColumnsFields)
                        {
                            // Only names from the screen list are followed; the owner itself was
                            // caught by the first pass.
                            if (_compareList.Contains(item.Path))
                            {
                                if (!_graphicDocuments.ContainsKey(item.Path))
                                {
                                    var sPath = Paths.GraphicsPath + item.Path + ".gra";
                                    var oDoc = _editor.CreateDocument(sPath) as GDocument;
                                    _graphicDocuments.Add(item.Path, oDoc);
                                    _referenceResults.Add(item.Path, null);
                                }

                                // Each nested result overwrites the entry for sRootScreen; only a
                                // false ends the walk, and line 613 sets true once every branch
                                // has passed.
                                // A screen already checked or still being walked is not walked
                                // again; only a stored false is carried up.
                                if (_referenceResults[item.Path] == null)
                                    _referenceResults[sRootScreen] = HasReference(_graphicDocuments[item.Path], oDocument);
                                else if (_referenceResults[item.Path] == false)
                                    _referenceResults[sRootScreen] = false;
                                // A false from a nested screen makes this screen false and is
                                // passed up at once.
                                if (_referenceResults[sRootScreen] == false)
                                {
                                    _referenceResults[sRootScreen] = false;
                                    return _referenceResults[sRootScreen];
                                }
                                
                            }
                        }
                }

                // Third pass: a group screen whose selected initial screen is the owner marks this
                // screen false.
                foreach (var oObject in lsbGroupScreens)
                {
                    if (oObject is GGroupScreen oGroupScreenObj)
                    {
                        // SelectedIndex 0 or below is treated as "no initial screen", so only
                        // indexes above 0 are compared or followed.
                        if (oGroupScreenObj.InitialScreenList.SelectedIndex <= 0)
                            _referenceResults[sRootScreen] = true;
                        else if (oGroupScreenObj.InitialScreenList.Options[oGroupScreenObj.InitialScreenList.SelectedIndex].Equals(sOwnerScreen))
                        {
                            _referenceResults[sRootScreen] = false;
                            return _referenceResults[sRootScreen];
                        }
                    }
                        
                }

                // Fourth pass follows each group's selected initial screen in the same way as the
                // tab columns.
                foreach (var oObject in lsbGroupScreens)
                {
                    if (oObject is GGroupScreen oGroupScreenObj)
                    {
                        if (oGroupScreenObj.InitialScreenList.SelectedIndex > 0)
                        {
                            // The initial screen name is read from the option list at the selected
                            // index.
                            string sScreen = oGroupScreenObj.InitialScreenList.Options[oGroupScreenObj.InitialScreenList.SelectedIndex];
                            if (_compareList.Contains(sScreen))
                            {
                                if (!_graphicDocuments.ContainsKey(sScreen))
                                {
                                    var sPath = Paths.GraphicsPath + sScreen + ".gra";
                                    var oDoc = _editor.CreateDocument(sPath) as GDocument;
                                    _graphicDocuments.Add(sScreen, oDoc);
                                    _referenceResults.Add(sScreen, null);
                                }

                                if (_referenceResults[sScreen] == null)
                                    _referenceResults[sRootScreen] = HasReference(_graphicDocuments[sScreen], oDocument);
                                else if (_referenceResults[sScreen] == false)
                                    _referenceResults[sRootScreen] = false;

                                if (_referenceResults[sRootScreen] == false)
                                {
                                    _referenceResults[sRootScreen] = false;
                                    return _referenceResults[sRootScreen];
                                }
                            }
                        }
                    }
                }

                // Every tab and group branch passed without reaching the owner, so the screen is
                // allowed.
                _referenceResults[sRootScreen] = true;
            
            return _referenceResults[sRootScreen];
        }

        private void lsbSelectedTabs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the right list switches the enclosing TabControl to its second
            // tab, if one is found.
            var oTabControl = WPFHelper.GetVisualParent<TabControl>(sender as Visual);
            if (oTabControl != null)
                oTabControl.SelectedIndex = 1;
        }

        #region Undo/Redo hack

        /// <summary>
        /// Turns the text box into a key picker: with no Ctrl, Shift or Alt held, a recognised
        /// key's name is written to Valor and every key is marked handled, so no typed text reaches
        /// the box; with a modifier held the key passes through unhandled.
        /// </summary>
        private void TextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = (PhiTextBox)sender;

            if (!((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift || (e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt))
            {
                // Key enum order puts D0 to D9 before A to Z, so this range covers digits and
                // letters.
                var isAtoZ = (Key.D0 <= e.Key) && (e.Key <= Key.Z);
                // F10 arrives as Key.System with the real key in SystemKey, which is why it is
                // tested apart from F1 to F24.
                var isSpecialCharacter = (Key.F1 <= e.Key) && (e.Key <= Key.F24) || (e.Key == Key.System && e.SystemKey == Key.F10);
                // NumPad0 to Subtract covers the ten number-pad digits plus Multiply, Add,
                // Separator and Subtract; Divide lies outside that range.
                var isNumberOnNumPad = (Key.NumPad0 <= e.Key) && (e.Key <= Key.Subtract) || e.Key == Key.Divide;
                // Left to Down covers the four arrow keys.
                var isNumberOnNumPad2 = (Key.Left <= e.Key) && (e.Key <= Key.Down);
                var isEspecificCharactere = e.Key == Key.Insert || e.Key == Key.Delete || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.PageUp || e.Key == Key.PageDown || e.Key == Key.Back || e.Key == Key.Enter || e.Key == Key.Space || e.Key == Key.Escape;
                
                if (isAtoZ || isSpecialCharacter || isNumberOnNumPad || isNumberOnNumPad2 || isEspecificCharactere)
                {
                    var sKeyConverted = e.Key.ToString();
                    // For Key.System the stored name comes from SystemKey, so F10 is stored as
                    // "F10".
                    if (e.Key == Key.System)
                        sKeyConverted = e.SystemKey.ToString();
                    if (e.Key == Key.PageDown)
                    {
                        // Key.PageDown shares its value with Key.Next, so ToString may give either
                        // name; the literal stores "PageDown".
                        sKeyConverted = "PageDown";
                        textBox.Valor = sKeyConverted;
                    }
                    else
                        textBox.Valor = sKeyConverted;
                }

                e.Handled = true;
            }
        }
        private void btnEraseKey_OnClick(object sender, RoutedEventArgs e)
        {
            // Clears the chosen key.
            tbKey.Valor = "";
        }

        private void ControlsValoresComAtalho_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Blocks copy, cut and paste commands so the value only changes through
            // TextBox_OnPreviewKeyDown or the erase button.
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
        private void OnCopy(object sender, DataObjectCopyingEventArgs e)
        {
            // Cancels clipboard copying for the same reason.
            e.CancelCommand();
        }
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Cancels pasting for the same reason.
            e.CancelCommand();
        }
        #endregion
        #endregion

        #region Interface implementation

        /// <summary>
        /// Selects the tab whose ItemID matches id and, when aux is "Config - Visible" or "Config -
        /// Enable", focuses that expression box; the return value is always null.
        /// </summary>
        public FrameworkElement FocusTag(Guid id, string aux)
        {
            tbiConfig.Focus();

            // Stops at the first matching tab; an id with no match leaves the combo box selection
            // unchanged.
            foreach (GTabItem item in oComboBox.Items.SourceCollection)
            {
                if (item.ItemID == id)
                {
                    oComboBox.SelectedItem = item;

                    if (aux == "Config - Visible")
                    {
                        epbVisible.Focus();
                        break;
                    }
                    else if (aux == "Config - Enable")
                    {
                        epbEnable.Focus();
                        break;
                    }

                    break;
                }
            }

            return null;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Moves the selected tab one place up or down. With three tabs, Down on index 2 gives 3,
        /// which is not below Count, and Up on index 0 gives -1, so both do nothing; with no
        /// selection oTabItem is null and nothing moves.
        /// </summary>
        private void MoveTabItem(EnumDestinationItem eDestinationItem)
        {
            var oTabItem = lsbSelectedTabs.SelectedValue as GTabItem;
            int iIndex = lsbSelectedTabs.SelectedIndex;
            int iNewIndex = iIndex + 1;

            if (eDestinationItem == EnumDestinationItem.Up)
            {
                iNewIndex = iIndex - 1;
            }

            var oList = lsbSelectedTabs.ItemsSource as PHIObservableCollectionWpf<GTabItem>;

            if (oTabItem != null && iNewIndex < oList.Count && iNewIndex > -1)
            {
                // The same IsMoving and OnItemMoving/OnItemMoved order as the drag reorder in
                // lsb_Drop, here with the same instance reinserted.
                TabConfiguration.IsMoving = true;
                oList.Remove(oTabItem);

                TabConfiguration.OnItemMoving();

                TabConfiguration.IsMoving = false;
                oList.Insert(iNewIndex, oTabItem);

                TabConfiguration.OnItemMoved();

                // Keeps the moved tab selected so repeated clicks keep moving it.
                lsbSelectedTabs.SelectedIndex = iNewIndex;
            }
        }

        /// <summary>
        /// Button version of dragging a screen to the right list: it always appends, selects the
        /// new tab, and logs a refusal as a warning rather than an error.
        /// </summary>
        private void btSendLeftToRight_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem oListBoxItem = lsbAllGraphics.SelectedItem as ListBoxItem;
            var oList = lsbSelectedTabs.ItemsSource as PHIObservableCollectionWpf<GTabItem>;

            if (oListBoxItem != null)
            {
                if (HasCircReference($"{oListBoxItem.Content}"))
                {
                    var oTabItem = new GTabItem();

                    oTabItem.Path = $"{oListBoxItem.Content}";
                    oTabItem.PHeader.Text = $"{oListBoxItem.Content}";
                    oTabItem.IsVisible.Expression = "true";
                    oTabItem.IsEnabled.Expression = "true";

                    oList.Add(oTabItem);

                    lsbSelectedTabs.Focus();
                    lsbSelectedTabs.SelectedItem = oTabItem;
                }
                else
                {
                    Logger.Log(LogLevel.MessageSeverity.Warning, string.Format(StringTable.AddTabItemError, $"{oListBoxItem.Content}"));
                }
            }
        }

        private void btSendRightToLeft_Click(object sender, RoutedEventArgs e)
        {
            // Index is read before removal so the selection can move to the previous tab: removing
            // index 2 selects 1, and removing index 0 selects the tab that moved into place 0.
            var iIndex = lsbSelectedTabs.SelectedIndex;

            RemoveSelectedItem();

            lsbSelectedTabs.SelectedIndex = iIndex > 0 ? iIndex - 1 : 0;
        }

        private void btSendItemUp_Click(object sender, RoutedEventArgs e)
        {
            MoveTabItem(EnumDestinationItem.Up);
        }

        private void btSendItemDown_Click(object sender, RoutedEventArgs e)
        {
            MoveTabItem(EnumDestinationItem.Down);
        }
        #endregion
    }
}
