using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using Kernel.Helpers;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IDataErrorInfo, IScreenTagProperty
    {
        private sealed partial class v
        {
            /// <summary>
            /// True when the value's InitialHeader equals header or begins with it, so one
            /// header text selects a whole family of values.
            /// </summary>
            internal bool MatchesHeader(ChartValue oValue)
            {
                if (oValue.InitialHeader.Equals(header))
                {
                    return true;
                }
                // StartsWith also covers the equal case, so the Equals check above only returns
                // earlier.
                return oValue.InitialHeader.StartsWith(header);
            }

            /// <summary>
            /// Same rule as MatchesHeader, but the prefix is taken from the InitialHeader of the
            /// value held in chartValue.
            /// </summary>
            internal bool MatchesValueHeader(ChartValue oValue)
            {
                if (oValue.InitialHeader.Equals(chartValue.InitialHeader))
                {
                    return true;
                }
                return oValue.InitialHeader.StartsWith(chartValue.InitialHeader);
            }
        }
    }
}
