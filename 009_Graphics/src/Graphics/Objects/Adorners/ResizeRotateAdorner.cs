/*
 * Wraps a ContentControl with one ResizeRotateChrome, whose DataContext is the adorned item. It
 * forwards marker-style and zoom changes to that chrome. The chrome is kept in a VisualCollection
 * that serves as the adorner's visual children, and it is arranged to fill the adorner's whole
 * area.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
namespace Graphics.Objects.Adorners
{
    public class ResizeRotateAdorner : Adorner
    {
        // Fields
        VisualCollection visuals;
        ResizeRotateChrome chrome;

        // Methods
        public ResizeRotateAdorner(ContentControl designerItem) : base(designerItem)
        {
            SnapsToDevicePixels = true;
            chrome = new ResizeRotateChrome();
            // Bindings inside the chrome resolve against the adorned item.
            chrome.DataContext = designerItem;
            // Parenting the collection to this adorner and adding the chrome puts it in the visual
            // tree; VisualChildrenCount and GetVisualChild read only this collection.
            visuals = new VisualCollection(this);
            visuals.Add(chrome);
        }

        public void changeChromeColor(int type)
        {
            try
            {
                // The value is written only when it differs, and any exception from the setter is
                // discarded.
                if (chrome.MarkerStyle != type)
                {
                    chrome.MarkerStyle = type;
                }
            }
            catch { }
            return;
        }

        public void changeZoom(double zoomLevel)
        {
            try
            {
                // Equal zoom levels are skipped, which avoids the seven change notifications the
                // ZoomLevel setter raises.
                if (chrome.ZoomLevel != zoomLevel)
                {
                    chrome.ZoomLevel = zoomLevel;
                }
            }
            catch { }
            return;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The chrome gets the adorner's full bounds at origin 0,0, and the adorner reports the
            // same size back.
            chrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }

        // Properties
        protected override int VisualChildrenCount
        {
            get
            {
                return visuals.Count;
            }
        }
    }
}
