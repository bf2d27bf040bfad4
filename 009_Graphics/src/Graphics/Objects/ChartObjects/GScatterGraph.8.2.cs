namespace Graphics.Objects.ChartObjects
{
    using System;

    public partial class GScatterGraph : GAbstractGraph
    {
        private void ComputeAxisScale(ref double? min, ref double? max, ref double step, int divisions)
        {
            // A missing bound counts as zero.
            min = new double?(min.GetValueOrDefault());
            max = new double?(max.GetValueOrDefault());
            if (Math.Abs(max.Value - min.Value) <= 1.0)
            {
                min = min - 1.0;
                max = max + 1.0;
            }
            min = min - ((max - min) * 0.05);
            // This margin uses the already lowered min, so the top gets 5% of the widened range.
            // For 0..100, min becomes -5 and max becomes 105.25, then 106.
            max = max + ((max - min) * 0.05);
            min = new double?(Math.Floor(min.Value));
            max = new double?(Math.Ceiling(max.Value));
            step = Math.Round((max.Value - min.Value) / 4.0, 0);
            double? range = max - min;
            if (range <= 5.0)
            {
                step = Math.Max(1.0, step);
                return;
            }
            if (range <= 10.0)
            {
                // Small ranges ignore the quarter-range step and divide by the divisions instead,
                // with a floor of 2 or 4.
                double? scaled = ((max + 2.0) - min) / divisions;
                step = Math.Max(2.0, Math.Round(scaled.Value));
                return;
            }
            if (range <= 20.0)
            {
                double? scaled = ((max + 2.0) - min) / divisions;
                step = Math.Max(4.0, Math.Round(scaled.Value));
                return;
            }
            if (step > 10.0)
            {
                if (step < 100.0)
                {
                    // Keeps the step's leading digit and rounds up to the next multiple of 10. A
                    // step of 28 becomes 30. Steps of 10000 or more stay as computed.
                    step = int.Parse(step.ToString().Substring(0, 1)) * 10 + 10;
                }
                else if (step < 1000.0)
                {
                    step = int.Parse(step.ToString().Substring(0, 1)) * 100 + 100;
                }
                else if (step < 10000.0)
                {
                    step = int.Parse(step.ToString().Substring(0, 1)) * 1000 + 1000;
                }
            }
        }

#if false // repeat of GScatterGraph.8.cs
        protected override int getTypeIndex()
        {
            return 4;
        }
#endif
    }
}
