/*
 * Reports edits to the slider's own sub-properties under slider-specific names, attaches or
 * detaches change and expression handlers on those sub-properties, and builds the inline HTML
 * style attribute that places and sizes the slider. SetNotificationChange is the wiring point: it
 * always attaches ProcessPropertyChanged (unless the application is being validated), then either
 * removes the AcceptExpression handlers (when subscribed or at runtime) or attaches
 * ProcessPropertyChanging and AcceptExpression. ProcessPropertyChanging then turns each reported
 * sender into a named change such as SMinimum. GetStyle reads the current size, location, z-index
 * and background to produce absolute-positioning CSS.
 */
using System;
using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using Kernel.Tag;
using Kernel.Logic;
using ConfigSuite;
using System.ComponentModel;
using System.Security.RightsManagement;

namespace Graphics.Objects
{
    public partial class GSlider : AbstractGObjectWithActionRotatable, IEventHandler
    {
        /// <summary>
        /// Finds which sub-property raised the event and reports it through SetChanging under its
        /// "S"-prefixed name. The first matching branch wins, and a sender that matches none is
        /// passed to the base class unchanged.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // obj is typed as object, so each == here compares references: only the very instances
            // held in these fields match, not equal-valued copies.
            if (obj == this.stepFrequency)
                 base.SetChanging("SStepFrequency"); 
            else if (obj == this.minimum)
                base.SetChanging("SMinimum");
            else if (obj == this.maximum)
                base.SetChanging("SMaximum");
            else if (obj == this.sliderValue)
                base.SetChanging("SValue");
            else if (obj == this.thickness)
                base.SetChanging("SThickness");
            else if (obj == this.verticalAlignment)
                base.SetChanging("SVerticalAlignment");
            else if (obj == this.foregroundBrush || obj == this.foregroundBrush.Expression)
                base.SetChanging("SForeground");
            else if(obj==this.backgroundBrush || obj==this.backgroundBrush.Expression)
                base.SetChanging("SBackground");
            else
                base.ProcessPropertyChanging(obj, e);
        }

        /// <summary>
        /// Falls back to a new, empty dictionary when the slider has no parent document, so callers
        /// can read or enumerate the result without a null check. Entries added to that fallback
        /// are not kept, because each call without a parent returns a fresh instance.
        /// </summary>
        private Properties.DictionaryOfScreenTags GetScreenTags()
        {
            if (ParentDocument != null)
                return ParentDocument.ScreenTags;
            else
                return new Properties.DictionaryOfScreenTags();
        }

        public override bool SetNotificationChange()
        {
            // The base class wiring runs first, before any slider-specific handlers are attached.
            base.SetNotificationChange();

            // While the application is being validated, no PropertyChanged handlers are attached
            // to any sub-property.
            if (!LogicalCompiler.ValidatingApplication)
            {
                this.stepFrequency.RegisterOnPropertyChanged
                    (
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                    );

                this.minimum.RegisterOnPropertyChanged
                    (
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                    );

                this.maximum.RegisterOnPropertyChanged
                    (
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                    );

                this.sliderValue.RegisterOnPropertyChanged
                    (
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                    );

                this.thickness.RegisterOnPropertyChanged
                    (
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                    );

                this.foregroundBrush.RegisterOnPropertyChanged
                    (
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                    );

                this.foregroundBrush.Expression.RegisterOnPropertyChanged
                    (
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                    );

                this.backgroundBrush.RegisterOnPropertyChanged
                    (
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                    );

                this.backgroundBrush.Expression.RegisterOnPropertyChanged
                    (
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                    );

                // verticalAlignment is the only sub-property checked for null before registering;
                // when it is null, its changes are simply not observed.
                if (this.verticalAlignment != null)
                {
                    this.verticalAlignment.RegisterOnPropertyChanged
                        (
                        new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged)
                        );
                }
            }

            // Both brushes are told the current subscription state in every case, independent of
            // the branch taken below.
            this.foregroundBrush.SetNotificationChanges(IsSubscribed);
            this.backgroundBrush.SetNotificationChanges(IsSubscribed);

