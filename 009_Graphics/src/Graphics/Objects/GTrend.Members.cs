using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Graphics.Objects.Trend;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;

namespace Graphics.Objects
{
    /// <summary>
    /// The members GTrend's pieces use and none declares. The pieces of the second version name the
    /// fields of GTrend.cs otherwise (suiteTrendObject for suiteTrend, grid and activeGrid for
    /// containerGrid, ...); those names are bound here to the fields of GTrend.cs, as are the
    /// scrambled names of GTrend.21.
    /// </summary>
    public partial class GTrend
    {
        private ref SuiteTrendObject suiteTrendObject => ref suiteTrend;
        private ref Grid grid => ref containerGrid;
        private ref Grid activeGrid => ref containerGrid;
        private ref bool isPreviewPending => ref isReady;
        private ref DateTime lastInteractionTime => ref lastMouseActionTime;
        private ref IEvent tagEvent => ref firstTagEvent;
        private ref DateTime? beginDate => ref initialDate;
        private ref DateTime lastRefreshTime => ref endTime;
        private ref DateTime createdAt => ref lastEndDateUpdate;
        private ref Dictionary<IPena, Dictionary<string, string>> penSettings => ref penProperties;
        private ref string displayText => ref legendText;

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            OnMouseWheelScrolled(sender, e);
        }

        /// <summary>
        /// Raises a sub-property's change on the object's dispatcher (ProcessPropertyChanged at run time).
        /// </summary>
        private sealed class PropertyChangedRaiser
        {
            public GTrend Owner;
            public object Sender;
            public PropertyChangedEventArgs ChangeArgs;

            public void RaisePropertyChanged()
            {
                Owner.OnSubPropertyChanged(Sender, ChangeArgs);
            }
        }
    }

    internal static class GTrendTagNames
    {
        /// <summary>
        /// The pen's tag is the given tag name, in any case (GTrend.3's pen lookups).
        /// </summary>
        public static bool Compare(this string tag, string tagName)
        {
            return string.Equals(tag, tagName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
