namespace Graphics.Objects.ChartObjects
{
    using ConfigSuite;
    using ConfigSuite.AttributeHelper;
    using Editors;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows;
    using System.Collections.Specialized;
    using ConfigSuite.RuntimeConfiguration;

    public partial class GScatterGraph : GAbstractGraph
    {
#if false // repeat of GScatterGraph.2.2.cs
        public void SetNotificationChanges()
        {
            // Changing handlers are attached only when not already subscribed and outside runtime
            // mode.
            if (!IsSubscribed)
            {
                if (!Program.IsRuntime)
                {
                    Config.ChartType.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    Size.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    Name.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    Config.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    Config.Series.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
            }

            // Changed handlers and the series collection hook are registered on every call,
            // whatever IsSubscribed or runtime mode is.
            Config.ChartType.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Size.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Name.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Config.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Config.Series.RegisterOnCollectionChanged(Series_CollectionChanged);
        }

        public void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any collection change, whether add, remove, move or reset, marks the whole "Series"
            // property as changed.
            SetChanged("Series");
        }
#endif

        private void AddSeries(DataPointSeries CurSeries)
        {
            _chart.Series.Add(CurSeries);
        }

#if false // repeat of GScatterGraph.2.2.cs
        /// <summary>
        /// Adds no cloning beyond the base class.
        /// </summary>
        public override object Clone()
        {
            return base.Clone();
        }
#endif
    }
}
