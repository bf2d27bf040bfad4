/*
 * Turns tag events for a scatter chart into changes to its data points, legend entries and axis
 * ranges. ProcessEvent picks a branch from the event. Id 1 clears the series so they are rebuilt.
 * A nested-dictionary payload applies a batch of changes per series and point index. The
 * "Category_Dynamic" marker rebuilds the series between an unsubscribe and a resubscribe. The
 * three "Vector_Index_*" markers resolve one indexed tag, subscribe to it and update a single
 * point or legend item. Each point update works on a numeric-keyed or a label-keyed collection,
 * chosen by Config.IsCategoryInteger().
 */
using Kernel.Tag;
using Editors.PropertyObjects;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
        // Recupera gli eventuali nuovi valori per le colonne di tipo Vector
        public override void ProcessEvent(IEvent ev)
        {
            // Id 1 drops every chart series and the cached chartSeries and sets needsRefresh, so
            // the series are rebuilt later; nothing else in the event is read.
            if (ev.Id == 1)
            {
                _chart.Series.Clear();
                chartSeries = null;
                needsRefresh = true;
                return;
            }

            // Dynamic colors are refreshed for every event except Id 1, and this happens before
            // the null and subscription checks.
            UpdateDynamicColors();

            if (ev == null)
                return;

            if (!IsSubscribed)
                return;

            // Info is used as an object array: slot 0 is cast to a string, slot 1 selects the
            // branch, and slot 2 carries either the tag or the vector-index item.
            object[] info = ev.Info as object[];
            if (info == null)
                return;

            string m_eng_string = (string)info[0];
            object ev_obj = info[1];

            // value stays null unless slot 1 has exactly this nested type. The outer key is the
            // series number, the inner key is the point index, and the string list names which
            // parts of that point changed.
            Dictionary<int, Dictionary<int, List<string>>> value = null;
            if (ev_obj is Dictionary<int, Dictionary<int, List<string>>>)
                value = (Dictionary<int, Dictionary<int, List<string>>>)ev_obj;

            // This flag decides which collection every branch uses: numeric X keys when true,
            // string labels otherwise.
            bool categoryIsInt = Config.IsCategoryInteger();

            #region ValueChanged
            if (value != null)
            {
                ITagProperty tag = info[2] as ITagProperty;

                foreach (KeyValuePair<int, Dictionary<int, List<string>>> serie in value)
                {
                    int serie_num = serie.Key;
                    if (serie.Value.Count <= 0)
                        continue;

                    // The chart control is either the component itself or the content of a
                    // wrapping ContentControl.
                    Chart ch;
                    if (_component is Chart)
                        ch = (Chart)_component;
                    else
                        ch = (Chart)((ContentControl)_component).Content;

                    // Series numbers the chart does not have are skipped; for example, series 3 on
                    // a chart holding three series.
                    if (ch.Series.Count <= serie_num)
                        continue;

                    foreach (KeyValuePair<int, List<string>> seriecategories in serie.Value)
                    {
                        int cont = seriecategories.Key;
                        foreach (string legend in seriecategories.Value)
                        {
                            ObservableCollection<KeyValuePair<string, double>> labels = GetLabelSeriesItems(categoryIsInt, serie_num);
                            ObservableCollection<KeyValuePair<double, double>> result = GetNumericSeriesItems(categoryIsInt, serie_num);

                            // "Category" moves the X of point cont and keeps its current Y,
                            // "Values" sets the Y and keeps the current X, and "Legend" refreshes
                            // the legend entry. An index past the end of the collection is
                            // ignored.
                            if (legend == "Category")
                            {
                                if (categoryIsInt)
                                {
                                    if (result.Count > cont)
                                        UpdateNumericSeriesPoint(tag, serie_num, cont, result, result[cont].Value);
                                }
                                else
                                {
                                    if (labels.Count > cont)
                                        UpdateLabelSeriesPoint(tag, serie_num, cont, labels, labels[cont].Value);
                                }
                            }
                            else if (legend == "Values")
                            {
                                if (categoryIsInt)
                                {
                                    if (result.Count > cont)
                                        UpdateNumericPointByX(tag, serie_num, cont, result, result[cont].Key);
                                }
                                else
                                {
                                    if (labels.Count > cont)
                                        UpdateLabelPointByX(tag, serie_num, cont, labels, labels[cont].Key);
                                }
                            }
                            else if (legend == "Legend")
                            {
                                UpdateLegendItem(tag, serie_num, cont);
                            }
                        }
                    }
                }

                // Axis ranges are recomputed once, after the whole batch has been applied.
                UpdateSeriesMinMaxValues();
                return;
            }
            #endregion ValueChanged

            #region Setting DynamicColors
            // Subscription is turned off around UpdateSeries and back on afterwards, so events
            // raised while the series are rebuilt are not handled here.
            if (ev_obj.ToString() == "Category_Dynamic")
            {
                Config.Subscribe(engine, false, this);

                UpdateSeries();

                Config.Subscribe(engine, true, this);
                needsRefresh = true;
                return;
            }
            #endregion Setting DynamicColors

            // Any other payload that is not the nested dictionary is ignored.
            if (ev_obj.ToString() != "Vector_Index_Values"
                && ev_obj.ToString() != "Vector_Index_Category"
                && ev_obj.ToString() != "Vector_Index_Legend")
                return;

            ChartVectorIndexItem VECTORINDEXITEM = info[2] as ChartVectorIndexItem;
            if (VECTORINDEXITEM == null)
                return;

            // The loop resolves embedded tag references. Each span from an '@' after the first
            // character up to the next ']' is looked up as a tag and replaced by its value string,
            // and the search then restarts. For example, "A[@i]" with tag "@i" valued "2" becomes
            // "A[2]". The loop stops when no ']' follows or a lookup returns null.
            string vi_Legend = VECTORINDEXITEM.TagName;

            int idx = vi_Legend.IndexOf('@', 1);
            while (idx > 0)
            {
                int idx2 = vi_Legend.IndexOf(']', idx);
                if (idx2 < 0)
                    break;

                string tag1 = vi_Legend.Substring(idx, idx2 - idx);
                ITagProperty tag2 = getTagValue(tag1);
                if (tag2 == null)
                    break;

                vi_Legend = vi_Legend.Replace(tag1, tag2.ValueString);
                idx = vi_Legend.IndexOf('@', 1);
            }

            int nserie = VECTORINDEXITEM.SerieNumber;
            int index = VECTORINDEXITEM.Index;

            // The resolved name must itself be a tag. subscribeRuntimeItem then registers that tag
            // together with the vector-index item.
            ITagProperty tagValue = getTagValue(vi_Legend);
            if (tagValue == null)
                return;

            subscribeRuntimeItem(tagValue, vi_Legend, VECTORINDEXITEM);

            #region Setting Series
            // l'aggiornamento è stato fatto con Vector_Index_Legend
            if (ev_obj.ToString() == "Vector_Index_Legend")
            {
                UpdateLegendItem(tagValue, nserie, index);
                return;
            }
            #endregion Setting Series

            #region CategoryChanged
            if (ev_obj.ToString() == "Vector_Index_Category")
            {
                // A category change applies the same index to every configured series present on
                // the chart, not only to nserie.
                for (int serie_num = 0; serie_num < Config.Series.Count; serie_num++)
                {
                    if (_chart.Series.Count <= serie_num)
                        continue;

                    if (categoryIsInt)
                    {
                        ObservableCollection<KeyValuePair<double, double>> result = GetNumericSeriesItems(categoryIsInt, serie_num);
                        if (index >= 0 && result.Count > index)
                            UpdateNumericSeriesPoint(tagValue, serie_num, index, result, result[index].Value);
                    }
                    else
                    {
                        ObservableCollection<KeyValuePair<string, double>> result = GetLabelSeriesItems(categoryIsInt, serie_num);
                        if (index >= 0 && result.Count > index)
                            UpdateLabelSeriesPoint(tagValue, serie_num, index, result, result[index].Value);
                    }
                }

                UpdateSeriesMinMaxValues();
                return;
            }
            #endregion CategoryChanged

            #region UpdateValue
            // A value change touches only point index of series nserie; a negative index or one
            // past the end changes nothing, but the ranges are still recomputed.
            if (ev_obj.ToString() == "Vector_Index_Values")
            {
                ObservableCollection<KeyValuePair<string, double>> labels = GetLabelSeriesItems(categoryIsInt, nserie);
                ObservableCollection<KeyValuePair<double, double>> result = GetNumericSeriesItems(categoryIsInt, nserie);

                if (categoryIsInt)
                {
                    if (index >= 0 && result.Count > index)
                        UpdateNumericPointByX(tagValue, nserie, index, result, result[index].Key);
                }
                else
                {
                    if (index >= 0 && labels.Count > index)
                        UpdateLabelPointByX(tagValue, nserie, index, labels, labels[index].Key);
                }

                UpdateSeriesMinMaxValues();
            }
            #endregion UpdateValue
        }
    }
}
