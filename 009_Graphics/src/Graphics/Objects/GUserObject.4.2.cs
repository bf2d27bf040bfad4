/*
 * Lays out a user object's child visuals on a canvas and handles its sizing, stretch mode,
 * background brush and tag bindings. The constructor zeroes the size, makes sure the child
 * collection exists, sets a transparent background and selects the second stretch option.
 * LoadComponentData applies the background, binds tags either when the canvas loads or right away
 * from the template's screen tags, and rescales the canvas unless the stretch option is the third
 * one. UpdateSize and ForceUpdateSize change Size according to the stretch mode and then resize
 * the canvas.
 */
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers.Collections;
using Brushes = System.Windows.Media.Brushes;

namespace Graphics.Objects
{

    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        public GUserObject()
        {
            Size._Height = 0;
            Size._Width = 0;

            if (childObjects == null)
                childObjects = new PHIObservableCollectionWpf<IGraphicObject>();

            backgroundBrush.SelectedBrush = Brushes.Transparent;
            InitStretchOptions();
            // Index 1 is the Uniform entry, because InitStretchOptions builds the list in the
            // order Fill, Uniform, None; every index test in this class relies on that order.
            stretch.SelectedIndex = 1;
        }

        private void InitStretchOptions()
        {
            List<string> options = new List<string>
            {
                StringTable.Bitmap_StretchType_Fill,
                StringTable.Bitmap_StretchType_Uniform,
                StringTable.Bitmap_StretchType_None
            };
            stretch.Options = options;
        }

        /// <summary>
        /// Shifts all children by the same amount so that the smallest left and top become the
        /// origin. For example, children at left 12.5 and 40 move to 0 and 27.5. On an empty canvas
        /// x and y stay null, fall back to 0, and nothing moves.
        /// </summary>
        public void CorrectCanvasChildrenLocation()
        {
            double? x = null;
            double? y = null;
            foreach (FrameworkElement element in canvas.Children)
            {
                double topleftCornerX = Canvas.GetLeft(element);

                if (x == null || topleftCornerX < x)
                    x = Canvas.GetLeft(element);

                double topleftCornerY = Canvas.GetTop(element);

                if (y == null || topleftCornerY < y)
                    y = Canvas.GetTop(element);
            }

            // The minimum is rounded to two decimals before subtracting, so the leftmost or
            // topmost child can end slightly off zero.
            y = Math.Round(y ?? 0, 2); ;
            x = Math.Round(x ?? 0, 2);

            foreach (FrameworkElement obj in canvas.Children)
            {
                Canvas.SetLeft(obj, Canvas.GetLeft(obj) - (x ?? 0));
                Canvas.SetTop(obj, Canvas.GetTop(obj) - (y ?? 0));
            }
        }

        public override void LoadContainer()
        {
            // On a thread named SaveHTMLThread the method returns early, so the container and the
            // background expression are not attached.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            base.LoadContainer();

            backgroundBrush.Expression.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            // Reverses LoadContainer by detaching the background expression from this object.
            backgroundBrush.Expression.Container = null;
        }

        protected override void LoadComponentData()
        {
            if (!this.CheckViability())
                return;

            base.LoadComponentData();

            // The static brush is applied only when the background is not dynamic, and only if the
            // object is subscribed or the program is not in runtime mode.
            if (!backgroundBrush.DynamicChanged && (IsSubscribed || !ConfigSuite.RuntimeConfiguration.Program.IsRuntime))
            {
                canvas.Background = backgroundBrush.SelectedBrush;

                var dispatcher = DispatcherObject;
                if (dispatcher != null)
                    dispatcher.InvokeAsync(new Action(StartGifBackground));
            }

            // When subscribed, tags are applied on the canvas Loaded event; otherwise the tag list
            // is built now and replaces the tag dictionary.
            if (IsSubscribed)
            {
                canvas.Loaded += OnLoadedApplyTags;
            }
            else
            {
                List<ObjectTagItem> dic = BuildObjectTagItems();
                ObjectTags.ResetDic(dic, this, false);
            }

            // With None stretch the canvas keeps its unscaled layout.
            if (stretch.SelectedIndex == 2)
                return;

            UpdateScaleTransform();
        }

