using System.Collections.ObjectModel;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// The pens of a report trend, edited by TrendReportConfig.
    /// </summary>
    public class PropPensConfig
    {
        public ObservableCollection<PropPenConfig> Pens { get; } = new ObservableCollection<PropPenConfig>();
    }
}
