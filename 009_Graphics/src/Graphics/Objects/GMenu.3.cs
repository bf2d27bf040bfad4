/*
 * Loads a menu component's settings into its WPF menu control and rebuilds the menu's items from a
 * tree of GTreeItem entries. LoadComponentData checks viability, revalidates item logic that
 * reports errors, applies font and brushes, and when subscribed passes the configured tree to
 * FromGTree. FromGTree turns the root item and its children into a WPF TreeView, recursing through
 * BuildTreeViewItem for deeper levels, and then hands it to SyncMenu. Each TreeViewItem's Tag
 * holds its source GTreeItem, and headers are translated when languages are enabled.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.EventHandling;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.StringComparison;
using Graphics.Objects.Properties;
using Graphics.ScriptConsole;
using Kernel;
using Kernel.Comparers;
using Kernel.Helpers;
using System;
using Utils;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        #region Public

        protected override void LoadComponentData()
        {
            // A non-viable component returns here, so even the base load is skipped.
            if (!CheckViability())
                return;

            base.LoadComponentData();
            VerifyTreeViewItems();
            m_oMenu.FontFamily = font.GetFontFamily();
            font.Load(m_oMenu);

            // Brushes are applied here only when they were not changed dynamically.
            if (!backgroundBrush.DynamicChanged)
            {
                // When subscribed, the menu itself becomes transparent and the chosen brush goes
                // on the scroll viewer. GIF rendering is queued on the dispatcher rather than run
                // now, and it is skipped when there is no dispatcher.
                if (IsSubscribed)
                {
                    m_oMenu.Background = System.Windows.Media.Brushes.Transparent;
                    scrollViewer.Background = backgroundBrush.SelectedBrush;

                    var dispatcher = DispatcherObject;
                    if (dispatcher != null)
                        dispatcher.InvokeAsync(new Action(RenderGifOnScroller));
                }
                else if (!Program.IsRuntime)
                {
                    // This branch runs only outside runtime, with the brush applied directly to
                    // the menu.
                    m_oMenu.Background = backgroundBrush.SelectedBrush;

                    var dispatcher = DispatcherObject;
                    if (dispatcher != null)
                        dispatcher.InvokeAsync(new Action(RenderGifOnMenu));
                }
            }

            if (!foregroundBrush.DynamicChanged)
                m_oMenu.Foreground = foregroundBrush.SelectedBrush;

            if (IsSubscribed)
                FromGTree(menuConfig.TreeViewItems);

            PaintHeader();

            // These three image sources are refreshed on every load that passes the viability
            // check, whatever the DynamicChanged flags say.
            Background.UpdateImageSource();
            Foreground.UpdateImageSource();
            PressedBrush.UpdateImageSource();
        }

        public void VerifyTreeViewItems()
        {
            foreach (var gti in menuConfig.AllGTreeItems)
            {
                // Only items whose logic exists and reports an error get their container set and
                // their code revalidated.
                if (gti.Logic == null || !gti.Logic.HasError)
                    continue;

                gti.Logic.Container = this as AbstractObject;
                gti.Logic.ValidateCodeByEvent();
            }
        }

        public void FromGTree(GTreeItem gti)
        {
            var root = new System.Windows.Controls.TreeView();
            var rootItem = new System.Windows.Controls.TreeViewItem();
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                // A null value stays a null header, because calling ToString on it would throw.
                if (gti.Value == null)
                    rootItem.Header = gti.Value;
                else
                    rootItem.Header = LanguageHelper.GetLanguageValue(gti.Value.ToString());
            }
            else
            {
                rootItem.Header = gti.Value;
            }
            rootItem.Tag = gti;
            root.Items.Add(rootItem);
            // The root's logic is bound to this object before its children are processed.
            gti.Logic.Container = this as AbstractObject;

            // For an empty tree, existing menu items are cleared and SyncMenu is never reached. A
            // sample item is added only when not subscribed.
            if (gti.Items.Count == 0)
            {
                if (m_oMenu != null && m_oMenu.Items.Count > 0)
                    m_oMenu.Items.Clear();

                if (!IsSubscribed)
                    AddMenu(StringTable.GMenu_SampleMenuItemTile, GetMenuItemStyle());

                return;
            }

            foreach (var item in gti.Items)
            {
                // Only first-level items get their logic container set here. BuildTreeViewItem
                // does not set it for deeper levels.
                item.Logic.Container = this as AbstractObject;
                var treeItem = new System.Windows.Controls.TreeViewItem();
                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    if (item.Value == null)
                        treeItem.Header = item.Value;
                    else
                        treeItem.Header = LanguageHelper.GetLanguageValue(item.Value.ToString());
                }
                else
                {
                    treeItem.Header = item.Value;
                }
                treeItem.Tag = item;
                rootItem.Items.Add(treeItem);

                if (item.Items.Count > 0)
                    BuildTreeViewItem(item, treeItem);
            }

            // SyncMenu receives the whole TreeView, whose single root item holds the menu's
            // entries.
            this.SyncMenu(root);
        }

        /// <summary>
        /// Copies the tree depth-first. For A → B → C, A goes under oRoot, B under A's TreeViewItem
        /// and C under B's, with each Tag holding its GTreeItem.
        /// </summary>
        void BuildTreeViewItem(GTreeItem gti, System.Windows.Controls.TreeViewItem oRoot)
        {
            foreach (var item in gti.Items)
            {
                var treeItem = new System.Windows.Controls.TreeViewItem();
                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    if (item.Value == null)
                        treeItem.Header = item.Value;
                    else
                        treeItem.Header = LanguageHelper.GetLanguageValue(item.Value.ToString());
                }
                else
                {
                    treeItem.Header = item.Value;
                }
                treeItem.Tag = item;
                oRoot.Items.Add(treeItem);

                if (item.Items.Count > 0)
                    BuildTreeViewItem(item, treeItem);
            }
        }

        #endregion
    }
}
