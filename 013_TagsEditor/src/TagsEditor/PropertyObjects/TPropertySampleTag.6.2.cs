using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using Editors.PropertyObjects;
using Kernel.Helpers;
using System.Windows.Media;

namespace TagsEditor.PropertyObjects
{
   public partial class TPropertySampleTag:TProperty, ICommonObject
   {
    }
}
