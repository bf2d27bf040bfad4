using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System.Runtime.Serialization;

namespace Graphics.Objects
{
    [DataContract(Name = "GTrendScottPlot", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_GTrend")]
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
    }
}
