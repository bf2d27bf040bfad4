/*
 * Pads a scatter graph's Y range, snaps it to whole numbers and picks a rounded tick step,
 * returning all three through ref parameters.
 */
using System;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
        protected override int getTypeIndex() { return 4; }

        private void ComputeTickStep(ref double? minYValue, ref double? maxYValue, ref double ticksPerUnit, int minimumValuesCollectedToDraw)
        {
            // Null bounds become 0 before any arithmetic.
            minYValue = minYValue.GetValueOrDefault();
            maxYValue = maxYValue.GetValueOrDefault();

            // Spans of 1 or less are widened by 1 on each side, so 0..0 becomes -1..1.
            if (Math.Abs(maxYValue.Value - minYValue.Value) <= 1)
            {
                minYValue = minYValue - 1;
                maxYValue = maxYValue + 1;
            }

            double spacerPerPanel = 0.05;
            minYValue = minYValue - (maxYValue - minYValue) * spacerPerPanel;
            // This uses the already lowered minimum, so -1..1 becomes -1.1..1.105.
            maxYValue = maxYValue + (maxYValue - minYValue) * spacerPerPanel;

            minYValue = Math.Floor((double)minYValue);
            maxYValue = Math.Ceiling((double)maxYValue);
            // The first step is a quarter of the span, rounded. For example, -2..2 gives 1.
            ticksPerUnit = Math.Round(((double)maxYValue - (double)minYValue) / 4, 0);

            if (maxYValue - minYValue <= 5)
            {
                ticksPerUnit = Math.Max(1, ticksPerUnit);
            }
            else if (maxYValue - minYValue <= 10)
            {
                // The step is the span plus 2 divided by minimumValuesCollectedToDraw, and never
                // less than 2.
                ticksPerUnit = Math.Max(2, Math.Round((double)((maxYValue + 2 - minYValue) / minimumValuesCollectedToDraw)));
            }
            else if (maxYValue - minYValue <= 20)
            {
                ticksPerUnit = Math.Max(4, Math.Round((double)((maxYValue + 2 - minYValue) / minimumValuesCollectedToDraw)));
            }
            else if (ticksPerUnit < 100)
            {
                if (ticksPerUnit > 10)
                {
                    // The leading digit is kept and the step is rounded up to the next ten, so 47
                    // becomes 50.
                    ticksPerUnit = int.Parse(ticksPerUnit.ToString().Substring(0, 1)) * 10 + 10;
                }
            }
            else if (ticksPerUnit < 1000)
            {
                if (ticksPerUnit > 10)
                {
                    // 350 becomes 400.
                    ticksPerUnit = int.Parse(ticksPerUnit.ToString().Substring(0, 1)) * 100 + 100;
                }
            }
            else if (ticksPerUnit < 10000)
            {
                if (ticksPerUnit > 10)
                {
                    // 2500 becomes 3000. Steps of 10000 or more stay as computed.
                    ticksPerUnit = int.Parse(ticksPerUnit.ToString().Substring(0, 1)) * 1000 + 1000;
                }
            }
        }
    }
}
