using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Helpers;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
    }
}
