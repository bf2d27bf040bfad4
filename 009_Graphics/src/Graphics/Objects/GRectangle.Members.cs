/*
 * Adds the brushes panel entry, the expression containers and the change handling to GRectangle.
 * SetNotificationChange registers ProcessPropertyChanged on the four settings and on the two
 * colour expressions, and registers ProcessPropertyChanging only in the designer.
 * ProcessPropertyChanged moves the work onto the element's dispatcher at run time.
 * ApplyPropertyChanged then uses the sender to decide between painting a dynamic colour directly
 * and reloading the whole shape.
 */
using System;
using System.ComponentModel;
using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using Kernel.Helpers;
using Kernel.Logic;

namespace Graphics.Objects
{
    /// <summary>
    /// What GRectangle needs to follow the property grid and the tags, as its sibling GPolygon does:
    /// its colours gathered for the grid's brushes panel, its expressions given their container, and each
    /// change of a setting drawn again (a colour's expression on a tag change: the colour it gives).
    /// </summary>
    public partial class GRectangle
    {
        /// <summary>
        /// Created on the first read of _Brushes and reused afterwards.
        /// </summary>
        private GBrushes _GBrushes;

        [AttributeHelper.AttributeCategory("Category_Brushes")]
        [ConfigSuite.AttributeHelper.OrderCategory(CategoryIndex.Brushes)]
        [AttributeHelper.AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeHelper.AttributeDescription("Description_GBrushes")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Brushes")]
        public GBrushes _Brushes
        {
            get
            {
                // A disposed rectangle gives null instead of creating a new GBrushes.
                if (disposed) return null;
                return _GBrushes ??= new GBrushes(this);
            }
        }

        /// <summary>
        /// Sets the colour expressions' container. CleanContainer clears the same two, so they must
        /// be kept in step.
        /// </summary>
        public override void LoadContainer()
        {
            base.LoadContainer();
            Stroke.Expression.Container = this;
            Fill.Expression.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            Stroke.Expression.Container = null;
            Fill.Expression.Container = null;
        }

        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();
            // The same array feeds both the changed and the changing registrations.
            ICommonProperty[] settings = { Thickness, LineStyle, Stroke, Fill };
            if (!LogicalCompiler.ValidatingApplication)
            {
                foreach (ICommonProperty setting in settings)
                    setting.RegisterOnPropertyChanged(ProcessPropertyChanged);
                Stroke.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                Fill.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }
            // These run even while validating, unlike the registrations above.
            Stroke.SetNotificationChanges(IsSubscribed);
            Fill.SetNotificationChanges(IsSubscribed);
            // The changing handlers are registered only in the designer: not subscribed, not run
            // time, not validating.
            if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime && !LogicalCompiler.ValidatingApplication)
            {
                foreach (ICommonProperty setting in settings)
                    setting.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }
            return true;
        }

        /// <summary>
        /// At run time the settings change on the engine's thread (a tag's new value): the shape is
        /// drawn on its own thread.
        /// </summary>
        protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // At run time the change is queued on the element's dispatcher, and it is dropped when
            // DispatcherObject is null. Otherwise it is applied at once.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                DispatcherObject?.BeginInvoke(new Action(() => ApplyPropertyChanged(sender, e)));
            else
                ApplyPropertyChanged(sender, e);
        }

        private void ApplyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Nothing to paint before the element exists. IsCommonPropertyEqual notifications are
            // ignored outright.
            if (_component == null || e.PropertyName == "IsCommonPropertyEqual")
                return;

            // A colour expression changed, so its brush is painted straight onto the shape and
            // DynamicChanged is set, which keeps LoadComponentData from overwriting it. A
            // non-dynamic or non-brush result leaves the shape as it is but still reports the
            // change.
            if (sender == Stroke.Expression)
            {
                if (Stroke.IsDynamic && Stroke.ConvertToBrush(true) is System.Windows.Media.Brush brush)
                {
                    _Rectangle.Stroke = brush;
                    Stroke.DynamicChanged = true;
                }
                SetChanged("BorderColor.Expression");
            }
            else if (sender == Fill.Expression)
            {
                if (Fill.IsDynamic && Fill.ConvertToBrush(true) is System.Windows.Media.Brush brush)
                {
                    _Rectangle.Fill = brush;
                    Fill.DynamicChanged = true;
                }
                SetChanged("FillColor.Expression");
            }
            else if (sender == Thickness || sender == LineStyle || sender == Stroke || sender == Fill)
            {
                LoadComponentData();
                SetChanged(sender == Stroke ? "BorderColor" : sender == Thickness ? "Thickness" : sender == LineStyle ? "LineStyle" : "FillColor");
            }
            else
                base.ProcessPropertyChanged(sender, e);
        }
    }
}
