using Graphics.Dialogs;
using Graphics.Objects.Properties;
using Graphics.Undo;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        void HandleSelfPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Brush? selBrush;
            double valueW, valueH, ratioW, ratioH;
            GView? gv;
            bool sizeChanged = false;
            if (_component == null)
                return;
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;
            if (e.PropertyName == "Error")
                return;
            // The expression is checked before the brush itself, so expression changes are routed
            // to this branch.
            if (sender == this.backgroundBrush.Expression)
            {
                // A dynamic brush is applied only while the object is subscribed; otherwise the
                // change is only recorded.
                if (IsSubscribed == true && this.backgroundBrush.IsDynamic == true)
                {
                    selBrush = this.backgroundBrush.ConvertToBrush(true);
                    if (selBrush != null)
                    {
                        this.canvas.Background = selBrush;
                        Dispatcher? d = this.DispatcherObject;
                        // The GIF refresh is queued on the dispatcher, so it runs after the
                        // current notification has finished.
                        if (d != null)
                            _ = d.InvokeAsync(new Action(RefreshGifBackground));
                        this.backgroundBrush.DynamicChanged = true;
                    }
                }
                // Changes made while the template loads are not recorded as edits.
                if (LoadingTemplate == false)
                {
                    SetChanged("Background.Expression");
                }
                return;
            }
            if (sender == this.backgroundBrush)
            {
                this.canvas.Background = this.backgroundBrush.SelectedBrush;
                Dispatcher? n = this.DispatcherObject;
                if (n != null)
                    _ = n.InvokeAsync(new Action(UpdateGifBackground));
                if (LoadingTemplate == false)
                    SetChanged("Background");
                return;
            }
            if (sender == this.Size)
            {
                if (isSizeUpdating == true)
                    return;
                // Re-entrancy guard: the Size writes below raise this handler again, and without
                // the flag the clamp and aspect steps would recurse.
                isSizeUpdating = true;
                // Stretch index 2 is treated as a fixed size, the same as when the template does
                // not allow resizing.
                if (CanResize == true && Stretch.SelectedIndex != 2)
                {
                    // Each side is kept between 1 and 16384, so a zero or negative entry becomes
                    // 1.
                    valueW = Math.Clamp(Size._Width, 1d, 16384d);
                    valueH = Math.Clamp(Size._Height, 1d, 16384d);
                    if (valueW != Size._Width)
                        Size._Width = valueW;
                    if (valueH != Size._Height)
                        Size._Height = valueH;
                    if (Stretch.SelectedIndex == 1)
                    {
                        if (e.PropertyName == "Width")
                        {
                            // The ratio comes from the stored size, taken before this edit, so a
                            // width changed from 100 to 200 with a stored 100 x 50 gives a height
                            // of round(200 * 0.5) = 100.
                            ratioH = size._Height / size._Width;
                            valueH = Math.Round(Size._Width * ratioH);
                            if (valueH != Size._Height)
                                Size._Height = valueH;
                        }
                        else if (e.PropertyName == "Height")
                        {
                            // The same rule applied to height: with a stored 100 x 50 and a new
                            // height of 100, the width becomes round(100 * 2) = 200.
                            ratioW = size._Width / size._Height;
                            valueW = Math.Round(Size._Height * ratioW);
                            if (valueW != Size._Width)
                                Size._Width = valueW;
                        }
                    }
                    UpdateScaleTransform();
                    base.ProcessPropertyChanged(sender, e);
                }
                else if (size != null)
                {
                    if (Size._Width != size._Width)
                        Size._Width = size._Width;
                    if (Size._Height != size._Height)
                        Size._Height = size._Height;
                }
                else
                {
                    // The first size seen with no stored size becomes the reference for later
                    // restores and aspect ratios.
                    size = (GSize)Size.Clone();
                }
                isSizeUpdating = false;
                return;
            }
            if (sender == this.objectTags)
            {
                SetChanged(e.PropertyName);
                return;
            }
            // This branch catches SelectedIndex changes from any sender not handled above,
            // including the stretch selector.
            if (e.PropertyName == "SelectedIndex")
            {
                // While a background is loaded, the stretch selection is forced back to index 0.
                if (isBackgroundLoaded == true)
                {
                    bool ownsCompoundUndo = isCompoundUndoActive;
                    if (this.stretch.SelectedIndex != 0)
                        this.stretch.SelectedIndex = 0;
                    if (ownsCompoundUndo == true)
                    {
                        gv = WPFHelper.GetVisualParent<GView>(Component);
                        if (gv != null && gv.IsCompoundindDo == true)
                            gv.EndCompoundDo();
                        isCompoundUndoActive = false;
                    }
                }
                else if (isSizeUpdating == false)
                {
                    // The flag stops the Size writes below from running this restore again through
                    // this branch.
                    isSizeUpdating = true;
                    if (Size._Width != size._Width)
                    {
                        Size._Width = size._Width;
                        sizeChanged = true;
                    }
                    if (Size._Height != size._Height)
                    {
                        Size._Height = size._Height;
                        sizeChanged = true;
                    }
                    if (sizeChanged == true)
                        UpdateScaleTransform();
                    isSizeUpdating = false;
                    // A compound undo step opened elsewhere is closed here, so the stretch change
                    // and the size restore undo together.
                    if (isCompoundUndoActive == true)
                    {
                        gv = WPFHelper.GetVisualParent<GView>(Component);
                        if (gv != null && gv.IsCompoundindDo == true)
                            gv.EndCompoundDo();
                        isCompoundUndoActive = false;
                    }
                }
                SetChanged("Stretch");
                return;
            }
            if (sender == this._RunOnTagChangedScriptOnBeggining)
            {
                SetChanged("UORunOnTagChangedScriptOnBeggining");
                return;
            }
            base.ProcessPropertyChanged(sender, e);
        }

        public override bool SetNotificationChange()
        {
            // Every child object is routed to ProcessPropertyChanged, so the sender checks in the
            // handler decide which branch runs.
            this._RunOnTagChangedScriptOnBeggining.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this._RunOnTagChangedScriptOnBeggining.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            this.stretch.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.stretch.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            this.backgroundBrush.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.backgroundBrush.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            this.backgroundBrush.Expression.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            // The brush subscribes to dynamic changes only when the object is subscribed.
            this.backgroundBrush.SetNotificationChanges(IsSubscribed);
            this.backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
            this.objectTags.RegisterGetGviewEvent(GetParentView);
            this.objectTags.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.objectTags.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            // The tag dictionary is started only after the view lookup and the change handlers are
            // registered.
            this.objectTags.StartDic();
            base.SetNotificationChange();
            return true;
        }

        GView GetParentView()
        {
            return WPFHelper.GetVisualParent<GView>(Component);
        }

        void HandleObjectTagsChanging(object? sender, PropertyChangingEventArgs e)
        {
            SetChanging("ObjectTags");
        }

        void HandleObjectTagsChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (LoadingTemplate == true)
                return;
            SetChanged("ObjectTags");
        }

        [Browsable(false)]
        public override bool InUndoRedo
        {
            get { return this.inUndoRedoFlag; }
            set { this.inUndoRedoFlag = value; }
        }

        [Browsable(false)]
        public bool CanResize
        {
            get
            {
                if (this.TemplateDocument is not null)
                    return this.TemplateDocument.CanResize;
                // Without a template document, resizing is never allowed.
                return false;
            }
        }

#if false // repeat of GUserObject.cs
        [Browsable(false)]
        public bool LoadingTemplate
        {
            // This flag is shared with the stretch-changing state, so setting either one affects
            // the other.
            get { return isStretchChanging; }
            set { isStretchChanging = value; }
        }
#endif
    }
}
