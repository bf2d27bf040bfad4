/*
 * Places a ResizeRotateChrome control over a ContentControl as a WPF adorner, and gives the chrome
 * the adorned item as its DataContext so that its bindings read from that item. The adorner owns a
 * VisualCollection whose single child is the chrome. VisualChildrenCount and GetVisualChild expose
 * that child to the visual tree, and ArrangeOverride stretches it over the whole adorned area.
 * changeZoom and changeChromeColor pass the zoom level and marker style on to the chrome, and
 * report failures to the shared message handler instead of throwing.
 */
using Graphics.Settings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Graphics.Objects.Adorners
{
    public class ResizeRotateAdorner : Adorner
    {
        protected override int VisualChildrenCount { get { return this.visualCollection.Count; } }

        private VisualCollection visualCollection;
        private ResizeRotateChrome resizeRotateChrome;

        public ResizeRotateAdorner(ContentControl designerItem) : base(designerItem)
        {
            SnapsToDevicePixels = true;
#pragma warning disable CA1031
            try
            {
                resizeRotateChrome = new ResizeRotateChrome();
            }
            catch
            {
                Manager.Management.EventHandler.AddMessage(string.Format("error: {0}()", System.Reflection.MethodBase.GetCurrentMethod()?.Name));
            }
#pragma warning restore CA1031 
            resizeRotateChrome.DataContext = designerItem;
            // Creating the collection with this adorner as its parent makes the chrome a visual
            // child of the adorner, which GetVisualChild then returns by index.
            visualCollection = new VisualCollection(this);
            visualCollection.Add(resizeRotateChrome);
        }

        public void changeZoom(double zoomLevel)
        {
#pragma warning disable CA1031
            try
            {
                // The comparison skips SetValue, and the seven PropertyChanged notifications
                // raised by the chrome's ZoomLevel setter, when the zoom has not changed.
                if (resizeRotateChrome.ZoomLevel != zoomLevel) resizeRotateChrome.ZoomLevel = zoomLevel;
            }
            catch
            {
                Manager.Management.EventHandler.AddMessage(string.Format("error: {0}()", System.Reflection.MethodBase.GetCurrentMethod()?.Name));
            }
#pragma warning restore CA1031 
        } 

        public void changeChromeColor(int type)
        {
#pragma warning disable CA1031
            try
            {
                // Assigning only on change avoids a redundant SetValue on the MarkerStyle
                // dependency property.
                if (resizeRotateChrome.MarkerStyle != type) resizeRotateChrome.MarkerStyle = type;
            }
            catch
            {
                Manager.Management.EventHandler.AddMessage(string.Format("error: {0}()", System.Reflection.MethodBase.GetCurrentMethod()?.Name));
            }
#pragma warning restore CA1031 
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The chrome is arranged at the origin with the full adorned size, so it covers the
            // item exactly.
            resizeRotateChrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override Visual GetVisualChild(int index)
        {
            return visualCollection[index];
        }
    }
}
