using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;

using Kernel.Tag;
using Editors;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Memento;

namespace TagsEditor.PropertyObjects 
{   
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        #region CommonObject embaraçoso


        #endregion
    }

}
