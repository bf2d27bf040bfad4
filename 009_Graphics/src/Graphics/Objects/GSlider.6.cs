/*
 * Restores a slider's settings after deserialization: each range expression gets a default when
 * absent and is enabled and named, missing thickness and brushes are filled in, and mouse events
 * are enabled. Property changes reach HandleSourcePropertyChanged directly at design time, or
 * queued through the dispatcher at runtime.
 */
using System;
using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GSlider : AbstractGObjectWithActionRotatable, IEventHandler
    {
        private void ConfigureExpression(GExpr ex, string name)
        {
            if (ex == null)
            {
                // Defaults are StepFrequency 1, Minimum 0, Maximum 100 and Value 50.
                ex = new GExpr();
                if (name == "StepFrequency")
                    ex.Expression = "1";
                else if (name == "Minimum")
                    ex.Expression = "0";
                else if (name == "Maximum")
                    ex.Expression = "100";
                else if (name == "Value")
                    ex.Expression = "50";

                // Only Minimum, Maximum and Value are written back to their fields; a new
                // StepFrequency expression stays local, so the caller creates stepFrequency first.
                if (name == "Minimum")
                    minimum = ex;
                else if (name == "Maximum")
                    maximum = ex;
                else if (name == "Value")
                    valueExpr = ex;
            }

            if (ex != null)
            {
                ex.IsEnabled = true;
                ex.PropertyName = name;
                ex.AcceptDoubleTagIdentifier = true;
            }

            // The combo is created only when missing, and ResetTag runs only then.
            if (verticalAlignmentCombo == null)
            {
                verticalAlignmentCombo = new GPropCombo();
                ResetTag();
            }
        }

        [OnDeserialized]
        void RestoreAfterDeserialize(StreamingContext context)
        {
            // This must precede ConfigureExpression, because that method does not store a newly
            // created StepFrequency expression in the field.
            if (stepFrequency == null)
                stepFrequency = new GExpr();
            ConfigureExpression(stepFrequency, "StepFrequency");
            ConfigureExpression(minimum, "Minimum");
            ConfigureExpression(maximum, "Maximum");
            ConfigureExpression(valueExpr, "Value");
            if (thickness == null)
            {
                thickness = new  GThickness();
                thickness.Thickness = 1;
            }

            // The background comes from the slider element when one exists, otherwise white.
            if (backgroundBrush == null)
                backgroundBrush = new GPropBrush()
                          { SelectedBrush = sliderElement != null ? sliderElement.Background : Brushes.White };

            if (foregroundBrush == null)
            {
                foregroundBrush = new GPropBrush();
                if (sliderElement != null)
                    foregroundBrush.SelectedBrush = sliderElement.Foreground;
                else
                    foregroundBrush.SelectedBrush = Brushes.Black;
            }
            else if (foregroundBrush.SelectedBrush is ImageBrush)
            {
                foregroundBrush.SelectedBrush = Brushes.Black;
            }
            
            foregroundBrush.ShowImage = Visibility.Collapsed;
            MouseDown.IsEnabled = true;
            MouseUp.IsEnabled = true;
            MouseWhile.IsEnabled = true;
            MouseRightDown.IsEnabled = true;
            MouseRightUp.IsEnabled = true;
            MouseDoubleClick.IsEnabled = true;
            ResetTag();
        }

        protected override void  ProcessPropertyChanged(object obj, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes are ignored while isInitialized is true.
            if (isInitialized)
                return;
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                HandleSourcePropertyChanged(obj, e);
                return;
            }
            // At runtime, a change is dropped when there is no dispatcher.
            if (DispatcherObject == null)
                return;
            // BeginInvoke queues the handler asynchronously rather than running it on the calling
            // thread.
            DispatcherObject.BeginInvoke(new Action(() => HandleSourcePropertyChanged(obj, e)), new object[] { });
        }
    }
}
