using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
#if false // repeat of GTrend.5.cs
        /// <summary>
        /// Remove all pens
        /// </summary>
        public void RemoveAllPens()
        {
            // Pens are copied to a separate list first because RemovePen changes Penas, and
            // removing while enumerating the live collection would throw.
            List<Microsoft.Research.DynamicDataDisplay.IPena> penasToRemove = new List<Microsoft.Research.DynamicDataDisplay.IPena>();
            foreach (Trend.Pena item in this.suiteTrendObject.trendObject.Penas)
            {
                penasToRemove.Add(item);
            }

            foreach (Trend.Pena item in penasToRemove)
            {
                this.suiteTrendObject.trendObject.RemovePen(item);
            }
        }


        /// <summary>
        /// Update initial date
        /// </summary>
        public void UpdateInitialDate(DateTime date)
        {
            // If loaded then update else wait
            if (this.suiteTrendObject.IsLoaded)
            {
                // Before the trend has loaded, the value is kept in a field so it can be applied
                // later instead of being lost.
                this.suiteTrendObject.trendObject.InitialDate = date;
            }
            else
            {
                this.startDate = date;
            }
        }
        /// <summary>
        /// Update end date
        /// </summary>
        public void UpdateEndDate(DateTime date)
        {
            // If loaded then update else wait
            if (this.suiteTrendObject.IsLoaded)
            {
                this.suiteTrendObject.trendObject.EndDate = date;
            }
            else
            {
                this.endDate = date;
            }
        }

        /// <summary>
        /// Update duration
        /// </summary>
        public void UpdateDuration(TimeSpan duration)
        {
            // If loaded then update else wait
            if (this.suiteTrendObject.IsLoaded)
            {
                this.suiteTrendObject.trendObject.Duration = duration;
            }
            else
            {
                this.duration = duration;
            }
        }
        /// <summary>
        /// Update duration end
        /// </summary>
        public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag = "", int interval = 2)
        {
            // Both fields are stored whether or not the trend has loaded. Passing the default ""
            // turns off adding prepared pens on the next history load.
            this.displayText = isPreparedPensTag;

            this.interval = interval;

            // If loaded then update else wait
            if (this.suiteTrendObject.IsLoaded)
            {
                this.suiteTrendObject.trendObject.Duration = duration;
                this.suiteTrendObject.trendObject.EndDate = date;
            }
            else
            {
                this.duration = duration;
                this.endDate = date;
            }
        }

        /// <summary>
        /// Show single scale on trend
        /// </summary>
        public void ShowSingleScale()
        {
            // The setting is written both to the saved definitions and to the live trend, so it
            // stays in effect after reload, and the viewport is then told to rebuild its axes.
            this.trendDefinitions.ShowMultipleScales = false;
            this.suiteTrendObject.trendObject.ShowMultipleScales = false;
            ((Microsoft.Research.DynamicDataDisplay.Plotter2D)this.suiteTrendObject.trendObject.Plotter).Viewport.UpdateMultipleScales();
        }

        /// <summary>
        /// Show multiple scales on trend
        /// </summary>
        public void ShowMultipleScales()
        {
            this.trendDefinitions.ShowMultipleScales = true;
            this.suiteTrendObject.trendObject.ShowMultipleScales = true;
            ((Microsoft.Research.DynamicDataDisplay.Plotter2D)this.suiteTrendObject.trendObject.Plotter).Viewport.UpdateMultipleScales();
        }
