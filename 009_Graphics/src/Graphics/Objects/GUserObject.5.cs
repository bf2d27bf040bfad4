/*
 * Keeps a user object's undo records, background, stretch mode and size in step as its properties
 * change. Changing notifications go through ProcessPropertyChanging, which maps sub-objects to the
 * property names it reports and opens a compound undo on the parent GView when the stretch
 * selection changes. Changed notifications go through ProcessPropertyChanged to
 * ApplyStretchLayout, which closes that compound undo using the isBrushUpdating flag. Several
 * flags (isCompoundActive, isSizeDirty) stop the handlers from re-entering when they write Size
 * themselves.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers;
using HA = ConfigSuite.AttributeHelper;
using CFG = ConfigSuite.RuntimeConfiguration.Program;

namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// Runs before a property changes, so the undo system can record the old value; batch
        /// changes and undo/redo replays record nothing.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (isBatchChanging)
                return;

            if (InUndoRedo)
            {
                return;
            }

            // Changes inside owned sub-objects are reported under this object's own property names
            // instead of being passed on raw.
            if (obj == objectTags)
            {
                base.SetChanging("ObjectTags");
                return;
            }

            if (obj == backgroundBrush || obj == backgroundBrush.Expression)
            {
                base.SetChanging("UserObjectBackground");
                return;
            }

            if (obj == runOnTagChangedScript)
            {
                base.SetChanging("UORunOnTagChangedScriptOnBeggining");
                return;
            }

            // A stretch selection change opens one compound undo step on the parent view, so the
            // stretch and the size reset that follows undo together. isBrushUpdating is set only
            // if this call opened it, so ApplyStretchLayout closes only a step it owns.
            if (e.PropertyName == "SelectedIndex")
            {
                isBrushUpdating = false;
                var parentView = WPFHelper.GetVisualParent<GView>((Visual)this.Component);
                if (parentView != null && !parentView.IsCompoundindDo)
                {
                    parentView.BeginCompoundDo();
                    isBrushUpdating = true;
                }
                // The Width is recorded as changing because a stretch change may restore or
                // rescale the size.
                base.ProcessPropertyChanging(obj, new PropertyChangingEventArgs("Width"));
                base.SetChanging("UOStretch");
                return;
            }

            // When resizing is off, size changes are not recorded, which matches
            // ApplyStretchLayout putting the cached size back.
            if (obj == Size)
            {
                if (CanResize)
                    base.ProcessPropertyChanging(obj, e);
                return;
            }

            base.ProcessPropertyChanging(obj, e);
        }

        [Browsable(false)]
        public bool ForceProcessPropertyChanged { get => forceProcessChanged; set => forceProcessChanged = value; }

        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Copies are taken so the deferred lambda works with the values passed to this call.
            var _obj = obj;
            var _e = e;

            // At runtime, unless ForceProcessPropertyChanged is set, layout work is queued on the
            // dispatcher instead of run inline.
            if ((ConfigSuite.RuntimeConfiguration.Program.IsRuntime && ForceProcessPropertyChanged == false))
            {
                DispatcherObject?.BeginInvoke(new Action(() => ApplyStretchLayout(_obj, _e)));
                return;
            }
            ApplyStretchLayout(_obj, _e);
        }

        private void ApplyStretchLayout(object obj, PropertyChangedEventArgs e)
        {
            if (_component == null)
                return;

            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (e.PropertyName == "Error")
                return;

            // A dynamic background re-evaluates its expression and paints the result only while
            // the object is subscribed.
            if ((object)obj == backgroundBrush.Expression)
            {
                if (base.IsSubscribed && backgroundBrush.IsDynamic)
                {
                    Brush brush = backgroundBrush.ConvertToBrush(true);
                    if (brush != null)
                    {
                        canvas.Background = brush;
                        DispatcherObject?.InvokeAsync(() => UpdateGifBackgroundOnce());
                        backgroundBrush.DynamicChanged = true;
                    }
                }

                // During template loading the canvas is still updated, but no change is reported.
                if (LoadingTemplate)
                    return;
                SetChanged("Background.Expression");
                return;
            }

            if ((object)obj == backgroundBrush)
            {
                canvas.Background = backgroundBrush.SelectedBrush;
                DispatcherObject?.InvokeAsync(() => RefreshGifBackground());

                if (LoadingTemplate)
                    return;
                SetChanged("Background");
                return;
            }

            // Writing Size._Width or _Height below raises this handler again; isCompoundActive
            // makes those nested calls return at once.
            if ((object)obj == Size)
            {
                if (isCompoundActive)
                    return;

                isCompoundActive = true;
                // Stretch index 2 takes the same path as resizing being off: the size goes back to
                // cachedSize.
                if (CanResize && Stretch.SelectedIndex != 2)
                {
                    // Each side is kept in 1 to 16384; for example a width of 0 becomes 1.
                    double newWidth = Math.Clamp(Size._Width, 1, 16384);
                    double newHeight = Math.Clamp(Size._Height, 1, 16384);

                    if (newWidth != Size._Width)
                        Size._Width = newWidth;
                    if (newHeight != Size._Height)
                        Size._Height = newHeight;

                    // Stretch index 1 keeps the cached aspect ratio: with cachedSize 200 by 100
                    // and Width changed to 300, the ratio is 0.5 and Height becomes round(150) =
                    // 150.
                    if (Stretch.SelectedIndex == 1)
                    {
                        if (e.PropertyName == "Width")
                        {
                            double ratioHeight = cachedSize._Height / cachedSize._Width;
                            newHeight = Math.Round(Size._Width * ratioHeight);
                            if (newHeight != Size._Height)
                                Size._Height = newHeight;
                        }
                        else if (e.PropertyName == "Height")
                        {
                            double ratioWidth = cachedSize._Width / cachedSize._Height;
                            newWidth = Math.Round(Size._Height * ratioWidth);
                            if (newWidth != Size._Width)
                                Size._Width = newWidth;
                        }
                    }

                    UpdateScaleTransform();
                    base.ProcessPropertyChanged(obj, e);
                }
                else if (cachedSize == null)
                {
                    cachedSize = (GSize)Size.Clone();
                }
                else
                {
                    if (Size._Width != cachedSize._Width)
                        Size._Width = cachedSize._Width;
                    if (Size._Height != cachedSize._Height)
                        Size._Height = cachedSize._Height;
                }

                isCompoundActive = false;
                return;
            }

            if ((object)obj == objectTags)
            {
                SetChanged(e.PropertyName);
                return;
            }

            // Handles a stretch selection change that is not an owned sub-object.
            if (e.PropertyName == "SelectedIndex")
            {
                // When the size was changed, the stretch combo is put back to 0 and the compound
                // undo opened in ProcessPropertyChanging is closed if this object owns it.
                if (isSizeChanged)
                {
                    bool ownsCompound = isBrushUpdating;
                    if (stretchCombo.SelectedIndex != 0)
                        stretchCombo.SelectedIndex = 0;
                    if (ownsCompound)
                    {
                        var parentView = WPFHelper.GetVisualParent<GView>((Visual)this.Component);
                        if (parentView != null && parentView.IsCompoundindDo)
                            parentView.EndCompoundDo();
                        isBrushUpdating = false;
                    }
                    SetChanged("Stretch");
                    return;
                }

                // isSizeDirty is true while the restore below is writing Size, so nested
                // notifications only report the stretch change.
                if (isSizeDirty)
                {
                    SetChanged("Stretch");
                    return;
                }

                // Otherwise the size goes back to cachedSize, and the scale transform is rebuilt
                // only if a side actually changed.
                isSizeDirty = true;
                bool sizeRestored = false;
                if (Size._Width != cachedSize._Width)
                {
                    Size._Width = cachedSize._Width;
                    sizeRestored = true;
                }
                if (Size._Height != cachedSize._Height)
                {
                    Size._Height = cachedSize._Height;
                    sizeRestored = true;
                }
                if (sizeRestored)
                    UpdateScaleTransform();
                isSizeDirty = false;

                // Closes the compound undo opened in ProcessPropertyChanging, so the restored size
                // and the stretch change undo as one step.
                if (isBrushUpdating)
                {
                    var parentView = WPFHelper.GetVisualParent<GView>((Visual)this.Component);
                    if (parentView != null && parentView.IsCompoundindDo)
                        parentView.EndCompoundDo();
                    isBrushUpdating = false;
                }

                SetChanged("Stretch");
                return;
            }

            // The script sub-object is reported under the same name that ProcessPropertyChanging
            // used.
            if ((object)obj == runOnTagChangedScript)
            {
                base.SetChanged("UORunOnTagChangedScriptOnBeggining");
                return;
            }

            base.ProcessPropertyChanged(obj, e);
        }
    }
}
