using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Microsoft.Windows.Controls.PropertyGrid;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using ConfigSuite.AttributeHelper;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty , ICommonObject
    {
    }
}
