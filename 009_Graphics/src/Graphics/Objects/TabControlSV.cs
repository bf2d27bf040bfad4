using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    /// <summary>
    /// The tab control of a GTab: declared nowhere in the first commit, written from its callers. A
    /// TabControl with the corner radius of its page border (TabCornerRadius), which the tab control
    /// style the screen supplies binds to.
    /// </summary>
    public class TabControlSV : TabControl
    {
        public static readonly DependencyProperty TabCornerRadiusProperty =
            DependencyProperty.Register(nameof(TabCornerRadius), typeof(CornerRadius), typeof(TabControlSV), new FrameworkPropertyMetadata(new CornerRadius()));

        public CornerRadius TabCornerRadius
        {
            get { return (CornerRadius)GetValue(TabCornerRadiusProperty); }
            set { SetValue(TabCornerRadiusProperty, value); }
        }
    }

    /// <summary>
    /// A page of a GTab's tab control: declared nowhere in the first commit, written from its callers.
    /// A TabItem with the background of its header, the margin between headers and the corner radius of
    /// the header, which the tab item style binds to. Its Tag holds the path of the screen it shows.
    /// </summary>
    public class TabItemSV : TabItem
    {
        public static readonly DependencyProperty TabItemHeaderBackgroundProperty =
            DependencyProperty.Register(nameof(TabItemHeaderBackground), typeof(Brush), typeof(TabItemSV), new FrameworkPropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty TabItemMarginProperty =
            DependencyProperty.Register(nameof(TabItemMargin), typeof(Thickness), typeof(TabItemSV), new FrameworkPropertyMetadata(new Thickness()));

        public static readonly DependencyProperty TabItemCornerRadiusProperty =
            DependencyProperty.Register(nameof(TabItemCornerRadius), typeof(CornerRadius), typeof(TabItemSV), new FrameworkPropertyMetadata(new CornerRadius()));

        public Brush TabItemHeaderBackground
        {
            get { return (Brush)GetValue(TabItemHeaderBackgroundProperty); }
            set { SetValue(TabItemHeaderBackgroundProperty, value); }
        }

        public Thickness TabItemMargin
        {
            get { return (Thickness)GetValue(TabItemMarginProperty); }
            set { SetValue(TabItemMarginProperty, value); }
        }

        public CornerRadius TabItemCornerRadius
        {
            get { return (CornerRadius)GetValue(TabItemCornerRadiusProperty); }
            set { SetValue(TabItemCornerRadiusProperty, value); }
        }
    }
}
