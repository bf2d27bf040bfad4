/*
 * Shows, hides and restyles a resize/rotate adorner over the ContentControl held in this control's
 * DataContext. Setting ShowDecorator to true goes through ShowAdorner, which creates the adorner
 * on the adorner layer when first needed, or waits for the Loaded event when no layer is found
 * yet; setting it to false only hides the adorner. State and ZoomLevel are pushed onto an existing
 * adorner as chrome color and zoom. The graphic object stored in the ContentControl's Tag is
 * linked to this decorator through DefineDecorator.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WPFHelpers;

namespace Graphics.Objects.Adorners
{
    public class DesignerItemDecorator : Control
    {
        #region Fields

        /// <summary>
        /// Assigned only by AddAdorner, so it is either null or a ResizeRotateAdorner, which every
        /// cast below relies on.
        /// </summary>
        private Adorner m_adorner;
        private SelectedObjectState state;
        /// <summary>
        /// Set by ShowAdorner when no adorner layer was found, so that OnLoaded retries the
        /// display; cleared once that retry runs.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Identify if the Dispose method was called
        /// </summary>
        private bool isDisposed;

        #endregion Fields

        #region DependencyProperty

        /// <summary>
        /// Default false; OnShowAdornerChanged hides the adorner on false and shows it on true.
        /// </summary>
        public static readonly DependencyProperty ShowDecoratorProperty =
                    DependencyProperty.Register("ShowDecorator", typeof(bool), typeof(DesignerItemDecorator), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnShowAdornerChanged)));

        public bool ShowDecorator
        {
            get { return (bool)GetValue(ShowDecoratorProperty); }
            set { SetValue(ShowDecoratorProperty, value); }
        }

        /// <summary>
        /// Default 1.0; changes reach an existing adorner only while ShowDecorator is true.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register("ZoomLevel", typeof(double), typeof(DesignerItemDecorator),
            new FrameworkPropertyMetadata(1.0, new PropertyChangedCallback(OnZoomLevelChanged)));

        /// <summary>
        /// Read-only here; ChangeState is the only setter, so the adorner's chrome color stays in
        /// step with it.
        /// </summary>
        public SelectedObjectState State
        {
            get => state;
        }

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        #endregion

        public DesignerItemDecorator()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the deferred ShowAdorner call can only happen on the first
            // Loaded event.
            Loaded -= OnLoaded;
            if (isLoaded)
            {
                ShowAdorner();
                isLoaded = false;
            }
        }

        /// <summary>
        /// False when DataContext is not a ContentControl, or when that control is Hidden or
        /// Collapsed.
        /// </summary>
        private bool IsDataContextVisible
        {
            get
            {
                var cc = this.DataContext as ContentControl;
                if (cc == null)
                    return false;
                return cc.Visibility == Visibility.Visible;
            }
        }

        /// <summary>
        /// Requires that the adorner exists and contains at least one CenterThumb, since the first
        /// match is taken by index.
        /// </summary>
        public Graphics.Objects.Thumbs.CenterThumb GetCenterMarker()
        {
            return WPFHelper.FindAllVisualChild<Graphics.Objects.Thumbs.CenterThumb>(m_adorner)[0];
        }

        public void ShowAdorner()
        {
            // Nothing to do when the adorner exists, is visible and ShowDecorator is on.
            if (m_adorner != null && ShowDecorator && m_adorner.Visibility == Visibility.Visible)
                return;

            var cc = this.DataContext as ContentControl;
            if (IsDataContextVisible)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (m_adorner == null)
                {
                    // Without a layer the adorner cannot be added yet, so the flag makes OnLoaded
                    // call ShowAdorner again.
                    if (layer == null)
                    {
                        isLoaded = true;
                        return;
                    }
                    AddAdorner(cc, layer);
                    return;
                }

                // An existing adorner is rebuilt only when the layer reports no adorners for the
                // graphic object's Component; otherwise it is recolored for the current state,
                // made visible and given the current zoom.
                if (layer != null && cc != null)
                {
                    var gc = cc.Tag as IGraphicObject;
                    if (gc != null && layer.GetAdorners(gc.Component) == null)
                    {
                        AddAdorner(cc, layer);
                        return;
                    }
                }

                ((ResizeRotateAdorner)m_adorner).changeChromeColor((int)state);
                m_adorner.Visibility = Visibility.Visible;
                ((ResizeRotateAdorner)m_adorner).changeZoom(ZoomLevel);
            }
            else if (cc != null)
            {
                // When the content is not visible no adorner is shown, but the graphic object is
                // still linked to this decorator.
                var gc = cc.Tag as IGraphicObject;
                if (gc != null)
                    gc.DefineDecorator(this);
            }
        }

        /// <summary>
        /// Adorns the ContentControl itself and casts its Tag to IGraphicObject without a check.
        /// Visibility follows ShowDecorator, so an adorner created while the decorator is off
        /// starts Hidden.
        /// </summary>
        private void AddAdorner(ContentControl cc, AdornerLayer layer)
        {
            m_adorner = new ResizeRotateAdorner(cc);
            layer.Add(m_adorner);
            ((IGraphicObject)cc.Tag).DefineDecorator(this);
            ((ResizeRotateAdorner)m_adorner).changeChromeColor((int)state);
            m_adorner.Visibility = ShowDecorator ? Visibility.Visible : Visibility.Hidden;
            ((ResizeRotateAdorner)m_adorner).changeZoom(ZoomLevel);
        }

        public void ChangeState(SelectedObjectState state)        
        {
            // Recolors only on a real change; without an adorner the new state is applied later by
            // AddAdorner or ShowAdorner.
            if ( this.state != state)
            {
                this.state = state;
                if (m_adorner != null)
                   ((ResizeRotateAdorner)m_adorner).changeChromeColor((int)state);
            }
        }

        private void HideAdorner()
        {
            if (m_adorner != null)
            {
                // Hidden rather than removed, so a later ShowAdorner reuses the same adorner.
                m_adorner.Visibility = Visibility.Hidden;
            }
        }
        
        /// <summary>
        /// Removes the adorner from the adorner layer and releases it.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnUnloadedWindow(object sender, RoutedEventArgs e)
        {
            // The reference is cleared even when no layer is found, so the next ShowAdorner builds
            // a new adorner.
            if (m_adorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    layer.Remove(m_adorner);
                }
                m_adorner = null;
            }
        }

        private static void OnShowAdornerChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DesignerItemDecorator DesignerItemDecorator = (DesignerItemDecorator)sender;
            // Only the new value matters; false hides, true shows, creating the adorner if needed.
            if ((bool)e.NewValue == false)
                DesignerItemDecorator.HideAdorner();
            else
                DesignerItemDecorator.ShowAdorner();

        }

        /// <summary>
        /// Called when [zoom level changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnZoomLevelChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DesignerItemDecorator DesignerItemDecorator = (DesignerItemDecorator)sender;
            double zoom = (double)e.NewValue;
            // A zoom set while hidden is not lost, because ShowAdorner and AddAdorner read
            // ZoomLevel again when the adorner is shown.
            if (DesignerItemDecorator.ShowDecorator ==false)
                return;
            if (DesignerItemDecorator.m_adorner != null)
                ((ResizeRotateAdorner)DesignerItemDecorator.m_adorner).changeZoom(zoom);
        }

        #region Dispose Implementation

        /// <summary>
        /// See http://msdn.microsoft.com/en-us/library/system.idisposable.aspx for 
        /// information on how and when to use the Dispose method and the destructor
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// See http://msdn.microsoft.com/en-us/library/system.idisposable.aspx for 
        /// information on how and when to use the Dispose method and the destructor
        /// </summary>
        /// <param name="disposing">True if the method is called from user code (via the Dispose 
        /// method, False if called from the runtime (in the destructor).</param>
        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing; disposing only drops the adorner reference and
            // does not remove it from its layer.
            if (isDisposed == false)
            {
                if (disposing)
                {
                    m_adorner = null;
                }
                // Set the isDisposed flag
                isDisposed = true;
            }
        }
        #endregion
    }
}