        /// <summary>
        /// Produces one item for each named screen tag of the template, in template order, and
        /// returns an empty list when there is no template. A tag that ObjectTags.Dic does not map
        /// gets an empty tag name and type. A mapped value starting with '#' is replaced through
        /// properties: if Dic maps "Level" to "#src" and properties maps "#src" to "Tank1.Level",
        /// the item becomes ("Level", "Tank1.Level", type).
        /// </summary>
        private List<ObjectTagItem> BuildObjectTagItems()
        {
            List<ObjectTagItem> res = new List<ObjectTagItem>();

            if (TemplateDocument != null)
            {
                for (int i = 0; i < TemplateDocument.ScreenTags.Items.Count; i++)
                {
                    Properties.ScreenTagItem item = TemplateDocument.ScreenTags.Items[i];
                    if (!string.IsNullOrEmpty(item.Name))
                    {

                        if (ObjectTags.Dic.Keys.Contains(item.Name))
                        {
                            ObjectTags.Dic.TryGetValue(item.Name, out var tagName);
                            if (tagName.StartsWith('#') && properties != null && properties.Keys.Contains(tagName))
                            {
                                properties.TryGetValue(tagName, out tagName);
                            }
                            res.Add(new ObjectTagItem(item.Name, tagName, item.Type));
                        }
                        else
                        {
                            res.Add(new ObjectTagItem(item.Name, "", ""));
                        }
                    }
                }
            }

            return res;

        }

        public override void OnBeforeShowOnPropertyGrid()
        {
            try
            {
                base.OnBeforeShowOnPropertyGrid();
                EnableSize(CanResize);

                if (this.Size != null && this.Size.Height != null)
                {
                    this.Size.Height.Refresh();
                }
                if (this.Size != null && this.Size.Width != null)
                {
                    this.Size.Width.Refresh();
                }
            }
            catch (Exception)
            {

            }
        }

        public FrameworkElement GetPreviewObject()
        {
            GDocument document = new GDocument(true).Open(Paths.TemplatesPath + templateParent.ParentName + ".tplt") as GDocument;

            if (document != null && document.IncludeBackground)
            {
                // canvasSim is the same canvas instance, so these assignments change this object's
                // own canvas.
                var canvasSim = canvas;
                // A WhiteSmoke document background is detected by comparing string forms and
                // replaced with a transparent brush.
                canvasSim.Background = ((document.Background.ToString() == Brushes.WhiteSmoke.ToString()) ? Brushes.Transparent : document.Background);

                canvasSim.Width = document.WindowSize._Width;
                canvasSim.Height = document.WindowSize._Height;

                return canvasSim;
            }

            return Component;

        }

        public void UpdateScaleTransform()
        {
            var originalSize = GetSize(false);

            // Each scale factor is the current size divided by the original size. For example, an
            // original size of 200×100 and a Size of 300×100 give factors of 1.5 and 1.
            double scaleX = Size._Width / originalSize._Width;
            double scaleY = Size._Height / originalSize._Height;

            Transform transform = new ScaleTransform(scaleX, scaleY);
            canvas.LayoutTransform = transform;
            SetCanvasSize();
        }

        public void ForceUpdateSize(double width, double height)
        {
            // The flag is saved, forced on so the switch to Fill is processed, then restored. Fill
            // mode makes the UpdateSize call below set both width and height.
            bool oldForce = ForceProcessPropertyChanged;

            ForceProcessPropertyChanged = true;

            stretch.SelectedIndex = 0;

            ForceProcessPropertyChanged = oldForce;

            UpdateSize(width, height, true);
        }

        public void UpdateSize(double width, double height, bool prioritizeWidthChange = true)
        {
            if (Stretch.SelectedIndex == 2)
            {
                return; //nothing, none stretch
            }
            // In Uniform mode only one dimension is assigned, chosen by prioritizeWidthChange.
            if (Stretch.SelectedIndex == 1)
            {
                if (prioritizeWidthChange)
                {
                    if (Size._Width != width)
                    {
                        Size._Width = width;
                    }
                }
                else if (Size._Height != height)
                {
                    Size._Height = height;
                }
            }
            else
            {
                if (Size._Width != width)
                {
                    Size._Width = width;
                }
                if (Size._Height != height)
                {
                    Size._Height = height;
                }
            }

            // Reached in both Fill and Uniform mode, so the canvas follows the new Size.
            SetCanvasSize();
        }


    }


}
