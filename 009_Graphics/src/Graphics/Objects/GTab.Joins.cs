using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// What GTab's pieces name and no piece declares: the fields the second version names by other
    /// (scrambled) names, as refs over the fields GTab.16.cs or GTab.cs declares (the saved screen holds
    /// each under one data member name), and the small helpers of its lambdas, written from the pieces that call
    /// them.
    /// </summary>
    public partial class GTab
    {
        private ref GCornerRadius tabOption2 => ref cornerRadius;
        private ref GFont tabFont => ref format;
        private ref GFont tabOption1 => ref format;
        private ref GCornerRadius Spacing2 => ref spacing;
        private ref GPropCache cacheProp => ref cache;

        /// <summary>
        /// The tab selected when the tabs are built: the first one shown.
        /// </summary>
        private static bool IsInitialTab(TabItem tab)
        {
            return tab.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// The first tab's visibility as parsed, and the test of a tab shown by a literal true.
        /// </summary>
        private sealed class TabItemState
        {
            public bool ParsedVisible;

            public bool IsTabVisible(GTabItem tab)
            {
                return tab?.IsVisible != null && bool.TryParse(tab.IsVisible.Expression, out ParsedVisible) && ParsedVisible;
            }
        }

        /// <summary>
        /// What a change of a brush or a tab's expression does once it is drawn: the animated background
        /// put back on the tab control, and the tab whose expression (ExpectedValue) changed.
        /// </summary>
        private sealed class GifBackgroundUpdater
        {
            public GTab Owner;
            public object ExpectedValue;

            public void ApplyGifBackgroundToOwner()
            {
                if (Owner != null && !Owner.disposed)
                    Owner.ApplyGifBackground();
            }

            public void RefreshGifBackground()
            {
                ApplyGifBackgroundToOwner();
            }

            /// <summary>
            /// The tab whose shown or enabled expression sent the change.
            /// </summary>
            public bool IsTabItemUsable(GTabItem tab)
            {
                return tab != null && (ReferenceEquals(tab.IsVisible, ExpectedValue) || ReferenceEquals(tab.IsEnabled, ExpectedValue));
            }
        }

        /// <summary>
        /// Passes the change of the user's edit and action rights on to the objects of the screens shown
        /// in the tabs.
        /// </summary>
        private sealed class EditActionUpdater
        {
            public TabControl OwnerTabControl;

            public void UpdateEditActions()
            {
                if (OwnerTabControl == null)
                    return;
                foreach (object item in OwnerTabControl.Items)
                {
                    if (item is TabItem tabItem && tabItem.Content is ScrollViewer viewer
                        && viewer.Content is GTabRuntimeView view && view.Document != null)
                    {
                        foreach (IGraphicObject graphicObject in view.Document.Items)
                            (graphicObject as AbstractGObject)?.UpdateEditDoActionComponents();
                    }
                }
            }
        }
    }
}