            // When subscribed or running as runtime, the AcceptExpression handlers are removed
            // from step frequency, minimum, maximum, value and both brush expressions, and no
            // PropertyChanging handlers are attached.
            if (IsSubscribed || RuntimeConfiguration.Program.IsRuntime)
            {
                this.stepFrequency.UnregisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.minimum.UnregisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.maximum.UnregisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.sliderValue.UnregisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.foregroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );
            }
            else
            {
                // Otherwise PropertyChanging handlers are attached only outside validation, but
                // the AcceptExpression handlers below are registered even while validating.
                if (!LogicalCompiler.ValidatingApplication)
                {
                    this.stepFrequency.RegisterOnPropertyChanging
                        (
                        new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                        );

                    this.minimum.RegisterOnPropertyChanging
                        (
                        new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                        );

                    this.maximum.RegisterOnPropertyChanging
                        (
                        new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                        );

                    this.sliderValue.RegisterOnPropertyChanging
                        (
                        new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                        );

                    this.thickness.RegisterOnPropertyChanging
                        (
                        new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                        );

                    this.foregroundBrush.RegisterOnPropertyChanging
                        (
                        new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                        );

                    this.foregroundBrush.Expression.RegisterOnPropertyChanging
                        (
                        new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                        );

                    this.backgroundBrush.RegisterOnPropertyChanging
                        (
                        new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                        );

                    this.backgroundBrush.Expression.RegisterOnPropertyChanging
                        (
                        new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                        );

                    if (this.verticalAlignment != null)
                    {
                        this.verticalAlignment.RegisterOnPropertyChanging
                            (
                            new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging)
                            );
                    }
                }

                // AcceptExpression is registered for step frequency, minimum, maximum, value and
                // the two brush expressions; thickness and verticalAlignment get change handlers
                // only.
                this.stepFrequency.RegisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.minimum.RegisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.maximum.RegisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.sliderValue.RegisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );

                this.backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent
                    (
                    new AcceptExpressionValueHandler(AcceptExpression)
                    );
            }
            // The result is always true; every outcome above ends here.
            return true;
        }
        
        /// <summary>
        /// Builds a style attribute that positions the slider absolutely, sets its size and
        /// z-index, disables the outline and appends the background CSS produced by the Background
        /// property.
        /// </summary>
        public override string GetStyle
        {
            get
            {
                int width;
                int height;
                // Reading .Value on a nullable double with no value throws
                // InvalidOperationException, so width and height must be set before this getter
                // runs.
                double? detWidth = this.Size.Width.Value;
                // Math.Round on a decimal with zero digits uses round-half-to-even: a width of
                // 100.5 becomes 100 and 101.5 becomes 102. Casting a double that is NaN or beyond
                // the decimal range to decimal throws OverflowException.
                width = (int)Math.Round((decimal)detWidth.Value, 0);

                double? detHeight = this.Size.Height.Value;
                height = (int)Math.Round((decimal)detHeight.Value, 0);


                // Placeholders: {0} left, {1} top, {2} width, {3} height, {4} z-index, {5}
                // background CSS. For example left 10, top 20, width 100, height 30, z-index 2
                // gives "left:10px; top:20px; width:100px; height:30px; z-index:2;".
                string format = "style=\"position:absolute; left:{0}px; top:{1}px; width:{2}px; height:{3}px; z-index:{4}; outline:none; {5};\"";
                // Left and Top are truncated by the int cast rather than rounded, so a left of
                // 10.9 becomes 10px while a width of 10.9 becomes 11px.
                object[] p = new object[]
                {
                    ((int)this.Location.Left.Value).ToString(),
                    ((int)this.Location.Top.Value).ToString(),
                    width.ToString().Replace(',','.'),
                    height.ToString().Replace(',','.'),
                    this.ZIndex,
                   this.Background.GetHTML
                   (
                   "background",
                    width,
                    height,
                    this.ParentDocument?.WebRelativePath,
                    false
                   )
                };
                // String.Format uses the current culture when turning ZIndex into text.
                return String.Format(format, p);
            }
        }
    }
}
