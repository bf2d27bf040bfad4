/*
 * Hosts child elements on a canvas for a user object. It shifts the children so the leftmost and
 * topmost sit at zero, and it binds the background brush expression to this object while its
 * container is loaded. On component load it applies the background, then either waits for the
 * canvas Loaded event or rebuilds the object tag list from the template document's screen tags,
 * and then scales the canvas. The constructor starts with zero size, a transparent background and
 * the middle stretch option.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.Internationalization;
using WPFHelpers.Collections;
using System.Threading;
using Kernel.Helpers;
namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        /// <summary>
        /// Finds the smallest Left and Top among the canvas children, rounds each to two decimals,
        /// and subtracts them from every child; children at Left 10.5 and 40 end at 0 and 29.5.
        /// </summary>
        public void CorrectCanvasChildrenLocation()
        {
            //Get acess to the actual horizontal offset value
            double? leftMargin = null;
            double? topMargin = null;
            foreach (FrameworkElement element in canvas.Children)
            {
                // Comparing a double with a null margin yields false, so the explicit null check
                // is what lets the first child set the starting value.
                if (Canvas.GetLeft(element) < leftMargin || leftMargin==null)
                {
                    leftMargin = Canvas.GetLeft(element);
                }
                if (Canvas.GetTop(element) < topMargin || topMargin == null)
                {
                    topMargin = Canvas.GetTop(element);
                }
            }
            // With no children both margins stay null and become 0, and the second loop has
            // nothing to move.
            leftMargin = Math.Round(leftMargin.GetValueOrDefault(), 2);
            topMargin = Math.Round(topMargin.GetValueOrDefault(),2);
            foreach (FrameworkElement child in canvas.Children)
            {
                Canvas.SetLeft(child, Canvas.GetLeft(child) - leftMargin.GetValueOrDefault());
                Canvas.SetTop(child, Canvas.GetTop(child) - topMargin.GetValueOrDefault());
            }
        }
        public override void LoadContainer()
        {
            // On the thread named SaveHTMLThread loading is skipped entirely, so neither the base
            // load nor the brush container binding happens there.
            if(Thread.CurrentThread.Name=="SaveHTMLThread")
            {
                return;
            }
            base.LoadContainer();
            // The brush expression points at this object only after the base load; CleanContainer
            // clears it again after the base clean.
            backgroundBrush.Expression.Container = this;
        }
        
        public override void CleanContainer()
        {
            base.CleanContainer();
            backgroundBrush.Expression.Container = null;
        }

        #region Load
        protected override void LoadComponentData()
        {
            if (!CheckViability())
            {
                return;
            }
            base.LoadComponentData();
            // The static brush is applied only when its dynamic flag is not set, and at runtime
            // only for subscribed objects.
            if (!backgroundBrush.DynamicChanged)
            {
                if (IsSubscribed || !Program.IsRuntime)
                {
                    canvas.Background = backgroundBrush.SelectedBrush;
                    var dispatcher = DispatcherObject;
                    if (dispatcher != null)
                    {
                        // The GIF background update is queued on the dispatcher rather than run
                        // inline, and is skipped when no dispatcher exists.
                        dispatcher.InvokeAsync(UpdateGifBackground);
                    }
                }
            }
            // Subscribed objects defer their work to the canvas Loaded event; the others rebuild
            // the object tag dictionary now.
            if (IsSubscribed)
            {
                canvas.Loaded += OnCanvasLoaded;
            }
            else
            {
                List<ObjectTagItem> lstItems = BuildObjectTagItems();
                ObjectTags.ResetDic(lstItems, this, false);
            }
            // Index 2 is the None entry from InitStretchOptions, which gets no scale transform.
            if (stretchCombo.SelectedIndex != 2)
            {
                UpdateScaleTransform();
            }
        }

        public override void OnBeforeShowOnPropertyGrid()
        {
            // Any exception from base preparation or the size refresh is swallowed, so this method
            // does not throw to its caller.
            try
            {
                base.OnBeforeShowOnPropertyGrid();
                EnableSize(CanResize);
                if(Size!=null)
                {
                    if (Size.Height != null)
                    {
                        Size.Height.Refresh();
                    }
                    if (Size.Width != null)
                    {
                        Size.Width.Refresh();
                    }
                }
                
            }
            catch 
            {
            }
        }
        #endregion
        /// <summary>
        /// Yields one item per named screen tag of the template, in template order; unnamed tags
        /// are skipped, and a missing template gives an empty list.
        /// </summary>
        private List<ObjectTagItem> BuildObjectTagItems()
        {
            List<ObjectTagItem> lstObjectTags = new List<ObjectTagItem>();
            if (TemplateDocument != null)
            {
                for (int i = 0; i < TemplateDocument.ScreenTags.Items.Count; i++)
                {
                    ScreenTagItem item = TemplateDocument.ScreenTags.Items[i];
                    if (!string.IsNullOrEmpty(item.Name))
                    {
                        // A tag already in the dictionary keeps its value and takes the template
                        // type, and a value starting with '#' is replaced by its extraSettings
                        // entry when one exists; other tags get an empty value and type.
                        if (ObjectTags.Dic.Keys.Contains(item.Name))
                        {
                            ObjectTags.Dic.TryGetValue(item.Name, out string value);
                            if (value.StartsWith('#') && extraSettings != null && extraSettings.Keys.Contains(value))
                            {
                                extraSettings.TryGetValue(value, out value);
                            }
                            lstObjectTags.Add(new ObjectTagItem(item.Name, value, item.Type));
                        }
                        else
                        {
                            lstObjectTags.Add(new ObjectTagItem(item.Name, "", ""));
                        }
                    }
                }
            }
            return lstObjectTags;
        }

        public FrameworkElement GetPreviewObject()
        {
            GDocument templateDoc = null;
            // The template file path is built from the templates path, the parent name and the
            // .tplt extension.
            templateDoc = new GDocument(true).Open(Paths.TemplatesPath + templateParentInfo.ParentName + ".tplt") as GDocument;
            if (templateDoc != null)
            {
                if (templateDoc.IncludeBackground)
                {
                    // This object's own canvas is reused rather than copied, so its background and
                    // size change here.
                    Canvas previewCanvas = canvas;
                    // A WhiteSmoke template background, matched by string form, is shown as
                    // transparent.
                    previewCanvas.Background = templateDoc.Background.ToString() == Brushes.WhiteSmoke.ToString() ? Brushes.Transparent : templateDoc.Background;
                    previewCanvas.Width = templateDoc.WindowSize._Width;
                    previewCanvas.Height = templateDoc.WindowSize._Height;
                    return previewCanvas;

                }
            }
            // When there is no template or IncludeBackground is off, the plain component is
            // returned.
            return Component;
        }

        public GUserObject()
        {
            Size._Height = 0;
            Size._Width = 0;
            if (childItems == null)
            {
                childItems = new PHIObservableCollectionWpf<IGraphicObject>();
            }
            backgroundBrush.SelectedBrush = Brushes.Transparent;
            InitStretchOptions();
            // Index 1 is the Uniform entry, because of the option order in InitStretchOptions.
            stretchCombo.SelectedIndex = 1;
        }


        private void InitStretchOptions()
        {
            // The order fixes the indexes used elsewhere: 0 Fill, 1 Uniform, 2 None.
            List<string> optionsForCanvasStrech = new List<string>()
            {
                 StringTable.Bitmap_StretchType_Fill,
                 StringTable.Bitmap_StretchType_Uniform,
                 StringTable.Bitmap_StretchType_None,
            };
            stretchCombo.Options = optionsForCanvasStrech;
        }
        public void UpdateScaleTransform()
        {
            var size = GetSize(false);
            // Scale is the stored size over the GetSize(false) size; a stored width of 200 against
            // 100 gives scaleX 2. The layout transform is then replaced and SetCanvasSize is
            // called.
            var scaleX = Size._Width / size._Width;
            var scaleY = Size._Height / size._Height;
            var transform = new ScaleTransform(scaleX, scaleY);
            canvas.LayoutTransform = transform;
            SetCanvasSize();
        }
    }
}
