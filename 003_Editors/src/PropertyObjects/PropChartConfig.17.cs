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
            /// True when the value's InitialHeader equals JW6wqHxmfqF or begins with it, so one
            /// header text selects a whole family of values.
            /// </summary>
            internal bool MatchesHeader(ChartValue oValue)
            {
                if (oValue.InitialHeader.Equals(JW6wqHxmfqF))
                {
                    return true;
                }
                // StartsWith also covers the equal case, so the Equals check above only returns
                // earlier.
                return oValue.InitialHeader.StartsWith(JW6wqHxmfqF);
            }

            /// <summary>
            /// Same rule as MatchesHeader, but the prefix is taken from the InitialHeader of the
            /// value held in gwhwqj3mooS.
            /// </summary>
            internal bool MatchesValueHeader(ChartValue oValue)
            {
                if (oValue.InitialHeader.Equals(gwhwqj3mooS.InitialHeader))
                {
                    return true;
                }
                return oValue.InitialHeader.StartsWith(gwhwqj3mooS.InitialHeader);
            }
        }
    }
}
