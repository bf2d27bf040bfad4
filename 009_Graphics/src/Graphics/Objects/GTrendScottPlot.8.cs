using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System.Runtime.Serialization;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
    }
}