#endif

        /// <summary>
        /// Get cursor value
        /// </summary>
        public double GetCursorValue(string tagName)
        {
            // NaN is returned for an empty name, an unknown tag, or a pen with no value under the
            // cursor, so callers cannot tell these cases apart.
            if (string.IsNullOrEmpty(tagName))
            {
                return double.NaN;
            }

            // When several pens share a tag, only the first one is read.
            var pen = this.suiteTrendObject.trendObject.Penas.FirstOrDefault(p => p.Tag == tagName);
            if (pen != null)
            {
                double? value = pen.CursorValue;
                if (value.HasValue)
                {
                    return value.Value;
                }
                else
                {
                    return double.NaN;
                }
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Reloads recorded values for every plotted signal over [start, end] and remembers end as
        /// the last history boundary. Any exception is swallowed, so a failed load leaves the pens
        /// as they were and LastHistoryEndDate unchanged.
        /// </summary>
        private void RefreshPenHistory(DateTime start, DateTime end, bool needUpdateFuturePens)
        {
            ObservableCollection<Microsoft.Research.DynamicDataDisplay.IPena> penas = this.suiteTrendObject.trendObject.Penas;

            // Locks the pen collection itself, so other code locking Penas cannot add or remove
            // pens while the tag list is built and history is applied.
            lock (penas)
            {
                try
                {
                    List<string> names = new List<string>();

                    foreach (Trend.Pena pen in this.suiteTrendObject.trendObject.Penas)
                    {
                        // Tags starting with '#' are skipped, so they are never requested from the
                        // history client.
                        if (!pen.Tag.StartsWith('#'))
                        {
                            names.Add(pen.Tag);
                        }
                    }
                    // Uses the trend's own Interval, not the interval field set by
                    // UpdateDurationEnd.
                    this.LoadPenHistory(names, start, end, this.suiteTrendObject.trendObject.Interval);// historical

                    this.suiteTrendObject.trendObject.LastHistoryEndDate = end;

                    if (needUpdateFuturePens)
                    {
                        // Only raises the flag; it is never cleared here.
                        this.suiteTrendObject.trendObject.needUpdatePens = true;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Load tag history from some time
        /// </summary>
        private void LoadPenHistory(List<string> names, DateTime start, DateTime end, long interval)
        {
            // The helper is closed right after the single request, so each history load makes its
            // own client call.
            Kernel.History.HistoryItem[] history = Kernel.AppClient.HistoryClientHelper.getTagsHistory(names, start, end, interval);
            Kernel.AppClient.HistoryClientHelper.Close();

            if (history != null)
            {
                foreach (Trend.Pena pen in this.suiteTrendObject.trendObject.Penas)
                {
                    // Every pen is matched by exact tag name; a pen with no recorded items,
                    // including a '#' pen, still gets AddHistory with an empty array.
                    Kernel.History.HistoryItem[] iarr = history.Where(h => h.TagName == pen.Tag).ToArray();
                    pen.AddHistory(iarr, interval, this.suiteTrendObject.trendObject.Dispatcher);
                }
            }

#if false // another version's prepared pens: it looks for copies of the pen in a scheme document's gauges and colour scripts (Graphics.Symbol, AngularGaugeBase, GPenaCopy, ColorScriptCollection, ScriptCollection, Script), which no part declares
            // displayText holds the prepared pens tag passed to UpdateDurationEnd; an empty value
            // means no linked pens are added.
            if (!string.IsNullOrEmpty(this.displayText))
            {
                // Not awaited, so LoadPenHistory returns without waiting for the prepared pens to
                // be added, and an exception thrown there does not reach the catch in
                // RefreshPenHistory.
                this.ApplyPreparedPensAsync();
            }
#endif
        }
#if false // another version's prepared pens: it looks for copies of the pen in a scheme document's gauges and colour scripts (Graphics.Symbol, AngularGaugeBase, GPenaCopy, ColorScriptCollection, ScriptCollection, Script), which no part declares
        private async Task ApplyPreparedPensAsync()
        {
            // The prepared pen is found by Name, not Tag. If no pen has that name, nothing is
            // added.
            Trend.Pena origPen = this.suiteTrendObject.trendObject.Penas.FirstOrDefault(p => p.Name == this.displayText) as Trend.Pena;
            if (origPen != null)
            {
                List<Microsoft.Research.DynamicDataDisplay.IPena> penasToAddReadyPens = new List<Microsoft.Research.DynamicDataDisplay.IPena>();

                foreach (Graphics.Symbol item in this.suiteTrendObject.mnemoShemeDocument.Symbols.Items)
                {
                    if (item.GraphicsObjects.Item is AngularGaugeBase trend)
                    {
                        // Only copies bound to this trend instance are used, compared by
                        // reference.
                        GPenaCopy pencopy = trend.PenasCopies.FirstOrDefault(pc => pc.GetOiject() == (object)this);
                        if (pencopy != null)
                        {
                            Trend.Pena found = pencopy.SearchObject(origPen);
                            if (found != null)
                            {
                                penasToAddReadyPens.Add(found);
                            }
                        }
                    }

                    if (item.GraphicsObjects.Item is ColorScriptCollection colorScriptCollection)
                    {
                        foreach (ColorScript range in colorScriptCollection.PenasCopies)
                        {
                            GPenaCopy pencopy2 = range.PenasCopies.FirstOrDefault(pc => pc.GetOiject() == (object)this);
                            if (pencopy2 != null)
                            {
                                Trend.Pena found = pencopy2.SearchObject(origPen);
                                if (found != null)
                                {
                                    penasToAddReadyPens.Add(found);
                                }
                            }
                        }
                    }

                    if (item.GraphicsObjects.Item is ScriptCollection scriptCollection)
                    {
                        foreach (Script range in scriptCollection.PenasCopies)
                        {
                            GPenaCopy pencopy2 = range.PenasCopies.FirstOrDefault(pc => pc.GetOiject() == (object)this);
                            if (pencopy2 != null)
                            {
                                Trend.Pena found = pencopy2.SearchObject(origPen);
                                if (found != null)
                                {
                                    penasToAddReadyPens.Add(found);
                                }
                            }
                        }
                    }
                }

                // A pen found through several symbols can appear more than once in the list;
                // ContainsPen keeps it from being added twice.
                foreach (Trend.Pena item in penasToAddReadyPens)
                {
                    if (!this.suiteTrendObject.trendObject.ContainsPen(item))
                    {
                        this.suiteTrendObject.trendObject.AddPen(item);
                    }
                }
            }
        }
#endif
    }
}
