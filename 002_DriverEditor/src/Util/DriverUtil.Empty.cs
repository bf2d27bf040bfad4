using DatabaseEditor;
using DriverEditor.Objects;
using DriverEditor.Objects.Properties;
using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OPCDAClientEditor;
using OPCUAClientEditor;
using System.Runtime.Loader;
using System.Windows;
using Thread = System.Threading.Thread;

namespace DriverEditor.Util
{
    public abstract partial class DriverUtil
    {
    }
}
